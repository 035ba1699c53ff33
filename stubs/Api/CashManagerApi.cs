// Stand-in for the maker's API client and the web API behind it (neither is served), in-process:
// the server's data is the JSON file that ACQUISITION_API_DATA names (else ~/.acquisition-api/data.json),
// seeded from sample-data.json beside this assembly; every change is written back. Each call works
// on the company file of the account that the current token belongs to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cegid.Api.CashManager.Authentication.Models;
using Cegid.Api.CashManager.Documents.Models;
using Cegid.Api.CashManager.Entities;
using Cegid.Api.CashManager.MultiDossier.Models;
using Ixriren.Api.CashManager.Suppliers.Models;
using Ixriren.Api.Common.Models;
using Newtonsoft.Json;

namespace Cegid.Api.CashManager
{
    public class CashManagerApi
    {
        public const int PageSize = 20;

        public static CashManagerApi Instance { get; } = new CashManagerApi();

        public AuthToken Token { get; set; }

        public static string DataFile
        {
            get
            {
                var file = Environment.GetEnvironmentVariable("ACQUISITION_API_DATA");
                return string.IsNullOrEmpty(file)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".acquisition-api", "data.json")
                    : file;
            }
        }

        class Account
        {
            public string Token { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public string Dossier { get; set; }
        }

        class Dossier
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public List<Supplier> Suppliers { get; set; } = new List<Supplier>();
            public List<Document> Documents { get; set; } = new List<Document>();
        }

        class ServerData
        {
            public List<string> Categories { get; set; } = new List<string>();
            public List<Account> Accounts { get; set; } = new List<Account>();
            public List<Dossier> Dossiers { get; set; } = new List<Dossier>();
        }

