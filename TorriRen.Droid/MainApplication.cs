/*
 * Starts app-wide services once when the Android process creates the application: crash reporting,
 * dialog helpers, image caching, Essentials and the Maps SDK, in the order OnCreate calls them.
 * The class also acts as the Maps SDK callback that reports which renderer was chosen.
 */
using Android.App;
using Android.Gms.Maps;
using Android.Runtime;
using Mindscape.Raygun4Net;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using System;
using TorriRen.Raygun;

namespace NortaLin.Droid
{
    [Application(AllowBackup = true, Theme = "@style/AppTheme", Debuggable = false, ResizeableActivity = true, LargeHeap = true,
        Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", UsesCleartextTraffic = true, Label ="@string/app_name")]
    [MvvmCross.Preserve(AllMembers = true)]
    public class MainApplication : Application, IOnMapsSdkInitializedCallback
    {
        /// <summary>
        /// Xamarin.Android uses this constructor to wrap the Java-side Application instance, so it
        /// must stay.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();

            // Runs first so that crash reporting is attached before the later setup steps run.
            InitRaygun();
            InitAcrDialogs();
            InitFFImageLoading();
            InitEssentials();
            InitGoogleMaps();
        }

        void InitRaygun()
        {
            RaygunClient.Initialize(RaygunAdapter.ApiKey).AttachCrashReporting();
        }

        void InitAcrDialogs()
        {
            Acr.UserDialogs.UserDialogs.Init(this);
        }
        void InitFFImageLoading()
        {
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
        }
        void InitEssentials()
        {
            Xamarin.Essentials.Platform.Init(this);
        }
        void InitGoogleMaps()
        {
            // Asks for the latest renderer and passes this class as the callback; the SDK may
            // still report Legacy to OnMapsSdkInitialized.
            MapsInitializer.Initialize(Android.App.Application.Context, MapsInitializer.Renderer.Latest, this);
        }
        public void OnMapsSdkInitialized(MapsInitializer.Renderer renderer)
        {
            switch (renderer)
            {
                case MapsInitializer.Renderer.Latest:
                    break;

                case MapsInitializer.Renderer.Legacy:
                    break;
            }
        }
    }
}
