// Stand-in for Xamarin.Essentials (the phone's own services), which throws off a phone.
// Holds only what the app calls: the app-data folder, the browser, the share sheet, the app's version.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>The folder named by ACQUISITION_APP_DATA, else ~/.acquisition; created on first use.</summary>
        public static string AppDataDirectory
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ACQUISITION_APP_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".acquisition");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    /// <summary>The browser is another program: the address it would open is printed.</summary>
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("Browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class AppInfo
    {
        public static string VersionString =>
            (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString(3);
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    /// <summary>The share sheet is another program: what would be shared is printed.</summary>
    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine("Share: " + request.Title + Environment.NewLine + request.Text);
            return Task.CompletedTask;
        }
    }
}
