using MvvmCross;
using Xamarin.Essentials.Interfaces;

namespace TorriRen.Core.Adapters
{
    /// <summary>
    /// Marks the preferences store that lives only in memory.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IInMemoryPreferences : IPreferences
    {
    }
}
