/*
 * Provides the shared base for the app's view models: localized resources, OS type, dialogs, an
 * IsBusy flag and navigation helpers. It also adds a PostInitialize hook that runs once per
 * instance, triggered from Initialize on iOS and from ViewAppearing on Android, without being
 * awaited. The generic variants add Prepare for navigation parameters. ViewModelResultBase adds
 * closing with a result and cancels the caller's pending result when the view is destroyed without
 * one.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using TorriRen.Core.Adapters;
using TorriRen.Core.Localization;
using System;
using System.Threading.Tasks;
using TorriRen.Core.Helpers;
using TorriRen.Core.Models.Device;

namespace TorriRen.Core.ViewModels
{
	[Preserve(AllMembers = true)]
	public abstract class ViewModelBase : MvxNavigationViewModel
	{
		readonly ILocaleAdapter _localeAdapter;
		readonly IDeviceInfoAdapter _deviceInfoAdapter;
		readonly IExtendedUserDialogs _dialogs;
		readonly LocalizedResources _resources;

		/// <summary>
		/// Set before PostInitialize is called, so neither the iOS nor the Android trigger can run
		/// it twice.
		/// </summary>
		bool _isPostInitialized;

		bool _isBusy;

		/// <summary>
		/// Set only when a device info adapter is supplied; otherwise it keeps its default value.
		/// </summary>
		protected OSType OSType { get; }

		/// <summary>
		/// Throws on access rather than at construction, so view models built without this adapter
		/// fail only if they use it.
		/// </summary>
		protected ILocaleAdapter LocaleAdapter => _localeAdapter ?? throw new InvalidOperationException($"ILocaleAdapter is not initialized in this ViewModel");

		public IDeviceInfoAdapter DeviceInfoAdapter => _deviceInfoAdapter ?? throw new InvalidOperationException($"IDeviceInfoAdapter is not initialized in this ViewModel");

		/// <summary>
		/// Not guarded like the other properties: the shorter constructors pass null dialogs, so
		/// ShowError and ShowMessage require the full constructor.
		/// </summary>
		public IExtendedUserDialogs Dialogs => _dialogs;

		public LocalizedResources Resources => _resources ?? throw new InvalidOperationException($"LocalizedResources is not initialized in this ViewModel");

		public virtual bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}

		/// <summary>
		/// The shorter constructors chain to the full one with null dialogs and navigation service,
		/// and the shortest also passes a null logger factory.
		/// </summary>
		protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter)
			: this(localeAdapter, deviceInfoAdapter, null, null, null)
		{
		}

		protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, ILoggerFactory loggerFactory)
			: this(localeAdapter, deviceInfoAdapter, null, null, loggerFactory)
		{
		}

		protected ViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IExtendedUserDialogs dialogs, IMvxNavigationService navigationService, ILoggerFactory loggerFactory)
			: base(loggerFactory, navigationService)
		{
			_localeAdapter = localeAdapter;
			_deviceInfoAdapter = deviceInfoAdapter;
			_dialogs = dialogs;

			if (deviceInfoAdapter != null)
			{
				OSType = _deviceInfoAdapter.OSInfo.Type;
			}

			if (localeAdapter != null)
			{
				// Resources exist only when a locale adapter is given; otherwise the Resources
				// property throws.
				_resources = new LocalizedResources(localeAdapter);
			}
		}

		/// <summary>
		/// A null array is ignored; each name is raised in the order given.
		/// </summary>
		protected void RaisePropertiesChanged(params string[] properties)
		{
			if (properties != null)
			{
				foreach (var property in properties)
				{
					RaisePropertyChanged(property);
				}
			}
		}

		protected void ShowError(string message)
		{
			_dialogs.ErrorToast(message);
		}

		protected void ShowMessage(string message)
		{
			// Toasts last 2.5 seconds.
			_dialogs.Toast(new ToastConfig(message) { Duration = TimeSpan.FromSeconds(2.5) });
		}

		public override Task Initialize()
		{
			if (OSType == OSType.iOS && !_isPostInitialized)
			{
				_isPostInitialized = true;
				// Discarded rather than awaited, so Initialize continues, and returns, while
				// PostInitialize may still be running.
				PostInitialize().DiscardTask();
			}

			return base.Initialize();
		}

		public override void ViewAppearing()
		{
			// On Android the hook waits until the view is appearing instead of running during
			// Initialize.
			if (OSType == OSType.Android && !_isPostInitialized)
			{
				_isPostInitialized = true;
				PostInitialize().DiscardTask();
			}

			base.ViewAppearing();
		}

		public virtual Task PostInitialize()
		{
			// Default no-op that completes immediately; subclasses override it to load data.
			return Task.FromResult(false);
		}

		protected Task NavigateAsync<TViewModel>()
			where TViewModel : IMvxViewModel
		{
			return NavigationService.Navigate<TViewModel>();
		}

		protected Task NavigateAsync<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
			where TViewModel : IMvxViewModel<TParameter>
		{
			return NavigationService.Navigate<TViewModel, TParameter>(param, presentationBundle);
		}

		protected Task<TResult> NavigateAsync<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, System.Threading.CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel<TParameter, TResult>
			where TResult : class
		{
			return NavigationService.Navigate<TViewModel, TParameter, TResult>(param, presentationBundle, cancellationToken);
		}

		/// <summary>
		/// Virtual so ViewModelResultBase can route closing through its result-carrying overload.
		/// </summary>
		protected virtual Task<bool> CloseAsync()
		{
			return NavigationService.Close(this);
		}
	}

	[Preserve(AllMembers = true)]
	public abstract class ViewModelBase<TParameter> : ViewModelBase, IMvxViewModel<TParameter>
	{
		/// <summary>
		/// Called by MvvmCross navigation with the parameter before Initialize.
		/// </summary>
		public abstract void Prepare(TParameter parameter);

		protected ViewModelBase(
			ILocaleAdapter localeAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IExtendedUserDialogs dialogs,
			IMvxNavigationService navigationService,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
		}
	}

	[Preserve(AllMembers = true)]
	public abstract class ViewModelBase<TParameter, TResult> : ViewModelResultBase<TResult>, IMvxViewModel<TParameter, TResult>
		where TResult : class
	{
		public abstract void Prepare(TParameter parameter);

		protected ViewModelBase(
			ILocaleAdapter localeAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IExtendedUserDialogs dialogs,
			IMvxNavigationService navigationService,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
		}
	}

	[Preserve(AllMembers = true)]
	public abstract class ViewModelResultBase<TResult> : ViewModelBase, IMvxViewModelResult<TResult>
		where TResult : class
	{
		protected ViewModelResultBase(
			ILocaleAdapter localeAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IExtendedUserDialogs dialogs,
			IMvxNavigationService navigationService,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
		}

		/// <summary>
		/// Set by the navigation service when this view model is opened for a result; the caller
		/// awaits its Task.
		/// </summary>
		public TaskCompletionSource<object> CloseCompletionSource { get; set; }

		public override void ViewDestroy(bool viewFinishing = true)
		{
			if (viewFinishing)
			{
				// Only a still-pending, non-faulted task is cancelled, so a result already set by
				// CloseAsync is left as it is.
				if (CloseCompletionSource?.Task.IsCompleted == false && !CloseCompletionSource.Task.IsFaulted)
				{
					CloseCompletionSource?.TrySetCanceled();
				}
			}

			base.ViewDestroy(viewFinishing);
		}

		protected override Task<bool> CloseAsync()
		{
			// Closing without a value passes default(TResult), which is null because TResult is a
			// class.
			return CloseAsync(default);
		}

		protected virtual Task<bool> CloseAsync(TResult result)
		{
			return NavigationService.Close(this, result);
		}
	}
}
