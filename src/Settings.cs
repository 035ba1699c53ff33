/*
 * Reads and writes the app's sign-in state and current company file as key-value preferences
 * through the settings plugin, each property under its own name as key. Nothing is cached: each
 * get and set goes to the store, so a value set anywhere is seen by the next read.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Acquisition
{
    /// <summary>The app's settings, kept in the phone's preferences.</summary>
    public static class Settings
    {
        static ISettings AppSettings => CrossSettings.Current;

        public static string AuthToken
        {
            // An empty string, not null, means no token; MultiDossierViewModel clears it this way
            // before a new sign-in.
            get => AppSettings.GetValueOrDefault(nameof(AuthToken), "");
            set => AppSettings.AddOrUpdateValue(nameof(AuthToken), value);
        }

        public static bool IsLoggedIn
        {
            get => AppSettings.GetValueOrDefault(nameof(IsLoggedIn), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsLoggedIn), value);
        }

        public static string UserEmail
        {
            get => AppSettings.GetValueOrDefault(nameof(UserEmail), "");
            set => AppSettings.AddOrUpdateValue(nameof(UserEmail), value);
        }

        /// <summary>The current company file's name.</summary>
        public static string Dossier
        {
            get => AppSettings.GetValueOrDefault(nameof(Dossier), "");
            set => AppSettings.AddOrUpdateValue(nameof(Dossier), value);
        }

        /// <summary>Whether the user has more than one company file.</summary>
        public static bool MultiDossier
        {
            get => AppSettings.GetValueOrDefault(nameof(MultiDossier), false);
            set => AppSettings.AddOrUpdateValue(nameof(MultiDossier), value);
        }
    }
}
