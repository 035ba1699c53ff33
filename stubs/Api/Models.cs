// Stand-in for the maker's API client models (not served): only the members the app calls.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixriren.Api.Common.Models
{
    public class FilterProperty
    {
        public string property { get; set; }
        public string value { get; set; }
    }

    public class DataFilter
    {
        public List<FilterProperty> Filters { get; set; } = new List<FilterProperty>();
        public int Page { get; set; } = 1;
    }

    public class ApiResult<T>
    {
        public T Data { get; set; }
        public bool HaveError { get; set; }
    }

    /// <summary>One page of a list.</summary>
    public class DataPage<T>
    {
        public int Page { get; set; }
        public List<T> Data { get; set; } = new List<T>();
    }
}

namespace Ixriren.Api.CashManager.Suppliers.Models
{
    public class Supplier
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>0 supplier, 1 client, 2 client and supplier, 3 other.</summary>
        public int Type { get; set; }
    }
}

namespace Cegid.Api.CashManager.Authentication.Models
{
    public class AuthToken
    {
        public string access_token { get; set; }
    }
}

namespace Cegid.Api.CashManager.MultiDossier.Models
{
    /// <summary>A company file.</summary>
    public class MultiDossiers
    {
        public string Code { get; set; }
        public string Name { get; set; }
        [JsonIgnore]
        public string NameEwsIdent => Name + " (" + Code + ")";
    }
}

namespace Cegid.Api.CashManager.Entities
{
    public class UserAccount
    {
        public string Name { get; set; }
        public string Email { get; set; }
        /// <summary>The company file's name.</summary>
        public string Dossier { get; set; }
        /// <summary>How many company files the user has.</summary>
        public int DossierCount { get; set; }
    }

    public class DocumentCategory
    {
        public string Category { get; set; }
    }

    public class DueTotals
    {
        public decimal Total30 { get; set; }
        public decimal Total60 { get; set; }
        public decimal Total90 { get; set; }
    }

    public class Dashboard
    {
        public int Processed { get; set; }
        public int InProgress { get; set; }
        public int Failed { get; set; }
        public DueTotals SupplierDues { get; set; } = new DueTotals();
        public DueTotals ClientDues { get; set; } = new DueTotals();
        public decimal[] MonthlyPurchases { get; set; } = new decimal[12];
        public decimal[] MonthlySales { get; set; } = new decimal[12];
    }
}

namespace Cegid.Api.CashManager.Documents.Models
{
    using Ixriren.Api.CashManager.Suppliers.Models;

    public class Vat
    {
        public decimal Rate { get; set; }
        public decimal Amount { get; set; }
    }

    public class Document
    {
        public int Id { get; set; }
        /// <summary>"purchases" or "sales".</summary>
        public string Type { get; set; }
        /// <summary>-1 recognition failed, 0 to 2 in progress, above 2 processed.</summary>
        public int DocStatus { get; set; }
        public string Filename { get; set; }
        public string OriginalName { get; set; }
        public DateTime ImportDate { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public DateTime? DueDate { get; set; }
        public string InvoiceNumber { get; set; }
        public Supplier Supplier { get; set; }
        public string Currency { get; set; }
        public decimal TotalTTC { get; set; }
        public List<Vat> Vats { get; set; } = new List<Vat>();
        /// <summary>0, or the id of the document this one repeats.</summary>
        public int DuplicateId { get; set; }
        public string Category { get; set; }

        [JsonIgnore] public bool IsWaiting => DocStatus >= 0 && DocStatus <= 2;
        /// <summary>Recognition has ended, well (above 2) or not (-1).</summary>
        [JsonIgnore] public bool IsProcessed => !IsWaiting;
        [JsonIgnore] public bool HasSupplier => Supplier != null;
        [JsonIgnore] public bool MissingSupplier => !HasSupplier;
        [JsonIgnore] public string FormattedInvoiceDate => InvoiceDate?.ToString("dd/MM/yyyy") ?? "";
        [JsonIgnore] public string CurrencyTTC => TotalTTC.ToString("N2") + " " + Currency;
        [JsonIgnore] public string HexColor => DocStatus == -1 ? "#F2746A" : IsWaiting ? "#FFBE4F" : "#01BD9F";
        [JsonIgnore] public string StatusIconUrl => DocStatus == -1 ? "status_failed" : IsWaiting ? "status_waiting" : "status_ok";
    }
}

namespace Cegid.Common.Singleton
{
    public static class ApplicationParameters
    {
        /// <summary>The API's base address, from ACQUISITION_API_URL; it ends with a slash.</summary>
        public static string BaseCashManagerApiUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("ACQUISITION_API_URL");
                return string.IsNullOrEmpty(url) ? "https://localhost/" : url.TrimEnd('/') + "/";
            }
        }
    }
}
