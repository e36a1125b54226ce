/*
 * Checks Android renderers and helpers: the save-login check box binding, the tracker list's
 * pull-to-refresh spinner, and the map renderer's markers, shapes, map type, element swap and info
 * window taps. It also covers error-report tags and marker icon drawing. UI tests run inside
 * NoMainLoop and start FormsHost before reaching the native control through Platform.GetRenderer
 * or a renderer built directly. Png supplies just enough header bytes for an image to have a size,
 * and QueuedPosts holds main-thread posts until a test runs them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging.Abstractions;
using Android.Gms.Maps;
using AndroidX.SwipeRefreshLayout.Widget;
using Seldenor.CheckBox.Android;
using TorriRen.Core.Models;
using TorriRen.Core.ViewModels.Tracker;
using TorriRen.Core.ViewModels.UserAuth;
using TorriRen.Droid.Helpers;
using TorriRen.Droid.Renderers;
using TorriRen.Droid.Renderers.GoogleMaps;
using TorriRen.Raygun;
using TorriRen.Tests.UI;
using TorriRen.UI.Pages.Tracker;
using TorriRen.UI.Pages.UserAuth;
using TorriRen.UI.Views.GoogleMaps;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorriRen.Tests.Droid
{
	[Collection(AppCollection.Name)]
	public class RendererTests
	{
		/// <summary>The start of a PNG: signature and IHDR with the size (all the stand-in decoder reads).</summary>
		static byte[] Png(int width, int height)
		{
			var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 0, 0, 0, 0, 0 };
			// Writes the width and height big-endian into the zeroed fields at offsets 16 and 20,
			// as the PNG format stores them.
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), height);
			return png;
		}

		static GeoPosition At(double latitude, double longitude) => new GeoPosition(latitude, longitude);

		[Fact]
		public void SaveLoginBoxAndItsNativeCheckBoxFollowEachOther()
		{
			using var _ = new NoMainLoop();
			var vm = FormsHost.Start().Ioc.IoCConstruct<LoginViewModel>();
			var page = FormsHost.Show<LoginPage>(vm);
			// The login page content is a scroll view over a grid that must hold exactly one
			// custom check box.
			var box = ((Grid)((ScrollView)page.Content).Content).Children.OfType<TorriRen.UI.Views.CheckBox>().Single();
			var native = Assert.IsType<CheckBoxRenderer>(Platform.GetRenderer(box)).Control;
			// Saving the login is on by default, and the native box starts checked to match.
			Assert.True(vm.ShouldSaveLogin);
			Assert.True(native.Checked);

			// Toggling the native control flows back through the Forms box to the view model.
			// Setting the view model afterwards flows forward to the native control again.
			native.Toggle();
			Assert.False(box.IsToggled);
			Assert.False(vm.ShouldSaveLogin);

			vm.ShouldSaveLogin = true;
			Assert.True(native.Checked);
		}

		[Fact]
		public void TrackerListSpinnerFollowsIsRefreshing()
		{
			using var _ = new NoMainLoop();
			var vm = FormsHost.Start().Ioc.IoCConstruct<TrackerListViewModel>();
			var list = FormsHost.Show<TrackerListPage>(vm).FindByName<Xamarin.Forms.ListView>("listView");
			var renderer = Assert.IsType<ExtendedListViewRenderer>(Platform.GetRenderer(list));
			// The refresh spinner is the parent layout of the native list control, not a separate
			// child.
			var spinner = (SwipeRefreshLayout)renderer.Control.Parent;

			// IsBusy on the view model drives the spinner's Refreshing state in both directions.
			vm.IsBusy = true;
			Assert.True(spinner.Refreshing);
			vm.IsBusy = false;
			Assert.False(spinner.Refreshing);
		}

		[Fact]
		public void MapShowsTheElementsShapesFollowsMapTypeAndReportsInfoWindowTaps()
		{
			using var _ = new NoMainLoop();
			FormsHost.Start();
			// The 64×64 icon is expected on the map at 48×48.
			var van = new MapMarker { Id = Guid.NewGuid(), Position = At(47.5, 9.5), Title = "Van A", Snippet = "Moving", Icon = Png(64, 64) };
			var view = new GoogleMapsView
			{
				Markers = new[] { van },
				Polygons = new[] { new MapPolygon { Title = "Site", Points = new[] { At(47, 9), At(47.1, 9), At(47, 9.1) } } },
				Polylines = new[] { new MapPolyline { Points = new[] { At(47, 9), At(47.2, 9.2) } } }
			};
			var renderer = Assert.IsType<GoogleMapsViewRenderer>(Platform.CreateRendererWithContext(view, new Android.App.Activity()));
			// Laying the view out at 360×640 gives the map a size before its markers and camera
			// are read.
			view.Layout(new Rectangle(0, 0, 360, 640));
			var map = renderer.Control.Map;

			var marker = map.Markers.Single(m => m.Title == "Van A");
			Assert.Equal(("Moving", 48, 48), (marker.Snippet, marker.Icon.Width, marker.Icon.Height));
			// A polygon with a title also gets a marker carrying that title.
			Assert.Contains(map.Markers, m => m.Title == "Site");
			Assert.Equal(3, map.Polygons.Single().Points.Count);
			Assert.Equal(2, map.Polylines.Single().Points.Count);
			// The camera settles at zoom 6 for these elements.
			Assert.Equal(6f, map.CameraPosition.Zoom);

			view.MapType = MapType.Satellite;
			Assert.Equal(GoogleMap.MapTypeSatellite, map.MapType);
			view.MapType = MapType.Hybrid;
			Assert.Equal(GoogleMap.MapTypeHybrid, map.MapType);

			MapMarker tapped = null;
			view.InfoWindowTapped += (s, m) => tapped = m;
			// Tapping the native info window raises InfoWindowTapped with the very MapMarker
			// instance that was set.
			map.TapInfoWindow(map.Markers.Single(m => m.Title == "Van A"));
			Assert.Same(van, tapped);
		}

		[Fact]
		public void MapKeepsOnlyTheLatestShapesAndFollowsANewElement()
		{
			using var _ = new NoMainLoop();
			FormsHost.Start();
			MapPolygon Site(string title) => new MapPolygon { Title = title, Points = new[] { At(47, 9), At(47.1, 9), At(47, 9.1) } };
			var view = new GoogleMapsView();
			var renderer = (GoogleMapsViewRenderer)Platform.CreateRendererWithContext(view, new Android.App.Activity());
			var map = renderer.Control.Map;

			// Posts stay queued until RunAll, so both polygon sets and both polyline sets are
			// assigned before any drawing runs. Afterwards only the latest set of each may be on
			// the map, and the context is reset so later tests run without it.
			var mainThread = new QueuedPosts();
			SynchronizationContext.SetSynchronizationContext(mainThread);
			view.Polygons = new[] { Site("Old") };
			view.Polygons = new[] { Site("New") };
			view.Polylines = new[] { new MapPolyline { Points = new[] { At(47, 9), At(47.2, 9.2) } } };
			view.Polylines = new[] { new MapPolyline { Points = new[] { At(47, 9), At(47.3, 9.3) } } };
			mainThread.RunAll();
			SynchronizationContext.SetSynchronizationContext(null);
			Assert.Single(map.Polygons);
			// The only marker left is the title marker of the newer polygon.
			Assert.Equal("New", Assert.Single(map.Markers).Title);
			Assert.Single(map.Polylines);

			var next = new GoogleMapsView { Markers = new[] { new MapMarker { Id = Guid.NewGuid(), Position = At(48, 11), Title = "Van B" } } };
			((IVisualElementRenderer)renderer).SetElement(next);
			next.OpenPosition(new CameraMoveRequest(At(48, 11), 12, false));
			Assert.NotSame(map, renderer.Control.Map);
			Assert.Equal("Van B", Assert.Single(renderer.Control.Map.Markers).Title);
			Assert.Equal((48d, 12f), (renderer.Control.Map.CameraPosition.Target.Latitude, renderer.Control.Map.CameraPosition.Zoom));
		}

		/// <summary>A main thread whose posts wait until RunAll.</summary>
		sealed class QueuedPosts : SynchronizationContext
		{
			readonly Queue<(SendOrPostCallback Callback, object State)> _posts = new Queue<(SendOrPostCallback, object)>();

			/// <summary>
			/// Post only queues the callback; Send keeps the base SynchronizationContext behaviour.
			/// </summary>
			public override void Post(SendOrPostCallback d, object state) => _posts.Enqueue((d, state));

			public void RunAll()
			{
				// Runs queued posts in order until the queue is empty, including posts added while
				// earlier ones run.
				while (_posts.TryDequeue(out var post))
					post.Callback(post.State);
			}
		}

		[Fact]
		public void ReportTagsLeaveTheCallersListAsItIs()
		{
			DroidHost.Start();
			IList<string> tags = new[] { "sync" };
			// The report is written to raygun.log beside the preferences file. Its last line holds
			// the exception type, the message and the tags, with nonfatal appended after the
			// caller's tag.
			new RaygunAdapter(NullLoggerFactory.Instance).Log(new InvalidOperationException("lost"), tags);
			var log = Path.Combine(Path.GetDirectoryName(AppFixture.PreferencesFile), "raygun.log");
			Assert.Contains("System.InvalidOperationException: lost\ttags=sync,nonfatal", File.ReadAllLines(log).Last());
			// The caller's array still holds only its own tag, so nonfatal never reaches it.
			Assert.Equal(new[] { "sync" }, tags);
		}

		[Fact]
		public void MarkerIconHasTheAskedSizeAndIsBlankWithoutAnIcon()
		{
			// A 64×32 icon with a 16×16 sub icon still yields the asked 40×40 square.
			var icon = new MapMarker { Icon = Png(64, 32), SubIcon = Png(16, 16) }.GenerateImageIcon(40);
			Assert.Equal((40, 40), (icon.Width, icon.Height));

			// With no icon, the result still has the asked size and every one of the 32×32 pixels
			// is zero.
			var blank = new MapMarker().GenerateImageIcon(32);
			Assert.Equal((32, 32), (blank.Width, blank.Height));
			Assert.True(Enumerable.Range(0, 32 * 32).All(i => blank.GetPixel(i % 32, i / 32) == 0));
		}
	}
}
