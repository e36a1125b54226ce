using MvvmCross;

namespace TorriRen.UI.Views
{
    /// <summary>
    /// The app's tick box; the Seldenor renderer draws it through its base type.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CheckBox : Seldenor.CheckBox.Core.CheckBox
    {
    }
}
