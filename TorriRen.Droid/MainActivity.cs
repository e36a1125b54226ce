using Android.App;
using Android.OS;
using MvvmCross;
using TorriRen.Core.Helpers;
using Xamarin.Forms.Platform.Android;

namespace TorriRen.Droid
{
    /// <summary>
    /// The launcher: starts Forms and MvvmCross, shows the app's first screen and re-checks the saved
    /// sign-in whenever the activity comes back to the front.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = true)]
    [Preserve(AllMembers = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        Setup _setup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Loads the checkbox renderer's assembly before Forms looks for renderers.
            Seldenor.CheckBox.Android.CheckBoxRenderer.Init();
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            var formsApplication = new TorriRen.UI.FormsApp();
            _setup = new Setup(formsApplication);
            _setup.Initialize();
            LoadApplication(formsApplication);
            _setup.StartAsync().DiscardTask();
        }

        protected override void OnResume()
        {
            base.OnResume();
            _setup.ValidateSavedCredentialsAsync().DiscardTask();
        }
    }
}
