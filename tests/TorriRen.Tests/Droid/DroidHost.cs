using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.Runtime;
using NortaLin.Droid;
using TorriRen.Droid;
using TorriRen.Tests.UI;
using TorriRen.UI;

namespace TorriRen.Tests.Droid
{
	/// <summary>
	/// The Android head in the test process: its renderers found by Forms, and the real start.
	/// </summary>
	static class DroidHost
	{
		static bool s_applicationCreated;

		/// <summary>
		/// As MainActivity does before Forms.Init: the renderer assemblies are loaded, so whichever
		/// test first runs Forms.Init registers their [assembly: ExportRenderer].
		/// </summary>
		[ModuleInitializer]
		internal static void LoadRenderers()
		{
			Seldenor.CheckBox.Android.CheckBoxRenderer.Init();
			_ = typeof(Setup).Assembly;
		}

		/// <summary>
		/// Forms initialised, MainApplication created once, and the head's own Setup (real adapters,
		/// the Forms page presenter) initialised on the app's Forms Application.
		/// </summary>
		public static Setup Start()
		{
			RuntimeHelpers.RunClassConstructor(typeof(FormsHost).TypeHandle);
			if (!s_applicationCreated)
			{
				s_applicationCreated = true;
				new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
			}
			var formsApp = new FormsApp();
			Xamarin.Forms.Application.Current = formsApp;
			var setup = new Setup(formsApp);
			setup.Initialize();
			return setup;
		}
	}

	/// <summary>
	/// No main-thread loop while it lives: the stand-in views' Post runs at once, so a renderer's
	/// work is done when the call that caused it returns.
	/// </summary>
	sealed class NoMainLoop : IDisposable
	{
		readonly SynchronizationContext _context = SynchronizationContext.Current;

		public NoMainLoop() => SynchronizationContext.SetSynchronizationContext(null);

		public void Dispose() => SynchronizationContext.SetSynchronizationContext(_context);
	}
}
