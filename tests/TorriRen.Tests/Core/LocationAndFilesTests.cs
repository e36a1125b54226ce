/*
 * Tests three core services on a freshly started app: how a device language setting becomes a
 * culture, how geographic distances and centres are computed, and how local file paths are laid
 * out under a temporary root. Each test builds its own app through CoreApp.Start. The xUnit
 * collection attribute keeps these tests from running in parallel with other classes that share
 * the same app fixture.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Services.Location;
using Xunit;

namespace TorriRen.Tests.Core
{
	[Collection(AppCollection.Name)]
	public class LocationAndFilesTests
	{
		[Fact]
		public void LocaleFallsBackToParentLanguageThenEnglish()
		{
			var app = CoreApp.Start();
			var locale = (LocaleAdapter)app.Get<ILocaleAdapter>();
			// Sets the device language and returns the name of the resolved culture. Every call
			// overwrites the language on the one app, so the asserts below must run in sequence.
			string Culture(string deviceLanguage)
			{
				app.Device.DeviceLanguage = deviceLanguage;
				return locale.FindCurrentCultureInfo().Name;
			}

			// Device codes separated by underscores come back hyphenated. The later cases show the
			// fallback chosen when the region part or the whole code is not recognised.
			Assert.Equal("de-CH", Culture("de_CH"));
			Assert.Equal("ms", Culture("ms_MY"));
			Assert.Equal("id-ID", Culture("in"));
			Assert.Equal("de", Culture("de_@@"));
			Assert.Equal("pt-PT", Culture("pt_$$"));
			Assert.Equal("de-CH", Culture("gsw_$$"));
			// None of the fallbacks above logs anything. Only a code that matches no language at
			// all drops to English, and it reports exactly one CultureNotFoundException.
			Assert.Empty(app.Reporter.Logged);
			Assert.Equal("en", Culture("x!_1"));
			Assert.IsType<System.Globalization.CultureNotFoundException>(Assert.Single(app.Reporter.Logged));
		}

		[Fact]
		public void GeoDistanceAndCentre()
		{
			var geo = CoreApp.Start().Get<IGeoLocationService>();
			GeoPosition a = new GeoPosition(0, 0), b = new GeoPosition(0, 1), c = new GeoPosition(1, 1);

			// One degree of longitude along the equator is expected to measure about 111.19,
			// compared to two decimal places.
			Assert.Equal(111.19, geo.GetDistanceBetweenPosition(a, b), 2);
			// The distance over several points is the sum of the consecutive legs, a→b plus b→c,
			// equal to nine decimal places.
			Assert.Equal(geo.GetDistanceBetweenPosition(a, b) + geo.GetDistanceBetweenPosition(b, c), geo.GetDistanceBetweenPositions(new[] { a, b, c }), 9);
			// A single point, or two identical points, gives zero; a null list throws instead of
			// returning zero.
			Assert.Equal(0, geo.GetDistanceBetweenPositions(new[] { a }));
			Assert.Equal(0, geo.GetDistanceBetweenPositions(new[] { new GeoPosition(48.4, 11), new GeoPosition(48.4, 11) }));
			Assert.Throws<ArgumentNullException>(() => geo.GetDistanceBetweenPositions(null));

			Assert.Equal(c, geo.GetCentralPosition(new[] { c }));
			var centre = geo.GetCentralPosition(new[] { a, new GeoPosition(0, 90) });
			// Two equator points 90 degrees apart centre on the equator at longitude 45. Both
			// coordinates are rounded to nine places to absorb floating-point error.
			Assert.Equal((0, 45), (Math.Round(centre.Latitude, 9), Math.Round(centre.Longitude, 9)));
			// Points at 179 and -179 sit either side of the antimeridian, so their centre is at
			// ±180 rather than 0. Only the absolute value is compared because the sign may go
			// either way.
			Assert.Equal(180, Math.Abs(geo.GetCentralPosition(new[] { new GeoPosition(0, 179), new GeoPosition(0, -179) }).Longitude), 9);
		}

		[Fact]
		public async Task LocalFilePaths()
		{
			// A unique folder name per run keeps runs apart, and the finally block removes the
			// folder even when an assert fails.
			var root = Path.Combine(Path.GetTempPath(), "torriren-files-" + Guid.NewGuid().ToString("N"));
			var files = new LocalFileStorageAdapter(root);
			try
			{
				// The overload that takes only a file name builds the path without creating the
				// root folder.
				Assert.Equal(Path.Combine(root, "a.pdf"), await files.GetLocalFilePathAsync("a.pdf"));
				Assert.False(Directory.Exists(root));

				// The overload with a directory creates every missing subfolder. The null part is
				// skipped, giving Photos/day/b.jpg.
				var photo = await files.GetLocalFilePathAsync(LocalStorageDirectory.Photos, "day", null, "b.jpg");
				Assert.Equal(Path.Combine(root, "Photos", "day", "b.jpg"), photo);
				Assert.True(Directory.Exists(Path.Combine(root, "Photos", "day")));
				// AudioRecords maps to a folder named WavAudio, not to its enum name.
				Assert.Equal(Path.Combine(root, "WavAudio", "c.wav"), await files.GetLocalFilePathAsync(LocalStorageDirectory.AudioRecords, "c.wav"));

				File.WriteAllText(photo, "x");
				// After one file is written, the Photos folder lists exactly one file inside day
				// and exactly one subfolder. A folder that was never created lists as empty
				// instead of throwing.
				Assert.Equal("b.jpg", Assert.Single(await files.GetFilesAsync(LocalStorageDirectory.Photos, "day")).Name);
				Assert.Equal("day", Assert.Single(await files.GetDirectoriesAsync(LocalStorageDirectory.Photos)).Name);
				Assert.Empty(await files.GetFilesAsync(LocalStorageDirectory.Signatures));

				await files.DeleteAsync(LocalStorageDirectory.Photos);
				Assert.False(Directory.Exists(Path.Combine(root, "Photos")));
				// An enum value with no defined folder throws ArgumentException.
				Assert.Throws<ArgumentException>(() => files.GetDirectoryName((LocalStorageDirectory)99));
			}
			finally
			{
				if (Directory.Exists(root))
					Directory.Delete(root, true);
			}
		}
	}
}
