// Stand-in for Xam.Plugins.Settings (the phone's preferences): the values are kept in
// settings.json in the app-data folder, so they last across starts.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "settings.json");

        static Dictionary<string, JToken> Read() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JToken>()
            : new Dictionary<string, JToken>();

        static T Get<T>(string key, T defaultValue) => Read().TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;

        static bool Set(string key, JToken value)
        {
            var values = Read();
            values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            return true;
        }

        /// <summary>
        /// fileName is ignored, so all values share settings.json, whereas the plugin keeps them in
        /// a preferences store of that name.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value);
        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value);
    }
}
