/*
 * Displays the account page, takes its view model from the binding context after component
 * initialization, and has it load the account whenever the page appears.
 */
using Acquisition.Resources;
using Acquisition.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Acquisition.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccountPage : ContentPage
    {
        MyAccountViewModel viewModel;

        public MyAccountPage()
        {
            InitializeComponent();
            viewModel = (MyAccountViewModel)BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning to the page reloads the account again.
            viewModel.LoadAccount();
        }
    }
}
