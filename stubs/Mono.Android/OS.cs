// Stand-in for Mono.Android (not served here): Bundle and the build version.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        Tiramisu = 33
    }

    public class Build
    {
        public class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}
