/*
 * Covers sign-in through the web view and the company file screens. Navigate hands URLs to a login
 * page as if its web view had loaded them. The token is read from the fragment after t= up to the
 * slash, and Settings records the email, token, company file and sign-in state. Host.Program.Main
 * prints the text of whichever page the stored settings lead to.
 */
using System.IO;
using System.Linq;
using Acquisition.Views;
using Xamarin.Forms;
using Xunit;

namespace Acquisition.Tests
{
    public class SignInTests : AppTest
    {
        /// <summary>
        /// The sign-in web view is looked up by name on whatever page is the application's main
        /// page.
        /// </summary>
        WebView WebView => Find<WebView>(App.MainPage, "WebViewCegidPassport");

        [Fact]
        public void HostPrintsTheSignInPageThenTheMainPageOfTheStoredToken()
        {
            ApiData(documents: new[] { Doc(1, "purchases", 3, 1, total: 90, dueIn: 10) });
            Host.Program.Main();
            // With no stored settings, the host prints only the loading text.
            Assert.Equal(Resources.Resources.MDLoading, Console.ToString().Trim());

            // A stored signed-in token makes the next host run print the dashboard, including the
            // 90 total and one processed document.
            File.WriteAllText(Path.Combine(Folder, "app", "settings.json"), "{\"IsLoggedIn\": true, \"AuthToken\": \"tok-a\"}");
            Host.Program.Main();
            var lines = Console.ToString().Split('\n').Select(l => l.Trim()).ToList();
            Assert.Contains(Resources.Resources.MenuPageLogout, lines);
            Assert.Contains(Resources.Resources.SupplierPaymentDues, lines);
            Assert.Contains(90m.ToString("N2"), lines);
            Assert.Contains(Resources.Resources.Processed + ": 1", lines);
        }

        [Fact]
        public void SignInKeepsTheEmailAndTokenAndOpensTheMainPageThenAndAtTheNextStart()
        {
            Start();
            var login = Assert.IsType<MultiDossierLoginPage>(App.MainPage);
            // Before sign-in the web view is visible and points at the test API's logout page.
            Assert.Equal("https://api.test/account/logout", ((UrlWebViewSource)WebView.Source).Url);
            Assert.True(WebView.IsVisible);

            Navigate(App.MainPage, "https://api.test/account/login?username=ann%40test.org");
            // The username query value is stored URL-decoded as the user email.
            Assert.Equal("ann@test.org", Settings.UserEmail);
            // The test API maps tok-b to the Beta file, so signing in also stores Beta and sets
            // MultiDossier.
            Navigate(App.MainPage, "https://api.test/mobile#t=tok-b/expires=3600");

            Assert.Same(Main, App.MainPage);
            Assert.True(Settings.IsLoggedIn);
            Assert.Equal("tok-b", Settings.AuthToken);
            Assert.Equal("Beta", Settings.Dossier);
            Assert.True(Settings.MultiDossier);
            Assert.Contains("Beta", Text(Main));

            // A second start with the saved token skips the login page.
            Start();
            Assert.IsType<FlyoutPage>(App.MainPage);
        }

        [Fact]
        public void AnUnknownTokenLeadsBackToTheSignInPageSignedOut()
        {
            Start();
            // The API does not know nobody, so the app signs out, clears the token and stays on
            // the login page.
            Navigate(App.MainPage, "https://api.test/mobile#t=nobody/x");
            Assert.IsType<MultiDossierLoginPage>(App.MainPage);
            Assert.False(Settings.IsLoggedIn);
            Assert.Equal("", Settings.AuthToken);
        }
    }
}

namespace Acquisition.Tests
{
    public class CompanyFileTests : AppTest
    {
        [Fact]
        public void ChoosingAnotherCompanyFileOpensItsMainPage()
        {
            Start("tok-a");
            Menu.MultiDossierCommand.Execute(null);
            var list = Shown<MultiDossierListPage>();
            var listView = Find<ListView>(list, "ItemsListView");
            // Each row shows the file name followed by its identifier in brackets.
            Assert.Equal(new[] { "Alpha (A)", "Beta (B)" }, listView.ItemsSource.Cast<Cegid.Api.CashManager.MultiDossier.Models.MultiDossiers>().Select(d => d.NameEwsIdent));

            // The search ignores case: bet matches only Beta.
            list.FindByName<SearchBar>("SearchBar").Text = "bet";
            list.FindByName<SearchBar>("SearchBar").OnSearchButtonPressed();
            Assert.Single(listView.ItemsSource.Cast<object>());
            list.FindByName<SearchBar>("SearchBar").Text = "";
            Assert.Equal(2, listView.ItemsSource.Cast<object>().Count());

            listView.NotifyRowTapped(1, null);
            // Tapping Beta opens a hidden login page in the detail area, aimed at the redirect for
            // B, and clears the token until the new one arrives.
            var login = Assert.IsType<MultiDossierLoginPage>(Detail.CurrentPage);
            var webView = Find<WebView>(login, "WebViewCegidPassport");
            Assert.False(webView.IsVisible);
            Assert.Equal("https://api.test/mobileredirect?p=B", ((UrlWebViewSource)webView.Source).Url);
            Assert.Equal("", Settings.AuthToken);

            Navigate(login, "https://api.test/m#t=tok-b/1");
            Assert.Same(Main, App.MainPage);
            Assert.Equal("Beta", Menu.Dossier);
            Assert.Equal("Beta", ((HomeViewModel)Detail.CurrentPage.BindingContext).DossierName);
        }

        [Fact]
        public void WithASingleFileTheEntryIsHiddenAndTheTapDoesNothing()
        {
            Start("tok-c");
            // tok-c has only the Gamma file, so the menu entry is hidden and tapping the file name
            // keeps the dashboard.
            Assert.False(Menu.IsVisible);
            var menu = (MenuPage)Main.Flyout;
            var dossierLabel = All<Label>(menu).First(l => l.Text == "Gamma");
            ((TapGestureRecognizer)dossierLabel.GestureRecognizers[0]).SendTapped(dossierLabel);
            Assert.IsType<HomePage>(Detail.CurrentPage);
        }

        [Fact]
        public void SignOutAsksThenSignsOutAndClearsTheLists()
        {
            Start("tok-a");
            Menu.SuppliersCommand.Execute(null);
            // Opening suppliers first fills SuppliersManager, so sign-out can be seen emptying it.
            Shown<SuppliersPage>();
            Dialogs.Answer = false;
            // A declined confirmation leaves the session and the main page as they were.
            Menu.SignOutCommand.Execute(null);
            Assert.Same(Main, App.MainPage);
            Assert.True(Settings.IsLoggedIn);

            Dialogs.Answer = true;
            Menu.SignOutCommand.Execute(null);
            Assert.IsType<MultiDossierLoginPage>(App.MainPage);
            Assert.False(Settings.IsLoggedIn);
            Assert.Equal("", Settings.AuthToken);
            Assert.Empty(Modules.Suppliers.SuppliersManager.Instance.Data);
        }
    }
}
