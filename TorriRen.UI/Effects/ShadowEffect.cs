/*
 * Routes to the platform effect TorriRen.ShadowEffect, carrying a radius, a colour and X/Y offsets
 * for that effect to read.
 */
using MvvmCross;
using Xamarin.Forms;

namespace TorriRen.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class ShadowEffect : RoutingEffect
    {
        public float Radius { get; set; }

        public Color Color { get; set; }

        public float DistanceX { get; set; }

        public float DistanceY { get; set; }

        public ShadowEffect() : base("TorriRen.ShadowEffect")
        {
        }
    }
}
