/*
 * Shows a supplier editor bound to the given model and gives the model this page's navigation,
 * which its Save uses to go back.
 */
using Acquisition.ViewModels;
using Xamarin.Forms;

namespace Acquisition.Views
{
    public partial class SupplierPage : ContentPage
    {
        public SupplierPage(SupplierViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            viewModel.Navigation = Navigation;
        }
    }
}
