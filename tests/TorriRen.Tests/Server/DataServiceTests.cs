/*
 * Runs the tracker, trips, chart, address and geocoding services over real HTTP against the server
 * process from ServerFixture. Each test starts a fresh app with a saved session written by
 * ServerApp.Start. The expected names, counts, durations and texts are therefore the data that
 * server serves for that customer, domain and usergroup.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using OxyPlot.Axes;
using OxyPlot.Series;
using TorriRen.Core.Models;
using TorriRen.Core.Services.API;
using TorriRen.Core.Services.Tracker;
using TorriRen.Core.ViewModels.Tracker;
using TorriRen.Core.ViewModels.Tracker.Trips;
using Xunit;

namespace TorriRen.Tests.Server
{
	/// <summary>
	/// The calls behind sign-in, on a saved session for anna (company 10017, domain Nord, usergroup Alle).
	/// </summary>
	[Collection(AppCollection.Name)]
	public class DataServiceTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// Tracker ids known to the server's data, used to ask for one tracker's trips, runtime or
		/// usage.
		/// </summary>
		static readonly Guid Excavator = Guid.Parse("7b1e0000-0000-4000-8000-000000000001");
		static readonly Guid Van = Guid.Parse("7b1e0000-0000-4000-8000-000000000003");
		static readonly Guid Foreman = Guid.Parse("7b1e0000-0000-4000-8000-000000000004");

		readonly ServerFixture _server;

		public DataServiceTests(ServerFixture server) => _server = server;

		ServerApp Anna() => ServerApp.Start(_server, "anna", "anna2024", "10017", "Nord", "Alle");

		[Fact]
		public async Task TrackerListLoadedAndFiltered()
		{
			// A user in a different usergroup of the same customer and domain sees three trackers.
			// The session below sees all four.
			var tom = ServerApp.Start(_server, "tom", "tom2024", "10017", "Nord", "Tiefbau").Get<ITrackerService>();
			Assert.True((await tom.InitAsync(true)).IsOk);
			Assert.Equal(new[] { "B-01", "B-02", "P-01" }, (await tom.GetTrackerListAsync()).Select(t => t.INR));

			var trackers = Anna().Get<ITrackerService>();
			Assert.True((await trackers.InitAsync(true)).IsOk);
			Assert.Equal(new[] { "B-01", "B-02", "P-01", "T-01" }, (await trackers.GetTrackerListAsync()).Select(t => t.INR));

			var filters = await trackers.GetFilterListAsync();
			// Disabling the Bagger group leaves only the two trackers outside it.
			filters.OfType<TrackerFilterGroupListViewModel>().Single(f => f.Title == "Bagger").IsEnabled = false;
			await trackers.ApplyFilterAsync(filters);
			var list = await trackers.GetTrackerListAsync();
			Assert.Equal(new[] { "P-01", "T-01" }, list.Select(t => t.INR));
			// The first remaining tracker is not a vehicle. Its status and construction site text
			// come from the server, and it still gets a marker icon.
			Assert.Equal(("In Betrieb", "Baustelle Schwabing", false), (list[0].Status, list[0].ConstructionSite, list[0].IsVehicle));
			Assert.NotEmpty(list[0].MarkerIcon);
		}

		[Fact]
		public async Task TripsOfADayAssembled()
		{
			var info = Anna().Get<ITrackerInfoService>();

			var day = (await info.GetTripsInfoAsync(Van, DateTime.Today, TimeSpan.FromMinutes(3))).Data;
			// The summary is followed by four drives, each with a staying item before and after
			// it.
			Assert.Equal("Summary Staying Driving Staying Driving Staying Driving Staying Driving Staying", string.Join(" ", day.Select(i => i.Type)));
			var summary = (TripItemSummaryViewModel)day[0];
			// Duration and ParkingDuration are compared in whole minutes: 55 and 262.
			Assert.Equal((55d, 262d), (Math.Round(summary.Duration.TotalMinutes), Math.Round(summary.ParkingDuration.TotalMinutes)));
			Assert.Equal(5, ((TripItemDrivingViewModel)day[2]).Positions.Count);
			// the 4-minute drive falls under a 5-minute minimum
			Assert.Equal(3, (await info.GetTripsInfoAsync(Van, DateTime.Today, TimeSpan.FromMinutes(5))).Data.Count(i => i.Type == TripItemType.Driving));

			var person = (await info.GetRuntimeInfoAsync(Foreman, DateTime.Today, TimeSpan.FromMinutes(3))).Data;
			// The person tracker gives three runtime items. Its summary carries 274 minutes of
			// runtime and a battery value of 75.
			Assert.Equal(3, person.Count(i => i.Type == TripItemType.Runtime));
			var runtime = (TripItemRuntimeSummaryViewModel)person[0];
			Assert.Equal((274d, 75d), (Math.Round(runtime.Runtime.TotalMinutes), runtime.Battery));
		}

		[Fact]
		public async Task UsageChartBuilt()
		{
			var chart = await Anna().Get<ITrackerInfoService>().GetTrackerDetailsChartAsync(Excavator);

			// There are seven daily columns, two of them zero. The last category label is today in
			// dd.MM. form, so the chart ends on the current day.
			Assert.Equal(new[] { 6.5, 7.25, 0, 0, 7, 8.5, 6.9 }, chart.Series.OfType<ColumnSeries>().Single().Items.Select(i => i.Value));
			Assert.Equal(DateTime.Today.ToString("dd.MM.", CultureInfo.InvariantCulture), chart.Axes.OfType<CategoryAxis>().Single().Labels.Last());
		}

		[Fact]
		public async Task AddressResolved()
		{
			var address = await Anna().Get<ITrackerInfoService>().ResolveAddressAsync(new GeoPosition(48.1652, 11.5848));

			Assert.Equal("Leopoldstraße 120, 80802 München", address);
		}

		[Fact]
		public async Task GeocodeHitAndMiss()
		{
			// Started without a session, because geocoding needs no sign-in.
			var location = ServerApp.Start(_server).Get<ILocationApiService>();

			Assert.Equal(new GeoPosition(48.1374, 11.5755), (await location.GeocodeAsync("marienplatz")).Data);
			var miss = await location.GeocodeAsync("Hauptstraße 99");
			// A miss is a failed result whose error text is the status ZERO_RESULTS, not an
			// exception.
			Assert.Equal((false, "ZERO_RESULTS"), (miss.IsOk, miss.Error));
		}
	}
}
