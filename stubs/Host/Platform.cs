// Stand-in for the phone platform projects (Android, iOS): they start Xamarin.Forms and load App.
// Here Init sets up the services Forms asks the platform for, and Describe is a text renderer in
// place of the native ones: a page's title, then the text of its visible labels, entries and buttons
// and the entries of its charts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public static class Platform
    {
        public static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new ScreenInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        public static IEnumerable<string> Describe(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    return Describe(flyout.Flyout).Concat(Describe(flyout.Detail));
                case NavigationPage navigation:
                    return Describe(navigation.CurrentPage);
                case null:
                    return Enumerable.Empty<string>();
            }
            return new[] { page.Title }.Concat(Texts(page)).Where(t => !string.IsNullOrEmpty(t));
        }

        static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            switch (element)
            {
                case Label label: yield return label.Text; break;
                case Entry entry: yield return entry.Text; break;
                case Button button: yield return button.Text; break;
                case Microcharts.Forms.ChartView chart when chart.Chart != null:
                    foreach (var entry in chart.Chart.Entries)
                        yield return entry.Label + ": " + entry.ValueLabel;
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var text in Texts(child))
                    yield return text;
        }

        class ScreenInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class NoTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => "Host";
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            /// <summary>
            /// The action runs at once on the calling thread, whereas the phone platforms queue it
            /// to run later on the UI thread.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            /// <summary>
            /// This ticker never ticks, so Forms animations do not advance as they would on a
            /// phone.
            /// </summary>
            public Ticker CreateTicker() => new NoTicker();
            public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 12,
                NamedSize.Large => 20,
                NamedSize.Title => 24,
                _ => 16,
            };

            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// Every address gives an empty stream here, where a platform would fetch its content.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(Stream.Null);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => Console.WriteLine("Open: " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
            }

            public void QuitApplication() { }
            /// <summary>
            /// Every view measures 100 by 40, where native views measure their content.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        }
    }
}
