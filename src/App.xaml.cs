/*
 * Chooses the first screen at start-up and switches the sign-in state. A stored sign-in restores
 * the API token, opens the flyout main page and resumes queued photo uploads; otherwise the
 * sign-in page opens. SetCurrentUserAccountToken and GoToLoginPage both empty the four shared list
 * managers, so lists loaded under one token are not kept under the next. The photo methods push a
 * preview onto the detail page's navigation stack, so they need GoToMainPage to have run first,
 * because MasterDetailPage is null until then.
 */
using Acquisition.Helpers;
using Acquisition.Modules.Documents;
using Acquisition.Modules.Dossiers;
using Acquisition.Modules.Suppliers;
using Acquisition.ViewModels;
using Acquisition.Views;
using Acr.UserDialogs;
using Cegid.Api.CashManager;
using Cegid.Api.CashManager.Authentication.Models;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Acquisition
{
    public partial class App : Application
    {
        /// <summary>The main page: the menu as flyout, the current screen as detail.</summary>
        public static FlyoutPage MasterDetailPage { get; private set; }

        public App()
        {
            InitializeComponent();
        }

        protected override void OnStart()
        {
            if (Settings.IsLoggedIn)
            {
                // Settings keep only the access token string, so the restored AuthToken carries
                // just that field.
                SetCurrentUserAccountToken(new AuthToken { access_token = Settings.AuthToken });
                GoToMainPage();
                // Resumes queued uploads only on the signed-in path, after the API client has been
                // given the token.
                PhotoManagerHelper.RestartUploadingQueued();
            }
            else
            {
                GoToLoginPage();
            }
        }

        public static void GoToMainPage()
        {
            // Closes any loading dialog still showing before the whole page tree is replaced.
            UserDialogs.Instance.HideLoading();
            // A new flyout page is built on each call and replaces the static reference that
            // ShowImagePreview and MenuViewModel navigate through.
            MasterDetailPage = new FlyoutPage
            {
                Flyout = new MenuPage(),
                Detail = new NavigationPage(new HomePage()),
            };
            Current.MainPage = MasterDetailPage;
        }

        /// <summary>Signs out: the sign-in settings and the loaded lists go, and the sign-in page opens.</summary>
        public static void GoToLoginPage()
        {
            UserDialogs.Instance.HideLoading();
            // Clearing IsLoggedIn makes the next OnStart open the sign-in page instead of
            // restoring a token.
            Settings.IsLoggedIn = false;
            Settings.AuthToken = "";
            ClearLoadedLists();
            Current.MainPage = new MultiDossierLoginPage(null);
        }

        /// <summary>The token opens its company file: lists loaded from another file are dropped.</summary>
        public static void SetCurrentUserAccountToken(AuthToken token)
        {
            // The API client gets the token first, then Settings store it for the next start.
            CashManagerApi.Instance.Token = token;
            Settings.AuthToken = token.access_token;
            Settings.IsLoggedIn = true;
            ClearLoadedLists();
        }

        static void ClearLoadedLists()
        {
            SuppliersManager.Instance.Data.Clear();
            PurchasesDocumentManager.Instance.Data.Clear();
            SalesDocumentManager.Instance.Data.Clear();
            DossiersManager.Instance.Data.Clear();
        }

        /// <summary>
        /// Being async void, any failure after the await is not returned to the caller; a null file
        /// shows nothing.
        /// </summary>
        public static async void CapturePhoto()
        {
            var file = await PhotoManagerHelper.TakePhoto();
            if (file != null)
                ShowImagePreview(file);
        }

        public static async void ImportPhoto()
        {
            var file = await PhotoManagerHelper.PickPhoto();
            if (file != null)
                ShowImagePreview(file);
        }

        public static async void ShowImagePreview(MediaFile file)
        {
            // Depends on MasterDetailPage, which is null before GoToMainPage has run.
            await MasterDetailPage.Detail.Navigation.PushAsync(new ImagePreviewPage(new ImagePreviewViewModel(file)));
        }
    }
}
