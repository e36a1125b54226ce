/*
 * A compiled XAML resource dictionary whose constructor loads the entries declared in its paired
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

using Seldenor.Fonts;

namespace TorriRen.UI.Resources {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvvmCross.Preserve(AllMembers = true)]
	public partial class Fonts : ResourceDictionary {
		public Fonts() {
			// Without this call, none of the markup's entries are added to the dictionary.
			InitializeComponent();
		}
	}
}
