using System.Collections.Generic;
using MvvmCross;

namespace TorriRen.Core.Models.Tracker
{
    /// <summary>
    /// The tracker list filter: which statuses and which groups are shown.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class FilterConfigModel
    {
        public List<TrackerFilterModel> TrackerFilter { get; set; }

        public List<GroupFilterModel> GroupFilter { get; set; }
    }
}
