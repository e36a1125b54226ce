/*
 * Builds the core's MvvmCross setup for tests. Start points the service address at a local URL
 * through an environment variable and deletes the preferences file. When given a time, it also
 * writes a signed-in session before Initialize runs. InitializeFirstChance registers the exposed
 * Http, Device and Reporter objects as platform adapters, so tests script and inspect the core
 * through them and resolve services with Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using TorriRen.Core;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models.Device;
using TorriRen.Core.Services.API;
using Xamarin.Essentials.Implementation;

namespace TorriRen.Tests.Core
{
	/// <summary>
	/// Core's container built the way the head builds it: platform adapters first, then App.Initialize.
	/// </summary>
	public class CoreApp : MvxSetup
	{
		public const string ServiceUrl = "http://127.0.0.1:9";
		public const string DataUrl = ServiceUrl + "/data";

		public FakeHttp Http { get; } = new FakeHttp();
		public FakeDevice Device { get; } = new FakeDevice();
		public FakeReporter Reporter { get; } = new FakeReporter();
		public IMvxIoCProvider Ioc { get; private set; }

		/// <summary>
		/// Ioc is set in InitializeFirstChance, so Get works only after Start has run; on a bare
		/// instance Ioc is null.
		/// </summary>
		public T Get<T>() where T : class => Ioc.Resolve<T>();

		/// <summary>
		/// Starts on an empty preferences file, or on a saved session whose last check was lastCheckUtc
		/// (written the way SettingsAdapter stores it, as DESIGN.md says tests behind sign-in begin).
		/// </summary>
		public static CoreApp Start(DateTime? lastCheckUtc = null)
		{
			// Set before Initialize, so code that reads this variable while the container is built
			// already sees the local address.
			Environment.SetEnvironmentVariable(SeldenorUriBuilder.ServiceUrlVariable, ServiceUrl);
			// File.Delete does not throw when the file is absent, so every Start begins without
			// saved preferences.
			File.Delete(AppFixture.PreferencesFile);
			if (lastCheckUtc.HasValue)
			{
				var saved = new PreferencesImplementation();
				foreach (var (key, value) in new[] { ("UserId", "jdoe"), ("Login", "jdoe"), ("Password", "secret"), ("SeldenorAdrNr", "4711"),
						("SeldenorDomain", "North"), ("SeldenorWebserviceURL", DataUrl), ("UsergroupMaster", "All") })
					saved.Set("TorriRen.v1." + key, value);
				// Only the Ticks are stored, which drops the DateTime's Kind; pass a UTC time as
				// the parameter name says.
				saved.Set("TorriRen.v1.LastCredentialsCheckUtc", lastCheckUtc.Value.Ticks);
			}
			var app = new CoreApp();
			app.Initialize();
			return app;
		}

		protected override ILoggerFactory CreateLogFactory() => NullLoggerFactory.Instance;

		protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider) => new App();

		protected override IMvxViewDispatcher CreateViewDispatcher() => new NoDispatcher();

		protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
		{
			Ioc = iocProvider;
			iocProvider.RegisterSingleton<INativeHttpAdapter>(Http);
			iocProvider.RegisterSingleton<IDeviceInfoAdapter>(Device);
			iocProvider.RegisterSingleton<IExceptionReporterAdapter>(Reporter);
			// One Reporter object serves both interfaces, so logged exceptions and network calls
			// land on the same instance.
			iocProvider.RegisterSingleton<INetworkStatsAdapter>(Reporter);
			iocProvider.LazyConstructAndRegisterSingleton<ILocaleAdapter, LocaleAdapter>();
		}

		/// <summary>
		/// Reports every show and close as done without any view, so core navigation completes in
		/// tests.
		/// </summary>
		class NoDispatcher : IMvxViewDispatcher
		{
			public Task<bool> ShowViewModel(MvxViewModelRequest request) => Task.FromResult(true);
			public Task<bool> Close(IMvxViewModel viewModel) => Task.FromResult(true);
		}
	}

	public class FakeDevice : IDeviceInfoAdapter
	{
		public float ScreenWidthInPoints => 360;
		public float ScreenHeightInPoints => 640;
		public float StatusBarHeightInPoints => 24;
		public float SoftButtonsBarHeightInPoints => 48;
		public float SoftButtonsBarWidthInPoints => 0;
		public DeviceOrientation Orientation => DeviceOrientation.Portrait;
		public Thickness<float> SafeAreaInsets => default;
		public DeviceInfo DeviceInfo { get; } = new DeviceInfo();
		public OSInfo OSInfo { get; } = new OSInfo { Type = OSType.Android };
		public string DeviceLanguage { get; set; } = "en";
	}

	public class FakeReporter : IExceptionReporterAdapter, INetworkStatsAdapter
	{
		public List<Exception> Logged { get; } = new List<Exception>();
		public void SetUserInfo(string userId, string userFullName) { }
		public void RemoveUserInfo() { }
		/// <summary>
		/// Both Log overloads keep the exception and drop the tags; user info and network timings
		/// are ignored.
		/// </summary>
		public void Log(Exception e, IList<string> tags) => Logged.Add(e);
		public void Log(Exception e, params string[] tags) => Logged.Add(e);
		public void LogNetworkCall(string name, long milliseconds) { }
	}
}
