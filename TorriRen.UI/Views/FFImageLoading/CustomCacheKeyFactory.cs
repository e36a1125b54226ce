/*
 * Gives the image loader the Key of a CustomStreamImageSource as its cache key. For every other
 * kind of image source it returns null.
 */
using FFImageLoading.Forms;
using MvvmCross;
using Xamarin.Forms;

namespace TorriRen.UI.Views.FFImageLoading
{
    [Preserve(AllMembers = true)]
    public class CustomCacheKeyFactory : ICacheKeyFactory
    {
        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            if (imageSource is CustomStreamImageSource src)
            {
                return src.Key;
            }
            return null;
        }
    }
}
