/*
 * Routes to the platform effect with ID TorriRen.KeyboardAutohideEffect and carries no settings.
 */
using MvvmCross;
using Xamarin.Forms;

namespace TorriRen.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class KeyboardAutohideEffect : RoutingEffect
    {
        public KeyboardAutohideEffect() : base("TorriRen.KeyboardAutohideEffect")
        {
        }
    }
}
