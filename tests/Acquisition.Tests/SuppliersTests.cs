/*
 * Drives the supplier list against 25 seeded suppliers named Partner 01 to Partner 25, each with
 * type i % 4. It covers paging, search, the type filter, delete with confirmation and with API
 * refusal, editing a row and adding one. OpenSuppliers seeds, signs in and opens the screen,
 * keeping it in page for the helper properties.
 */
using System.Linq;
using Acquisition.Views;
using Ixriren.Api.CashManager.Suppliers.Models;
using Xamarin.Forms;
using Xunit;

namespace Acquisition.Tests
{
    public class SuppliersTests : AppTest
    {
        SuppliersPage page;
        SuppliersViewModel ViewModel => (SuppliersViewModel)page.BindingContext;
        ListView List => Find<ListView>(page, "ItemsListView");
        string[] Names => ViewModel.Items.Select(s => s.Name).ToArray();

        void OpenSuppliers()
        {
            ApiData(Enumerable.Range(1, 25).Select(i => Supplier(i, $"Partner {i:00}", i % 4)));
            Start("tok-a");
            Menu.SuppliersCommand.Execute(null);
            page = Shown<SuppliersPage>();
        }

        [Fact]
        public void ListsPagesSearchesAndFiltersByType()
        {
            OpenSuppliers();
            Assert.Equal(20, Names.Length);
            var data = ViewModel.Mgr.Data;
            // A cell among the last four loaded items loads the next page, which brings in all 25.
            List.SendCellAppearing(new TextCell { BindingContext = data[data.Count - 4] });
            Assert.Equal(25, Names.Length);

            var search = Find<SearchBar>(page, "SearchBar");
            search.Text = "partner 1";
            search.OnSearchButtonPressed();
            // Matches Partner 10 to 19; because of the two-digit format, no name is plain Partner
            // 1.
            Assert.Equal(10, Names.Length);
            search.Text = "";
            Assert.Equal(20, Names.Length);

            var types = Find<Picker>(page, "typeFilterPicker");
            types.SelectedIndex = 2;
            Assert.All(ViewModel.Items, s => Assert.Equal(1, s.Type));
            // Index 2 filters on type 1, which i % 4 gives ids 1, 5, 9, 13, 17, 21 and 25: seven
            // suppliers.
            Assert.Equal(7, Names.Length);
            types.SelectedIndex = 0;
            // Index 0 stores -1 as the type filter value, and the list returns to its first page
            // of 20.
            Assert.Equal("-1", ViewModel.Mgr.DataFilter.Filters.Single(f => f.property == "type").value);
            Assert.Equal(20, Names.Length);
        }

        [Fact]
        public void DeleteAsksAndKeepsWhatTheApiRefuses()
        {
            OpenSuppliers();
            var first = ViewModel.Items[0];
            ViewModel.DeleteCommand.Execute(first);
            Assert.Contains(first, ViewModel.Items);

            Dialogs.Answer = true;
            ViewModel.DeleteCommand.Execute(first);
            Assert.DoesNotContain(first, ViewModel.Items);
            Assert.Equal(Resources.Resources.SupplierPageDeleted, Dialogs.Messages.Last());
            // The supplier is also gone from the API store, leaving 24.
            Assert.Equal(24, ApiSuppliers.Count);

            // Id 99 exists only in the local list, so the API refuses the delete, an error is
            // shown and the row stays.
            var unknown = new Supplier { Id = 99, Name = "Ghost" };
            ViewModel.Items.Add(unknown);
            ViewModel.DeleteCommand.Execute(unknown);
            Assert.Equal(Resources.Resources.SupplierPageErrorDelete, Dialogs.Messages.Last());
            Assert.Contains(unknown, ViewModel.Items);
        }

        [Fact]
        public void RowsOpenForEditingAndPlusAddsOne()
        {
            OpenSuppliers();
            // Row 2 is the third supplier, Partner 03, with id 3.
            List.NotifyRowTapped(2, null);
            var supplierPage = Assert.IsType<SupplierPage>(Detail.CurrentPage);
            Assert.Equal("Partner 03", All<Entry>(supplierPage).Single().Text);
            All<Entry>(supplierPage).Single().Text = "Renamed";
            All<Picker>(supplierPage).Single().SelectedIndex = 2;
            All<Button>(supplierPage).Single().SendClicked();

            Assert.Same(page, Detail.CurrentPage);
            // Picker index 2 saves type 2; the edited row keeps its place and the API record
            // changes too.
            Assert.Equal(("Renamed", 2), (ViewModel.Items[2].Name, ViewModel.Items[2].Type));
            Assert.Equal("Renamed", (string)ApiSuppliers.Single(s => (int)s["Id"] == 3)["Name"]);

            ((IMenuItemController)page.ToolbarItems[0]).Activate();
            var newPage = Assert.IsType<SupplierPage>(Detail.CurrentPage);
            All<Entry>(newPage).Single().Text = "Another";
            All<Button>(newPage).Single().SendClicked();
            // The new supplier gets the next id after the 25 seeded ones.
            Assert.Equal(26, (int)ApiSuppliers.Single(s => (string)s["Name"] == "Another")["Id"]);
            // Reloading brings the added name into the list.
            ViewModel.LoadItemsCommand.Execute(null);
            Assert.Contains("Another", Names);
        }
    }
}
