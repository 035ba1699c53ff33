/*
 * Backs the information popup: the app version, the current year, a command that opens the
 * training page in the browser and one that closes the popup.
 */
using System;
using System.Windows.Input;
using Cegid.Common.Singleton;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Acquisition
{
    public class InfoPopupViewModel : BaseViewModel
    {
        public InfoPopupViewModel()
        {
            // The address is the API base address with "training" appended directly, so the base
            // must end with a slash.
            FormationCommand = new Command(async () => await Browser.OpenAsync(ApplicationParameters.BaseCashManagerApiUrl + "training"));
            CloseCommand = new Command(async () => await PopupNavigation.Instance.PopAsync());
        }

        public string Version => AppInfo.VersionString;

        /// <summary>
        /// Read from the device clock on each get.
        /// </summary>
        public int Year => DateTime.Now.Year;

        public ICommand FormationCommand { get; }

        public ICommand CloseCommand { get; }
    }
}
