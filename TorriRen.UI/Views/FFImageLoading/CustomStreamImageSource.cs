/*
 * A stream image source carrying a string Key, which CustomCacheKeyFactory returns as its cache
 * key.
 */
using MvvmCross;
using Xamarin.Forms;

namespace TorriRen.UI.Views.FFImageLoading
{
    [Preserve(AllMembers = true)]
    public class CustomStreamImageSource : StreamImageSource
    {
        public string Key { get; set; }
    }
}
