// Stand-in for Xamarin.Essentials.Interfaces (not served here): preferences kept in a JSON file, and the two empty info classes.
using System;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    /// <summary>
    /// Preferences in LocalApplicationData/TorriRen/preferences.json, one flat JSON object (strings,
    /// numbers, true/false), read at construction and written on every change.
    /// </summary>
    public class PreferencesImplementation : IPreferences
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Kept in a JSON file here; Xamarin.Essentials on Android uses the app's
        /// SharedPreferences.
        /// </summary>
        private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TorriRen", "preferences.json");
        private readonly JsonObject _data;

        public PreferencesImplementation()
        {
            _data = File.Exists(_path) ? JsonNode.Parse(File.ReadAllText(_path)) as JsonObject : null;
            _data ??= new JsonObject();
        }

        private T Read<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                if (key == null || !_data.TryGetPropertyValue(key, out var node) || node is not JsonValue value)
                    return defaultValue;
                if (value.TryGetValue<T>(out var result))
                    return result;
                try
                {
                    return (T)Convert.ChangeType(value.ToString(), typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
        }

        private void Write(string key, JsonNode value)
        {
            lock (_lock)
            {
                if (value == null)
                    _data.Remove(key);
                else
                    _data[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, _data.ToJsonString());
            }
        }

        public bool ContainsKey(string key) { lock (_lock) return _data.ContainsKey(key); }
        public string Get(string key, string defaultValue) => Read(key, defaultValue);
        public bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public double Get(string key, double defaultValue) => Read(key, defaultValue);
        public long Get(string key, long defaultValue) => Read(key, defaultValue);
        public void Remove(string key) => Write(key, null);
        public void Set(string key, string value) => Write(key, value);
        public void Set(string key, bool value) => Write(key, value);
        public void Set(string key, double value) => Write(key, value);
        public void Set(string key, long value) => Write(key, value);
    }

    /// <summary>
    /// Empty here; the Xamarin.Essentials class reports the device's model, manufacturer, platform
    /// and version.
    /// </summary>
    public class DeviceInfoImplementation : IDeviceInfo
    {
    }

    /// <summary>
    /// Empty here; the Xamarin.Essentials class reports the app's name, package name and version.
    /// </summary>
    public class AppInfoImplementation : IAppInfo
    {
    }
}
