using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using GoogleDriveStandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FastFoto.Tests
{
	/// <summary>
	/// Facebook sharing through the built app, against the Graph stand-in's folder. The internet
	/// check goes to a Drive stand-in started in-process.
	/// </summary>
	public class FacebookAppTests : IDisposable
	{
		readonly string _graph = Path.Combine(Path.GetTempPath(), "fastfoto-graph-" + Guid.NewGuid().ToString("N"));
		readonly GoogleDriveServer _server;
		readonly int _port;

		public FacebookAppTests()
		{
			// Port 0 lets the system pick a free port. The listener is stopped so the server can
			// bind that port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			_port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			// This server only answers the internet check URL.
			_server = new GoogleDriveServer(_port, Path.Combine(_graph, "drive"));
			_server.Start();
			// Set for the whole process, so every app run in these tests gets this folder.
			Environment.SetEnvironmentVariable("FASTFOTO_FACEBOOK", _graph);
		}

		public void Dispose()
		{
			_server.Stop();
		}

		App NewApp(string token = "")
		{
			// The token defaults to empty, so the app starts signed out. The expiry lies far
			// ahead, so only the server decides whether a token is refused.
			var app = new App("{\"is_configuration_completed\": true, \"path_to_save_photo\": \"PHOTOS\", \"internet_check_url\": \"http://127.0.0.1:" + _port + "/\", " +
				"\"facebook_access_token\": \"" + token + "\", \"time_facebook_access_token_expires\": \"01/01/2100 00:00:00\"}", "p1.jpg", "p2.jpg", "p3.jpg");
			return app;
		}

		void WriteAlbum(string id, string name, bool canUpload)
		{
			Directory.CreateDirectory(Path.Combine(_graph, "albums", id));
			File.WriteAllText(Path.Combine(_graph, "albums", id, "album.json"),
				new JObject { ["id"] = id, ["name"] = name, ["can_upload"] = canUpload, ["photos"] = new JArray() }.ToString());
		}

		JObject Album(string name)
		{
			return Directory.GetDirectories(Path.Combine(_graph, "albums")).Select(x => JObject.Parse(File.ReadAllText(Path.Combine(x, "album.json"))))
				.Single(x => (string)x["name"] == name);
		}

		string[] Share(App app, string album, params string[] photos)
		{
			return new[] { "call FastFotoService transferPhotosToFacebook: [" + string.Join(", ", photos.Select(x => Path.Combine(app.feeder, x))) + "]",
				"wait facebook_share", "sleep 1", "show window_facebook_share", "set window_facebook_share albumPopupButton \"" + album + "\"",
				"set window_facebook_share commentsTextField \"At the lake\"", "press window_facebook_share onPushShareButton:", "wait facebook_done" };
		}

		[Fact]
		public void SignInThenShareUploadsInOrderToTheChosenAlbum()
		{
			WriteAlbum("1", "Holidays", true);
			WriteAlbum("2", "Profile Pictures", false);
			var app = NewApp();
			var output = app.Run(new[] { "wait window_main" }.Concat(Share(app, "Holidays", "p1.jpg", "p2.jpg", "p3.jpg"))
				.Concat(new[] { "show window_facebook_share", "press window_facebook_share onPushViewPhotoButton:", "press window_facebook_share onPushOKButton:", "wait !window_facebook_share" })
				.Concat(Share(app, "FastFoto Photos", "p2.jpg")).Concat(new[] { "press window_facebook_share onPushOKButton:", "wait !window_facebook_share" }).ToArray());

			// Only the output from the sign-in URL onward is searched.
			Assert.Contains("response_type=token", output.Substring(output.IndexOf("[web] https://www.facebook.com/dialog/oauth?")));
			Assert.Contains("[window] hidden: \"Facebook Login\" WindowBrowserController window_browser", output);
			Assert.Contains("albumPopupButton = NSPopUpButton selected \"Holidays\" items [\"Holidays\", \"FastFoto Photos\"]", output);
			Assert.Contains("successfulLabel = NSTextField text \"Your photos were uploaded to Facebook.\"", output);
			Assert.Contains("[open] https://www.facebook.com/100000000000001", output);

			var photos = Album("Holidays")["photos"];
			// Stored names carry a prefix up to the first underscore, which is cut off before
			// comparing; for example "<id>_p2.jpg" becomes "p2.jpg".
			Assert.Equal(new[] { "p1.jpg", "p2.jpg", "p3.jpg" }, photos.Select(x => ((string)x["file"]).Substring(((string)x["file"]).IndexOf('_') + 1)));
			Assert.All(photos, x => Assert.Equal("At the lake", (string)x["message"]));
			Assert.Equal(File.ReadAllBytes(Path.Combine(app.feeder, "p1.jpg")), File.ReadAllBytes(Path.Combine(_graph, "albums", "1", (string)photos[0]["file"])));
			// "FastFoto Photos" was never written here, so the app must have created it; Album
			// throws unless exactly one album has that name.
			Assert.Single(Album("FastFoto Photos")["photos"]);
		}

		[Fact]
		public void AnUploadEndedByAnExpiredTokenDoesNotShowTheDonePage()
		{
			WriteAlbum("1", "Holidays", true);
			// The token lives 6 s and the run waits 7 s before Share, so it expires between
			// opening the dialog and uploading.
			File.WriteAllText(Path.Combine(_graph, "tokens.json"), new JObject { ["standin-short"] = DateTime.UtcNow.AddSeconds(6) }.ToString());
			var app = NewApp("standin-short");
			var output = app.Run("wait window_main", "call FastFotoService transferPhotosToFacebook: [" + Path.Combine(app.feeder, "p1.jpg") + "]",
				"wait facebook_share", "sleep 7", "press window_facebook_share onPushShareButton:", "sleep 1", "windows");

			Assert.Contains("window_facebook_share (modal) showing ViewFacebookProgressController", output);
			Assert.Empty(Album("Holidays")["photos"]);
			// A refused token is cleared to "" in config.json.
			Assert.Equal("", (string)JObject.Parse(File.ReadAllText(Path.Combine(app.home, "Mivolix", "FastFoto", "config.json")))["facebook_access_token"]);
		}

		[Fact]
		public void ExpiredTokenSignsInAgainAndEmptyListIsRefused()
		{
			Directory.CreateDirectory(_graph);
			// The token expired long ago, so the server refuses it at once.
			File.WriteAllText(Path.Combine(_graph, "tokens.json"), "{\"standin-old\": \"2000-01-01T00:00:00Z\"}");
			var app = NewApp("standin-old");
			var output = app.Run("wait window_main", "call FastFotoService transferPhotosToFacebook: [" + Path.Combine(app.feeder, "p1.jpg") + "]",
				"wait window_browser", "wait facebook_share", "sleep 1", "show window_facebook_share", "press window_facebook_share onPushCancelButton:",
				"wait !window_facebook_share", "call FastFotoService transferPhotosToFacebook: []", "wait alert", "answer 1");

			Assert.Contains("[window] hidden: \"Facebook Login\" WindowBrowserController window_browser", output);
			Assert.Contains("loggedInLabel = NSTextField text \"Logged in as FastFoto Tester\"", output);
			// Both the name and the albums report the rejected token; the sign-in page opens once.
			Assert.Single(Regex.Matches(output, @"\[web\] https://www\.facebook\.com/dialog/oauth\?").Cast<Match>());
			var token = (string)JObject.Parse(File.ReadAllText(Path.Combine(app.home, "Mivolix", "FastFoto", "config.json")))["facebook_access_token"];
			Assert.StartsWith("standin-", token);
			Assert.NotEqual("standin-old", token);
			Assert.Contains("[alert] Warning: You have not selected any photo.", output);
		}
	}
}
