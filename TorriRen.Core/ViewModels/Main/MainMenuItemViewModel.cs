/*
 * Maps a fixed menu-entry type to the icon string and localized title that a menu row binds to.
 * The type is set once in the constructor, and Icon and Title are worked out again from it on
 * every read, with Title fetched through the inherited Resources indexer. IsSelected is the only
 * value that changes, and setting it raises the change notifications a bound row reacts to.
 */
using TorriRen.Core.Adapters;
using System;
using MvvmCross;

namespace TorriRen.Core.ViewModels.Main
{
    /// <summary>
    /// Entry in the main menu; its icon glyph and localized title come from its type.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MainMenuItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Readonly, so an item stays tied to one menu entry for its whole lifetime.
        /// </summary>
        private readonly Types _type;
        private bool _isSelected;

        public Types Type => _type;

        public string Icon
        {
            get
            {
                // Computed on each read rather than cached; a new Types member needs a case here
                // and in Title, or it falls through to the default.
                switch (_type)
                {
                    case Types.TrackerList:
                        {
                            return "\uF007";
                        }
                    case Types.Map:
                        {
                            return "\uF3C5";
                        }
                    case Types.Settings:
                        {
                            return "\uF013";
                        }
                    // Unknown types get an empty icon and title rather than an exception.
                    default:
                        {
                            return string.Empty;
                        }
                }
            }
        }

        public string Title
        {
            get
            {
                // Looked up on every read rather than stored, so each notification makes the view
                // read the current resource value again.
                switch (_type)
                {
                    case Types.TrackerList:
                        {
                            return Resources["MainPageMenuTrackerList"];
                        }
                    case Types.Map:
                        {
                            return Resources["MainPageMenuMap"];
                        }
                    case Types.Settings:
                        {
                            return Resources["MainPageMenuSettings"];
                        }
                    default:
                        {
                            return string.Empty;
                        }
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SetProperty notifies only when the value differs, but the Android notification
                // below runs on every set, even an unchanged one.
                SetProperty(ref _isSelected, value);

                // On Android, selection also raises Icon and Title changes so the menu row
                // redraws; other platforms only get IsSelected.
                if (OSType == Models.Device.OSType.Android)
                {
                    RaisePropertiesChanged(nameof(Icon), nameof(Title));
                }
            }
        }

        public MainMenuItemViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            Types type) : base(localeAdapter, deviceInfoAdapter)
        {
            _type = type;
        }

        /// <summary>
        /// Declaration order gives TrackerList the underlying value 0, Map 1 and Settings 2;
        /// reordering the members changes those numbers.
        /// </summary>
        public enum Types
        {
            TrackerList,
            Map,
            Settings
        }
    }
}
