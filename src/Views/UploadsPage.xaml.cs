/*
 * Hooks the uploads view model's handlers to the page's visibility: the page adds them each time
 * it appears and removes them each time it disappears, so they are attached only while it is
 * shown.
 */
using Xamarin.Forms;

namespace Acquisition.Views
{
    /// <summary>The photos waiting to be sent and those sent, newest first.</summary>
    public partial class UploadsPage : ContentPage
    {
        public UploadsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((UploadsViewModel)BindingContext).AddHandlers();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((UploadsViewModel)BindingContext).RemoveHandlers();
        }
    }
}
