using System.IO;
using System.Linq;
using Acquisition.Views;
using Xamarin.Forms;
using Xunit;

namespace Acquisition.Tests
{
    public class SignInTests : AppTest
    {
        WebView WebView => Find<WebView>(App.MainPage, "WebViewCegidPassport");

        void Navigate(string url)
        {
            WebView.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url));
            WebView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, null, url, WebNavigationResult.Success));
        }

        [Fact]
        public void HostPrintsTheSignInPageThenTheMainPageOfTheStoredToken()
        {
            ApiData(documents: new[] { Doc(1, "purchases", 3, 1, total: 90, dueIn: 10) });
            Host.Program.Main();
            Assert.Equal(Resources.Resources.MDLoading, Console.ToString().Trim());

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
            Assert.Equal("https://api.test/account/logout", ((UrlWebViewSource)WebView.Source).Url);
            Assert.True(WebView.IsVisible);

            Navigate("https://api.test/account/login?username=ann%40test.org");
            Assert.Equal("ann@test.org", Settings.UserEmail);
            Navigate("https://api.test/mobile#t=tok-b/expires=3600");

            Assert.Same(Main, App.MainPage);
            Assert.True(Settings.IsLoggedIn);
            Assert.Equal("tok-b", Settings.AuthToken);
            Assert.Equal("Beta", Settings.Dossier);
            Assert.True(Settings.MultiDossier);
            Assert.Contains("Beta", Text(Main));

            Start();
            Assert.IsType<FlyoutPage>(App.MainPage);
        }

        [Fact]
        public void AnUnknownTokenLeadsBackToTheSignInPageSignedOut()
        {
            Start();
            Navigate("https://api.test/mobile#t=nobody/x");
            Assert.IsType<MultiDossierLoginPage>(App.MainPage);
            Assert.False(Settings.IsLoggedIn);
            Assert.Equal("", Settings.AuthToken);
        }
    }
}
