/*
 * Code-behind for a Xamarin.Forms page; its constructor only builds the XAML-declared layout.
 */
using Xamarin.Forms;

namespace Acquisition.Views
{
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
        }
    }
}
