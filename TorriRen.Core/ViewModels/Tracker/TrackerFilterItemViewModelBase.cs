/*
 * Abstract base for tracker filter item view models; it adds nothing beyond passing both adapters
 * to ViewModelBase.
 */
using TorriRen.Core.Adapters;

namespace TorriRen.Core.ViewModels.Tracker
{
    [MvvmCross.Preserve(AllMembers = true)]
    public abstract class TrackerFilterItemViewModelBase
        : ViewModelBase
    {
        protected TrackerFilterItemViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter) 
            : base(localeAdapter, deviceInfoAdapter)
        {
        }
    }
}
