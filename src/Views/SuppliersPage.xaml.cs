/*
 * Code-behind for a supplier list page that takes its view model from the XAML binding context,
 * loads data on first appearance, pages in more rows as the list scrolls near its end, and pairs
 * handler setup and teardown with appearing and disappearing.
 */
namespace Acquisition.Views
{
    public partial class SuppliersPage : global::Xamarin.Forms.ContentPage
    {
        private SuppliersViewModel viewModel;

        public SuppliersPage()
        {
            InitializeComponent();
            // The binding context is set during InitializeComponent, so this cast must follow it.
            viewModel = (SuppliersViewModel)this.BindingContext;
            viewModel.Navigation = this.Navigation;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.viewModel = (SuppliersViewModel)this.BindingContext;
            // Loads only when the list is empty, so returning to the page keeps rows already
            // fetched.
            if (this.viewModel.Mgr.Data.Count == 0)
                this.viewModel.LoadItemsCommand.Execute(null);

            // Matched by RemoveHandlers in OnDisappearing.
            this.viewModel.AddHandlers();
        }

        void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clears the selection so no row stays highlighted.
            ItemsListView.SelectedItem = null;
        }

        protected void OnItemAppearing(
            object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            var items = viewModel.Mgr.Data;
            if (viewModel.IsBusy || items.Count < 4)
                return;

            // With 20 rows, the row at index 16 appearing triggers the next page.
            if (e.Item == items[items.Count - 4])
                viewModel.LoadMoreItemsCommand.Execute(null);

            SearchBar.Unfocus();
        }

        private void OnSearchTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Only clearing the text runs the search.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                this.viewModel.SearchCommand.Execute(null);
                SearchBar.Unfocus();
            }
        }

        async void AddSupplier_OnClicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SupplierPage(new Acquisition.ViewModels.SupplierViewModel(null)));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            this.viewModel.RemoveHandlers();
        }

        void OnTapGestureRecognizerTapped(object sender, System.EventArgs args)
        {
            Xamarin.Forms.Image img = (Xamarin.Forms.Image)sender;
        }
    }
}
