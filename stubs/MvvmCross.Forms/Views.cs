// Stand-in for MvvmCross.Forms (not served here): the page bases that hand their view model the page lifecycle.
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
	/// <summary>
	/// This stub derives straight from ContentPage, whereas MvvmCross's generic page derives from
	/// its non-generic MvxContentPage, which adds DataContext and the view interfaces.
	/// </summary>
	public class MvxContentPage<TViewModel> : ContentPage where TViewModel : class, IMvxViewModel
	{
		public TViewModel ViewModel
		{
			get => BindingContext as TViewModel;
			set { BindingContext = value; OnViewModelSet(); }
		}

		protected virtual void OnViewModelSet() => ViewModel?.ViewCreated();

		protected override void OnAppearing()
		{
			base.OnAppearing();
			PageLifecycle.Appearing(ViewModel);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			PageLifecycle.Disappearing(ViewModel);
		}
	}

	public class MvxMasterDetailPage<TViewModel> : FlyoutPage where TViewModel : class, IMvxViewModel
	{
		public TViewModel ViewModel
		{
			get => BindingContext as TViewModel;
			set { BindingContext = value; OnViewModelSet(); }
		}

		protected virtual void OnViewModelSet() => ViewModel?.ViewCreated();

		protected override void OnAppearing()
		{
			base.OnAppearing();
			PageLifecycle.Appearing(ViewModel);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			PageLifecycle.Disappearing(ViewModel);
		}
	}

	public class MvxTabbedPage<TViewModel> : TabbedPage where TViewModel : class, IMvxViewModel
	{
		public TViewModel ViewModel
		{
			get => BindingContext as TViewModel;
			set { BindingContext = value; OnViewModelSet(); }
		}

		protected virtual void OnViewModelSet() => ViewModel?.ViewCreated();

		protected override void OnAppearing()
		{
			base.OnAppearing();
			PageLifecycle.Appearing(ViewModel);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			PageLifecycle.Disappearing(ViewModel);
		}
	}

	/// <summary>
	/// What every page hands its view model when it appears and disappears.
	/// </summary>
	static class PageLifecycle
	{
		public static void Appearing(IMvxViewModel viewModel)
		{
			viewModel?.ViewAppearing();
			viewModel?.ViewAppeared();
		}

		public static void Disappearing(IMvxViewModel viewModel)
		{
			viewModel?.ViewDisappearing();
			viewModel?.ViewDisappeared();
		}
	}
}
