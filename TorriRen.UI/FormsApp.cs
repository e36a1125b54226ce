using MvvmCross;
using TorriRen.UI.Resources;
using TorriRen.UI.ValueConverters;
using Xamarin.Forms;

namespace TorriRen.UI
{
    /// <summary>
    /// The Forms application: its resources hold the styles, colours, fonts and the Not
    /// converter (true to false, anything else to true) that every page looks up.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class FormsApp : Application
    {
        public FormsApp()
        {
            // Colors again at this level: the code's Resources[...] lookups do not search the
            // dictionaries merged into Styles.
            Resources.MergedDictionaries.Add(new Colors());
            Resources.MergedDictionaries.Add(new Styles());
            Resources.MergedDictionaries.Add(new Fonts());
            Resources.Add("Not", new BooleanTemplatedConverter<bool> { True = false, False = true });
        }
    }
}
