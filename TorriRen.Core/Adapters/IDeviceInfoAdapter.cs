/*
 * Read-only view of the screen and device: screen sizes in points as floats, orientation,
 * safe-area insets, device and OS details, and the device language.
 */
using MvvmCross;
using TorriRen.Core.Models.Device;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IDeviceInfoAdapter
    {
        float ScreenWidthInPoints { get; }

        float ScreenHeightInPoints { get; }

        float StatusBarHeightInPoints { get; }

        float SoftButtonsBarHeightInPoints { get; }

        float SoftButtonsBarWidthInPoints { get; }

        DeviceOrientation Orientation { get; }

        Thickness<float> SafeAreaInsets { get; }

        DeviceInfo DeviceInfo { get; }

        OSInfo OSInfo { get; }

        /// <summary>
        /// LocaleAdapter reads this value, swaps underscores for hyphens and turns the result into
        /// a CultureInfo.
        /// </summary>
        string DeviceLanguage { get; }
    }
}
