/*
 * Checks the server-backed sign-in and password reset against the shared server fixture, starting
 * a fresh ServerApp on that fixture in each test and resolving the services from it.
 */
using System.Linq;
using System.Threading.Tasks;
using TorriRen.Core.Models.API;
using TorriRen.Core.Services.API;
using TorriRen.Core.Services.UserAuth;
using Xunit;

namespace TorriRen.Tests.Server
{
	[Collection(AppCollection.Name)]
	public class UserServiceTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture _server;

		public UserServiceTests(ServerFixture server) => _server = server;

		[Fact]
		public async Task SignInEndsInTheLicenceRefusal()
		{
			var app = ServerApp.Start(_server);
			var auth = app.Get<IUserAuthService>();
			// The last argument answers any choice among several names with the first one offered,
			// so sign-in never waits on a pick.
			Task<(bool, string)> LogIn(string password) => auth.LogInAsync("anna", password, true, names => Task.FromResult(names.First()));

			Assert.Equal((false, "Login or password is wrong."), await LogIn("wrong"));
			Assert.Equal((false, "You have no licence for this app."), await LogIn("anna2024"));
			// The licence refusal leaves the service signed out, yet the plain API login below is
			// expected to report the fixture's URL as the web service address.
			Assert.False(auth.IsAuthenticated);
			var answer = await app.Get<IApiService>().LogInAsync(new LoginRequestModel("anna", "anna2024"));
			Assert.Equal(_server.Url, answer.Data.DblibWebSrvcURI);
		}

		[Fact]
		public async Task PasswordResetKnownAndUnknown()
		{
			var auth = ServerApp.Start(_server).Get<IUserAuthService>();

			// A known e-mail address is accepted, while an unknown value is refused with that
			// value quoted in the message.
			Assert.Equal((true, "A new password has been sent to the user's e-mail address."), await auth.ResetPasswordAsync("lisa.kraemer@example.com"));
			Assert.Equal((false, "No user with the login or e-mail address 'nobody' is known."), await auth.ResetPasswordAsync("nobody"));
		}
	}
}
