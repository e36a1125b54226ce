// Stand-in for the Android part of Xamarin.Essentials (the served netstandard library has no Platform class): Platform.Init.
using Android.App;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Application application) { }
    }
}
