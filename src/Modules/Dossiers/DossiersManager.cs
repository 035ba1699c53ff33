/*
 * Holds the single shared paged list of the user's company files, whose pages come from the API
 * client under the current filters, such as searchText.
 */
using System.Threading.Tasks;
using Cegid.Api.CashManager;
using Cegid.Api.CashManager.MultiDossier.Models;
using Ixriren.Api.Common.Models;

namespace Acquisition.Modules.Dossiers
{
    /// <summary>The signed-in user's company files.</summary>
    public class DossiersManager : DataListManager<MultiDossiers>
    {
        public static DossiersManager Instance { get; } = new DossiersManager();

        protected override Task<ApiResult<DataPage<MultiDossiers>>> LoadPage(DataFilter filter) =>
            CashManagerApi.Instance.GetMultiDossiers(filter);
    }
}
