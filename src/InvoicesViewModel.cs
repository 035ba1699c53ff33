/*
 * Shows one document type's list, grouped by import day and fed by a shared manager that pages,
 * filters and loads. The model subscribes to the manager's loaded and error events: a first page
 * clears the groups, and later pages merge into the existing day groups. Reload, next page, search
 * and date-filter changes are started on the manager and come back through those events, while
 * share and delete act on one document. The manager outlives the model, so AddHandlers and
 * RemoveHandlers must follow the page's lifetime, or an old model keeps receiving loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acquisition.Modules;
using Acquisition.Modules.Common;
using Acquisition.Modules.Documents;
using Acr.UserDialogs;
using Cegid.Api.CashManager.Documents.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Acquisition
{
    /// <summary>
    /// Screen model for a document list, grouped by import day; the documents come from the shared
    /// manager of their type, so search and filters outlive this instance.
    /// </summary>
    public class InvoicesViewModel : BaseViewModel
    {
        public InvoicesViewModel(DocumentsManager mgr)
        {
            DocMgr = mgr;
            // Any type other than "purchases" gets the sales title.
            Title = mgr.Type == "purchases" ? Resources.Resources.MenuPagePurchases : Resources.Resources.MenuPageSales;
            GroupedItems = new ObservableRangeCollection<Grouping<DateTime, Document>>();
            // Restores the search box from the filter stored on the manager, so the last search is
            // shown again.
            SearchText = DocMgr.DataFilter.Filters.FirstOrDefault(d => d.property == "searchText")?.value;

            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(true));
            LoadMoreItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(false));
            SearchCommand = new Command<object>(p => Search());
            // Adding goes through App's camera flow.
            AddCommand = new Command(App.CapturePhoto);
            ShareCommand = new Command<Document>(async p => await Share(p));
            DeleteCommand = new Command<Document>(async p => await Delete(p));

            // The order matters: PhotoManagerHelper counts indexes 0, 1 and 3 as covering the
            // current year and sets 1 for it.
            DateFilters = new List<string> { Resources.Resources.ThisMonth, Resources.Resources.ThisYear, Resources.Resources.LastYear, Resources.Resources.AllDates };

            // Handlers are attached first, then the manager's loaded data is shown at once, with
            // no request made here.
            AddHandlers();
            AddToGroups(DocMgr.Data);
        }

        public DocumentsManager DocMgr { get; }

        public ObservableRangeCollection<Grouping<DateTime, Document>> GroupedItems { get; }

        public string SearchText { get; set; }

        public List<string> DateFilters { get; }

        public int DateFilterTypeIndex
        {
            get => DocMgr.DateFilterIdx;
            set
            {
                // A negative index (a Picker with no selection reports -1) and the current index
                // are ignored, so rebinding does not start a search.
                if (value < 0 || value == DocMgr.DateFilterIdx)
                    return;
                DocMgr.DateFilterIdx = value;
                IsBusy = true;
                // Results arrive through DocMgr_OnLoaded, which sets busy from the manager's
                // loading state.
                DocMgr.Search();
            }
        }

        public ICommand LoadItemsCommand { get; }
        public ICommand LoadMoreItemsCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand AddCommand { get; }
        public ICommand ShareCommand { get; }
        public ICommand DeleteCommand { get; }

        public void AddHandlers()
        {
            // Removing first keeps a single subscription when AddHandlers runs more than once.
            RemoveHandlers();
            DocMgr.OnLoaded += DocMgr_OnLoaded;
            DocMgr.OnLoadingError += DocMgr_OnLoadingError;
        }

        public void RemoveHandlers()
        {
            DocMgr.OnLoaded -= DocMgr_OnLoaded;
            DocMgr.OnLoadingError -= DocMgr_OnLoadingError;
        }

        /// <summary>A first page starts the list again, whoever asked for it; a further page is added.</summary>
        void DocMgr_OnLoaded(object sender, DataListManagerEventArgs<Document> e)
        {
            // Busy follows the manager, so it stays set while another load is still running.
            IsBusy = DocMgr.IsLoading;
            // A page of 0 or 1 counts as a first page.
            if (e.Data.Page <= 1)
                GroupedItems.Clear();
            AddToGroups(e.Data.Data);
            // Makes the picker read the index again, since it is kept on the shared manager and
            // not in this model.
            OnPropertyChanged(nameof(DateFilterTypeIndex));
        }

        void DocMgr_OnLoadingError(object sender, DataListManagerEventArgs<Document> e)
        {
            IsBusy = DocMgr.IsLoading;
        }

        void AddToGroups(IEnumerable<Document> documents)
        {
            // Documents are grouped by date only. A day already present gets the new documents
            // appended, so a page boundary inside one day does not create two groups. New days go
            // at the end, so group order follows load order.
            foreach (var day in documents.GroupBy(d => d.ImportDate.Date))
            {
                var group = GroupedItems.FirstOrDefault(g => g.Key == day.Key);
                if (group != null)
                    group.AddRange(day);
                else
                    GroupedItems.Add(new Grouping<DateTime, Document>(day.Key, day));
            }
        }

        void Search()
        {
            // An empty search text is passed to SetFilter as null.
            if (SearchText == "")
                SearchText = null;

            DocMgr.SetFilter("searchText", SearchText);

            IsBusy = true;
            DocMgr.Search();
        }

        async Task ExecuteLoadItemsCommand(bool reload)
        {
            // Does nothing while a load is running, so a reload and a next page cannot run
            // together.
            if (DocMgr.IsLoading)
                return;
            // Only a reload shows busy; loading more pages does not.
            IsBusy = reload;
            await DocMgr.LoadAsync(reload);
        }

        /// <summary>
        /// A null supplier gives an empty first line; the fields are joined with the platform's
        /// newline.
        /// </summary>
        Task Share(Document document) => Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
        {
            Title = document.Filename,
            Text = string.Join(Environment.NewLine, document.Supplier?.Name, document.InvoiceNumber, document.FormattedInvoiceDate, document.CurrencyTTC),
        });

        async Task Delete(Document document)
        {
            var confirmDelete = await UserDialogs.Instance.ConfirmAsync(string.Format(Resources.Resources.InvoicePageConfirmDelete, document.Filename), null,
                                                                        Resources.Resources.Yes, Resources.Resources.Cancel);
            if (!confirmDelete)
                return;

            UserDialogs.Instance.ShowLoading(Resources.Resources.Loading);
            var result = await DocMgr.Delete(document);
            UserDialogs.Instance.HideLoading();
            // Only result.Data is checked: false means the document was not deleted.
            if (!result.Data)
            {
                UserDialogs.Instance.Alert(Resources.Resources.DocumentErrorDelete);
                return;
            }

            // Expects the document to be in one of the groups; a day group is removed once its
            // last document goes.
            var group = GroupedItems.First(g => g.Contains(document));
            group.Remove(document);
            if (group.Count == 0)
                GroupedItems.Remove(group);
            UserDialogs.Instance.Toast(Resources.Resources.DocumentDeleted);
        }
    }
}
