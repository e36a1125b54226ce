/*
 * Runs the built phone program as a child process against the server fixture and checks the first
 * screen it prints. With no stored preferences it must show the login screen. With a session
 * written to preferences beforehand it must open on the tracker list. Run points the child's
 * service and geocoding URLs at the fixture through environment variables, sends "quit" and
 * returns everything the program wrote to stdout.
 */
using System;
using System.Diagnostics;
using System.IO;
using TorriRen.Core.Services.API;
using TorriRen.Tests.Server;
using Xamarin.Essentials.Implementation;
using Xunit;

namespace TorriRen.Tests.Start
{
	/// <summary>
	/// The program as README starts it: the phone stand-in boots the head from its manifest attributes
	/// against the service stand-in.
	/// </summary>
	[Collection(AppCollection.Name)]
	public class PhoneStartTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture _server;

		public PhoneStartTests(ServerFixture server)
		{
			_server = server;
		}

		[Fact]
		public void BootsToLoginAndWithASavedSessionToTheTrackerList()
		{
			// Removing the preferences file makes the first run start without any saved session.
			File.Delete(AppFixture.PreferencesFile);
			var screen = Run();
			Assert.StartsWith("== Log in ==", screen);
			Assert.Contains("entry entryLogin: (Login or email)", screen);

			// These keys make up the saved session that the second run must pick up.
			var saved = new PreferencesImplementation();
			saved.Set("TorriRen.v1.Login", "anna");
			saved.Set("TorriRen.v1.Password", "anna2024");
			saved.Set("TorriRen.v1.UserId", "anna");
			saved.Set("TorriRen.v1.SeldenorAdrNr", "10017");
			saved.Set("TorriRen.v1.SeldenorDomain", "Nord");
			saved.Set("TorriRen.v1.UsergroupMaster", "Alle");
			saved.Set("TorriRen.v1.SeldenorWebserviceURL", _server.Url);
			// The last credentials check is stored as the current UTC time in ticks.
			saved.Set("TorriRen.v1.LastCredentialsCheckUtc", DateTime.UtcNow.Ticks);
			screen = Run();
			Assert.StartsWith("== Trackers ==", screen);
			Assert.Contains("Bagger CAT 320", screen);
		}

		/// <summary>
		/// The phone's own build output, beside this test's (bin/CONFIGURATION/net10.0).
		/// </summary>
		static string PhoneDll
		{
			get
			{
				// Walks up from the test output folder until it finds the solution file, then
				// reuses the last two folder names. For example, output …/bin/Debug/net10.0 gives
				// stubs/Device/bin/Debug/net10.0/Device.dll. If no ancestor holds the solution
				// file, root becomes null and the loop throws.
				var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
				var root = output;
				while (!File.Exists(Path.Combine(root.FullName, "TorriRen.sln")))
					root = root.Parent;
				return Path.Combine(root.FullName, "stubs", "Device", "bin", output.Parent.Name, output.Name, "Device.dll");
			}
		}

		string Run()
		{
			var start = new ProcessStartInfo("dotnet")
			{
				ArgumentList = { PhoneDll },
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			// Both variables send the child's service and geocoding requests to the fixture.
			start.Environment[SeldenorUriBuilder.ServiceUrlVariable] = _server.Url;
			start.Environment[ApiService.GeocodingUrlVariable] = _server.Url + "/geocode/json";
			using var phone = Process.Start(start);
			// Draining stderr asynchronously keeps its pipe from filling and stalling the child
			// while stdout is read to the end.
			phone.BeginErrorReadLine();
			// Closing stdin after "quit" leaves no further input, and ReadToEnd returns only once
			// the child closes stdout.
			phone.StandardInput.WriteLine("quit");
			phone.StandardInput.Close();
			var screen = phone.StandardOutput.ReadToEnd();
			phone.WaitForExit();
			return screen;
		}
	}
}
