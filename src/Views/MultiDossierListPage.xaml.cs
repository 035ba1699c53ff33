/*
 * Shows a searchable, paged list whose state lives in a MultiDossierViewModel read from
 * BindingContext after InitializeComponent. Appearing loads data only if none is held and attaches
 * view model handlers, which disappearing detaches. Scrolling near the list's end requests more
 * items, and clearing the search box reruns the search.
 */
using Acquisition.ViewModels;

using Cegid.Api.CashManager.MultiDossier.Models;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Acquisition.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiDossierListPage : ContentPage
    {
        MultiDossierViewModel viewModel;

        public MultiDossierListPage()
        {
            InitializeComponent();

            viewModel = (MultiDossierViewModel)BindingContext;
            viewModel.Navigation = this.Navigation;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel = (MultiDossierViewModel)BindingContext;
            // Loading only when empty keeps already fetched items when the page reappears.
            if (viewModel.Mgr.Data.Count == 0)
            {
                viewModel.LoadItemsCommand.Execute(null);
            }
            viewModel.AddHandlers();
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same row be selected again.
            ItemsListView.SelectedItem = null;
        }

        protected void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = viewModel.Mgr.Data;
            // Fewer than four items would make the index below negative; IsBusy prevents
            // overlapping loads.
            if (viewModel.IsBusy || items.Count < 4)
                return;

            // With 20 items, the item at index 16 appearing triggers the next load.
            if (e.Item == items[items.Count - 4])
            {
                viewModel.LoadMoreItemsCommand.Execute(null);
            }

            SearchBar.Unfocus();
        }

        void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                viewModel.SearchCommand.Execute(null);
                SearchBar.Unfocus();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.RemoveHandlers();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the page is not popped.
            return true;
        }
    }
}
