/*
 * Code-behind for a StackLayout list item whose content comes from compiled XAML, with every
 * member kept from linker trimming.
 */
using MvvmCross;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Pages.Tracker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers =true)]
    public partial class TrackerFilterGroupListItemView : Xamarin.Forms.StackLayout
    {
        public TrackerFilterGroupListItemView()
        {
            // Builds the child views declared in the XAML; without this call the layout stays
            // empty.
            InitializeComponent();
        }
    }
}
