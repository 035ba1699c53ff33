/*
 * Checks the flyout menu: each command shows its page and closes the flyout, and the dashboard's
 * totals and charts are computed from seeded documents. It also checks that a company file with no
 * documents gives an all-zero dashboard, and that the title opens the info popup.
 */
using System;
using System.Linq;
using Acquisition.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Acquisition.Tests
{
    public class MenuTests : AppTest
    {
        [Fact]
        public void EachEntryOpensItsScreenAndClosesTheMenu()
        {
            Start("tok-a");
            Assert.Equal("Alpha", Menu.Dossier);
            var entries = new (System.Windows.Input.ICommand, Type)[]
            {
                (Menu.PurchasesInvoicesCommand, typeof(InvoicesPage)), (Menu.SalesInvoicesCommand, typeof(InvoicesPage)),
                (Menu.MyAccountCommand, typeof(MyAccountPage)), (Menu.SuppliersCommand, typeof(SuppliersPage)),
                (Menu.UploadsCommand, typeof(UploadsPage)), (Menu.MultiDossierCommand, typeof(MultiDossierListPage)),
                (Menu.DashboardCommand, typeof(HomePage)),
            };
            foreach (var (command, page) in entries)
            {
                // Opening the flyout before each command proves that the command itself closes it.
                Main.IsPresented = true;
                command.Execute(null);
                Assert.IsType(page, Detail.CurrentPage);
                Assert.False(Main.IsPresented);
            }

            Menu.HelpCommand.Execute(null);
            // Help opens a browser, which the test host records on the console.
            Assert.Contains("Browser: https://api.test/help", Console.ToString());
        }

        [Fact]
        public void DashboardShowsTheTotalsOfTheDocuments()
        {
            // Documents are dated 35 days back, or today within the year's first 40 days, so they
            // stay inside the current year's monthly charts.
            var thisYear = DateTime.Today.DayOfYear > 40 ? 35 : 0;
            ApiData(documents: new[]
            {
                Doc(1, "purchases", 3, thisYear, total: 100, dueIn: 5), Doc(2, "purchases", 4, thisYear, total: 50, dueIn: 45),
                Doc(3, "sales", 3, thisYear, total: 30, dueIn: 75), Doc(4, "sales", 0, 0), Doc(5, "sales", -1, 0),
            });
            Start("tok-a");
            var home = (HomeViewModel)Shown<HomePage>().BindingContext;

            Assert.Equal("Alpha", home.DossierName);
            // The five documents are expected to split 3, 1 and 1 across the pie's entries.
            Assert.Equal(new float[] { 3, 1, 1 }, home.SummaryPie.Entries.Select(e => e.Value));
            // Supplier dues are bucketed by delay: 100 due in 5 days goes to the 30-day total, 50
            // due in 45 days to the 60-day total, and nothing to the 90-day total.
            Assert.Equal((100m, 50m, 0m), (home.SupplierDueSubTotal.Total30, home.SupplierDueSubTotal.Total60, home.SupplierDueSubTotal.Total90));
            // The one sale with a total, 30 due in 75 days, lands in the third client-due bucket.
            Assert.Equal(new float[] { 0, 0, 30 }, home.ClientDues.Entries.Select(e => e.Value));
            // Zero-based month of the documents' date; both purchases, 100 + 50, fall in that
            // month's entry.
            var month = DateTime.Today.AddDays(-thisYear).Month - 1;
            Assert.Equal(150, home.MonthlyPurchases.Entries.ElementAt(month).Value);
            Assert.Equal(30, home.MonthlySales.Entries.Sum(e => e.Value));
            // The 60-day supplier total appears in the page text formatted with N2.
            Assert.Contains(50m.ToString("N2"), Text(Detail.CurrentPage));
        }

        [Fact]
        public void AnEmptyFileHasAZeroDashboard()
        {
            Start("tok-c");
            var home = (HomeViewModel)Detail.CurrentPage.BindingContext;
            // No documents are seeded for tok-c, and every entry of every chart must be zero.
            Assert.All(new[] { home.SummaryPie, home.SupplierDues, home.ClientDues, home.MonthlyPurchases, home.MonthlySales }.SelectMany(c => c.Entries), e => Assert.Equal(0, e.Value));
            Assert.Equal(0, home.ClientDueSubTotal.Total30);
        }

        [Fact]
        public void TheTitleOpensTheInfoPopup()
        {
            Start("tok-a");
            var title = All<Label>(Main.Flyout).First(l => l.Text == Resources.Resources.AppTitle);
            ((TapGestureRecognizer)title.GestureRecognizers[0]).SendTapped(title);
            var popup = Assert.IsType<InfoPopupPage>(PopupNavigation.Instance.PopupStack.Last());
            Assert.Contains("© Ixriren " + DateTime.Now.Year, Text(popup));
            Assert.Contains("v" + Xamarin.Essentials.AppInfo.VersionString, Text(popup));

            // Formation opens the training page in a browser, recorded on the console, and OK
            // removes the popup from the stack.
            var buttons = All<Button>(popup).ToList();
            buttons.First(b => b.Text == Resources.Resources.Formation).SendClicked();
            Assert.Contains("Browser: https://api.test/training", Console.ToString());
            buttons.First(b => b.Text == Resources.Resources.OK).SendClicked();
            Assert.DoesNotContain(popup, PopupNavigation.Instance.PopupStack);
        }
    }
}
