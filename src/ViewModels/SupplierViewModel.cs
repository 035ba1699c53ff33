using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acquisition.Modules.Suppliers;
using Acr.UserDialogs;
using Ixriren.Api.CashManager.Suppliers.Models;
using Xamarin.Forms;

namespace Acquisition.ViewModels
{
    /// <summary>Views, edits or (from null) creates a supplier or client: its name and type.</summary>
    public class SupplierViewModel : BaseViewModel
    {
        readonly Supplier supplier;

        /// <summary>Raised with the saved supplier after an existing one is saved.</summary>
        public EventHandler<Supplier> OnSupplierUpdated;

        public INavigation Navigation { get; set; }

        public SupplierViewModel(Supplier supplier)
        {
            this.supplier = supplier;
            Title = supplier?.Name ?? Resources.Resources.NewSupplier;
            Name = supplier?.Name;
            TypeIndex = supplier?.Type ?? 0;
            // The order of the types stored on a supplier: SuppliersViewModel's list less "All".
            Types = new List<string> { Resources.Resources.Supplier, Resources.Resources.Client, Resources.Resources.ClientSupplier, Resources.Resources.Others };
            SaveCommand = new Command(Save);
        }

        public string Name { get; set; }

        public int TypeIndex { get; set; }

        public List<string> Types { get; }

        public ICommand SaveCommand { get; }

        async void Save()
        {
            if (string.IsNullOrWhiteSpace(Name))
                return;

            UserDialogs.Instance.ShowLoading(Resources.Resources.Loading);
            var result = await SuppliersManager.Instance.Save(new Supplier { Id = supplier?.Id ?? 0, Name = Name.Trim(), Type = TypeIndex });
            UserDialogs.Instance.HideLoading();
            if (result.HaveError)
                return;

            if (supplier != null)
                OnSupplierUpdated?.Invoke(this, result.Data);
            await Navigation.PopAsync();
        }
    }
}
