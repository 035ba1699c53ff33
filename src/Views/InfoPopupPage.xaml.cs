/*
 * Code-behind for a Rg.Plugins.Popup page whose constructor only builds its XAML-defined layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Acquisition.Views
{
    public partial class InfoPopupPage : PopupPage
    {
        public InfoPopupPage()
        {
            // Named elements declared in the XAML are null until this call runs.
            InitializeComponent();
        }
    }
}
