/*
 * Code-behind for a resource dictionary whose colours are declared in XAML. The XAML is compiled
 * at build time and loaded by InitializeComponent.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Resources
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            InitializeComponent();
        }
    }
}
