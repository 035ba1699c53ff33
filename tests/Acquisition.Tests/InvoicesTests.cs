/*
 * Drives the purchase invoice list through its view model and list view against seeded API data.
 * It covers grouping by import day, paging as rows appear, search, the date filter, duplicate
 * highlighting, row taps that depend on each document's status, and delete, share and add.
 * OpenPurchases seeds the API, signs in and opens the screen, and every test calls it first so
 * that page holds the shown InvoicesPage.
 */
using System;
using System.Linq;
using Acquisition.Controls;
using Acquisition.Views;
using Cegid.Api.CashManager.Documents.Models;
using Xamarin.Forms;
using Xunit;

namespace Acquisition.Tests
{
    public class InvoicesTests : AppTest
    {
        /// <summary>
        /// Number of days between today and a fixed day in the previous year, used as the day
        /// offset of the document numbered OLD so that it is dated last year.
        /// </summary>
        static readonly int LastYear = (DateTime.Today - new DateTime(DateTime.Today.Year - 1, 6, 1)).Days;

        InvoicesPage page;
        InvoicesViewModel ViewModel => (InvoicesViewModel)page.BindingContext;
        ListView List => Find<ListView>(page, "ItemsListView");
        /// <summary>
        /// Flattens the groups in display order, so Rows holds only the documents that are
        /// currently loaded and pass the filters.
        /// </summary>
        Document[] Rows => ViewModel.GroupedItems.SelectMany(g => g).ToArray();

        void OpenPurchases()
        {
            // i % 3 spreads the 24 documents over day offsets 0, 1 and 2, which gives three
            // import-day groups. The offset stays 0 in the first two days of the year, so no row
            // falls into the previous year. Document 7 is marked as a duplicate of 4, and ids 30
            // to 33 add other statuses, a row from last year and a sale.
            ApiData(new[] { Supplier(1, "Office Depot") }, Enumerable.Range(1, 24)
                .Select(i => Doc(i, "purchases", 3, DateTime.Today.DayOfYear > 2 ? i % 3 : 0, Supplier(1, "Office Depot"), 10 * i, "F-" + i, duplicateId: i == 7 ? 4 : 0))
                .Concat(new[] { Doc(30, "purchases", -1, 0), Doc(31, "purchases", 1, 0), Doc(32, "purchases", 3, LastYear, number: "OLD"), Doc(33, "sales", 3, 0) }));
            Start("tok-a");
            Menu.PurchasesInvoicesCommand.Execute(null);
            page = Shown<InvoicesPage>();
        }

        [Fact]
        public void ListsGroupByImportDayPageSearchAndFilter()
        {
            OpenPurchases();
            Assert.Equal(Resources.Resources.MenuPagePurchases, page.Title);
            // There are 27 purchase documents, but only a first page of 20 is loaded.
            Assert.Equal(20, Rows.Length);
            Assert.Equal(ViewModel.GroupedItems.Select(g => g.Key).OrderByDescending(k => k), ViewModel.GroupedItems.Select(g => g.Key));
            Assert.All(ViewModel.GroupedItems, g => Assert.All(g, d => Assert.Equal(g.Key, d.ImportDate.Date)));
            Assert.Equal(DuplicateColorConvertor.Highlight, new DuplicateColorConvertor().Convert(Rows.First(d => d.Id == 7).DuplicateId, null, null, null));
            Assert.Equal(Color.White, new DuplicateColorConvertor().Convert(0, null, null, null));

            var data = ViewModel.DocMgr.Data;
            List.SendCellAppearing(new TextCell { BindingContext = data[data.Count - 5] });
            Assert.Equal(20, Rows.Length);
            List.SendCellAppearing(new TextCell { BindingContext = data[data.Count - 4] });
            // Only a cell among the last four loaded rows loads the next page. The result, 26, is
            // one fewer than the 27 purchases, so the default date filter holds one back.
            Assert.Equal(26, Rows.Length);

            var search = Find<SearchBar>(page, "SearchBar");
            search.Text = "F-2";
            search.OnSearchButtonPressed();
            // F-2 matches its own number and, as a substring, F-20 to F-24.
            Assert.Equal(new[] { 2, 20, 21, 22, 23, 24 }, Rows.Select(d => d.Id).OrderBy(i => i));
            search.Text = "";
            // Clearing the text restores the first page without pressing search.
            Assert.Equal(20, Rows.Length);

            Find<Picker>(page, "dateFilterPicker").SelectedIndex = 2;
            Assert.Equal("OLD", Assert.Single(Rows).InvoiceNumber);
            Find<Picker>(page, "dateFilterPicker").SelectedIndex = 3;
            Assert.Equal(20, Rows.Length);
        }

        [Fact]
        public void TappingARowDependsOnTheRecognition()
        {
            OpenPurchases();
            // NotifyRowTapped on a grouped list needs the group index and the row's index inside
            // that group, so these helpers find both for a document id.
            int group(int id) => ViewModel.GroupedItems.IndexOf(ViewModel.GroupedItems.First(g => g.Any(d => d.Id == id)));
            int row(int id) => ViewModel.GroupedItems[group(id)].IndexOf(Rows.First(d => d.Id == id));

            // Documents 30 and 31, seeded with status -1 and 1, only show a message and leave the
            // list on screen, while document 3 opens its invoice page.
            List.NotifyRowTapped(group(30), row(30), null);
            Assert.Contains("scan30.jpg", Dialogs.Messages.Last());
            List.NotifyRowTapped(group(31), row(31), null);
            Assert.Equal(Resources.Resources.RecognitionInProgress, Dialogs.Messages.Last());
            Assert.Same(page, Detail.CurrentPage);

            List.NotifyRowTapped(group(3), row(3), null);
            var invoice = Assert.IsType<InvoicePage>(Detail.CurrentPage);
            Assert.Equal("F-3", ((InvoiceViewModel)invoice.BindingContext).Item.InvoiceNumber);
        }

        [Fact]
        public void DeleteAsksShareSharesAndPlusTakesAPhoto()
        {
            OpenPurchases();
            var doc = Rows.First(d => d.Id == 3);
            ViewModel.DeleteCommand.Execute(doc);
            // The confirmation is declined before Answer is set, so the document stays.
            Assert.Contains(doc, Rows);

            Dialogs.Answer = true;
            ViewModel.DeleteCommand.Execute(doc);
            Assert.DoesNotContain(doc, Rows);
            // After confirmation the document is removed both from the list and from the API
            // store.
            Assert.DoesNotContain(ApiDocuments, d => (int)d["Id"] == 3);

            ViewModel.ShareCommand.Execute(Rows.First(d => d.Id == 6));
            Assert.Contains("Share: doc6.jpg", Console.ToString());
            Assert.Contains("F-6", Console.ToString());

            ViewModel.AddCommand.Execute(null);
            Assert.Equal("No camera available", Dialogs.Messages.Last());
        }
    }
}
