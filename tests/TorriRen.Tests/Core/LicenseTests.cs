/*
 * Checks ILicenseValidationService: each case answers the license info path with a JSON body and
 * validates a user carrying the known sign-in guid. It then asserts whether the licence is
 * accepted, refused or the input rejected.
 */
using System;
using System.Threading.Tasks;
using TorriRen.Core.Models.API;
using TorriRen.Core.Services.UserAuth;
using Xunit;

namespace TorriRen.Tests.Core
{
	[Collection(AppCollection.Name)]
	public class LicenseTests
	{
		/// <summary>
		/// Computed once from the local date when the class is first used, in the yyyy-MM-dd form
		/// the answers carry.
		/// </summary>
		static readonly string Yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
		static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");
		static readonly string NextYear = DateTime.Today.AddYears(1).ToString("yyyy-MM-dd");

		static LoginResponseModel User(params Guid[] guids) => new LoginResponseModel
		{
			Data = new LoginResponseModel.DataModel { AdrNr = 4711, Guid = guids }
		};

		/// <summary>
		/// AppIds(("V_GPS", Today)) gives
		/// {"data":{"appIds":[{"appId":"V_GPS","expiredDate":"&lt;today&gt;"}]}}; the doubled
		/// braces in the interpolation are literal ones.
		/// </summary>
		static string AppIds(params (string Id, string Expires)[] ids) =>
			"{\"data\":{\"appIds\":[" + string.Join(",", Array.ConvertAll(ids, i => $"{{\"appId\":\"{i.Id}\",\"expiredDate\":\"{i.Expires}\"}}")) + "]}}";

		static async Task<bool> Validate(CoreApp app, string licenceAnswer)
		{
			app.Http["/license/info"] = licenceAnswer;
			// The known guid comes first and a fresh random one second; RefusalBranches checks
			// that the request's query names the known one.
			return await app.Get<ILicenseValidationService>().ValidateLicenseAsync(User(Guid.Parse(SignInTests.UserGuid), Guid.NewGuid()));
		}

		[Fact]
		public async Task RefusalBranches()
		{
			var app = CoreApp.Start();
			Assert.False(await Validate(app, "{}"));
			Assert.False(await Validate(app, "{\"data\":{\"ignoreAppLicenses\":false}}"));
			Assert.False(await Validate(app, AppIds(("V_OTHER", NextYear))));
			Assert.False(await Validate(app, AppIds(("V_GPS", Yesterday))));
			// the first tracker app decides: a later valid one does not count
			Assert.False(await Validate(app, AppIds(("V_GPS_BF", Yesterday), ("APP.MYTRACKER", NextYear))));
			Assert.All(new[] { "kundenNr=4711", "userGuid=" + SignInTests.UserGuid }, p => Assert.Contains(p, app.Http.Requests[0].Uri.Query));
		}

		[Fact]
		public async Task WildcardAndUnexpiredLicencePass()
		{
			var app = CoreApp.Start();
			Assert.True(await Validate(app, "{\"data\":{\"ignoreAppLicenses\":true}}"));
			// Passes on the second entry: the expired V_OTHER does not count, and a licence
			// expiring today is still valid.
			Assert.True(await Validate(app, AppIds(("V_OTHER", Yesterday), ("APP.MYTRACKER", Today))));
		}

		[Fact]
		public async Task LoginResultWithoutUserGuidThrows()
		{
			var licence = CoreApp.Start().Get<ILicenseValidationService>();
			await Assert.ThrowsAsync<ArgumentNullException>(() => licence.ValidateLicenseAsync(null));
			// A model without Data and a user with no guids are both rejected as lacking the user
			// guid.
			await Assert.ThrowsAsync<ArgumentException>(() => licence.ValidateLicenseAsync(new LoginResponseModel()));
			await Assert.ThrowsAsync<ArgumentException>(() => licence.ValidateLicenseAsync(User()));
		}
	}
}
