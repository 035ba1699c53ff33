using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acquisition.Modules.Common;
using Acquisition.Modules.Documents;
using Acquisition.Views;
using Acr.UserDialogs;
using Cegid.Api.CashManager.Documents.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Acquisition
{
    /// <summary>
    /// Screen model for one document: it is edited on a copy loaded from the API, saved on leaving
    /// when the user agrees, and the saved copy then replaces the row of the list it came from.
    /// </summary>
    public class InvoiceViewModel : BaseViewModel
    {
        readonly Document listItem;
        readonly ObservableRangeCollection<Grouping<DateTime, Document>> groupedItems;
        string original;

        public InvoiceViewModel(Document item, DocumentsManager docMgr, ObservableRangeCollection<Grouping<DateTime, Document>> groupedItems)
        {
            listItem = item;
            DocMgr = docMgr;
            this.groupedItems = groupedItems;
            Title = item.Filename;
            SelectSupplierCommand = new Command(async () => await SelectSupplier());
        }

        public DocumentsManager DocMgr { get; }

        public INavigation Navigation { get; set; }

        Document item;
        public Document Item
        {
            get => item;
            set => SetProperty(ref item, value);
        }

        public List<string> Currencies { get; } = new List<string> { "EUR", "USD", "GBP", "CHF", "CAD" };

        /// <summary>Set while the supplier list is open to choose the document's supplier.</summary>
        public bool IsLeavingForSelection { get; set; }

        public ICommand SelectSupplierCommand { get; }

        /// <summary>Loads the whole document. Item is the first property to change: the page reads it on any change.</summary>
        public async void Load()
        {
            var result = await DocMgr.Load(listItem.Id);
            Item = result.HaveError || result.Data == null ? Copy(listItem) : result.Data;
            original = JsonConvert.SerializeObject(Item);
        }

        static Document Copy(Document document) => JsonConvert.DeserializeObject<Document>(JsonConvert.SerializeObject(document));

        async System.Threading.Tasks.Task SelectSupplier()
        {
            IsLeavingForSelection = true;
            var page = new SuppliersPage();
            ((SuppliersViewModel)page.BindingContext).OnSupplierSelected = (sender, supplier) =>
            {
                Item.Supplier = supplier;
                OnPropertyChanged(nameof(Item));
            };
            await Navigation.PushAsync(page);
        }

        /// <summary>On leaving: nothing when unchanged; else asks, then saves or puts the document back.</summary>
        public async void ConfirmSaveDiscardChanges()
        {
            if (IsLeavingForSelection || Item == null || JsonConvert.SerializeObject(Item) == original)
                return;

            var save = await UserDialogs.Instance.ConfirmAsync(Resources.Resources.InvoicePageConfirmSave, null,
                                                               Resources.Resources.Save, Resources.Resources.No);
            if (!save)
            {
                Item = JsonConvert.DeserializeObject<Document>(original);
                return;
            }

            UserDialogs.Instance.ShowLoading(Resources.Resources.Loading);
            var result = await DocMgr.Save(Item);
            UserDialogs.Instance.HideLoading();
            if (result.HaveError)
                return;

            original = JsonConvert.SerializeObject(result.Data);
            var index = DocMgr.Data.FindIndex(d => d.Id == result.Data.Id);
            if (index >= 0)
                DocMgr.Data[index] = result.Data;
            var group = groupedItems.FirstOrDefault(g => g.Any(d => d.Id == result.Data.Id));
            if (group != null)
                group[group.IndexOf(group.First(d => d.Id == result.Data.Id))] = result.Data;
        }
    }
}
