/*
 * Holds the single shared paged list of suppliers, loaded from the API client under the current
 * filters, and passes saves and deletes to it.
 */
using System.Threading.Tasks;
using Cegid.Api.CashManager;
using Ixriren.Api.CashManager.Suppliers.Models;
using Ixriren.Api.Common.Models;

namespace Acquisition.Modules.Suppliers
{
    public class SuppliersManager : DataListManager<Supplier>
    {
        public static SuppliersManager Instance { get; } = new SuppliersManager();

        protected override Task<ApiResult<DataPage<Supplier>>> LoadPage(DataFilter filter) =>
            CashManagerApi.Instance.GetSuppliers(filter);

        public Task<ApiResult<Supplier>> Save(Supplier supplier) => CashManagerApi.Instance.SaveSupplier(supplier);

        /// <summary>
        /// A deleted supplier leaves Data only when the API reports it removed; a save leaves Data
        /// as it is.
        /// </summary>
        public Task<ApiResult<bool>> Delete(Supplier supplier) => Remove(supplier, CashManagerApi.Instance.DeleteSupplier(supplier));
    }
}
