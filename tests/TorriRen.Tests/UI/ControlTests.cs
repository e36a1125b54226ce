/*
 * Drives the trip, settings and filter pages through FormsHost with canned HTTP answers, raising
 * gestures and entry events directly instead of rendering taps. ShowTrips serves a two-trip day to
 * a TripsViewModel and shows its page at a chosen size. Most tests take controls or the row
 * template selector from that page by name. The remaining tests build the settings page, the
 * filter page or a bare entry themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Seldenor.FormsKit;
using TorriRen.Core.Adapters;
using TorriRen.Core.Services.Tracker;
using TorriRen.Core.ViewModels.Tracker;
using TorriRen.Core.ViewModels.Tracker.Trips;
using TorriRen.Tests.Core;
using TorriRen.UI.Pages.Tracker;
using TorriRen.UI.Pages.Tracker.Trips;
using TorriRen.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace TorriRen.Tests.UI
{
	/// <summary>
	/// The controls, behaviours and selectors as the pages declare them.
	/// </summary>
	[Collection(AppCollection.Name)]
	public class ControlTests
	{
		/// <summary>
		/// Builds one trip's JSON with the given type number and the same value for duration and
		/// run time, always in a one-hour window with a single position. For example, Trip(2, 26)
		/// gives a type-2 trip of 26 hours.
		/// </summary>
		static string Trip(int type, double hours = 1) => $@"{{""TripType"":{type},""StartDateTimeString"":""01.03.2024 08:00:00"",""EndDateTimeString"":""01.03.2024 09:00:00"",
			""DurationInHours"":{hours},""RunTimeInHours"":{hours},""Positions"":[{{""Latitude"":48,""Longitude"":11,""Time"":""01.03.2024 08:00:00""}}]}}";

		// driving, staying
		static readonly string Trips = @"{""StatusCode"":0,""Summary"":{""DrivingDurationInHours"":1,""StayingDurationInHours"":1,""Distance"":4,
			""RunTimeInHours"":1,""BatteryPowerEnd"":80},""Trips"":[" + Trip(2) + "," + Trip(0) + "]}";

		/// <summary>
		/// The trips answer is registered before the view model is built and prepared for a vehicle
		/// tracker. The page is then shown at width by height, 360 by 640 unless given.
		/// </summary>
		static (TripsViewModel, TripsPage) ShowTrips(CoreApp app, double width = 360, double height = 640)
		{
			app.Http["/data/trips"] = Trips;
			var vm = app.Ioc.IoCConstruct<TripsViewModel>();
			vm.Prepare(new TrackerListItemViewModel { Name = "Van A", IsVehicle = true });
			return (vm, FormsHost.Show<TripsPage>(vm, width, height));
		}

		[Fact]
		public void DateArrowsStepTheDayOnlyWhileEnabled()
		{
			var (vm, page) = ShowTrips(FormsHost.Start());
			var today = vm.CurrentDate;
			// Fires the label's first gesture recognizer, as a user tap would.
			void Tap(string name)
			{
				var label = page.FindByName<ExtendedLabel>(name);
				((TapGestureRecognizer)label.GestureRecognizers[0]).SendTapped(label);
			}

			Tap("labelBack");
			Tap("labelBack");
			Assert.Equal(today.AddDays(-2), page.FindByName<DatePicker>("datePicker").Date);
			Tap("labelForward");
			// Two back taps and one forward tap leave the date one day back, and a back tap on the
			// disabled label must not move it further.
			page.FindByName<ExtendedLabel>("labelBack").IsEnabled = false;
			Tap("labelBack");
			Assert.Equal(today.AddDays(-1), vm.CurrentDate);
		}

		[Fact]
		public void EntryButtonsClearAndRevealTheText()
		{
			// ShowPassword toggles IsPassword on each press, while Clear empties the text.
			var entry = new ExtendedEntry { Text = "secret", IsPassword = true, Button = EntryButton.ShowPassword };
			entry.PressButton();
			Assert.False(entry.IsPassword);
			entry.PressButton();
			Assert.True(entry.IsPassword);

			entry.Button = EntryButton.Clear;
			entry.PressButton();
			Assert.Equal("", entry.Text);
		}

		[Fact]
		public void MinimumTripEntryTakesWholeMinutesUpToSixtyAndSavesOnReturn()
		{
			var app = FormsHost.Start();
			var settings = app.Get<ISettingsAdapter>();
			var vm = app.Ioc.IoCConstruct<TripsSettingsViewModel>();
			vm.Prepare();
			var entry = FormsHost.Show<TripsSettingsPage>(vm).FindByName<ExtendedEntry>("entry");

			entry.Text = "45";
			// After 45 is accepted, a value over 60, a non-digit and a decimal are each refused
			// and 45 stays.
			foreach (var rejected in new[] { "61", "4a", "4.5" })
			{
				entry.Text = rejected;
				Assert.Equal("45", entry.Text);
			}
			// Clearing first lets 15 be typed in as a fresh value, and the view model takes it at
			// once.
			entry.Text = "";
			entry.Text = "15";

			Assert.Equal(15, vm.MinDurationForTripInMinutes);
			// The stored setting only changes once Completed is raised, which is the return key.
			Assert.NotEqual(TimeSpan.FromMinutes(15), settings.MinDurationForTrip);
			entry.SendCompleted();
			Assert.Equal(TimeSpan.FromMinutes(15), settings.MinDurationForTrip);
		}

		[Fact]
		public void SplitterResizesTheMapWithinTwoHundredOfEachEdge()
		{
			var app = FormsHost.Start();
			// Runs in portrait and in landscape: the splitter divides rows when the page is taller
			// than wide, otherwise columns.
			foreach (var (width, height) in new[] { (360d, 640d), (640d, 360d) })
			{
				var (_, page) = ShowTrips(app, width, height);
				var grid = page.FindByName<Grid>("timelineGrid");
				var splitter = page.FindByName<GridSplitter>("gridSplitter");
				var pan = (PanGestureRecognizer)splitter.GestureRecognizers[0];
				// Reads the first row height or first column width, whichever the splitter
				// divides.
				double Map() => splitter.IsRowSplitter ? grid.RowDefinitions[0].Height.Value : grid.ColumnDefinitions[0].Width.Value;
				// Sends one whole pan gesture, moving by the same amount on both axes, and returns
				// the resulting map size.
				double Drag(double by)
				{
					pan.SendPanStarted(splitter, 1);
					pan.SendPan(splitter, by, by, 1);
					pan.SendPanCompleted(splitter, 1);
					return Map();
				}

				Assert.Equal(height > width, splitter.IsRowSplitter);
				var start = Map();
				Assert.Equal(start + 30, Drag(30));
				// The long side is 640 in both orientations, so the map is clamped between 200 and
				// 640 − 200 = 440.
				Assert.Equal(440, Drag(1000));
				Assert.Equal(200, Drag(-1000));
			}
		}

		[Fact]
		public async Task TripRowsGetTheirTemplates()
		{
			var app = FormsHost.Start();
			var (_, page) = ShowTrips(app);
			var selector = (DataTemplateSelector)page.Resources["ListItemTemplateSelector"];
			var info = app.Get<ITrackerInfoService>();
			var day = new DateTime(2024, 3, 1);

			// Vehicle rows come from the trips info and person rows from the runtime info.
			var vehicle = (await info.GetTripsInfoAsync(Guid.Empty, day, TimeSpan.Zero)).Data;
			var person = (await info.GetRuntimeInfoAsync(Guid.Empty, day, TimeSpan.Zero)).Data;

			// Each list starts with a summary and a first-item row, followed by one row per trip:
			// driving for type 2, staying for type 0, and runtime rows for person runtime.
			Assert.Equal(new[] { typeof(TripSummaryView), typeof(TripFirstItemView), typeof(TripDrivingItemView), typeof(TripStayingItemView),
					typeof(TripRuntimeSummaryItemView), typeof(TripFirstItemView), typeof(TripRuntimeItemView), typeof(TripStayingItemView) },
				vehicle.Concat(person).Select(i => ((ViewCell)selector.SelectTemplate(i, null).CreateContent()).View.GetType()));
		}

		[Fact]
		public async Task TripRowsCountWholeDaysInTheirHoursAndDrawThinTimelines()
		{
			var app = FormsHost.Start();
			var (_, page) = ShowTrips(app);
			var selector = (DataTemplateSelector)page.Resources["ListItemTemplateSelector"];
			// Durations longer than a day must be printed as total hours, for example 26 as "26 h
			// 00", rather than rolled into days.
			app.Http["/data/trips"] = @"{""StatusCode"":0,""Summary"":{""DrivingDurationInHours"":25,""StayingDurationInHours"":28,""RunTimeInHours"":30},
				""Trips"":[" + Trip(2, 26) + "," + Trip(0, 27) + "," + Trip(1, 29) + "]}";
			var info = app.Get<ITrackerInfoService>();
			var rows = (await info.GetTripsInfoAsync(Guid.Empty, DateTime.Today, TimeSpan.Zero)).Data
				.Concat((await info.GetRuntimeInfoAsync(Guid.Empty, DateTime.Today, TimeSpan.Zero)).Data);

			var texts = new List<string>();
			foreach (var row in rows)
			{
				var view = ((ViewCell)selector.SelectTemplate(row, null).CreateContent()).View;
				view.BindingContext = row;
				// Renderers are attached and the view is laid out at 360 by 100, so bound texts
				// and line positions get real values.
				FormsHost.OnScreen(view);
				view.Layout(new Rectangle(0, 0, 360, 100));
				var elements = view.Descendants().ToList();
				// FormattedText is taken when set, otherwise the plain Text.
				texts.AddRange(elements.OfType<Label>().Select(l => l.FormattedText?.ToString() ?? l.Text));
				// Every timeline line must be 2 wide and half its column high, starting at the top
				// or the middle. For example, in a 100-high column it is 2 by 50 at Y 0 or 50.
				foreach (var line in elements.OfType<BoxView>().Where(b => b.Parent is AbsoluteLayout))
				{
					var column = ((AbsoluteLayout)line.Parent).Bounds;
					Assert.Equal((2, column.Height / 2), (line.Width, line.Height));
					Assert.Contains(line.Y, new[] { 0, column.Height / 2 });
				}
			}
			// 25, 28 and 30 come from the summary, and 26, 27 and 29 from the three trips.
			foreach (var hours in new[] { 25, 26, 27, 28, 29, 30 })
				Assert.Contains(texts, t => t.Contains($"{hours} h 00"));
		}

		[Fact]
		public async Task FilterRowsGetTheirTemplates()
		{
			var app = FormsHost.Start();
			var trackers = app.Get<ITrackerService>();
			// The trackers are initialised before the filter list is read.
			await trackers.InitAsync(true);
			var filters = await trackers.GetFilterListAsync();
			var page = FormsHost.Show<TrackerFilterPage>(app.Ioc.IoCConstruct<TrackerFilterViewModel>());
			var selector = (DataTemplateSelector)page.Resources["ListItemTemplateSelector"];

			var views = filters.Select(i => ((ViewCell)selector.SelectTemplate(i, null).CreateContent()).View.GetType()).ToList();

			// Filter items map to a view by their type, with anything else getting an
			// AbsoluteLayout, and all three kinds must occur.
			Assert.Equal(filters.Select(i => i is TrackerFilterListViewModel ? typeof(TrackerFilterListItemView)
				: i is TrackerFilterGroupListViewModel ? typeof(TrackerFilterGroupListItemView) : typeof(AbsoluteLayout)), views);
			Assert.Equal(3, views.Distinct().Count());
		}
	}
}
