/*
 * Checks that every exported page and item view of the UI assembly can be built with its
 * resources. It also checks that the tracker list page loads only when it appears, and hides its
 * toolbar while busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using TorriRen.Core.ViewModels.Tracker;
using TorriRen.UI;
using TorriRen.UI.Pages.Tracker;
using Xamarin.Forms;
using Xunit;

namespace TorriRen.Tests.UI
{
	[Collection(AppCollection.Name)]
	public class PageTests
	{
		[Fact]
		public void EveryPageAndItemViewFindsItsResources()
		{
			var app = FormsHost.Start();
			var failed = new List<string>();
			// && binds tighter than ||, so views need the Pages namespace while every Page type
			// qualifies wherever it lives.
			foreach (var type in typeof(FormsApp).Assembly.GetExportedTypes()
				.Where(t => t.Namespace.StartsWith("TorriRen.UI.Pages") && typeof(View).IsAssignableFrom(t) || typeof(Page).IsAssignableFrom(t))
				.Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition))
			{
				try
				{
					if (typeof(Page).IsAssignableFrom(type))
					{
						// The page's base type's first generic argument is taken as its view model
						// type. Pages taking a tracker item are also prepared with one.
						var vm = (IMvxViewModel)app.Ioc.IoCConstruct(type.BaseType.GetGenericArguments()[0]);
						vm.Prepare();
						(vm as IMvxViewModel<TrackerListItemViewModel>)?.Prepare(new TrackerListItemViewModel { Name = "Van A" });
						FormsHost.Show<Page>(vm);
					}
					else
						Activator.CreateInstance(type);
				}
				catch (Exception e)
				{
					// Failures are collected instead of thrown, so one run reports every type that
					// cannot be built.
					failed.Add(type.Name + ": " + e.GetBaseException().Message);
				}
			}
			Assert.Empty(failed);
		}

		[Fact]
		public async Task TrackerListLoadsWhenItsPageAppears()
		{
			var app = FormsHost.Start();
			var vm = app.Ioc.IoCConstruct<TrackerListViewModel>();
			var page = FormsHost.Show<TrackerListPage>(vm);
			await Task.Delay(100);
			// Showing the page alone must not load the trackers.
			Assert.Null(vm.Trackers);

			page.SendAppearing();

			await FormsHost.Until(() => vm.Trackers != null && !vm.IsBusy);
			// The single row's name joins the marker's number and name from
			// FormsHost.PositionData.
			Assert.Equal("10 Van A", ((IEnumerable<TrackerListItemViewModel>)page.FindByName<ListView>("listView").ItemsSource).Single().Name);
		}

		[Fact]
		public void ToolbarHidesItsItemsWhileBusy()
		{
			var app = FormsHost.Start();
			var vm = app.Ioc.IoCConstruct<TrackerListViewModel>();
			var page = FormsHost.Show<TrackerListPage>(vm);
			var items = page.ToolbarItems.ToList();

			// Busy empties the toolbar, and leaving busy restores the same items in the same
			// order.
			vm.IsBusy = true;
			Assert.Empty(page.ToolbarItems);
			vm.IsBusy = false;
			Assert.Equal(items, page.ToolbarItems);
		}
	}
}
