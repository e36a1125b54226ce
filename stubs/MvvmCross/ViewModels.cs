// Stand-in for MvvmCross (not served here): view models, their loading, the application and its start.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
	public interface IMvxBundle { }

	public interface IMvxViewModel
	{
		void ViewCreated();
		void ViewAppearing();
		void ViewAppeared();
		void ViewDisappearing();
		void ViewDisappeared();
		void ViewDestroy(bool viewFinishing = true);
		void Prepare();
		Task Initialize();
	}

	public interface IMvxViewModel<in TParameter> : IMvxViewModel
	{
		void Prepare(TParameter parameter);
	}

	public interface IMvxViewModelResult<TResult> : IMvxViewModel
	{
		TaskCompletionSource<object> CloseCompletionSource { get; set; }
	}

	public interface IMvxViewModel<in TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult> { }

	public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(storage, value))
				return false;
			storage = value;
			RaisePropertyChanged(propertyName);
			return true;
		}

		public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
		{
			// Raised at once on the calling thread, unlike MvvmCross, which by default sends
			// property-changed notifications to the main thread.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
			return Task.CompletedTask;
		}

		public Task RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			return RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
		}
	}

	public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
	{
		public virtual void ViewCreated() { }
		public virtual void ViewAppearing() { }
		public virtual void ViewAppeared() { }
		public virtual void ViewDisappearing() { }
		public virtual void ViewDisappeared() { }
		public virtual void ViewDestroy(bool viewFinishing = true) { }
		public virtual void Prepare() { }
		public virtual Task Initialize() => Task.CompletedTask;
	}

	public abstract class MvxNavigationViewModel : MvxViewModel
	{
		protected MvxNavigationViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService)
		{
			NavigationService = navigationService;
			Log = logFactory?.CreateLogger(GetType().Name);
		}

		protected IMvxNavigationService NavigationService { get; }

		protected ILogger Log { get; }
	}

	public class MvxViewModelRequest
	{
		public MvxViewModelRequest(Type viewModelType)
		{
			ViewModelType = viewModelType;
		}

		public Type ViewModelType { get; }
	}

	public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest
		where TViewModel : IMvxViewModel
	{
		public MvxViewModelRequest() : base(typeof(TViewModel)) { }

		public static MvxViewModelRequest GetDefaultRequest() => new MvxViewModelRequest<TViewModel>();
	}

	/// <summary>
	/// A request that carries the view model already loaded by the navigation service.
	/// </summary>
	public class MvxViewModelInstanceRequest : MvxViewModelRequest
	{
		public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType())
		{
			ViewModelInstance = viewModelInstance;
		}

		public IMvxViewModel ViewModelInstance { get; }
	}

	public interface IMvxViewModelLoader
	{
		IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
		IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
	}

	/// <summary>
	/// Builds the view model through the IoC container, prepares it (with the parameter when there is
	/// one) and starts Initialize.
	/// </summary>
	public class MvxViewModelLoader : IMvxViewModelLoader
	{
		readonly IMvxIoCProvider _ioc;

		public MvxViewModelLoader(IMvxIoCProvider ioc)
		{
			_ioc = ioc;
		}

		/// <summary>
		/// savedState and navigationArgs are ignored here, unlike MvvmCross, whose loader reloads
		/// saved state into the view model.
		/// </summary>
		public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
		{
			var viewModel = Construct(request);
			viewModel.Prepare();
			MvxNotifyTask.Create(viewModel.Initialize);
			return viewModel;
		}

		public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
		{
			var viewModel = Construct(request);
			viewModel.Prepare();
			((IMvxViewModel<TParameter>)viewModel).Prepare(param);
			MvxNotifyTask.Create(viewModel.Initialize);
			return viewModel;
		}

		IMvxViewModel Construct(MvxViewModelRequest request)
		{
			return (IMvxViewModel)(_ioc ?? Mvx.IoCProvider).IoCConstruct(request.ViewModelType);
		}
	}

	/// <summary>
	/// Runs a task; its exception is dropped, not thrown to the caller.
	/// </summary>
	public static class MvxNotifyTask
	{
		/// <summary>
		/// Keeps no handle on the task, unlike MvvmCross, whose MvxNotifyTask exposes the task's
		/// status and exception.
		/// </summary>
		public static void Create(Func<Task> asyncAction) => _ = Run(asyncAction);

		static async Task Run(Func<Task> asyncAction)
		{
			try
			{
				await asyncAction();
			}
			catch (Exception)
			{
			}
		}
	}

	public interface IMvxApplication
	{
		void Initialize();
	}

	public abstract class MvxApplication : IMvxApplication
	{
		public virtual void Initialize() { }

		protected void RegisterCustomAppStart<TMvxAppStart>()
			where TMvxAppStart : class, IMvxAppStart
		{
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
		}
	}

	public interface IMvxAppStart
	{
		Task StartAsync(object hint = null);
	}

	public class MvxAppStart<TViewModel> : IMvxAppStart
		where TViewModel : IMvxViewModel
	{
		public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
		{
			NavigationService = navigationService;
		}

		protected IMvxNavigationService NavigationService { get; }

		/// <summary>
		/// Runs no application startup and does not guard against a second call, unlike MvvmCross,
		/// whose StartAsync starts only once and passes the hint through the application first.
		/// </summary>
		public Task StartAsync(object hint = null) => NavigateToFirstViewModel(hint);

		protected virtual Task NavigateToFirstViewModel(object hint = null) => NavigationService.Navigate<TViewModel>();
	}

	/// <summary>
	/// Empty here, unlike the MvvmCross classes of these names, which do the view model lookup,
	/// navigation serialization and child view model caching.
	/// </summary>
	public class MvxViewModelByNameLookup { }

	public class MvxViewModelViewTypeFinder
	{
		public MvxViewModelViewTypeFinder(object viewModelByNameLookup, object viewModelTypeFinder) { }
	}

	public class MvxViewModelViewLookupBuilder { }

	public class MvxStringDictionaryNavigationSerializer { }

	public class MvxChildViewModelCache { }
}
