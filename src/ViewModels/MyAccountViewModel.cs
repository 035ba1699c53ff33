/*
 * Holds the signed-in account's name, e-mail and company file name for display, filled by
 * LoadAccount from the account manager. The busy flag covers the call, and on error the earlier
 * values stay as they were.
 */
using Acquisition.Modules.Account;

namespace Acquisition.ViewModels
{
    public class MyAccountViewModel : BaseViewModel
    {
        string name, email, dossier;

        public string Name { get => name; set => SetProperty(ref name, value); }
        public string Email { get => email; set => SetProperty(ref email, value); }
        /// <summary>The company file's name.</summary>
        public string Dossier { get => dossier; set => SetProperty(ref dossier, value); }

        /// <summary>Loads the signed-in account.</summary>
        public async void LoadAccount()
        {
            IsBusy = true;
            var result = await AccountManager.Instance.LoadCashManagerUserAccount();
            IsBusy = false;
            if (result.HaveError)
                return;
            Name = result.Data.Name;
            Email = result.Data.Email;
            Dossier = result.Data.Dossier;
        }
    }
}
