/*
 * Initialises Xamarin.Forms once per test process. Start then gives each test a CoreApp with UI
 * adapters registered, a canned position answer and a new FormsApp as the current application.
 * Show builds a page through the MvvmCross presenter, and OnScreen attaches renderers to the
 * element and every logical child. Tests can then query laid-out controls. Until polls for work
 * that finishes asynchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters;
using MvvmCross.ViewModels;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Tests.Core;
using TorriRen.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorriRen.Tests.UI
{
	/// <summary>
	/// Forms on the Android platform stand-in (no main-thread context, so posts run inline), the
	/// app's Forms Application and a signed-in core.
	/// </summary>
	static class FormsHost
	{
		/// <summary>
		/// One marker group, one status and one marker ("10", "Van A") served for the position data
		/// request.
		/// </summary>
		public const string PositionData = @"{""StatusCode"":0,""PositionDataMobile"":{""markersgruppen"":[""Vans""],
			""statusicons"":[{""id"":1,""text"":""Moving"",""sort"":1}],""markers"":[{""INR"":""10"",""Bezeichnung"":""Van A"",""Gruppe"":""Vans"",""Status"":1}]}}";

		/// <summary>
		/// The one activity used for Forms.Init and for every renderer created in OnScreen.
		/// </summary>
		static readonly Android.App.Activity s_activity = new Android.App.Activity();

		static FormsHost()
		{
			// The caller's synchronization context is cleared only for Forms.Init and restored
			// afterwards.
			var context = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			Xamarin.Forms.Forms.Init(s_activity, null);
			SynchronizationContext.SetSynchronizationContext(context);
		}

		public static CoreApp Start()
		{
			var app = CoreApp.Start(DateTime.UtcNow);
			var adapters = new Adapters();
			// Dialogs are registered as null, so code resolving them gets no dialog service.
			app.Ioc.RegisterSingleton<IExtendedUserDialogs>((IExtendedUserDialogs)null);
			app.Ioc.RegisterSingleton<IAppInfoAdapter>(adapters);
			app.Ioc.RegisterSingleton<IGoogleApiAdapter>(adapters);
			app.Ioc.RegisterSingleton<IDevExpressUpgradeAdapter>(adapters);
			app.Http["/data/positiondatamobile"] = PositionData;
			// Replacing Application.Current on every Start makes Show's presenter use this test's
			// app.
			Application.Current = new FormsApp();
			return app;
		}

		/// <summary>
		/// The page the presenter makes for the view model, put on the platform and laid out at phone size.
		/// </summary>
		public static T Show<T>(IMvxViewModel viewModel, double width = 360, double height = 640) where T : Page
		{
			var page = (T)new MvxFormsPagePresenter(Application.Current).CreatePage(viewModel);
			OnScreen(page);
			page.Layout(new Rectangle(0, 0, width, height));
			return page;
		}

		public static void OnScreen(Element element)
		{
			// Only visual elements get renderers, but the recursion still visits every logical
			// child.
			if (element is VisualElement visual)
				Platform.CreateRendererWithContext(visual, s_activity);
			foreach (var child in ((IElementController)element).LogicalChildren)
				OnScreen(child);
		}

		class Adapters : IAppInfoAdapter, IGoogleApiAdapter, IDevExpressUpgradeAdapter
		{
			public string AppVersion => "1.0";
			public string ApiKey => "key";
			public Task<DevExpressAuthModel> GetAuthDataAsync() => Task.FromResult<DevExpressAuthModel>(null);
		}

		public static async Task Until(Func<bool> condition)
		{
			// Checks up to 100 times, 50 ms apart, which is about five seconds. A final assert
			// then fails the test if the condition never held.
			for (var i = 0; i < 100 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition());
		}
	}
}
