/*
 * Drives the flyout menu. Each screen entry replaces the detail page with a new navigation page
 * and closes the flyout, while camera, import, help and sign-out start their own flows. Dossier
 * and IsVisible read Settings on every get, so they show what AccountManager stored, but they
 * raise no change notice themselves.
 */
using System.Windows.Input;
using Acquisition.Modules.Documents;
using Acquisition.Views;
using Acr.UserDialogs;
using Cegid.Common.Singleton;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Acquisition
{
    public class MenuViewModel : BaseViewModel
    {
        public MenuViewModel()
        {
            // Each tap builds a new page. The document lists still keep their data, because it
            // lives in their managers.
            DashboardCommand = new Command(() => Show(new HomePage()));
            PurchasesInvoicesCommand = new Command(ShowPurchases);
            SalesInvoicesCommand = new Command(ShowSales);
            MyAccountCommand = new Command(() => Show(new MyAccountPage()));
            SuppliersCommand = new Command(() => Show(new SuppliersPage()));
            CameraCommand = new Command(App.CapturePhoto);
            ImportCommand = new Command(App.ImportPhoto);
            UploadsCommand = new Command(ShowUploads);
            // The help address is the API base address followed by "help".
            HelpCommand = new Command(async () => await Browser.OpenAsync(ApplicationParameters.BaseCashManagerApiUrl + "help"));
            MultiDossierCommand = new Command(() => Show(new MultiDossierListPage()));
            SignOutCommand = new Command(SignOut);
        }

        public ICommand DashboardCommand { get; }
        public ICommand PurchasesInvoicesCommand { get; }
        public ICommand SalesInvoicesCommand { get; }
        public ICommand MyAccountCommand { get; }
        public ICommand SuppliersCommand { get; }
        public ICommand CameraCommand { get; }
        public ICommand ImportCommand { get; }
        public ICommand UploadsCommand { get; }
        public ICommand HelpCommand { get; }
        public ICommand MultiDossierCommand { get; }
        public ICommand SignOutCommand { get; }

        /// <summary>The current company file's name.</summary>
        public string Dossier => Settings.Dossier;

        /// <summary>The company-file entry shows only when the user has several files.</summary>
        public bool IsVisible => Settings.MultiDossier;

        /// <summary>
        /// Static, so the purchase list can be opened without the menu model; each list gets the
        /// shared manager for its document type.
        /// </summary>
        public static void ShowPurchases() => Show(new InvoicesPage(PurchasesDocumentManager.Instance));

        public static void ShowSales() => Show(new InvoicesPage(SalesDocumentManager.Instance));

        public static void ShowUploads() => Show(new UploadsPage());

        /// <summary>Makes the page the flyout's detail and closes the menu.</summary>
        static void Show(Page page)
        {
            // A new navigation page drops the previous detail's back stack.
            App.MasterDetailPage.Detail = new NavigationPage(page);
            App.MasterDetailPage.IsPresented = false;
        }

        async void SignOut()
        {
            // Signs out only after the user confirms; GoToLoginPage clears the token and the
            // loaded lists.
            if (await UserDialogs.Instance.ConfirmAsync(Resources.Resources.LogoutConfirm, null, Resources.Resources.Yes, Resources.Resources.No))
                App.GoToLoginPage();
        }
    }
}
