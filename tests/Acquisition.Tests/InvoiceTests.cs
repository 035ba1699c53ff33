/*
 * Tests of the invoice page. Each test opens file A's single processed purchase document from the
 * purchases list. The tests check what the page shows, and that picking a supplier leaves and
 * returns without a question. They also check that leaving asks to save only after an edit, saving
 * on yes and restoring the document on no. Leave imitates the back button: it pops the detail page
 * and sends Disappearing, as the platform would.
 */
using System;
using System.Linq;
using Acquisition.Controls;
using Acquisition.Views;
using Xamarin.Forms;
using Xunit;

namespace Acquisition.Tests
{
    public class InvoiceTests : AppTest
    {
        /// <summary>
        /// The purchases list's view model, kept so tests can check that a save or an undo shows in
        /// the list.
        /// </summary>
        InvoicesViewModel list;
        InvoicePage page;
        InvoiceViewModel ViewModel => (InvoiceViewModel)page.BindingContext;

        void OpenInvoice()
        {
            // Status 3 means processed, so the document carries today's invoice date. Northwind
            // exists only to be picked.
            ApiData(new[] { Supplier(1, "Office Depot"), Supplier(2, "Northwind") }, new[] { Doc(1, "purchases", 3, 0, Supplier(1, "Office Depot"), 120, "F-1") });
            Start("tok-a");
            Menu.PurchasesInvoicesCommand.Execute(null);
            var listPage = Shown<InvoicesPage>();
            list = (InvoicesViewModel)listPage.BindingContext;
            // Tapping row 0 opens the page of the list's first document.
            Find<ListView>(listPage, "ItemsListView").NotifyRowTapped(0, 0, null);
            page = Shown<InvoicePage>();
        }

        void Leave()
        {
            Detail.PopAsync();
            page.SendDisappearing();
        }

        [Fact]
        public void ShowsTheDocument()
        {
            OpenInvoice();
            var text = Text(page);
            Assert.Contains("Office Depot", text);
            Assert.Contains("F-1", text);
            Assert.Contains(120m.ToString("N2") + " EUR", text);
            // daysAgo 0 in Doc makes the invoice date today.
            Assert.Equal(DateTime.Today, All<NullableDatePicker>(page).Single().NullableDate);
            Assert.Equal("EUR", Find<Picker>(page, "Currencies").SelectedItem);
            var vats = Find<ListView>(page, "VatsListView");
            Assert.Single(vats.ItemsSource.Cast<object>());
            Assert.Equal(39, vats.HeightRequest);
        }

        [Fact]
        public void EditsChooseTheSupplierWithoutQuestionThenSaveOnLeaving()
        {
            OpenInvoice();
            All<Entry>(page).Single().Text = "F-99";
            Find<Picker>(page, "Currencies").SelectedItem = "USD";
            All<NullableDatePicker>(page).Single().Date = new DateTime(2020, 5, 4);
            var supplierLabel = All<Label>(page).First(l => l.Text == "Office Depot");
            ((TapGestureRecognizer)supplierLabel.GestureRecognizers[0]).SendTapped(supplierLabel);
            // Disappearing is sent by hand, as the platform would on the push. No question may be
            // asked when leaving only to choose a supplier.
            page.SendDisappearing();
            Assert.Empty(Dialogs.Messages);

            var suppliers = Shown<SuppliersPage>();
            var suppliersList = Find<ListView>(suppliers, "ItemsListView");
            // The row is found by name, since the list's order comes from the app.
            suppliersList.NotifyRowTapped(suppliersList.ItemsSource.Cast<Ixriren.Api.CashManager.Suppliers.Models.Supplier>().ToList().FindIndex(s => s.Name == "Northwind"), null);
            // Picking a supplier goes back to the same invoice page instead of opening anything
            // new.
            Assert.Same(page, Detail.CurrentPage);
            page.SendAppearing();
            Assert.Equal("Northwind", ViewModel.Item.Supplier.Name);
            // The flag is cleared on return, so the next real leave asks about saving.
            Assert.False(ViewModel.IsLeavingForSelection);

            Dialogs.Answer = true;
            Leave();
            Assert.Equal(Resources.Resources.InvoicePageConfirmSave, Dialogs.Messages.Single());
            // The API file must hold every edit, compared together as one tuple.
            var saved = ApiDocuments.Single();
            Assert.Equal(("F-99", "USD", "Northwind", new DateTime(2020, 5, 4)),
                ((string)saved["InvoiceNumber"], (string)saved["Currency"], (string)saved["Supplier"]["Name"], (DateTime)saved["InvoiceDate"]));
            // The list's first item of its first group shows the new number.
            Assert.Equal("F-99", list.GroupedItems[0][0].InvoiceNumber);
        }

        [Fact]
        public void LeavingAsksOnlyAfterChangesAndNoPutsTheDocumentBack()
        {
            OpenInvoice();
            Leave();
            Assert.Empty(Dialogs.Messages);

            // Pushing the page again and sending Appearing reopens it as a user would.
            Detail.PushAsync(page);
            page.SendAppearing();
            All<Entry>(page).Single().Text = "F-99";
            Leave();
            Assert.Single(Dialogs.Messages);
            // Declining puts F-1 back in the view model, the API file and the list.
            Assert.Equal("F-1", ViewModel.Item.InvoiceNumber);
            Assert.Equal("F-1", (string)ApiDocuments.Single()["InvoiceNumber"]);
            Assert.Equal("F-1", list.GroupedItems[0][0].InvoiceNumber);
        }
    }
}
