using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace FastFoto.Tests
{
	/// <summary>
	/// The companion app's calls to the vended FastFotoService, made through the console of the
	/// built app on photos that the run scanned.
	/// </summary>
	public class CompanionCallsTests
	{
		/// <summary>
		/// With no subject set, the scan saves into the photos folder itself as FastFoto_0001 and
		/// FastFoto_0001_a.
		/// </summary>
		public static readonly string[] scan = { "wait window_main", "press window_main OnClickScan:", "wait scan_name_file",
			"press window_scan OnClickBeginScanning:", "wait scan_repeat", "press window_scan OnDoneScanClick:", "wait !window_scan" };

		public static string Call(string selector, string args = "") => "call FastFotoService " + selector + " " + args;

		[Fact]
		public void MetadataIsChangedAndReadBack()
		{
			var app = new App(App.completed, "1.jpg");
			var photo = Path.Combine(app.photos, "FastFoto_0001_a.jpg");
			// A JPEG the app did not scan: after tags alone getFFMetaData still returns nil, and
			// only addMetaInfo makes it return a dictionary.
			var plain = Path.Combine(app.home, "plain.jpg");
			using (var bitmap = new Bitmap(40, 30))
				bitmap.Save(plain, ImageFormat.Jpeg);
			var output = app.Run(scan.Concat(new[] {
				Call("modifyTextCaptionWithPath:textCaption:", photo + " {\"textCaptionText\": \"Tom & Ann\", \"textCaptionFontSize\": 18, \"textCaptionFontFamily\": Helvetica}"),
				Call("modifyTagsWithPath:tags:", photo + " [Sea, \"a<b\"]"),
				Call("modifyTextCaptionWithPath:textCaption:", photo + " {\"textCaptionText\": \"no font\"}"),
				Call("modifyExifWithPath:date:orientation:", photo + " @2020-05-01T10:00:00 6"),
				Call("getFFMetaData:", photo),
				Call("modifyTagsWithPath:tags:", plain + " [Sea]"),
				Call("getFFMetaData:", plain),
				Call("addMetaInfo:param:", plain + " {\"isRedEyes\": true, \"date\": @1999-12-31T08:00:00}"),
				Call("getFFMetaData:", plain),
				Call("getFFMetaData:", app.home + "/none.jpg") }).ToArray());
			// The caption call without font fields does not show in the result: the first caption
			// and its font are still expected.
			Assert.Contains("getFFMetaData: returned {isAutoEnh = 1, isRedEyes = 0, isColorRestorated = 0, isScanned = 1, dateTag = , tags = (Sea, a<b), "
				+ "textCaptionText = Tom & Ann, textCaptionFontSize = 18, textCaptionFontFamily = Helvetica}", output);
			Assert.Contains("getFFMetaData: returned nil", output);
			Assert.Contains("getFFMetaData: returned {isAutoEnh = 0, isRedEyes = 1, isColorRestorated = 0, isScanned = 1, dateTag = , tags = (), ", output);
			Assert.Contains("getFFMetaData: raised System.IO.FileNotFoundException", output);
			var exif = Encoding.ASCII.GetString(File.ReadAllBytes(photo));
			// The Orientation entry holding the 6 that modifyExif was given, in little-endian byte
			// order.
			Assert.Contains("\x12\x01\x03\x00\x01\x00\x00\x00\x06", exif);
			// The date is given in local time and is expected as UTC in EXIF's colon-separated
			// form.
			Assert.Contains(new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Local).ToUniversalTime().ToString("yyyy:MM:dd HH:mm:ss"), exif);
			Assert.Contains("1999:12:31", Encoding.ASCII.GetString(File.ReadAllBytes(plain)));
		}

		[Fact]
		public void EnhancementSettingsAreUsedByTheNextScan()
		{
			// isAutoEnhance is left out of the dictionary and so turned off; the scan helper,
			// started with backs on, must scan this batch without them.
			var app = new App(App.completed, "1.jpg", "1_b.jpg");
			// "shouldRestoreFadedColor": 1 is expected to count as true (isColorRestorated = 1).
			var output = app.Run(new[] { "wait window_main", Call("updateConfigSettting:", "{\"shouldRemoveRedEyes\": true, \"shouldRestoreFadedColor\": 1, "
				+ "\"shouldApplyEnchancementsToOriginal\": true, \"shouldScanPhotoBack\": false}") }.Concat(scan)
				.Concat(new[] { Call("getFFMetaData:", Path.Combine(app.photos, "FastFoto_0001_a.jpg")) }).ToArray());
			// Enhancements go to the original, so only the _a file is left, and with backs off
			// 1_b.jpg produces no file.
			Assert.Equal(new[] { "FastFoto_0001_a.jpg" }, Directory.GetFiles(app.photos).Select(Path.GetFileName));
			Assert.Contains("returned {isAutoEnh = 0, isRedEyes = 1, isColorRestorated = 1, isScanned = 1, ", output);
		}
	}

	/// <summary>Photos' .app folder is a machine-wide path, so these run apart from the parallel tests.</summary>
	[CollectionDefinition("Photos app", DisableParallelization = true)]
	public class PhotosAppCollection
	{
	}

	[Collection("Photos app")]
	public class ApplePhotosCallsTests
	{
		[Fact]
		public void PhotosCallsImportDialogAndACancelledScan()
		{
			var app = new App(App.completed);
			var preferences = Path.Combine(app.home, "Library/Containers/com.apple.Photos/Data/Library/Preferences");
			Directory.CreateDirectory(preferences);
			File.WriteAllText(Path.Combine(preferences, "com.apple.Photos.plist"), "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict>"
				+ "<key>IPXDefaultLibraryURLBookmark</key><data>Ym9vaw==</data></dict></plist>");
			// The folder is deleted afterwards only if this test made it, so an installed
			// Photos.app is left in place.
			bool made = !Directory.Exists("/Applications/Photos.app");
			Directory.CreateDirectory("/Applications/Photos.app");
			string output;
			try
			{
				// getIsPhotosSetup returning True needs both the preferences plist above and the
				// Photos.app folder.
				output = app.Run("wait window_main", CompanionCallsTests.Call("getIsPhotosSetup"), CompanionCallsTests.Call("shouldSaveToPhotos"),
					CompanionCallsTests.Call("sendPhotoToApplePhotos:", "[/p/one.jpg]"), CompanionCallsTests.Call("setShouldSaveToPhotos:", "true"),
					CompanionCallsTests.Call("shouldSaveToPhotos"), CompanionCallsTests.Call("sendPhotoToApplePhotos:", "[/p/one.jpg, \"/p/a \\\"b\\\".jpg\"]"),
					CompanionCallsTests.Call("showPhotosIsNotSetupWindow"), "wait window_cancel", "press window_cancel onClickYes:", "wait !window_cancel",
					"press window_main OnClickScan:", "wait scan_name_file", "set window_scan textFieldSubject Empty",
					"press window_scan OnClickBeginScanning:", "wait alert", "answer 1", "wait !window_scan", "sleep 1", "alert");
			}
			finally
			{
				if (made)
					Directory.Delete("/Applications/Photos.app");
			}
			Assert.Contains("getIsPhotosSetup returned True", output);
			Assert.Contains("shouldSaveToPhotos returned False", output);
			Assert.Contains("shouldSaveToPhotos returned True", output);
			var script = output.Split('\n').Single(l => l.StartsWith("[applescript]") && l.Contains("one.jpg"));
			Assert.Contains("set TestAlbumName to \"photos\"", script);
			Assert.Contains("set matchingAlbums to get albums where name is equal to TestAlbumName", script);
			// Slashes are doubled and quotes inside a path are escaped with a backslash.
			Assert.Contains("set argv to {\"//p//one.jpg\",\"//p//a \\\"b\\\".jpg\"}", script);
			Assert.Contains("[notification] 1: FastFoto: 2 photos were imported into Photos.", output);
			Assert.Contains("[open] -b com.apple.Photos " + app.photos, output);
			// A scan that ends before any photo hands Photos an empty list; the job still ends.
			Assert.Contains("[console] no alert waits", output);
			Assert.False(Directory.Exists(Path.Combine(app.photos, "Empty")));
		}
	}
}
