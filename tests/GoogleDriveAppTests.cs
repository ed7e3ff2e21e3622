using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using GoogleDriveStandIn;
using Xunit;

namespace FastFoto.Tests
{
	/// <summary>
	/// Google Drive through the built app, against the Drive stand-in started in-process.
	/// </summary>
	public class GoogleDriveAppTests : IDisposable
	{
		readonly int _port;
		readonly GoogleDriveServer _server;
		readonly string _drive = Path.Combine(Path.GetTempPath(), "fastfoto-drive-app-" + Guid.NewGuid().ToString("N"));

		public GoogleDriveAppTests()
		{
			// Port 0 lets the system pick a free port. The listener is stopped so the server can
			// bind that port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			_port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			_server = new GoogleDriveServer(_port, _drive);
			_server.Start();
		}

		public void Dispose()
		{
			_server.Stop();
		}

		App NewApp(params string[] feederPhotos)
		{
			// The token, API, upload and internet check URLs all point at the local server.
			string url = "http://127.0.0.1:" + _port;
			return new App("{\"is_configuration_completed\": true, \"path_to_save_photo\": \"PHOTOS\", \"should_import_automatically_google_drive\": false, " +
				"\"google_drive_token_url\": \"" + url + "/token\", \"google_drive_api_url\": \"" + url + "/drive/v3\", " +
				"\"google_drive_upload_url\": \"" + url + "/upload/drive/v3\", \"internet_check_url\": \"" + url + "/\"}", feederPhotos);
		}

		static readonly string[] _signIn = { "wait window_main", "call FastFotoService startGoogleDriveConfig: PHOTOS",
			"wait google_drive_what_photo_copy", "press window_google_drive OnClickOk:", "wait google_drive_is_setup",
			"press window_google_drive OnClickOk:", "wait !window_google_drive" };

		static string[] SignIn(App app)
		{
			// The word PHOTOS in the steps is replaced by this app's photo folder.
			return _signIn.Select(x => x.Replace("PHOTOS", app.photos)).ToArray();
		}

		[Fact]
		public void SignInPageHandsTheCodeToDriveAndTheDialogKeepsTheSavedKindsAndTakesTheModeChosen()
		{
			var app = NewApp();
			string config = Path.Combine(app.home, "Mivolix", "FastFoto", "config.json");
			// The fields are inserted in front of every "}" in the file.
			File.WriteAllText(config, File.ReadAllText(config).Replace("}", ", \"should_scan_photo_back\": true, \"should_google_drive_synchronize_backsides\": true}"));
			var steps = SignIn(app).ToList();
			// Inserted at index 3, after the kinds page appears and before its first OK, so the
			// mode is chosen on that page.
			steps.InsertRange(3, new[] { "set window_google_drive automaticUploadButton on",
				"press window_google_drive OnClickAutomaticallyUploadButton: automaticUploadButton", "show window_google_drive" });
			var output = app.Run(steps.Concat(new[] { "call FastFotoService isGoogleDriveConfigured" }).ToArray());

			Assert.Matches(@"\[web\] https://accounts\.google\.com/o/oauth2/v2/auth\?.*response_type=code&scope=https%3A%2F%2Fwww\.googleapis\.com%2Fauth%2Fdrive", output);
			Assert.Contains("[window] hidden: \"\" WindowBrowserController window_browser", output);
			Assert.Contains("[distributed-notification] GoogleDriveConfigured", output);
			Assert.Contains("isGoogleDriveConfigured returned True", output);
			Assert.True(Directory.Exists(Path.Combine(_drive, "FastFoto")));
			Assert.Contains("checkBoxBacksides = NSButton title \"Backs of photos\" state On", output);
			Assert.Contains("\"should_google_drive_synchronize_backsides\": true", File.ReadAllText(config));
			Assert.Contains("\"should_import_automatically_google_drive\": true", File.ReadAllText(config));
		}

