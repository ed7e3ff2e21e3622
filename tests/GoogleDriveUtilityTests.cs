using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Notifications;
using GoogleDriveStandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FastFoto.Tests
{
	/// <summary>
	/// GoogleDriveUtility against the Google Drive stand-in, started in-process on a free port.
	/// </summary>
	public class GoogleDriveUtilityTests : IDisposable
	{
		class RecordingNotificationProvider : INotificationProvider
		{
			public readonly List<string> googleDriveNotifications = new List<string>();
			public void ShowNotification(string title, string message) { }
			public void ShowNotificationDropbox(int copiedPhotosCount, string pathDropboxFolder) { }
			public void ShowNotificationGoogleDrive(int copiedPhotosCount, string urlFastFotoFolder) { googleDriveNotifications.Add(copiedPhotosCount + " " + urlFastFotoFolder); }
			public void ShowNotificationCleanRollers() { }
		}

		static readonly RecordingNotificationProvider _notifications = new RecordingNotificationProvider();

		/// <summary>
		/// The static constructor runs once, so all tests share one recorder and clear its list
		/// before they use it.
		/// </summary>
		static GoogleDriveUtilityTests()
		{
			GoogleDriveUtility.Init(_notifications);
		}

		readonly string _home = Path.Combine(Path.GetTempPath(), "fastfoto-drive-tests-" + Guid.NewGuid().ToString("N"));
		readonly string _photos;
		readonly string _drive;
		readonly int _port;
		GoogleDriveServer _server;

		public GoogleDriveUtilityTests()
		{
			_photos = Path.Combine(_home, "photos");
			_drive = Path.Combine(_home, "drive");
			Directory.CreateDirectory(_photos);

			// Port 0 lets the system pick a free port. The port goes into config now, but the
			// server starts only in StartDrive.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			_port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			// config.json points the program at the stand-in before ConfigManager reads it.
			var configFolder = Path.Combine(_home, "config", "Mivolix", "FastFoto");
			Directory.CreateDirectory(configFolder);
			File.WriteAllText(Path.Combine(configFolder, "config.json"), new JObject {
				["google_drive_token_url"] = "http://127.0.0.1:" + _port + "/token",
				["google_drive_api_url"] = "http://127.0.0.1:" + _port + "/drive/v3",
				["google_drive_upload_url"] = "http://127.0.0.1:" + _port + "/upload/drive/v3",
				["path_to_save_photo"] = _photos,
			}.ToString());
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, "config"));
			ConfigManager.Init();
		}

		public void Dispose()
		{
			// A test may never call StartDrive.
			_server?.Stop();
		}

		void StartDrive(int expiresInSeconds = 3600)
		{
			_server = new GoogleDriveServer(_port, _drive, expiresInSeconds);
			_server.Start();
		}

		string MakePhoto(string name)
		{
			var path = Path.Combine(_photos, name);
			// The content is the JPEG start and end markers with the name length between them,
			// enough to compare bytes after upload.
			File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, (byte)name.Length, 0xFF, 0xD9 });
			return path;
		}

		string[] DriveFiles()
		{
			return Directory.GetFiles(Path.Combine(_drive, "FastFoto")).Select(Path.GetFileName).OrderBy(x => x).ToArray();
		}

		[Fact]
		public void SigningInAgainReusesTheFolder()
		{
			StartDrive();
			Assert.True(GoogleDriveUtility.ExchangeAuthorizationCode("code-1", "http://localhost"));
			string folderId = ConfigManager.googleDriveFastFotoFolderId;
			Assert.True(GoogleDriveUtility.ExchangeAuthorizationCode("code-2", "http://localhost"));
			// A second sign-in keeps the folder id, and the drive still holds one folder.
			Assert.Equal(folderId, ConfigManager.googleDriveFastFotoFolderId);
			Assert.Single(Directory.GetDirectories(_drive));
		}

		[Fact]
		public void AutomaticUploadSendsOnlyAllowedKindsOfPhoto()
		{
			StartDrive();
			GoogleDriveUtility.ExchangeAuthorizationCode("code", "http://localhost");
			// Originals are off, so scan_0001.jpg is left out and 2 photos are counted.
			ConfigManager.shouldGoogleDriveSynchronizeOriginal = false;
			ConfigManager.shouldGoogleDriveSynchronizeEnchancement = true;
			ConfigManager.shouldGoogleDriveSynchronizeBacksides = true;
			var paths = new List<string> { MakePhoto("scan_0001.jpg"), MakePhoto("scan_0001_a.jpg"), MakePhoto("scan_0001_b.jpg") };
			_notifications.googleDriveNotifications.Clear();

			int uploaded = 0;
			var completed = new ManualResetEventSlim();
			Action onUploaded = () => Interlocked.Increment(ref uploaded);
			Action onCompleted = () => completed.Set();
			GoogleDriveUtility.eventOnPhotoUploaded += onUploaded;
			GoogleDriveUtility.eventOnPhotoUploadingCompleted += onCompleted;
			try
			{
				GoogleDriveUtility.RunUploadingPhotos(paths, true);
				// The total is already known when the call returns, before the upload finishes.
				Assert.Equal(2, GoogleDriveUtility.totalUploadingPhotosCount);
				Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
			}
			finally
			{
				// The events are static, so the handlers must come off even when an assert fails.
				GoogleDriveUtility.eventOnPhotoUploaded -= onUploaded;
				GoogleDriveUtility.eventOnPhotoUploadingCompleted -= onCompleted;
			}

			Assert.Equal(2, uploaded);
			Assert.Equal(new[] { "scan_0001_a.jpg", "scan_0001_b.jpg" }, DriveFiles());
			Assert.Equal(File.ReadAllBytes(paths[1]), File.ReadAllBytes(Path.Combine(_drive, "FastFoto", "scan_0001_a.jpg")));
			Assert.Equal(new[] { "2 https://drive.google.com/drive/folders/" + ConfigManager.googleDriveFastFotoFolderId }, _notifications.googleDriveNotifications);
		}

		[Fact]
		public void ExpiredAccessTokenIsRefreshed()
		{
			StartDrive(expiresInSeconds: 2);
			GoogleDriveUtility.ExchangeAuthorizationCode("code", "http://localhost");
			string oldToken = ConfigManager.googleDriveAccessToken;
			// Sleeps 0.5 s past the 2 s token lifetime.
			Thread.Sleep(2500);
			Assert.True(ConfigManager.isGoogleDriveAccessTokenExpired);

			GoogleDriveUtility.ValidateAccessToken();

			Assert.True(ConfigManager.isGoogleDriveConfigured);
			Assert.NotEmpty(ConfigManager.googleDriveAccessToken);
			Assert.NotEqual(oldToken, ConfigManager.googleDriveAccessToken);

			// A refresh token the endpoint refuses leaves the account unconfigured.
			ConfigManager.googleDriveRefreshToken = "unknown";
			// An expiry in the past forces ValidateAccessToken to try the refresh.
			ConfigManager.timeGoogleDriveAccessTokenExpires = DateTime.Now.AddMinutes(-1);
			GoogleDriveUtility.ValidateAccessToken();
			Assert.False(ConfigManager.isGoogleDriveConfigured);
		}

	}
}
