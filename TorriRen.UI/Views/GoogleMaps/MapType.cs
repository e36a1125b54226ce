/*
 * Names three map display modes: Normal, Satellite and Hybrid.
 */
using MvvmCross;

namespace TorriRen.UI.Views.GoogleMaps
{
    [Preserve(AllMembers = true)]
    public enum MapType
    {
        Normal,
        Satellite,
        Hybrid
    }
}
