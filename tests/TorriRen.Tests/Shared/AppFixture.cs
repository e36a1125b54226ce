using System;
using System.IO;
using Xunit;

namespace TorriRen.Tests
{
	/// <summary>
	/// Tests that touch process-wide state (Mvx.IoCProvider, environment, the preferences file) share
	/// this collection, so they run one at a time against a temp data folder.
	/// </summary>
	[CollectionDefinition(Name)]
	public class AppCollection : ICollectionFixture<AppFixture>
	{
		public const string Name = "App";
	}

	public class AppFixture : IDisposable
	{
		readonly string _root = Path.Combine(Path.GetTempPath(), "torriren-tests-" + Guid.NewGuid().ToString("N"));

		public AppFixture()
		{
			Directory.CreateDirectory(Path.Combine(_root, "TorriRen"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", _root);
		}

		public static string PreferencesFile => Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorriRen", "preferences.json");

		public void Dispose()
		{
			if (Directory.Exists(_root))
				Directory.Delete(_root, true);
		}
	}
}
