/*
 * Test support that runs the app in-process on the Host stubs. Each AppTest gets its own temporary
 * folder holding the app-data folder and api.json, and environment variables point the app and its
 * API there. The constructor also empties the singleton managers' cached data and filters, and
 * puts Dialogs in place so confirmations get a fixed answer and messages are recorded. A test
 * writes the API data with ApiData, then calls Start, reaches pages through Main, Detail, Menu and
 * Shown, and reads them as text with Text. Environment variables, the console and the singletons
 * are process-wide, which is why parallel test runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acquisition.Modules.Documents;
using Acquisition.Modules.Dossiers;
using Acquisition.Modules.Suppliers;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Acquisition.Tests
{
    /// <summary>The user's answers: Confirm gives Answer and every message is kept.</summary>
    public class Dialogs : IUserDialogs
    {
        /// <summary>
        /// Every ConfirmAsync returns this. It is false by default, so confirmations are declined
        /// unless a test sets it.
        /// </summary>
        public bool Answer;
        /// <summary>
        /// Alerts, confirmations and toasts all land here in call order. Loading indicators are not
        /// recorded.
        /// </summary>
        public List<string> Messages = new List<string>();

        public void Alert(string message, string title = null, string okText = null) => Messages.Add(message);
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            Messages.Add(message);
            return Task.FromResult(Answer);
        }
        public void ShowLoading(string title = null, MaskType? maskType = null) { }
        public void HideLoading() { }
        public void Toast(string message) => Messages.Add(message);
    }

    /// <summary>Starts the app as stubs/Host does, on a new app-data folder and API data file of the test's own.</summary>
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance, removed by Dispose. xUnit builds a new instance for
        /// each test, so no two tests share files.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "acq-" + Guid.NewGuid().ToString("N"));
        protected readonly Dialogs Dialogs = new Dialogs();
        /// <summary>
        /// Console.SetOut routes lines printed by the stubs (browser, share, opened addresses) here
        /// instead of to the real console.
        /// </summary>
        protected readonly StringWriter Console = new StringWriter();
        protected App App;

        /// <summary>
        /// AppTest is not generic, so this runs once per process, before any test builds a page
        /// that needs the Forms platform services.
        /// </summary>
        static AppTest() => Host.Platform.Init();

        /// <summary>
        /// The environment variables and dialogs must be in place before Start builds App. The
        /// managers are singletons that outlive a test, so their data and filters are emptied here.
        /// </summary>
        protected AppTest()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "app"));
            Environment.SetEnvironmentVariable("ACQUISITION_APP_DATA", Path.Combine(Folder, "app"));
            Environment.SetEnvironmentVariable("ACQUISITION_API_DATA", Path.Combine(Folder, "api.json"));
            Environment.SetEnvironmentVariable("ACQUISITION_API_URL", "https://api.test/");
            // Removing these variables means there is no camera by default, and the gallery acts
            // as if the user cancelled.
            Environment.SetEnvironmentVariable("ACQUISITION_CAMERA_IMAGE", null);
            Environment.SetEnvironmentVariable("ACQUISITION_GALLERY_IMAGE", null);
            UserDialogs.Instance = Dialogs;
            System.Console.SetOut(Console);
            // dynamic lets four managers of different types be cleared alike. Each one needs a
            // Data with Clear and a DataFilter with Filters.
            foreach (var mgr in new dynamic[] { SuppliersManager.Instance, PurchasesDocumentManager.Instance, SalesDocumentManager.Instance, DossiersManager.Instance })
            {
                mgr.Data.Clear();
                mgr.DataFilter.Filters.Clear();
            }
            // Both document managers start every test at DateFilterIdx 1, whatever an earlier test
            // chose.
            PurchasesDocumentManager.Instance.DateFilterIdx = SalesDocumentManager.Instance.DateFilterIdx = 1;
            UploadsManager.Instance.Data.Clear();
        }

        /// <summary>
        /// Deletes the folder recursively, including the app's settings.json and the API file.
        /// </summary>
        public void Dispose() => Directory.Delete(Folder, true);

        protected static object Supplier(int id, string name, int type = 0) => new { Id = id, Name = name, Type = type };

        /// <summary>
        /// Builds one document for the API file, with dates relative to now so date filters keep
        /// matching. InvoiceDate is set only when status is above 2, and DueDate only when dueIn is
        /// 0 or more. The single VAT line is total / 6, the VAT inside a total that includes 20%
        /// VAT: Doc(1, "purchases", 3, 0, s, 120) gives an invoice dated today and a VAT of 20 on
        /// 120.
        /// </summary>
        protected static object Doc(int id, string type, int status, int daysAgo, object supplier = null, decimal total = 0, string number = null, int dueIn = -1, int duplicateId = 0) => new
        {
            Id = id, Type = type, DocStatus = status, Filename = $"doc{id}.jpg", OriginalName = $"scan{id}.jpg",
            ImportDate = DateTime.Now.AddDays(-daysAgo), InvoiceDate = status > 2 ? DateTime.Today.AddDays(-daysAgo) : (DateTime?)null,
            DueDate = dueIn >= 0 ? DateTime.Today.AddDays(dueIn) : (DateTime?)null,
            InvoiceNumber = number, Supplier = supplier, Currency = "EUR", TotalTTC = total,
            Vats = new[] { new { Rate = 20m, Amount = total / 6 } }, DuplicateId = duplicateId, Category = "Fuel",
        };

        /// <summary>The API's data: accounts tok-a (file A) and tok-b (file B) of one user, tok-c (file C) of another.</summary>
        protected void ApiData(IEnumerable<object> suppliers = null, IEnumerable<object> documents = null) =>
            File.WriteAllText(ApiFile, JsonConvert.SerializeObject(new
            {
                Categories = new[] { "Fuel", "Meals" },
                Accounts = new[]
                {
                    new { Token = "tok-a", Name = "Ann Lee", Email = "ann@test.org", Dossier = "A" },
                    new { Token = "tok-b", Name = "Ann Lee", Email = "ann@test.org", Dossier = "B" },
                    new { Token = "tok-c", Name = "Carl Roy", Email = "carl@test.org", Dossier = "C" },
                },
                Dossiers = new[]
                {
                    new { Code = "A", Name = "Alpha", Suppliers = (suppliers ?? new object[0]).ToArray(), Documents = (documents ?? new object[0]).ToArray() },
                    new { Code = "B", Name = "Beta", Suppliers = new object[0], Documents = new object[0] },
                    new { Code = "C", Name = "Gamma", Suppliers = new object[0], Documents = new object[0] },
                },
            }));

        protected string ApiFile => Path.Combine(Folder, "api.json");

        /// <summary>
        /// Re-reads the file on each access, so every read sees the API data as last saved.
        /// </summary>
        protected JObject Api => JObject.Parse(File.ReadAllText(ApiFile));

        /// <summary>
        /// Dossiers[0] is file A (Alpha), the file tok-a is signed into.
        /// </summary>
        protected JArray ApiDocuments => (JArray)Api["Dossiers"][0]["Documents"];

        protected JArray ApiSuppliers => (JArray)Api["Dossiers"][0]["Suppliers"];

        /// <summary>Starts the app; with tok-a or tok-c, signed in with it as after an earlier sign-in.</summary>
        protected void Start(string token = null)
        {
            // A test that did not call ApiData gets the three accounts and files, with no
            // suppliers or documents.
            if (!File.Exists(ApiFile))
                ApiData();
            // Writing settings.json before App is built makes the app start signed in. tok-a gets
            // Alpha with MultiDossier true; any other token gets Gamma with false.
            if (token != null)
                File.WriteAllText(Path.Combine(Folder, "app", "settings.json"), JsonConvert.SerializeObject(new
                {
                    IsLoggedIn = true, AuthToken = token, Dossier = token == "tok-a" ? "Alpha" : "Gamma", MultiDossier = token == "tok-a",
                }));
            // SendStart runs the app's OnStart, as the platform does after loading it.
            App = new App();
            App.SendStart();
        }

        /// <summary>
        /// A static member cannot read the App field, so App here names the type and this reads its
        /// static MasterDetailPage.
        /// </summary>
        protected static FlyoutPage Main => App.MasterDetailPage;

        protected static NavigationPage Detail => (NavigationPage)Main.Detail;

        /// <summary>The page on top of the detail's navigation, sent Appearing as the platform would.</summary>
        protected static T Shown<T>() where T : Page
        {
            // Fails the test if the top page is of another type. Appearing is sent on every call,
            // so calling this twice runs the page's appearing logic twice.
            var page = Assert.IsType<T>(Detail.CurrentPage);
            page.SendAppearing();
            return page;
        }

        /// <summary>
        /// The flyout's binding context must be the menu view model, or this cast throws.
        /// </summary>
        protected static MenuViewModel Menu => (MenuViewModel)Main.Flyout.BindingContext;

        protected static T Find<T>(Element root, string name) where T : Element => root.FindByName<T>(name);

        /// <summary>
        /// Walks the logical tree depth-first, giving each element before its descendants. The root
        /// itself is not included.
        /// </summary>
        protected static IEnumerable<T> All<T>(Element root) where T : Element =>
            ((IElementController)root).LogicalChildren.SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(All<T>(c)));

        /// <summary>
        /// One line per text from the host renderer: the page title, then visible labels, entries,
        /// buttons and chart entries.
        /// </summary>
        protected static string Text(Page page) => string.Join("\n", Host.Platform.Describe(page));

        /// <summary>The web sign-in page goes to the address: the events its web view raises.</summary>
        protected static void Navigate(Page page, string url)
        {
            // Raising Navigating and then Navigated imitates the web view loading the address, so
            // the sign-in page's handlers run as they would on a phone.
            var webView = Find<WebView>(page, "WebViewCegidPassport");
            webView.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url));
            webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, null, url, WebNavigationResult.Success));
        }

        protected static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times, 50 ms apart (about five seconds), then asserts once more, so
            // a condition first met on the last check still passes.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }
    }
}
