/*
 * Fetches the signed-in user's account from the API and stores in Settings the parts that other
 * screens read.
 */
using System.Threading.Tasks;
using Cegid.Api.CashManager;
using Cegid.Api.CashManager.Entities;
using Ixriren.Api.Common.Models;

namespace Acquisition.Modules.Account
{
    public class AccountManager
    {
        public static AccountManager Instance { get; } = new AccountManager();

        /// <summary>The account of the current token; its e-mail and company file go into Settings.</summary>
        public async Task<ApiResult<UserAccount>> LoadCashManagerUserAccount()
        {
            var result = await CashManagerApi.Instance.GetAccount();
            if (!result.HaveError)
            {
                Settings.UserEmail = result.Data.Email;
                Settings.Dossier = result.Data.Dossier;
                // More than one company file turns on the menu's file-switch entry. On an error,
                // Settings keep their previous values.
                Settings.MultiDossier = result.Data.DossierCount > 1;
            }
            return result;
        }
    }
}
