/*
 * Resource dictionary whose entries are declared in paired, build-time compiled XAML and loaded
 * when constructed.
 */
using MvvmCross;
using TorriRen.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorriRen.UI.Resources
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Fills the dictionary from that XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
