/*
 * Gives a no-op extension that marks a task as deliberately not awaited.
 */
using System.Threading.Tasks;

using MvvmCross;

namespace TorriRen.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class TaskExtensions
    {
        public static void DiscardTask(this Task ignored)
        {
        }
    }
}