        static ServerData Load()
        {
            if (!File.Exists(DataFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DataFile)));
                File.Copy(Path.Combine(AppContext.BaseDirectory, "sample-data.json"), DataFile);
            }
            return JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(DataFile));
        }

        /// <summary>Runs a call on the token's account and company file; an unknown token is an error.</summary>
        Task<ApiResult<T>> Call<T>(Func<ServerData, Account, Dossier, T> call, bool save = false)
        {
            var data = Load();
            var account = data.Accounts.FirstOrDefault(a => a.Token == Token?.access_token);
            var dossier = data.Dossiers.FirstOrDefault(d => d.Code == account?.Dossier);
            if (dossier == null)
                return Task.FromResult(new ApiResult<T> { HaveError = true });

            var result = call(data, account, dossier);
            if (save)
                File.WriteAllText(DataFile, JsonConvert.SerializeObject(data, Formatting.Indented));
            return Task.FromResult(new ApiResult<T> { Data = result });
        }

        static string Filter(DataFilter filter, string property) =>
            filter.Filters.FirstOrDefault(f => f.property == property)?.value;

        static bool Contains(string text, string searchText) =>
            text != null && text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;

        static int NextId<T>(List<T> items, Func<T, int> id) => items.Select(id).DefaultIfEmpty().Max() + 1;

        /// <summary>Replaces the item of the same Id; an item without a known Id is added with a new one.</summary>
        static T Save<T>(List<T> items, T item, Func<T, int> id, Action<int> setId)
        {
            var index = items.FindIndex(i => id(i) == id(item));
            if (index >= 0)
                items[index] = item;
            else
            {
                setId(NextId(items, id));
                items.Add(item);
            }
            return item;
        }

        static DataPage<T> Page<T>(IEnumerable<T> items, DataFilter filter) => new DataPage<T>
        {
            Page = filter.Page,
            Data = items.Skip((Math.Max(filter.Page, 1) - 1) * PageSize).Take(PageSize).ToList(),
        };

        public Task<ApiResult<UserAccount>> GetAccount() => Call((data, account, dossier) => new UserAccount
        {
            Name = account.Name,
            Email = account.Email,
            Dossier = dossier.Name,
            DossierCount = data.Accounts.Count(a => a.Email == account.Email),
        });

        /// <summary>The company files of the token's user: those of every account with the same e-mail.</summary>
        public Task<ApiResult<DataPage<MultiDossiers>>> GetMultiDossiers(DataFilter filter) => Call((data, account, dossier) =>
        {
            var search = Filter(filter, "searchText");
            var codes = data.Accounts.Where(a => a.Email == account.Email).Select(a => a.Dossier).ToList();
            return Page(data.Dossiers.Where(d => codes.Contains(d.Code) && (search == null || Contains(d.Name, search)))
                .OrderBy(d => d.Name)
                .Select(d => new MultiDossiers { Code = d.Code, Name = d.Name }), filter);
        });

        /// <summary>Filters: searchText on the name; type, where "-1" is every type.</summary>
        public Task<ApiResult<DataPage<Supplier>>> GetSuppliers(DataFilter filter) => Call((data, account, dossier) =>
        {
            var search = Filter(filter, "searchText");
            var type = Filter(filter, "type") ?? "-1";
            return Page(dossier.Suppliers.Where(s => (search == null || Contains(s.Name, search)) && (type == "-1" || s.Type.ToString() == type))
                .OrderBy(s => s.Name), filter);
        });

        /// <summary>A supplier without a known Id is created with a new one; documents show the saved supplier.</summary>
        public Task<ApiResult<Supplier>> SaveSupplier(Supplier supplier) => Call((data, account, dossier) =>
        {
            dossier.Documents.Where(d => d.Supplier?.Id == supplier.Id).ToList().ForEach(d => d.Supplier = supplier);
            return Save(dossier.Suppliers, supplier, s => s.Id, id => supplier.Id = id);
        }, true);

        public Task<ApiResult<bool>> DeleteSupplier(Supplier supplier) =>
            Call((data, account, dossier) => dossier.Suppliers.RemoveAll(s => s.Id == supplier.Id) > 0, true);

        /// <summary>Newest import first. Filters: searchText on the supplier's name, the invoice number
        /// and the file name; dateFrom and dateTo (yyyy-MM-dd) on the import day.</summary>
        public Task<ApiResult<DataPage<Document>>> GetDocuments(string type, DataFilter filter) => Call((data, account, dossier) =>
        {
            var search = Filter(filter, "searchText");
            var from = Filter(filter, "dateFrom");
            var to = Filter(filter, "dateTo");
            return Page(dossier.Documents.Where(d => d.Type == type
                    && (search == null || Contains(d.Supplier?.Name, search) || Contains(d.InvoiceNumber, search) || Contains(d.Filename, search))
                    && (from == null || d.ImportDate.Date >= DateTime.Parse(from))
                    && (to == null || d.ImportDate.Date <= DateTime.Parse(to)))
                .OrderByDescending(d => d.ImportDate), filter);
        });

        public Task<ApiResult<Document>> GetDocument(int id) =>
            Call((data, account, dossier) => dossier.Documents.FirstOrDefault(d => d.Id == id));

        public Task<ApiResult<Document>> SaveDocument(Document document) =>
            Call((data, account, dossier) => Save(dossier.Documents, document, d => d.Id, id => document.Id = id), true);

        public Task<ApiResult<bool>> DeleteDocument(Document document) =>
            Call((data, account, dossier) => dossier.Documents.RemoveAll(d => d.Id == document.Id) > 0, true);

        /// <summary>Keeps the photo's bytes beside the data file and adds its document, in progress:
        /// reading the invoice from the photo is not done here.</summary>
        public Task<ApiResult<Document>> UploadDocument(byte[] bytes, string filename, string type, string category) => Call((data, account, dossier) =>
        {
            var document = new Document
            {
                Id = NextId(dossier.Documents, d => d.Id),
                Type = type,
                DocStatus = 0,
                Filename = filename,
                OriginalName = filename,
                ImportDate = DateTime.Now,
                Category = category,
            };
            var folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataFile)), "uploads", dossier.Code);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, document.Id + "-" + filename), bytes);
            dossier.Documents.Add(document);
            return document;
        }, true);

        public Task<ApiResult<List<DocumentCategory>>> GetCategories() =>
            Call((data, account, dossier) => data.Categories.Select(c => new DocumentCategory { Category = c }).ToList());

        /// <summary>Documents by state; amounts due within 0-30, 30-60 and 60-90 days (purchases to
        /// suppliers, sales from clients); each month's totals of the current year by invoice date.</summary>
        public Task<ApiResult<Dashboard>> GetDashboard() => Call((data, account, dossier) =>
        {
            var dashboard = new Dashboard();
            foreach (var document in dossier.Documents)
            {
                if (document.DocStatus == -1) dashboard.Failed++;
                else if (document.IsWaiting) dashboard.InProgress++;
                else dashboard.Processed++;

                var purchase = document.Type == "purchases";
                var days = (document.DueDate?.Date - DateTime.Today)?.Days ?? -1;
                var dues = purchase ? dashboard.SupplierDues : dashboard.ClientDues;
                if (days >= 0 && days < 30) dues.Total30 += document.TotalTTC;
                else if (days >= 30 && days < 60) dues.Total60 += document.TotalTTC;
                else if (days >= 60 && days < 90) dues.Total90 += document.TotalTTC;

                if (document.InvoiceDate?.Year == DateTime.Today.Year)
                    (purchase ? dashboard.MonthlyPurchases : dashboard.MonthlySales)[document.InvoiceDate.Value.Month - 1] += document.TotalTTC;
            }
            return dashboard;
        });
    }
}
