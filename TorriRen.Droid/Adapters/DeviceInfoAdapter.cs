/*
 * Reports screen facts to shared code from Android's current display metrics. The metrics are read
 * again on each access, so a rotation shows in the next value. Bar sizes and safe-area insets are
 * always reported as zero.
 */
using System.Globalization;
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models.Device;

namespace TorriRen.Droid.Adapters
{
    /// <summary>
    /// Screen size in points from the display metrics, the system language and Android as the OS.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DeviceInfoAdapter : IDeviceInfoAdapter
    {
        static Android.Util.DisplayMetrics Metrics => Android.App.Application.Context.Resources.DisplayMetrics;

        /// <summary>
        /// Pixels divided by density give points; for example, 1080 pixels at density 2.625 give
        /// about 411.4.
        /// </summary>
        public float ScreenWidthInPoints => Metrics.WidthPixels / Metrics.Density;

        public float ScreenHeightInPoints => Metrics.HeightPixels / Metrics.Density;

        public float StatusBarHeightInPoints => 0;

        public float SoftButtonsBarHeightInPoints => 0;

        public float SoftButtonsBarWidthInPoints => 0;

        /// <summary>
        /// Only a strictly wider screen counts as landscape, so a square screen is portrait.
        /// </summary>
        public DeviceOrientation Orientation => ScreenWidthInPoints > ScreenHeightInPoints ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;

        public Thickness<float> SafeAreaInsets => new Thickness<float>();

        public DeviceInfo DeviceInfo { get; } = new DeviceInfo();

        public OSInfo OSInfo { get; } = new OSInfo { Type = OSType.Android };

        public string DeviceLanguage => CultureInfo.CurrentUICulture.Name;
    }
}
