/*
 * Identifies the platform as iOS or Android; iOS is the default.
 */
using MvvmCross;

namespace TorriRen.Core.Models.Device
{
    [Preserve(AllMembers = true)]
    public enum OSType
    {
        iOS,
        Android
    }
}
