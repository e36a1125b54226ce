/*
 * Hosts a local HTTP server process for tests and wires the app to it. ServerFixture takes a free
 * loopback port, starts the server from the test output folder on that port and blocks until it
 * answers. ServerApp then points the environment variables at that URL, deletes the preferences
 * file and optionally writes a saved session. It registers itself as the native HTTP and geocoding
 * adapters during the first IoC stage, so the services built later use them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using MvvmCross.IoC;
using TorriRen.Core.Adapters;
using TorriRen.Core.Services.API;
using TorriRen.Tests.Core;
using Xamarin.Essentials.Implementation;

namespace TorriRen.Tests.Server
{
	/// <summary>
	/// The Seldenor stand-in from the test output folder, on a free 127.0.0.1 port for one test class.
	/// </summary>
	public class ServerFixture : IDisposable
	{
		readonly Process _server;

		public string Url { get; }

		public ServerFixture()
		{
			// Binding to port 0 lets the operating system choose a free port. The listener stops
			// at once so the server can bind the same port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			_server = Process.Start(new ProcessStartInfo("dotnet")
			{
				ArgumentList = { "SeldenorServer.dll", "--urls", Url },
				WorkingDirectory = AppContext.BaseDirectory,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			});
			// Both output streams are read asynchronously so the child process never blocks on a
			// full pipe.
			_server.BeginOutputReadLine();
			_server.BeginErrorReadLine();

			using var http = new HttpClient();
			// Polls every 200 ms until any HTTP answer comes back; a connection failure surfaces
			// from Wait as AggregateException. After 150 tries (about 30 seconds), or once the
			// process has exited, the exception escapes and the fixture fails.
			for (var tries = 0; ; tries++)
			{
				try
				{
					http.GetAsync(Url + "/geocode/json").Wait();
					return;
				}
				catch (AggregateException) when (tries < 150 && !_server.HasExited)
				{
					Thread.Sleep(200);
				}
			}
		}

		public void Dispose()
		{
			// Kills the whole process tree, not just the dotnet host.
			_server.Kill(true);
			_server.Dispose();
		}
	}

	/// <summary>
	/// CoreApp on the wire: the stand-in's addresses in the environment, a plain HttpClientHandler as
	/// the native handler, and optionally the saved session a sign-in leaves (login, domain, usergroup).
	/// </summary>
	public class ServerApp : CoreApp, INativeHttpAdapter, IGoogleApiAdapter
	{
		public HttpMessageHandler HttpMessageHandler { get; } = new HttpClientHandler();
		public TimeSpan ServerTimeout => TimeSpan.FromSeconds(10);
		public TimeSpan MaximumExecutionTime => TimeSpan.FromSeconds(10);
		public string ApiKey => "test-key";

		public static ServerApp Start(ServerFixture server, params string[] session)
		{
			// Environment variables are process-wide, so the app built below, and any other app
			// built later, will read this server's URLs.
			Environment.SetEnvironmentVariable(SeldenorUriBuilder.ServiceUrlVariable, server.Url);
			Environment.SetEnvironmentVariable(ApiService.GeocodingUrlVariable, server.Url + "/geocode/json");
			File.Delete(AppFixture.PreferencesFile);
			// Exactly five values make a session, in the order of keys: login, password, customer
			// number, domain, usergroup. Any other count leaves the app signed out.
			if (session.Length == 5)
			{
				var saved = new PreferencesImplementation();
				var keys = new[] { "Login", "Password", "SeldenorAdrNr", "SeldenorDomain", "UsergroupMaster" };
				for (var i = 0; i < keys.Length; i++)
					saved.Set("TorriRen.v1." + keys[i], session[i]);
				// The user id repeats the login, and the stored service URL points at this same
				// server.
				saved.Set("TorriRen.v1.UserId", session[0]);
				saved.Set("TorriRen.v1.SeldenorWebserviceURL", server.Url);
			}
			var app = new ServerApp();
			// Initialize runs the IoC setup, including InitializeFirstChance below, before the app
			// is returned.
			app.Initialize();
			return app;
		}

		protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
		{
			// Registering after the base registrations makes this instance the native HTTP adapter
			// and the API adapter. Its HttpClientHandler then carries requests straight to the
			// local server.
			base.InitializeFirstChance(iocProvider);
			iocProvider.RegisterSingleton<INativeHttpAdapter>(this);
			iocProvider.RegisterSingleton<IGoogleApiAdapter>(this);
		}
	}
}
