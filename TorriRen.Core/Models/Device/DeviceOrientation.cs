/*
 * Two screen orientations, Portrait or Landscape; Portrait is the default value.
 */
using MvvmCross;

namespace TorriRen.Core.Models.Device
{
    [Preserve(AllMembers = true)]
    public enum DeviceOrientation
    {
        Portrait,
        Landscape
    }
}