		[Fact]
		public void SignInFromSettingsUploadsEarlierPhotosAndOutlivesTheSettingsCancel()
		{
			var app = NewApp("p.jpg");
			string config = Path.Combine(app.home, "Mivolix", "FastFoto", "config.json");
			File.WriteAllText(config, File.ReadAllText(config).Replace("\"should_import_automatically_google_drive\": false", "\"should_import_automatically_google_drive\": true"));
			Directory.CreateDirectory(app.photos);
			// Five earlier photos, plus p.jpg sent later, make the 6 files counted below.
			foreach (var name in new[] { "FastFoto_0001.jpg", "FastFoto_0001_a.jpg", "FastFoto_0002.jpg", "FastFoto_0002_a.jpg", "FastFoto_0003_a.jpg" })
				File.Copy(Path.Combine(app.feeder, "p.jpg"), Path.Combine(app.photos, name));
			var output = app.Run("wait window_main", "press window_main OnClickSettings:", "wait window_settings", "press window_settings OnClickSendUpload:",
				"press window_settings OnClickSettingsGoogleDrive:", "wait google_drive_what_photo_copy", "press window_google_drive OnClickOk:",
				"wait google_drive_is_setup", "press window_google_drive OnClickOk:", "wait google_drive_upload_photos", "press window_google_drive OnClickYes:",
				"wait !window_google_drive", "sleep 0.5", "press window_settings OnCancelButtonClick:", "wait !window_settings",
				"call FastFotoService transferPhotosToGoogleDrive: [" + Path.Combine(app.feeder, "p.jpg") + "]", "wait alert", "answer 1", "wait cloud_service_sync_done");

			Assert.Contains("[notification] 1: FastFoto: 5 photos were uploaded to Google Drive.", output);
			Assert.Equal(6, Directory.GetFiles(Path.Combine(_drive, "FastFoto")).Length);
		}

		[Fact]
		public void NoInternetGivesItsMessageWithoutSignIn()
		{
			// With the server stopped the internet check fails, so no sign-in page may open.
			_server.Stop();
			var output = NewApp().Run("wait window_main", "call FastFotoService startGoogleDriveConfig: x", "wait alert", "answer 1");

			Assert.Contains("[alert] Warning: There is no internet connection.", output);
			Assert.DoesNotContain("window_browser", output);
		}

		[Fact]
		public void UploadViewCountsAndCancelStops()
		{
			// 150 photos keep the upload running long enough for the 30 samples, taken 0.1 s
			// apart, to catch it part way.
			var names = Enumerable.Range(1, 150).Select(n => n + ".jpg").ToArray();
			var app = NewApp(names);
			string list = "[" + string.Join(", ", names.Select(n => Path.Combine(app.feeder, n))) + "]";
			var output = app.Run(SignIn(app).Concat(new[] { "call FastFotoService transferPhotosToGoogleDrive: " + list, "wait google_drive_upload_photos" })
				.Concat(Enumerable.Repeat(new[] { "sleep 0.1", "show window_google_drive" }, 30).SelectMany(x => x))
				.Concat(new[] { "wait cloud_service_sync_done", "show window_google_drive", "press window_google_drive onPushOK:", "wait !window_google_drive",
					"call FastFotoService transferPhotosToGoogleDrive: " + list, "wait google_drive_upload_photos",
					"press window_google_drive OnClickCancel:", "show window_google_drive", "wait !window_google_drive",
					"call FastFotoService transferPhotosToGoogleDrive: " + list, "wait google_drive_upload_photos", "show window_google_drive",
					"press window_google_drive OnClickCancel:", "wait !window_google_drive" }).ToArray());

			// The count and the bar move together while the photos go up.
			var progress = Regex.Matches(output, "labelProgress = NSTextField text \"(\\d+)/150\"\n.*\n.*progressBar = NSProgressIndicator value (\\d+)");
			// The bar holds the whole-number percentage count * 100 / 150; for example, 75/150
			// gives 50.
			Assert.Contains(progress.Cast<Match>(), m => int.Parse(m.Groups[1].Value) > 0 && int.Parse(m.Groups[1].Value) < 150 && int.Parse(m.Groups[2].Value) == int.Parse(m.Groups[1].Value) * 100 / 150);
			Assert.Contains("successfulLabel = NSTextField text \"Your photos were uploaded to Google Drive.\"", output);

			Assert.Contains("buttonCancel = NSButton title \"Cancelling...\" state Off [disabled]", output);
			// Only the output after the last cancel is searched.
			Assert.Contains("wait: gone: window_google_drive", output.Substring(output.LastIndexOf("OnClickCancel:")));
			// The next upload after a cancel can be cancelled again.
			Assert.Contains("buttonCancel = NSButton title \"Cancel\" state Off\n", output.Substring(output.LastIndexOf("> show window_google_drive")));
			// 150 from the completed upload plus at most 149 from the two cancelled ones.
			Assert.InRange(Directory.GetFiles(Path.Combine(_drive, "FastFoto")).Length, 150, 299);
		}
	}
}
