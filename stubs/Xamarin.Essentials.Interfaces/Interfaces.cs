// Stand-in for Xamarin.Essentials.Interfaces (not served here): the interfaces the project registers and calls.
namespace Xamarin.Essentials.Interfaces
{
    /// <summary>
    /// Declares fewer members than Xamarin.Essentials, which also has int, float, DateTime,
    /// shared-name and Clear members.
    /// </summary>
    public interface IPreferences
    {
        bool ContainsKey(string key);
        string Get(string key, string defaultValue);
        bool Get(string key, bool defaultValue);
        double Get(string key, double defaultValue);
        long Get(string key, long defaultValue);
        void Remove(string key);
        void Set(string key, string value);
        void Set(string key, bool value);
        void Set(string key, double value);
        void Set(string key, long value);
    }

    public interface IDeviceInfo
    {
    }

    public interface IAppInfo
    {
    }
}
