/*
 * Routes to the platform effect TorriRen.TransparentSelectableEffect, carrying a colour and a
 * borderless flag for that effect to read.
 */
using MvvmCross;
using Xamarin.Forms;

namespace TorriRen.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class TransparentSelectableEffect : RoutingEffect
    {
        public Color Color { get; set; }

        public bool IsBorderless { get; set; }

        public TransparentSelectableEffect() : base("TorriRen.TransparentSelectableEffect")
        {
        }
    }
}
