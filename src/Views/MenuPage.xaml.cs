/*
 * Side-menu page whose tap handlers act on the app's shared master-detail page: one shows an info
 * popup, the other swaps the detail view to the multi-dossier list.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace Acquisition.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public MenuPage()
        {
            InitializeComponent();
        }

        [Obsolete]
        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new InfoPopupPage());
            App.MasterDetailPage.IsPresented = false;
        }
        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            // When the MultiDossier setting is off, this tap does nothing and the menu stays open.
            if (Settings.MultiDossier)
            {
                // A new NavigationPage replaces the detail, so its navigation stack starts empty.
                App.MasterDetailPage.Detail = new NavigationPage(new MultiDossierListPage());
                App.MasterDetailPage.IsPresented = false;
            }
        }
    }
}
