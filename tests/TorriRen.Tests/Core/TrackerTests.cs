/*
 * Tests the tracker list, its status and group filters, and the trips and runtime views against
 * canned server answers. PositionData lists four markers across groups, with one group, Boats,
 * missing from the group list. It also has two status icons whose sort values run opposite to
 * their array order. Trips holds three trips of different types with a summary, and Trip varies
 * the first latitude so each start point can be traced back to its trip.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.Tracker;
using TorriRen.Core.ViewModels.Tracker;
using TorriRen.Core.ViewModels.Tracker.Trips;
using Xunit;
using static TorriRen.Core.ViewModels.Tracker.Trips.TripItemType;

namespace TorriRen.Tests.Core
{
	[Collection(AppCollection.Name)]
	public class TrackerTests
	{
		const string PositionData = @"{""StatusCode"":0,""PositionDataMobile"":{""markersgruppen"":[""Cranes"",""Vans""],
			""statusicons"":[{""id"":2,""text"":""Idle"",""sort"":2},{""id"":1,""text"":""Moving"",""sort"":1}],
			""markers"":[{""INR"":""30"",""Bezeichnung"":""Van B"",""Gruppe"":""Vans"",""Status"":1},
				{""INR"":""10"",""Bezeichnung"":""Crane A"",""Gruppe"":""Cranes"",""Status"":2},
				{""INR"":""20"",""Bezeichnung"":""Van A"",""Gruppe"":""Vans"",""Status"":2},
				{""INR"":""40"",""Bezeichnung"":""Boat"",""Gruppe"":""Boats"",""Status"":1}]}}";

		/// <summary>
		/// Builds the JSON for one trip with two positions. The first position's latitude comes
		/// from the argument, and the second is always at (50, 12).
		/// </summary>
		static string Trip(int type, double lat) => $@"{{""TripType"":{type},""StartDateTimeString"":""01.03.2024 08:00:00"",
			""EndDateTimeString"":""01.03.2024 09:00:00"",""DurationInHours"":1,""RunTimeInHours"":1,
			""Positions"":[{{""Latitude"":{lat},""Longitude"":11,""Time"":""01.03.2024 08:00:00""}},{{""Latitude"":50,""Longitude"":12,""Time"":""01.03.2024 09:00:00""}}]}}";

		// driving, staying, working
		static readonly string Trips = @"{""StatusCode"":0,""Summary"":{""DrivingDurationInHours"":1,""StayingDurationInHours"":2,""Distance"":42,
			""RunTimeInHours"":3,""BatteryPowerEnd"":80},""Trips"":[" + Trip(2, 48) + "," + Trip(0, 49) + "," + Trip(1, 50) + "]}";

		[Fact]
		public async Task TrackerListFollowsStatusAndGroupFilter()
		{
			var app = CoreApp.Start(DateTime.UtcNow);
			app.Http["/data/positiondatamobile"] = PositionData;
			var trackers = app.Get<ITrackerService>();
			// Returns the name of each tracker in the current filtered list. Each name is the INR
			// and the description joined by a space, for example "10 Crane A".
			async Task<string[]> Names() => (await trackers.GetTrackerListAsync()).Select(t => t.Name).ToArray();

			Assert.True((await trackers.InitAsync(true)).IsOk);
			// Boat is left out because its group is not in the group list. The rest come in INR
			// order, although the answer lists 30 first.
			Assert.Equal(new[] { "10 Crane A", "20 Van A", "30 Van B" }, await Names());
			// The position query sends the saved customer number as a string, together with the
			// domain, the usergroup and a flag asking for status icons.
			Assert.Equal("{\"KundenNr\":\"4711\",\"Domain\":\"North\",\"ShowStatusIcons\":true,\"Usergroup\":\"All\"}",
				app.Http.JsonQuery("/data/positiondatamobile").ToString(Newtonsoft.Json.Formatting.None));

			var filters = await trackers.GetFilterListAsync();
			var statuses = filters.OfType<TrackerFilterListViewModel>().ToList();
			var groups = filters.OfType<TrackerFilterGroupListViewModel>().ToList();
			// Status filters follow the sort field rather than array order, so Moving (sort 1)
			// comes before Idle (sort 2).
			Assert.Equal(new[] { "Moving", "Idle" }, statuses.Select(s => s.Title));
			Assert.Equal(new[] { "Cranes", "Vans" }, groups.Select(g => g.Title));

			// Disabling Idle leaves only the van whose status is 1.
			statuses[1].IsEnabled = false;
			await trackers.ApplyFilterAsync(filters);
			Assert.Equal(new[] { "30 Van B" }, await Names());

			statuses[1].IsEnabled = true;
			// Idle is enabled again but the Vans group is disabled, which leaves the idle crane.
			// Its status text is taken from the status icon whose id matches.
			groups[1].IsEnabled = false;
			await trackers.ApplyFilterAsync(filters);
			Assert.Equal(new[] { "10 Crane A" }, await Names());
			Assert.Equal("Idle", (await trackers.GetTrackerListAsync())[0].Status);
		}

		[Fact]
		public async Task TripsStartWithSummaryAndStartPoint()
		{
			var app = CoreApp.Start(DateTime.UtcNow);
			app.Http["/data/trips"] = Trips;
			var info = app.Get<ITrackerInfoService>();
			var tracker = Guid.NewGuid();

			// The day is given with a time of day. The request below still covers the whole day
			// plus the next day, as dd.MM.yyyy strings.
			var vehicle = (await info.GetTripsInfoAsync(tracker, new DateTime(2024, 3, 1, 15, 30, 0), TimeSpan.FromMinutes(3))).Data;
			// The summary comes first. It is followed by a start-point item at the first trip's
			// first position (48, 11), then one item for each trip in answer order.
			Assert.Equal(new[] { Summary, Staying, Driving, Staying, Staying }, vehicle.Select(i => i.Type));
			Assert.IsType<TripItemViewModel>(vehicle[1]);
			Assert.Equal(new GeoPosition(48, 11), vehicle[1].Position);
			// IsFirst marks only the start point and IsLast only the final trip item; the summary
			// is neither.
			Assert.Equal(new[] { false, true, false, false, false }, vehicle.Select(i => i.IsFirst));
			Assert.Equal(new[] { false, false, false, false, true }, vehicle.Select(i => i.IsLast));
			Assert.Equal(42, ((TripItemSummaryViewModel)vehicle[0]).Distance);
			var request = app.Http.JsonQuery("/data/trips");
			// CalculationMode 0 selects trips. LoadAddresses is on, and the 3-minute minimum is
			// sent as the integer 3.
			Assert.Equal((tracker.ToString(), "01.03.2024", "02.03.2024", 0, true, 3), ((string)request["ID_Tracker"], (string)request["StartDate"],
				(string)request["EndDate"], (int)request["CalculationMode"], (bool)request["LoadAddresses"], (int)request["MinDurationForTripInMinutes"]));

			// The runtime view reads the same answer with CalculationMode 1. It opens with a
			// runtime summary whose Runtime comes from RunTimeInHours (3 hours).
			var person = (await info.GetRuntimeInfoAsync(tracker, new DateTime(2024, 3, 1), TimeSpan.FromMinutes(3))).Data;
			Assert.Equal(new[] { RuntimeSummary, Staying, Runtime, Staying, Runtime }, person.Select(i => i.Type));
			Assert.True(person[1].IsFirst && person[4].IsLast);
			Assert.Equal(TimeSpan.FromHours(3), ((TripItemRuntimeSummaryViewModel)person[0]).Runtime);
			Assert.Equal(1, (int)app.Http.JsonQuery("/data/trips")["CalculationMode"]);
		}

		[Fact]
		public async Task AnEmptyAnswerIsAnErrorAndLeavesNoScreenBusy()
		{
			var app = CoreApp.Start(DateTime.UtcNow);
			app.Http["/data/trips"] = "";
			// An empty trips body gives a result with HasError set rather than an exception.
			Assert.True((await app.Get<ITrackerInfoService>().GetTripsInfoAsync(Guid.NewGuid(), DateTime.Today, TimeSpan.FromMinutes(3))).HasError);

			app.Http["/data/addressresolver"] = @"{""Address"":{""Address"":""Main St 1"",""Zip"":""12345"",""City"":""Springfield""}}";
			app.Http["/data/trackerauslastung"] = "";
			// Registers a null dialog service, so the details view model has no dialogs to show
			// when it is built.
			app.Ioc.RegisterSingleton<IExtendedUserDialogs>((IExtendedUserDialogs)null);
			var details = app.Ioc.IoCConstruct<TrackerDetailsViewModel>();
			details.Prepare(new TrackerListItemViewModel { Name = "Van A" });
			await details.PostInitialize();
			// The address joins street, zip and city as "street, zip city". The empty usage answer
			// leaves Chart null, and IsBusy is false again after initialisation.
			Assert.Equal(("Main St 1, 12345 Springfield", null, false), (details.Address, details.Chart, details.IsBusy));
		}
	}
}
