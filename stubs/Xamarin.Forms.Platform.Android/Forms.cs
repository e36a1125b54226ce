// Stand-in for Xamarin.Forms.Platform.Android (not served here): Forms.Init with headless platform services, and FormsAppCompatActivity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    using Xamarin.Forms.Platform.Android;

    public static class Forms
    {
        /// <summary>
        /// Makes Xamarin.Forms usable: platform services bound to the calling thread as the main
        /// thread, the screen of the context, and the renderers of the loaded assemblies.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new HeadlessPlatformServices(activity);
            Device.Info = new HeadlessDeviceInfo(activity);
            // Always Phone here, whereas Xamarin.Forms picks Phone or Tablet from the screen's
            // smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
            DependencyService.Register<IDeserializer, HeadlessDeserializer>();
            // Only renderer exports are registered here; Xamarin.Forms also registers exported
            // cells and image source handlers.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Runs the Forms application in the activity: start, sleep and resume, the main page's Appearing, and Back.</summary>
    public class FormsAppCompatActivity : Activity
    {
        private Application _application;
        private Page _shownPage;
        private bool _started;
        private bool _resumed;
        private bool _paused;

        /// <summary>
        /// Nothing is drawn here: the main page just gets Appearing and Disappearing, whereas
        /// Xamarin.Forms builds the page's native views into the activity.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && _resumed)
                {
                    ShowMainPage();
                }
            };
            if (_resumed)
            {
                ShowMainPage();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started && _application != null)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            _resumed = true;
            if (_paused)
            {
                _paused = false;
                _application?.SendResume();
            }

            ShowMainPage();
        }

        protected override void OnPause()
        {
            _resumed = false;
            _paused = true;
            _application?.SendSleep();
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true)
            {
                return;
            }

            base.OnBackPressed();
        }

        private void ShowMainPage()
        {
            var page = _application?.MainPage;
            if (page == _shownPage)
            {
                return;
            }

            _shownPage?.SendDisappearing();
            _shownPage = page;
            page?.SendAppearing();
        }
    }

    internal class HeadlessPlatformServices : IPlatformServices
    {
        private readonly Context _context;
        private readonly SynchronizationContext _mainContext = SynchronizationContext.Current;
        private readonly int _mainThreadId = Environment.CurrentManagedThreadId;

        public HeadlessPlatformServices(Context context)
        {
            _context = context;
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _mainThreadId;

        /// <summary>
        /// Always Light here, whereas Xamarin.Forms reads the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        /// <summary>Posts to the main thread's SynchronizationContext captured at Init, or runs inline when there was none.</summary>
        public void BeginInvokeOnMainThread(Action action)
        {
            if (_mainContext == null)
            {
                action();
            }
            else
            {
                _mainContext.Post(_ => action(), null);
            }
        }

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            return size == NamedSize.Small ? 12 : size == NamedSize.Medium ? 16 : 14;
        }

        /// <summary>
        /// Every name gives Color.Default here, whereas Xamarin.Forms resolves Android's named
        /// system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Throws here, whereas Xamarin.Forms downloads the stream over HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// Throws here, whereas Xamarin.Forms returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>No browser on this phone: the request is dropped.</summary>
        public void OpenUriAction(Uri uri)
        {
        }

        public void QuitApplication() => (_context as Activity)?.Finish();

        /// <summary>Repeats on the main thread while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Text is measured as about 0.55 em per character and 1.2 em per line, wrapped at the width given; controls without text get a 48 dp touch size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double fontSize;
            double padding = 0;
            // Xamarin.Forms gets this size by measuring the renderer's native Android view; here
            // no view is asked.
            switch (view)
            {
                case Label label:
                    text = label.Text ?? label.FormattedText?.ToString();
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    padding = 16;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    fontSize = entry.FontSize;
                    padding = 16;
                    break;
                default:
                    return new SizeRequest(new Size(48, 48));
            }

            double width = (text ?? string.Empty).Length * fontSize * 0.55 + padding;
            double available = double.IsInfinity(widthConstraint) ? width : Math.Max(widthConstraint, 1);
            int lines = Math.Max(1, (int)Math.Ceiling(width / available));
            return new SizeRequest(new Size(Math.Min(width, available), lines * fontSize * 1.2 + padding));
        }
    }

    internal class HeadlessDeviceInfo : DeviceInfo
    {
        private readonly Context _context;

        public HeadlessDeviceInfo(Context context)
        {
            _context = context;
        }

        public override Size PixelScreenSize => new Size(_context.Resources.DisplayMetrics.WidthPixels, _context.Resources.DisplayMetrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => _context.Resources.DisplayMetrics.Density;
    }

    /// <summary>Animations are off on this phone, so Forms runs them straight to their end.</summary>
    internal class HeadlessTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    internal class HeadlessSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties start empty and are not kept.</summary>
    internal class HeadlessDeserializer : IDeserializer
    {
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());

        public Task SerializePropertiesAsync(IDictionary<string, object> properties) => Task.CompletedTask;
    }
}
