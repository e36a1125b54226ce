/*
 * Drives the sign-in service through each way it can stop short of success, using canned HTTP
 * answers keyed by path. LoginOk embeds CoreApp.DataUrl and UserGuid and is reused by
 * SettingsTests. NoLicence answers the licence query with an empty appIds list, so every login
 * here stops after the licence step.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.UserAuth;
using Xunit;

namespace TorriRen.Tests.Core
{
	[Collection(AppCollection.Name)]
	public class SignInTests
	{
		/// <summary>
		/// A successful login answer. SettingsTests edits its domains array by plain string
		/// replacement, so that fragment has to stay written exactly as it is.
		/// </summary>
		public const string LoginOk = "{\"isSuccess\":true,\"data\":{\"prename\":\"Jane\",\"name\":\"Doe\",\"username\":\"jdoe\","
			+ "\"dblibWebSrvcURI\":\"" + CoreApp.DataUrl + "\",\"adrNr\":4711,\"guid\":[\"" + UserGuid + "\"],\"domains\":[{\"name\":\"North\"}]}}";
		public const string UserGuid = "0f8fad5b-d9cb-469f-a165-70867728950e";
		const string NoLicence = "{\"data\":{\"appIds\":[]}}";

		[Fact]
		public async Task SignInEndsShortOfSuccess()
		{
			var app = CoreApp.Start();
			var auth = app.Get<IUserAuthService>();
			// The domain picker always takes the first name it is offered.
			Task<(bool, string)> LogIn() => auth.LogInAsync("jdoe", "secret", true, names => Task.FromResult(names.First()));

			// An empty body is reported as a failure to connect to the server.
			app.Http["/user/login"] = "";
			Assert.Equal((false, "Unable to connect to the server."), await LogIn());

			// When the server reports failure, its result text is passed to the caller unchanged.
			app.Http["/user/login"] = "{\"isSuccess\":false,\"result\":\"Wrong user name or password\"}";
			Assert.Equal((false, "Wrong user name or password"), await LogIn());

			app.Http["/user/login"] = LoginOk;
			app.Http["/license/info"] = NoLicence;
			Assert.Equal((false, "You have no licence for this app."), await LogIn());
			// The first request posts the login and password as a JSON body. Because the licence
			// check fails, the user stays unauthenticated and no /user/setting request is ever
			// made.
			Assert.Equal("{\"login\":\"jdoe\",\"password\":\"secret\"}", app.Http.Requests[0].Body);
			Assert.False(auth.IsAuthenticated);
			Assert.DoesNotContain(app.Http.Requests, r => r.Uri.AbsolutePath == "/user/setting");
		}

		[Fact]
		public async Task SavedCredentialsRecheck()
		{
			var auth = CoreApp.Start().Get<IUserAuthService>();
			// Without a saved session there is nothing to recheck, so the result is
			// NotAuthenticated.
			Assert.Equal(CredentialsValidationResult.NotAuthenticated, (await auth.ValidateSavedCredentialsAsync()).Data);

			// A last check 23 hours ago counts as too early and sends no request. In the next
			// case, 25 hours back triggers a full login.
			var app = CoreApp.Start(DateTime.UtcNow.AddHours(-23));
			Assert.Equal(CredentialsValidationResult.TooEarly, (await app.Get<IUserAuthService>().ValidateSavedCredentialsAsync()).Data);
			Assert.Empty(app.Http.Requests);

			var lastCheck = DateTime.UtcNow.AddHours(-25);
			app = CoreApp.Start(lastCheck);
			app.Http["/user/login"] = LoginOk;
			app.Http["/license/info"] = NoLicence;
			Assert.Equal(CredentialsValidationResult.InvalidLicense, (await app.Get<IUserAuthService>().ValidateSavedCredentialsAsync()).Data);
			Assert.Equal("{\"login\":\"jdoe\",\"password\":\"secret\"}", app.Http.Requests[0].Body);
			// The failed recheck leaves the stored last-check time unchanged. The comparison uses
			// ticks so the exact value must match.
			Assert.Equal(lastCheck.Ticks, app.Get<ISettingsAdapter>().LastCredentialsCheckUtc.Ticks);
		}
	}
}
