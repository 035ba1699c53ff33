/*
 * Builds the dashboard's charts from one API call made when the model is created. The charts are a
 * donut of processed, in-progress and failed counts, bars of supplier and client dues by age, and
 * bars of monthly purchases and sales. Each chart is a bindable property that is replaced as a
 * whole, so assigning it redraws the page. On an API error the properties keep their start values:
 * null charts and empty due totals.
 */
using System.Globalization;
using System.Linq;
using Cegid.Api.CashManager;
using Cegid.Api.CashManager.Entities;
using Microcharts;
using SkiaSharp;

namespace Acquisition
{
    /// <summary>The dashboard of the current company file, from the API's totals.</summary>
    public class HomeViewModel : BaseViewModel
    {
        static readonly SKColor Green = SKColor.Parse("#01BD9F");
        static readonly SKColor Orange = SKColor.Parse("#FFBE4F");
        static readonly SKColor Red = SKColor.Parse("#E77371");
        static readonly SKColor LightGreen = SKColor.Parse("#ADD67C");
        static readonly SKColor Blue = SKColor.Parse("#26A0F5");

        public HomeViewModel()
        {
            DossierName = Settings.Dossier;
            // Load is async void and started here, so the constructor returns before the data
            // arrives and load errors are not reported.
            Load();
        }

        public string DossierName { get; }

        Chart summaryPie, supplierDues, clientDues, monthlyPurchases, monthlySales;
        /// <summary>
        /// These start as empty totals so the sub-total bindings have an object before the
        /// dashboard loads.
        /// </summary>
        DueTotals supplierDueSubTotal = new DueTotals(), clientDueSubTotal = new DueTotals();

        public Chart SummaryPie { get => summaryPie; set => SetProperty(ref summaryPie, value); }
        public Chart SupplierDues { get => supplierDues; set => SetProperty(ref supplierDues, value); }
        public Chart ClientDues { get => clientDues; set => SetProperty(ref clientDues, value); }
        public DueTotals SupplierDueSubTotal { get => supplierDueSubTotal; set => SetProperty(ref supplierDueSubTotal, value); }
        public DueTotals ClientDueSubTotal { get => clientDueSubTotal; set => SetProperty(ref clientDueSubTotal, value); }
        public Chart MonthlyPurchases { get => monthlyPurchases; set => SetProperty(ref monthlyPurchases, value); }
        public Chart MonthlySales { get => monthlySales; set => SetProperty(ref monthlySales, value); }

        async void Load()
        {
            IsBusy = true;
            var result = await CashManagerApi.Instance.GetDashboard();
            // Busy is cleared before the error check, so a failed load also clears it.
            IsBusy = false;
            if (result.HaveError)
                return;

            var totals = result.Data;
            SummaryPie = new DonutChart
            {
                Entries = new[]
                {
                    Entry(totals.Processed, Resources.Resources.Processed, Green),
                    Entry(totals.InProgress, Resources.Resources.InProgress, Orange),
                    Entry(totals.Failed, Resources.Resources.Failed, Red),
                },
            };
            SupplierDueSubTotal = totals.SupplierDues;
            ClientDueSubTotal = totals.ClientDues;
            SupplierDues = DuesChart(totals.SupplierDues);
            ClientDues = DuesChart(totals.ClientDues);
            MonthlyPurchases = MonthlyChart(totals.MonthlyPurchases);
            MonthlySales = MonthlyChart(totals.MonthlySales);
        }

        /// <summary>
        /// Value labels use N0, so 1234.6 shows as "1,235" in an English culture; the float cast is
        /// used only for the bar height.
        /// </summary>
        static ChartEntry Entry(decimal value, string label, SKColor color) =>
            new ChartEntry((float)value) { Label = label, ValueLabel = value.ToString("N0"), Color = color };

        /// <summary>
        /// Three bars built from Total30, Total60 and Total90, labelled for the first 30 days, 30
        /// to 60 days and 60 to 90 days.
        /// </summary>
        static Chart DuesChart(DueTotals dues) => new BarChart
        {
            Entries = new[]
            {
                Entry(dues.Total30, Resources.Resources.First30Days, Red),
                Entry(dues.Total60, Resources.Resources.Between30to60Days, Orange),
                Entry(dues.Total90, Resources.Resources.Between60to90Days, LightGreen),
            },
        };

        /// <summary>
        /// The array index sets the month: index 0 is labelled with the current culture's
        /// abbreviation of month 1, for example "Jan".
        /// </summary>
        static Chart MonthlyChart(decimal[] totals) => new BarChart
        {
            Entries = totals.Select((total, month) => Entry(total, CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month + 1), Blue)).ToArray(),
        };
    }
}
