// Stand-in for MvvmCross (not served here): navigation between view models through the view dispatcher.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation.EventArguments
{
	public interface IMvxNavigateEventArgs { }
}

namespace MvvmCross.Navigation
{
	public interface IMvxNavigationService
	{
		Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel;

		Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel<TParameter>;

		Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModelResult<TResult>
			where TResult : class;

		Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel<TParameter, TResult>
			where TResult : class;

		Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);

		Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
			where TResult : class;
	}

	/// <summary>
	/// Loads the view model (constructed, prepared, initialized), hands it to the dispatcher to show,
	/// and for result view models waits until Close hands a result back (null when cancelled).
	/// </summary>
	public class MvxNavigationService : IMvxNavigationService
	{
		readonly IMvxViewModelLoader _loader;
		readonly IMvxViewDispatcher _dispatcher;

		/// <summary>
		/// The IoC provider argument is not kept. Every Navigate and Close below ignores the
		/// presentation bundle and the cancellation token, unlike MvvmCross, which copies the
		/// bundle's values into the view model request.
		/// </summary>
		public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider)
		{
			_loader = viewModelLoader;
			_dispatcher = viewDispatcher;
		}

		public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel
		{
			return Show(_loader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null, null));
		}

		public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel<TParameter>
		{
			return Show(_loader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param, null, null));
		}

		public Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModelResult<TResult>
			where TResult : class
		{
			return ShowForResult<TResult>(_loader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null, null));
		}

		public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
			where TViewModel : IMvxViewModel<TParameter, TResult>
			where TResult : class
		{
			return ShowForResult<TResult>(_loader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param, null, null));
		}

		public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
		{
			return _dispatcher.Close(viewModel);
		}

		public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
			where TResult : class
		{
			viewModel.CloseCompletionSource?.TrySetResult(result);
			return _dispatcher.Close(viewModel);
		}

		Task<bool> Show(IMvxViewModel viewModel)
		{
			return _dispatcher.ShowViewModel(new MvxViewModelInstanceRequest(viewModel));
		}

		async Task<TResult> ShowForResult<TResult>(IMvxViewModel viewModel)
			where TResult : class
		{
			var completion = new TaskCompletionSource<object>();
			((IMvxViewModelResult<TResult>)viewModel).CloseCompletionSource = completion;
			await Show(viewModel);
			try
			{
				return (TResult)await completion.Task;
			}
			catch (OperationCanceledException)
			{
				return null;
			}
		}
	}
}
