/*
 * Picks one of three data templates for each list item, based on the runtime type of the item's
 * view model.
 */
using MvvmCross;
using Xamarin.Forms;

namespace TorriRen.UI.Pages.Tracker
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TrackerFilterListItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultItem { get; set; }
        public DataTemplate HeaderItem { get; set; }
        public DataTemplate GroupItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // This type is tested first, so an item that is both view model types gets
            // DefaultItem.
            if (item is Core.ViewModels.Tracker.TrackerFilterListViewModel)
            {
                return DefaultItem;
            }
            else if (item is Core.ViewModels.Tracker.TrackerFilterGroupListViewModel)
            {
                return GroupItem;
            }
            else
            {
                // Any other item, null included, gets HeaderItem.
                return HeaderItem;
            }
        }
    }
}
