// Stand-in for MvvmCross (not served here): the platform setup that wires the container, navigation and the app.
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Views
{
	/// <summary>
	/// What the navigation service asks of the platform's presenter.
	/// </summary>
	public interface IMvxViewDispatcher
	{
		Task<bool> ShowViewModel(MvxViewModelRequest request);
		Task<bool> Close(IMvxViewModel viewModel);
	}
}

namespace MvvmCross.Core
{
	public class MvxSettings { }

	public class MvxStringToTypeParser { }

	/// <summary>
	/// Initialize builds the container, registers logging, the loader, the dispatcher and navigation,
	/// lets the platform register its services, then creates and initializes the app; StartAsync runs
	/// the app start the app registered.
	/// </summary>
	public abstract class MvxSetup
	{
		protected abstract ILoggerFactory CreateLogFactory();

		protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

		protected abstract IMvxViewDispatcher CreateViewDispatcher();

		protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) { }

		public void Initialize()
		{
			var ioc = new MvxIoCProvider();
			Mvx.IoCProvider = ioc;
			ioc.RegisterSingleton<IMvxIoCProvider>(ioc);
			ioc.RegisterSingleton(CreateLogFactory());
			ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader(ioc));
			ioc.RegisterSingleton(CreateViewDispatcher());
			ioc.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
			InitializeFirstChance(ioc);
			var app = CreateApp(ioc);
			ioc.RegisterSingleton(app);
			app.Initialize();
		}

		public Task StartAsync(object hint = null) => Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync(hint);
	}
}
