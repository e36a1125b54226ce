// Stand-in for MvvmCross.Forms (not served here): the page presenter that shows each view model's page as its presentation attribute asks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
	/// <summary>
	/// Finds the page whose generic argument is the view model, creates it with that view model and
	/// places it: master-detail root as the main page, master into the flyout, detail (wrapped in a
	/// NavigationPage when asked) into the detail, tabbed root and content pages pushed onto the current
	/// navigation stack (or made the main page when NoHistory or when there is none), tabs added to the
	/// current tabbed page, popup pages through PopupNavigation. Close removes the page and destroys
	/// its view model.
	/// </summary>
	public class MvxFormsPagePresenter : IMvxViewDispatcher
	{
		readonly Application _application;
		readonly Dictionary<Type, Type> _pageTypes = new Dictionary<Type, Type>();

		public MvxFormsPagePresenter(Application application)
		{
			_application = application;
		}

		public Task<bool> ShowViewModel(MvxViewModelRequest request)
		{
			return OnMainThread(() => Show(((MvxViewModelInstanceRequest)request).ViewModelInstance));
		}

		public Task<bool> Close(IMvxViewModel viewModel)
		{
			return OnMainThread(() => CloseAsync(viewModel));
		}

		public Page CreatePage(IMvxViewModel viewModel)
		{
			var page = (Page)Activator.CreateInstance(PageTypeFor(viewModel.GetType()));
			page.GetType().GetProperty("ViewModel").SetValue(page, viewModel);
			return page;
		}

		async Task<bool> Show(IMvxViewModel viewModel)
		{
			var page = CreatePage(viewModel);
			var attribute = page.GetType().GetCustomAttribute<MvxPagePresentationAttribute>();
			if (page is PopupPage popup)
			{
				await PopupNavigation.Instance.PushAsync(popup);
				return true;
			}
			switch (attribute)
			{
				case MvxMasterDetailPagePresentationAttribute masterDetail when masterDetail.Position == MasterDetailPosition.Root:
					_application.MainPage = page;
					return true;
				case MvxMasterDetailPagePresentationAttribute masterDetail when _application.MainPage is FlyoutPage root:
					if (masterDetail.Position == MasterDetailPosition.Master)
					{
						root.Flyout = page;
					}
					else if (!masterDetail.NoHistory && root.Detail is NavigationPage detailNavigation)
					{
						await detailNavigation.PushAsync(page);
					}
					else
					{
						root.Detail = masterDetail.WrapInNavigationPage ? new NavigationPage(page) : page;
					}
					root.IsPresented = false;
					return true;
				case MvxTabbedPagePresentationAttribute tabbed when tabbed.Position == TabbedPosition.Tab && TopPage() is TabbedPage tabs:
					tabs.Children.Add(page);
					return true;
			}
			var navigation = CurrentNavigationPage();
			if (navigation == null || attribute?.NoHistory == true)
			{
				_application.MainPage = attribute?.WrapInNavigationPage == false ? page : new NavigationPage(page);
			}
			else
			{
				await navigation.PushAsync(page);
			}
			return true;
		}

		async Task<bool> CloseAsync(IMvxViewModel viewModel)
		{
			var popup = PopupNavigation.Instance.PopupStack.FirstOrDefault(p => p.BindingContext == viewModel);
			var navigation = CurrentNavigationPage();
			var page = navigation?.Navigation.NavigationStack.FirstOrDefault(p => p.BindingContext == viewModel);
			if (popup != null)
			{
				await PopupNavigation.Instance.RemovePageAsync(popup);
			}
			else if (page != null && page == navigation.CurrentPage && navigation.Navigation.NavigationStack.Count > 1)
			{
				await navigation.PopAsync();
			}
			else if (page != null && page != navigation.RootPage)
			{
				navigation.Navigation.RemovePage(page);
			}
			else
			{
				return false;
			}
			viewModel.ViewDestroy(true);
			return true;
		}

		NavigationPage CurrentNavigationPage()
		{
			var page = _application.MainPage;
			if (page is FlyoutPage flyout)
				page = flyout.Detail;
			return page as NavigationPage;
		}

		Page TopPage()
		{
			var navigation = CurrentNavigationPage();
			return navigation != null ? navigation.CurrentPage : _application.MainPage;
		}

		Type PageTypeFor(Type viewModelType)
		{
			if (!_pageTypes.TryGetValue(viewModelType, out var pageType))
			{
				pageType = _application.GetType().Assembly.GetExportedTypes()
					.FirstOrDefault(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && ViewModelTypeOf(t) == viewModelType)
					?? throw new InvalidOperationException($"No page for {viewModelType.FullName}");
				_pageTypes[viewModelType] = pageType;
			}
			return pageType;
		}

		static Type ViewModelTypeOf(Type pageType)
		{
			for (var type = pageType.BaseType; type != null; type = type.BaseType)
			{
				if (type.IsGenericType && type.GetGenericArguments().Length == 1 && typeof(IMvxViewModel).IsAssignableFrom(type.GetGenericArguments()[0]))
					return type.GetGenericArguments()[0];
			}
			return null;
		}

		static Task<bool> OnMainThread(Func<Task<bool>> action)
		{
			if (!Device.IsInvokeRequired)
				return action();
			var completion = new TaskCompletionSource<bool>();
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					completion.SetResult(await action());
				}
				catch (Exception e)
				{
					completion.SetException(e);
				}
			});
			return completion.Task;
		}
	}
}
