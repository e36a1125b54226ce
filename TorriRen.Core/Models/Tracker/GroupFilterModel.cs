using MvvmCross;

namespace TorriRen.Core.Models.Tracker
{
    /// <summary>
    /// One group filter entry; Title is compared with the marker's group.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GroupFilterModel
    {
        public string Title { get; }

        public bool IsSelected { get; }

        public GroupFilterModel(string title, bool isSelected)
        {
            Title = title;
            IsSelected = isSelected;
        }
    }
}
