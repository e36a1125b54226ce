/*
 * Lets an item check itself against a filter string and report the outcome as a bool.
 */
using MvvmCross;

namespace TorriRen.Core.Models
{
    [Preserve(AllMembers = true)]
    public interface IFilterable
    {
        bool Apply(string filter);
    }
}
