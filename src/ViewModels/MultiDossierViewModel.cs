/*
 * Lists the user's company files for the picker screen from the shared DossiersManager, which
 * outlives each screen, so a new model starts from the pages and search text already loaded. Loads
 * and searches go to the manager. Rows arrive through its OnLoaded event, which appends only the
 * new page to Items, so Items must be cleared before a reload. Choosing a file stores it and opens
 * its sign-in page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acquisition.Modules;
using Acquisition.Modules.Common;
using Acquisition.Modules.Dossiers;
using Acquisition.Views;
using Cegid.Api.CashManager.MultiDossier.Models;
using Xamarin.Forms;

namespace Acquisition.ViewModels
{
    /// <summary>Screen model for the user's company files, from the shared DossiersManager.</summary>
    public class MultiDossierViewModel : BaseViewModel
    {
        public MultiDossierViewModel()
        {
            Items = new ObservableRangeCollection<MultiDossiers>();
            Mgr = DossiersManager.Instance;
            // Restores the search box from the filter left in the shared manager, null if there is
            // none.
            SearchText = Mgr.DataFilter.Filters.FirstOrDefault(d => d.property == "searchText")?.value;

            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(true));
            LoadMoreItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(false));
            SearchCommand = new Command<object>(p => Search());
            SelectCommand = new Command<MultiDossiers>(async p => await Select(p));

            // Handlers are attached before Data is copied; pages loaded later come through
            // OnLoaded.
            AddHandlers();
            Items.AddRange(Mgr.Data);
        }

        public INavigation Navigation { get; set; }

        public ObservableRangeCollection<MultiDossiers> Items { get; }

        public DossiersManager Mgr { get; }

        public string SearchText { get; set; }

        public ICommand LoadItemsCommand { get; }
        public ICommand LoadMoreItemsCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand SelectCommand { get; }

        public void AddHandlers()
        {
            // Removing first keeps a second AddHandlers call from subscribing twice, which would
            // add each page twice.
            RemoveHandlers();
            Mgr.OnLoaded += Mgr_OnLoaded;
            Mgr.OnLoadingError += Mgr_OnLoadingError;
        }

        public void RemoveHandlers()
        {
            Mgr.OnLoaded -= Mgr_OnLoaded;
            Mgr.OnLoadingError -= Mgr_OnLoadingError;
        }

        void Mgr_OnLoaded(object sender, DataListManagerEventArgs<MultiDossiers> e)
        {
            // IsLoading is already false when the manager raises this event, so the busy state
            // ends.
            IsBusy = Mgr.IsLoading;
            Items.AddRange(e.Data.Data);
        }

        void Mgr_OnLoadingError(object sender, DataListManagerEventArgs<MultiDossiers> e)
        {
            IsBusy = Mgr.IsLoading;
        }

        /// <summary>Opens the sign-in page on the chosen file; the old token is dropped, or it would be used again.</summary>
        async Task Select(MultiDossiers dossier)
        {
            Settings.Dossier = dossier.Name;
            Settings.AuthToken = "";
            await Navigation.PushAsync(new MultiDossierLoginPage(dossier));
        }

        void Search()
        {
            // An empty box becomes null. SetFilter drops the filter for either value, so every
            // file matches.
            if (SearchText == "")
                SearchText = null;

            Mgr.SetFilter("searchText", SearchText);

            IsBusy = true;
            Items.Clear();
            // Search starts the reload without waiting for it; IsBusy falls back in the event
            // handlers.
            Mgr.Search();
        }

        async Task ExecuteLoadItemsCommand(bool reload)
        {
            // A load already under way is not doubled, so a second command during a load does
            // nothing.
            if (Mgr.IsLoading)
                return;
            // Only a reload shows the busy state; loading more pages runs without it.
            IsBusy = reload;
            if (reload)
                Items.Clear();
            await Mgr.LoadAsync(reload);
        }
    }
}
