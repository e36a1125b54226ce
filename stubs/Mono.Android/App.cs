// Stand-in for Mono.Android (not served here): Application, Activity and the manifest attributes the phone reads.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public bool LargeHeap { get; set; }
        public bool ResizeableActivity { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
    }

    public class Application : Context
    {
        private static Context s_context;

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            s_context = this;
        }

        /// <summary>The application object, once one has been created.</summary>
        public static Context Context => s_context;

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>
    /// The framework calls the protected lifecycle methods; here the phone does, through the
    /// Perform* methods.
    /// </summary>
    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// This only sets IsFinishing. The platform's Finish also runs the pause, stop and destroy
        /// callbacks, which here run only when the caller invokes them.
        /// </summary>
        public virtual void Finish()
        {
            IsFinishing = true;
        }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformStart() => OnStart();

        public void PerformResume() => OnResume();

        public void PerformPause() => OnPause();

        public void PerformStop() => OnStop();

        public void PerformDestroy() => OnDestroy();
    }
}
