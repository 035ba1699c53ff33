/*
 * Hosts a web view that either logs the user out or redirects to a dossier, depending on
 * Settings.IsLoggedIn. As the view navigates, each URL is scanned: a "#t=" fragment supplies a
 * token saved to Settings.AuthToken, and a "username=" query supplies an email saved to
 * Settings.UserEmail. After each completed navigation, a stored non-empty token is set as the
 * current account token, the account is loaded, and the app goes to the main page or back to
 * login. The handlers pass state to each other only through Settings.
 */
using System;
using Acquisition.Modules.Account;
using Cegid.Api.CashManager.MultiDossier.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Acquisition.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiDossierLoginPage : ContentPage
    {
        /// <summary>
        /// Starts empty and takes the saved email when one exists.
        /// </summary>
        public string login_hint { get; set; }

        [Obsolete]
        public MultiDossierLoginPage(MultiDossiers multiDossiers)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            login_hint = string.Empty;
            if (!string.IsNullOrEmpty(Settings.UserEmail))
            {
                login_hint = Settings.UserEmail;
            }
            string uri = Cegid.Common.Singleton.ApplicationParameters.BaseCashManagerApiUrl;
            if (!Settings.IsLoggedIn)
            {
                // When not logged in, the logout address is loaded and the web view is shown so
                // the user can sign in.
                uri += "account/logout";
                WebViewCegidPassport.IsVisible = true;
            }
            else
            {
                // When logged in, the dossier code is passed as the p query parameter.
                uri += "mobileredirect?p=" + multiDossiers.Code;
            }
            WebViewCegidPassport.Source = uri;
            WebViewCegidPassport.Navigated += WebViewOnNavigated;
            CompanyLoading.Text = Acquisition.Resources.Resources.MDLoading;
            CompanyLoadingName.Text = Settings.Dossier;
        }

        [Obsolete]
        private async void WebViewOnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Runs after every completed navigation, but does nothing until ExtractTokenFromUrl
            // has stored a token.
            if (Settings.AuthToken != "")
            {
                var authToken = new Cegid.Api.CashManager.Authentication.Models.AuthToken { access_token = Settings.AuthToken };
                try
                {
                    App.SetCurrentUserAccountToken(authToken);
                }
                finally
                {
                    // This runs in a finally block, so the page still hides the view and routes
                    // even if setting the token throws.
                    WebViewCegidPassport.IsVisible = false;
                    if (await LoadAccount())
                    {
                        App.GoToMainPage();
                    }
					else
                    {
                        App.GoToLoginPage();
                    }
                }
            }
        }
        public async System.Threading.Tasks.Task<bool> LoadAccount()
        {

            bool valid = true;
            var loadCashManagerUserAccountResult = await AccountManager.Instance.LoadCashManagerUserAccount();
            // Any error from loading the account makes the result false.
            if (loadCashManagerUserAccountResult.HaveError)
            {
                valid = false;
            }
            return valid;

        }

        string ExtractTokenFromUrl(string url)
        {
            if (url.Contains("#t="))
            {
                var urlSplit = url.Split('#');
                // For ".../#t=abc/x", the fragment "t=abc/x" splits on '=' and '/' into
                // ["t","abc","x"], so the token is "abc".
                var tSplit = urlSplit[1].Split(new[] { '=', '/' });
                Settings.AuthToken = tSplit[1];
                return tSplit[1];
            }
            if (url.Contains("username="))
            {
				Uri myUri = new Uri(url);
				// The username is stored, but an empty string is still returned, so the caller
				// keeps the view visible.
				Settings.UserEmail = System.Web.HttpUtility.ParseQueryString(myUri.Query).Get("username");
            }
            return string.Empty;
        }

        void WebViewCegidPassport_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            // Once a token is found, the view is hidden and the loading dialog is skipped.
            if (ExtractTokenFromUrl(e.Url) != "") {
                WebViewCegidPassport.IsVisible = false;
                return;
            }
            if (e.Url.Contains("username="))
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading(Acquisition.Resources.Resources.InitialEmail, Acr.UserDialogs.MaskType.Black);
            WebViewCegidPassport.IsVisible = true;
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the user cannot leave this page
            // that way.
            return true;
        }
    }
}
