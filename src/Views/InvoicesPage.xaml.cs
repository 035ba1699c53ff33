using System;

using Acquisition.Modules.Documents;

using Cegid.Api.CashManager.Documents.Models;

using Xamarin.Forms;
using AppResources = Acquisition.Resources.Resources;
using Acr.UserDialogs;

namespace Acquisition.Views
{
    /// <summary>
    /// Document list. Supports <seealso cref="PurchasesDocumentManager"/>, <seealso cref="SalesDocumentManager"/>.
    /// </summary>
    public partial class InvoicesPage : ContentPage
    {
        InvoicesViewModel viewModel;

        public InvoicesPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new InvoicesViewModel(PurchasesDocumentManager.Instance);
        }

        /// <summary>
        /// Use another manager
        /// </summary>
        /// <param name="mgr"></param>
        public InvoicesPage(Modules.Documents.DocumentsManager mgr)
        {
            InitializeComponent();

            BindingContext = viewModel = new InvoicesViewModel(mgr);
        }

        void OnItemTapped(object sender, ItemTappedEventArgs args)
        {
            var item = args.Item as Document;
            if (item == null)
                return;

            // Manually deselect the item to remove grey background of selected item
            // Selection is used in order to enable on item tap feature
            ItemsListView.SelectedItem = null;


            // A status of -1 marks a failed recognition. The alert shows the original name and
            // import date instead of opening the document.
            if (item.DocStatus == -1)
            {
                var message = AppResources.OCRFailed + Environment.NewLine + "__________________" + Environment.NewLine;
                message += Environment.NewLine + AppResources.OriginalName + ": " + item.OriginalName;
                message += Environment.NewLine + Environment.NewLine + AppResources.DateOfImport + ": " + item.ImportDate;

                UserDialogs.Instance.Alert(message);
                return;
            }
            // Any other status up to 2 means recognition is still running. Only documents above 2
            // go on to the detail page.
            if (item.DocStatus <= 2)
            {
                UserDialogs.Instance.Alert(AppResources.RecognitionInProgress);
                return;
            }
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Document;
            if (item == null)
                return;

            // Manually deselect the item to remove grey background of selected item
            ItemsListView.SelectedItem = null;

            if (item.DocStatus == -1)
            {
                var message = AppResources.OCRFailed + Environment.NewLine + "__________________" + Environment.NewLine;
                message += Environment.NewLine + AppResources.OriginalName + ": " + item.OriginalName;
                message += Environment.NewLine + Environment.NewLine + AppResources.DateOfImport + ": " + item.ImportDate;

                UserDialogs.Instance.Alert(message);
                return;
            }
            if (item.DocStatus <= 2)
            {
                UserDialogs.Instance.Alert(AppResources.RecognitionInProgress);
                return;
            }

            // The detail page shares this page's manager and grouped collection, so edits or
            // deletes made there show up in this list.
            await Navigation.PushAsync(new InvoicePage(new InvoiceViewModel(item, viewModel.DocMgr, viewModel.GroupedItems)));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The list is loaded only while it is empty. Returning from the detail page keeps the
            // current items and scroll position, and pull-to-refresh reloads them.
            if (viewModel.GroupedItems.Count == 0)
                this.viewModel.LoadItemsCommand.Execute(null);

            // Handlers are attached on every appearance and removed again when the page
            // disappears, so they stay paired.
            viewModel.AddHandlers();
        }

        protected void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = viewModel.DocMgr.Data;

            // Fewer than four loaded items leaves no trigger row. While a load is already running,
            // the busy flag stops it from being requested twice.
            if (viewModel.IsBusy || items.Count < 4)
                return;

            // Paging starts when the fourth-from-last loaded document scrolls into view, so the
            // next page is requested before the user reaches the end. The check compares against
            // the manager's flat Data list rather than the grouped items.
            if (e.Item == items[items.Count - 4])
                viewModel.LoadMoreItemsCommand.Execute(null);

            // Kind of a workaround. Somehow, after tapping sort of "Load More" item,
            // focus is never removed from the touched element which was up until that
            // point dragged out of the element's dimensions
            SearchBar.Unfocus();
        }

        void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the search box re-runs the search with empty text, which restores the
            // unfiltered list.
            if (String.IsNullOrWhiteSpace(e.NewTextValue))
            {
                viewModel.SearchCommand.Execute(null);

                // Kind of a workaround. Somehow, after tapping sort of "Clear Search" item,
                // focus is never removed from the touched element which was up until that
                // point dragged out of the element's dimensions
                SearchBar.Unfocus();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.RemoveHandlers();
        }
    }
}
