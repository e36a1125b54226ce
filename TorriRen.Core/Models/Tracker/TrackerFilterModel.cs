using MvvmCross;

namespace TorriRen.Core.Models.Tracker
{
    /// <summary>
    /// One status filter entry; Id is compared with the marker's status.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TrackerFilterModel
    {
        public int Id { get; }

        public string Title { get; }

        public bool IsSelected { get; }

        public TrackerFilterModel(int id, string title, bool isSelected)
        {
            Id = id;
            Title = title;
            IsSelected = isSelected;
        }
    }
}
