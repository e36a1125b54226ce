/*
 * Checks which store the settings adapter writes user data to, and what a log-out clears or keeps.
 * Save writes one full sign-in result: SignInTests.LoginOk with a second domain spliced into its
 * domains array, a selected domain and a two-entry usergroup list. Both tests therefore start from
 * the same saved session.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models.API;
using TorriRen.Core.Services.UserAuth;
using Xamarin.Essentials.Implementation;
using Xunit;

namespace TorriRen.Tests.Core
{
	[Collection(AppCollection.Name)]
	public class SettingsTests
	{
		/// <summary>
		/// The key the user id is stored under. The test reads it straight from each preferences
		/// store to see where a save landed.
		/// </summary>
		const string UserIdKey = "TorriRen.v1.UserId";

		static void Save(ISettingsAdapter settings) => settings.SaveUserInformation("jdoe", "secret",
			JsonConvert.DeserializeObject<LoginResponseModel>(SignInTests.LoginOk.Replace("[{\"name\":\"North\"}]", "[{\"name\":\"North\"},{\"name\":\"South\"}]")),
			new LoginResponseModel.DomainModel { Name = "South" },
			new UsergroupResponseModel { Data = new UsergroupResponseModel.DataModel { ValueText = "All", ValueArray = new[] { "All", "Site" } } });

		[Fact]
		public void PermanentSettingsChooseTheStore()
		{
			var app = CoreApp.Start();
			var settings = app.Get<ISettingsAdapter>();

			// With permanent settings off, a save goes only to the in-memory preferences, and the
			// platform preferences never get the key.
			settings.UsePermanentSettings = false;
			Save(settings);
			Assert.Equal("jdoe", settings.UserId);
			Assert.True(app.Get<IInMemoryPreferences>().ContainsKey(UserIdKey));
			Assert.False(new PreferencesImplementation().ContainsKey(UserIdKey));

			// Switching to permanent settings makes reads use the platform store, which holds no
			// user id yet. The value stays empty until the next save.
			settings.UsePermanentSettings = true;
			Assert.Equal("", settings.UserId);
			Save(settings);
			Assert.Equal("jdoe", new PreferencesImplementation().Get(UserIdKey, ""));
			Assert.Equal("Jane Doe", settings.UserFullName);
		}

		[Fact]
		public async Task LogOutDropsPasswordAndKeepsLoginDomainsAndTripDuration()
		{
			var app = CoreApp.Start();
			var settings = app.Get<ISettingsAdapter>();
			Save(settings);
			settings.MinDurationForTrip = TimeSpan.FromMinutes(5);
			settings.TripMapWidth = 320;
			settings.SyncMeasurementsAutomatically = false;

			await app.Get<IUserAuthService>().LogOutAsync();

			Assert.False(app.Get<IUserAuthService>().IsAuthenticated);
			// Log-out empties the user and service fields and resets the last credentials check to
			// DateTime.MinValue. The trip map width goes back to -1 and automatic sync goes back
			// to true.
			Assert.Equal(new[] { "", "", "", "", "", "" }, new[] { settings.UserId, settings.UserFullName, settings.SeldenorDataUsername,
				settings.SeldenorDomain, settings.SeldenorWebserviceURL, settings.SeldenorAdrNr });
			Assert.Equal(DateTime.MinValue, settings.LastCredentialsCheckUtc);
			Assert.Equal((-1d, true), (settings.TripMapWidth, settings.SyncMeasurementsAutomatically));

			// The login, the domain and usergroup lists and the trip minimum survive for the next
			// sign-in, but the password is cleared.
			Assert.Equal(("jdoe", "", "All"), (settings.Login, settings.Password, settings.UsergroupMaster));
			Assert.Equal(new[] { "North", "South" }, settings.Domains);
			Assert.Equal(new[] { "All", "Site" }, settings.Usergroups);
			Assert.Equal(TimeSpan.FromMinutes(5), settings.MinDurationForTrip);
		}
	}
}
