// Stand-in for MvvmCross.Forms (not served here): the page bases that hand their view model the page lifecycle.
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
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
			ViewModel?.ViewAppearing();
			ViewModel?.ViewAppeared();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			ViewModel?.ViewDisappearing();
			ViewModel?.ViewDisappeared();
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
			ViewModel?.ViewAppearing();
			ViewModel?.ViewAppeared();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			ViewModel?.ViewDisappearing();
			ViewModel?.ViewDisappeared();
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
			ViewModel?.ViewAppearing();
			ViewModel?.ViewAppeared();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			ViewModel?.ViewDisappearing();
			ViewModel?.ViewDisappeared();
		}
	}
}
