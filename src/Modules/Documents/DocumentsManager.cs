/*
 * Keeps the paged document lists of one kind, purchases or sales, each as a single shared
 * instance, and passes loads, single reads, saves and deletes to the API client. The constructor
 * sets the date filter to this year, so the first load is already filtered on import date. Later
 * changes to DateFilterIdx rewrite the dateFrom and dateTo filters, which take effect on the next
 * LoadAsync or Search.
 */
using System;
using System.Threading.Tasks;
using Cegid.Api.CashManager;
using Cegid.Api.CashManager.Documents.Models;
using Ixriren.Api.Common.Models;

namespace Acquisition.Modules.Documents
{
    /// <summary>The documents of one type ("purchases" or "sales").</summary>
    public abstract class DocumentsManager : DataListManager<Document>
    {
        protected DocumentsManager(string type)
        {
            Type = type;
            DateFilterIdx = 1;
        }

        public string Type { get; }

        int dateFilterIdx = -1;

        /// <summary>The import-date filter: 0 this month, 1 this year, 2 last year, 3 all.</summary>
        public int DateFilterIdx
        {
            get => dateFilterIdx;
            set
            {
                dateFilterIdx = value;
                var today = DateTime.Today;
                // Value 0 gives the first day of the current month. Any value outside 0 to 2 gives
                // null, which drops dateFrom.
                var from = value == 0 ? new DateTime(today.Year, today.Month, 1)
                    : value == 1 ? new DateTime(today.Year, 1, 1)
                    : value == 2 ? new DateTime(today.Year - 1, 1, 1)
                    : (DateTime?)null;
                SetFilter("dateFrom", from?.ToString("yyyy-MM-dd"));
                // Only last year needs an upper bound, its 31 December. For the other indexes null
                // drops dateTo, so the range has no upper end.
                SetFilter("dateTo", value == 2 ? new DateTime(today.Year - 1, 12, 31).ToString("yyyy-MM-dd") : null);
            }
        }

        protected override Task<ApiResult<DataPage<Document>>> LoadPage(DataFilter filter) =>
            CashManagerApi.Instance.GetDocuments(Type, filter);

        public Task<ApiResult<Document>> Load(int id) => CashManagerApi.Instance.GetDocument(id);

        public Task<ApiResult<Document>> Save(Document document) => CashManagerApi.Instance.SaveDocument(document);

        /// <summary>
        /// Remove awaits the API deletion and takes the document out of Data only when the API
        /// reports it removed.
        /// </summary>
        public Task<ApiResult<bool>> Delete(Document document) => Remove(document, CashManagerApi.Instance.DeleteDocument(document));
    }

    public class PurchasesDocumentManager : DocumentsManager
    {
        public static PurchasesDocumentManager Instance { get; } = new PurchasesDocumentManager();

        PurchasesDocumentManager() : base("purchases") { }
    }

    public class SalesDocumentManager : DocumentsManager
    {
        public static SalesDocumentManager Instance { get; } = new SalesDocumentManager();

        SalesDocumentManager() : base("sales") { }
    }
}
