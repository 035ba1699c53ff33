/*
 * Backs a supplier list screen that pages, searches, filters by type, deletes and opens suppliers
 * held by the shared SuppliersManager instance. Search text and type choice are stored as named
 * filters in the manager's DataFilter, so a new view model restores them, together with the cached
 * Mgr.Data, on construction. A search or type change clears Items and calls Mgr.Search. The rows
 * then arrive through the OnLoaded handler, which appends them and copies the manager's loading
 * state into IsBusy. When OnSupplierSelected is set, tapping a row hands the supplier back to the
 * caller and pops the page instead of opening the detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acquisition.Modules;
using Acquisition.Modules.Common;
using Acquisition.Modules.Suppliers;
using Acquisition.Resources;

using Acr.UserDialogs;
using Ixriren.Api.CashManager.Suppliers.Models;
using Ixriren.Api.Common.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Acquisition
{
    public class SuppliersViewModel : BaseViewModel
    {

        #region Constructors

        /// <summary>
        /// Set by a caller that wants a supplier picked; when null, selecting a row opens the
        /// detail page instead.
        /// </summary>
        public EventHandler<Supplier> OnSupplierSelected;
        
        /// <summary>
        /// Must be set before the select or view commands run, since both push or pop pages through
        /// it.
        /// </summary>
        public INavigation Navigation { get; set; }

        public SuppliersViewModel()
        {
            this.Items = new ObservableRangeCollection<Supplier>();
            this.Mgr = SuppliersManager.Instance;

            // The manager outlives this view model, so search text entered earlier is shown again
            // in the search box.
            var searchFilter = this.Mgr.DataFilter.Filters.FirstOrDefault(d => d.property == "searchText");

            if (searchFilter != null)
            {
                this.SearchText = searchFilter.value;
            }

            // Reload clears the list and shows the busy state; load-more appends the next results
            // without the busy indicator.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(true));
            LoadMoreItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(false));

            SearchCommand = new Command<object>((p) => Search(p));

            DeleteCommand = new Command<Supplier>(async (p) => await Delete(p));

            SelectCommand = new Command<Supplier>((p) => this.SelectSupplier(p));
            ViewCommand = new Command<Supplier>((p) => this.ViewSupplier(p));

            FilterImageTappedCommand = new Command<Picker>(ShowPicker);

            this.AddHandlers();

            // Rows the manager already holds are shown at once, without a new request.
            if (this.Mgr.Data.Count > 0)
            {
                Items.AddRange(this.Mgr.Data, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
            }

            // Order matters: position 0 is the unfiltered choice, and each later position maps to
            // the type filter value position minus one (see FilterTypeIndex).
            this.Types = new List<string>() { Resources.Resources.All, Resources.Resources.Supplier, Resources.Resources.Client, Resources.Resources.ClientSupplier, Resources.Resources.Others };

        }


        private void ShowPicker(Picker picker)
        {
            picker.Focus();
        }


        #endregion

        #region Properties

        public ObservableRangeCollection<Supplier> Items { get; set; }
     
        public SuppliersManager Mgr { get; internal set; }

        public ICommand LoadItemsCommand { get; set; }
        public ICommand LoadMoreItemsCommand { get; set; }

        public ICommand SearchCommand { get; set; }

        public ICommand DeleteCommand { get; set; }
        public ICommand ViewCommand { get; set; }
        public ICommand SelectCommand { get; set; }
        

        public string SearchText { get; set; }

     
        public List<string> Types { get; set; }

        public ICommand FilterImageTappedCommand { get; set; }

        /// <summary>
        /// Picker index, offset by one from the stored type filter: no filter gives 0 (All), and a
        /// filter value of "2" gives 3.
        /// </summary>
        public int FilterTypeIndex
        {
            get
            {
                var selectedIndex = -1;
                if (this.Mgr != null)
                {
                    var typeFilter = this.Mgr.DataFilter.Filters.FirstOrDefault(d => d.property == "type");
                    if (typeFilter != null)
                    {
                        int.TryParse(typeFilter.value, out selectedIndex);
                    }
                }

                return selectedIndex + 1;
            }

            // Setting 0 with no filter does nothing, and setting the index already stored is
            // skipped, so re-binding the same value does not start a search. Setting 0 after a
            // type was chosen writes "-1" into the filter rather than removing it.
            set
            {
                if (this.Mgr != null)
                {
                    var filterPosition = value - 1;

                    var typeFilter = this.Mgr.DataFilter.Filters.FirstOrDefault(d => d.property == "type");
           
                    if (typeFilter == null && filterPosition == -1)
                        return;
                    if (typeFilter != null && typeFilter.value == filterPosition.ToString())
                        return;

                    if (typeFilter == null)
                    {
                        typeFilter = new FilterProperty() { property = "type" };
                    }

                    typeFilter.value = filterPosition.ToString();
                    // Added only when newly created; an existing filter was already updated in
                    // place.
                    if (!this.Mgr.DataFilter.Filters.Contains(typeFilter))
                    {
                        this.Mgr.DataFilter.Filters.Add(typeFilter);
                    }

                    // Results come back through Mgr_OnLoaded, which refills Items and sets IsBusy
                    // from the manager's loading state.
                    this.IsBusy = true;
                    this.Items.Clear();
                    this.Mgr.Search();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The callback runs first, then this page is popped off the navigation stack back to the
        /// caller.
        /// </summary>
        private async void SelectSupplier(Supplier supplier)
        {
            if (this.OnSupplierSelected != null)
            {
                this.OnSupplierSelected.Invoke(this, supplier);
                await Navigation.PopAsync();
            }
            else
            {
                this.ViewSupplier(supplier);
            }
        }

        private async void ViewSupplier(Supplier supplier)
        {
            var supplierVM = new ViewModels.SupplierViewModel(supplier);
            // When the detail page reports an update, the edited supplier replaces the row with
            // the same Id at its old position, so the list keeps its order.
            supplierVM.OnSupplierUpdated += (sender, e) =>
            {
                var supplierObject = this.Items.FirstOrDefault(d => d.Id == e.Id);
                var existingIndex = this.Items.IndexOf(supplierObject);

                this.Items.Remove(supplierObject);

                this.Items.Insert(existingIndex, e);
                this.Items.InvokeChanged();
            };

            await Navigation.PushAsync(new Views.SupplierPage(supplierVM));

        }

        /// <summary>
        /// Appends a page of results; IsBusy mirrors Mgr.IsLoading rather than being cleared
        /// outright.
        /// </summary>
        private void Mgr_OnLoaded(object sender, DataListManagerEventArgs<Supplier> e)
        {
            this.IsBusy = this.Mgr.IsLoading;
            this.Items.AddRange(e.Data.Data, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
        }

        private void Mgr_OnLoadingError(object sender, DataListManagerEventArgs<Supplier> e)
        {
            this.IsBusy = this.Mgr.IsLoading;
        }


        /// <summary>
        /// Removing first keeps a repeated call on this instance from subscribing twice, since
        /// removing an absent handler does nothing.
        /// </summary>
        public void AddHandlers()
        {
            this.RemoveHandlers();
            this.Mgr.OnLoaded += Mgr_OnLoaded;
            this.Mgr.OnLoadingError += Mgr_OnLoadingError;
        }

        /// <summary>
        /// The shared manager holds these handlers, and keeps raising into this instance, until
        /// they are removed here.
        /// </summary>
        public void RemoveHandlers()
        {
            this.Mgr.OnLoaded -= Mgr_OnLoaded;
            this.Mgr.OnLoadingError -= Mgr_OnLoadingError;
        }


        private async Task Delete(Supplier supplier)
        {
            // The message is the resource format string filled with the supplier's name; choosing
            // Cancel returns false and leaves the list unchanged.
            var confirmDelete = await UserDialogs.Instance.ConfirmAsync(string.Format(Resources.Resources.SupplierPageConfirmDelete, supplier.Name), null,
                                                                       Resources.Resources.Yes, Resources.Resources.Cancel);

            if (confirmDelete)
            {
                UserDialogs.Instance.ShowLoading(Resources.Resources.Loading);

                // result.Data is the success flag; the loading overlay is hidden on both branches
                // before the toast or the alert.
                var result = await SuppliersManager.Instance.Delete(supplier);
                if (result.Data)
                {
                    RemoveSupplierFromScreen(supplier);
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Toast(Resources.Resources.SupplierPageDeleted);
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert(Resources.Resources.SupplierPageErrorDelete);
                }
            }


        }

        private void RemoveSupplierFromScreen(Supplier supplier)
        {
            // Contains guards against a supplier no longer listed, for example after a reload
            // cleared Items during the request.
            if (this.Items.Contains(supplier))
            {
                this.Items.RemoveRange(new[] { supplier });
            }
        }


        private void Search(object p)
        {
            // Empty text becomes null, and whitespace-only text also drops the filter, so both
            // list all suppliers.
            if (this.SearchText == "")
                this.SearchText = null;

            // The old filter is always removed and a new one is added only for non-blank text, so
            // at most one searchText filter exists.
            var searchFilter = this.Mgr.DataFilter.Filters.FirstOrDefault(d => d.property == "searchText");

            if (searchFilter != null)
                this.Mgr.DataFilter.Filters.Remove(searchFilter);


            if (!string.IsNullOrWhiteSpace(this.SearchText))
            {
                searchFilter = new FilterProperty() { property = "searchText", value = this.SearchText };
                this.Mgr.DataFilter.Filters.Add(searchFilter);
            }


            this.IsBusy = true;
            this.Items.Clear();

            this.Mgr.Search();

        }


        /// <summary>
        /// Returns early while the manager is already loading, so repeated reload or load-more
        /// triggers do not start overlapping requests.
        /// </summary>
        async Task ExecuteLoadItemsCommand(bool reload = false)
        {
            if (SuppliersManager.Instance.IsLoading)
                return;

            // Only a full reload shows the busy state.
            IsBusy = reload;

            try
            {
                if (reload)
                {
                    Items.Clear();
                }

                await this.Mgr.LoadAsync(reload);

            }
            catch (Exception)
            {
            }
        }
        #endregion

    }
}
