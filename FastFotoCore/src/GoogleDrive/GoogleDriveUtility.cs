using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FastFotoCore.Config;
using FastFotoCore.Notifications;
using FastFotoCore.Ui;
using FastFotoCore.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FastFotoCore {
	/// <summary>
	/// Uploads photos into the program's folder on Google Drive with Drive's v3 REST calls. The
	/// account is signed in with an OAuth 2.0 authorization code that the google_login browser page
	/// hands in; the token endpoint and the Drive addresses are ConfigManager settings.
	/// </summary>
	public static class GoogleDriveUtility {

		public static event Action eventOnPhotoUploaded = () => { };
		public static event Action eventOnPhotoUploadingCompleted = () => { };
		public static event Action eventOnUploadingPhotosCanceled = () => { };

		public static event Action eventOnExistingPhotoUploaded = () => { };
		public static event Action eventOnExistingPhotoUploadingCompleted = () => { };
		public static event Action eventOnUploadingExistingPhotosCanceled = () => { };

		private const string _folderName = "FastFoto";
		private const string _folderMimeType = "application/vnd.google-apps.folder";

		private static INotificationProvider _notificationProvider;

		private static volatile bool _isUploadingPhotosCanceled;
		private static volatile bool _isUploadingExistingPhotosCanceled;

		private static int _totalUploadingPhotosCount;
		private static int _totalExistingPhotosCount;

		public static int totalUploadingPhotosCount {
			get { return _totalUploadingPhotosCount; }
		}

		public static int totalExistingPhotosCount {
			get { return _totalExistingPhotosCount; }
		}

		public static void Init (INotificationProvider notificationProvider) {
			_notificationProvider = notificationProvider;

			ScanJob.ScanJob.scanJobDoneEvent += (photosPaths) => {
				if (ConfigManager.isGoogleDriveConfigured && ConfigManager.shouldImportAutomaticallyGoogleDrive) {
					RunUploadingPhotos (photosPaths.ToList (), true);
				}
			};
		}

		/// <summary>
		/// Shows the google_login page and completes when its window is hidden. The page hands the
		/// authorization code to ExchangeAuthorizationCode before hiding the window; without a code
		/// nothing is configured. A new account then goes through the setup views, as Dropbox's
		/// configurator does, and this completes when their window is hidden.
		/// </summary>
		public static async Task Login () {
			Log.Debug ("google_drive", "Login");

			UiManager.instance.ShowWindow ("window_browser", BrowserPageName.googleLogin);

			while (UiManager.instance.GetIsWindowOpen ("window_browser")) {
				await Task.Delay (100);
			}

			Log.Debug ("google_drive", "Login finished. isGoogleDriveConfigured : {0}", ConfigManager.isGoogleDriveConfigured);

			if (ConfigManager.isGoogleDriveConfigured) {
				UiManager.instance.ShowView ("google_drive_what_photo_copy", "window_google_drive", true);
				UiManager.instance.ShowWindow ("window_google_drive");
			}
		}

		/// <summary>
		/// Called by the google_login page with the code from its redirect. Exchanges the code for
		/// tokens, finds or creates the program's folder and marks Google Drive as configured.
		/// redirectUri must be the one the page sent to the authorization endpoint.
		/// </summary>
		public static bool ExchangeAuthorizationCode (string code, string redirectUri) {
			Log.Debug ("google_drive", "Exchange authorization code");

			bool result = false;

			try {
				StoreTokens (RequestTokens (new NameValueCollection {
					{ "grant_type", "authorization_code" },
					{ "code", code },
					{ "client_id", ConfigManager.googleDriveClientId },
					{ "redirect_uri", redirectUri }
				}));

				ConfigManager.googleDriveFastFotoFolderId = FindOrCreateFolder (ConfigManager.googleDriveAccessToken);
				ConfigManager.isGoogleDriveConfigured = true;

				result = true;
			}
			catch (Exception e) {
				Log.Error (e, "Cant sign in to Google Drive - {0}", e.Message);
			}

			return result;
		}

		/// <summary>
		/// Refreshes an expired access token. When the token endpoint refuses the refresh token,
		/// Google Drive is no longer configured; when it cannot be reached, nothing changes.
		/// </summary>
		public static void ValidateAccessToken () {
			if (!ConfigManager.isGoogleDriveConfigured || !ConfigManager.isGoogleDriveAccessTokenExpired)
				return;

			Log.Debug ("google_drive", "Access token expired. Refreshing");

			try {
				StoreTokens (RequestTokens (new NameValueCollection {
					{ "grant_type", "refresh_token" },
					{ "refresh_token", ConfigManager.googleDriveRefreshToken },
					{ "client_id", ConfigManager.googleDriveClientId }
				}));
			}
			catch (WebException e) when (e.Status == WebExceptionStatus.ProtocolError) {
				Log.Debug ("google_drive", "Refresh token refused : {0}. Google Drive is not configured any more", e.Message);
				ConfigManager.isGoogleDriveConfigured = false;
			}
			catch (Exception e) {
				Log.Error (e, "Cant refresh Google Drive access token - {0}", e.Message);
			}
		}

		public static void Logout () {
			Log.Debug ("google_drive", "Logout");

			ConfigManager.googleDriveAccessToken = string.Empty;
			ConfigManager.googleDriveRefreshToken = string.Empty;
			ConfigManager.timeGoogleDriveAccessTokenExpires = null;
			ConfigManager.googleDriveFastFotoFolderId = string.Empty;
			ConfigManager.isGoogleDriveConfigured = false;
		}

		/// <summary>
		/// Uploads on a background thread. An automatic upload takes only the kinds of photo that
		/// the shouldGoogleDriveSynchronize settings allow.
		/// </summary>
		public static void RunUploadingPhotos (List<string> paths, bool isAutomatic) {
			string[] photos;
			if (isAutomatic) {
				photos = paths.Where ((xPath) => {
					bool result = false;

					if (ConfigManager.shouldGoogleDriveSynchronizeBacksides)
						result |= FileUtility.IsPhotoBackside (xPath);
					if (ConfigManager.shouldGoogleDriveSynchronizeEnchancement)
						result |= FileUtility.IsPhotoEnhanced (xPath);
					if (ConfigManager.shouldGoogleDriveSynchronizeOriginal)
						result |= FileUtility.IsPhotoOriginal (xPath);

					return result;
				}).ToArray ();
			} else {
				photos = paths.ToArray ();
			}

			_totalUploadingPhotosCount = photos.Length;
			_isUploadingPhotosCanceled = false;

			StartUploading (photos, isAutomatic, () => _isUploadingPhotosCanceled,
				() => eventOnPhotoUploaded (), () => eventOnPhotoUploadingCompleted (), () => eventOnUploadingPhotosCanceled ());
		}

		public static void RunUploadingExistingPhotos () {
			string[] photos = FileUtility.GetAllImagesInFolder (ConfigManager.rootPathToSavePhoto).ToArray ();

			_totalExistingPhotosCount = photos.Length;
			_isUploadingExistingPhotosCanceled = false;

			StartUploading (photos, false, () => _isUploadingExistingPhotosCanceled,
				() => eventOnExistingPhotoUploaded (), () => eventOnExistingPhotoUploadingCompleted (), () => eventOnUploadingExistingPhotosCanceled ());
		}

		public static void CancelUploadingPhotos () {
			_isUploadingPhotosCanceled = true;
		}

		public static void CancelUploadingExistingPhotos () {
			_isUploadingExistingPhotosCanceled = true;
		}

		public static void ShowNotificationIfNeeded (bool shouldShow, int uploadedPhotosCount) {
			if (shouldShow) {
				string folderUrl = ConfigConstant.urlGoogleDrive + "/drive/folders/" + ConfigManager.googleDriveFastFotoFolderId;

				Log.Debug ("google_drive", "Show notification. Upload count : {0}", uploadedPhotosCount);
				_notificationProvider.ShowNotificationGoogleDrive (uploadedPhotosCount, folderUrl);
			}
		}

		private static void StartUploading (string[] photos, bool isAutomatic, Func<bool> isCanceled, Action onUploaded, Action onCompleted, Action onCanceled) {
			Thread uploadThread = new Thread (() => {
				UploadPhotos (photos, isAutomatic, isCanceled, onUploaded, onCompleted, onCanceled);
			});
			uploadThread.IsBackground = true;
			uploadThread.Start ();
		}

		/// <summary>
		/// Raises onUploaded for each photo that arrived, then onCompleted, or onCanceled when a
		/// cancel came; a cancel takes effect between photos.
		/// </summary>
		private static void UploadPhotos (string[] photos, bool isAutomatic, Func<bool> isCanceled, Action onUploaded, Action onCompleted, Action onCanceled) {
			Log.Debug ("google_drive", "Upload to Google Drive. Photo count : {0}", photos.Length);

			// As for Dropbox: the progress view subscribes after the run starts.
			Thread.Sleep (500);

			int uploadedCount = 0;

			foreach (var photo in photos) {
				if (isCanceled ())
					break;

				try {
					ValidateAccessToken ();
					UploadFile (photo, ConfigManager.googleDriveAccessToken, ConfigManager.googleDriveFastFotoFolderId);

					uploadedCount++;
					onUploaded ();
				}
				catch (Exception e) {
					Log.Error (e, "Cant upload photo to Google Drive - {0} {1}", photo, e.Message);
				}
			}

			if (isCanceled ()) {
				Log.Debug ("google_drive", "Uploading canceled. Upload count : {0}", uploadedCount);
				onCanceled ();
			} else {
				Log.Debug ("google_drive", "Uploading completed. Upload count : {0}", uploadedCount);
				onCompleted ();
			}

			ShowNotificationIfNeeded (isAutomatic && uploadedCount > 0, uploadedCount);
		}

		/// <summary>
		/// One multipart upload: the file's metadata (name, parent folder), then its content.
		/// </summary>
		private static void UploadFile (string path, string accessToken, string folderId) {
			string boundary = "fastfoto_" + Guid.NewGuid ().ToString ("N");
			string metadata = JsonConvert.SerializeObject (new { name = Path.GetFileName (path), parents = new[] { folderId } });
			string contentType = Path.GetExtension (path).ToLower ().StartsWith (".tif") ? "image/tiff" : "image/jpeg";

			using (var body = new MemoryStream ()) {
				WriteText (body, "--" + boundary + "\r\nContent-Type: application/json; charset=UTF-8\r\n\r\n" + metadata + "\r\n");
				WriteText (body, "--" + boundary + "\r\nContent-Type: " + contentType + "\r\n\r\n");
				byte[] content = File.ReadAllBytes (path);
				body.Write (content, 0, content.Length);
				WriteText (body, "\r\n--" + boundary + "--\r\n");

				using (var client = CreateWebClient (accessToken)) {
					client.Headers[HttpRequestHeader.ContentType] = "multipart/related; boundary=" + boundary;
					client.UploadData (ConfigManager.googleDriveUploadUrl + "/files?uploadType=multipart&fields=id", "POST", body.ToArray ());
				}
			}
		}

		private static string FindOrCreateFolder (string accessToken) {
			using (var client = CreateWebClient (accessToken)) {
				string query = string.Format ("name = '{0}' and mimeType = '{1}' and 'root' in parents and trashed = false", _folderName, _folderMimeType);
				var found = JObject.Parse (client.DownloadString (ConfigManager.googleDriveApiUrl + "/files?fields=" + Uri.EscapeDataString ("files(id)") + "&q=" + Uri.EscapeDataString (query)));
				var folder = found["files"]?.FirstOrDefault ();
				if (folder != null) {
					Log.Debug ("google_drive", "Folder found : {0}", folder["id"]);
					return (string)folder["id"];
				}

				client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=UTF-8";
				string metadata = JsonConvert.SerializeObject (new { name = _folderName, mimeType = _folderMimeType });
				var created = JObject.Parse (client.UploadString (ConfigManager.googleDriveApiUrl + "/files?fields=id", "POST", metadata));
				Log.Debug ("google_drive", "Folder created : {0}", created["id"]);
				return (string)created["id"];
			}
		}

		private static JObject RequestTokens (NameValueCollection values) {
			using (var client = new WebClient ()) {
				byte[] response = client.UploadValues (ConfigManager.googleDriveTokenUrl, "POST", values);
				return JObject.Parse (Encoding.UTF8.GetString (response));
			}
		}

		/// <summary>
		/// A refresh answer carries no refresh token, so the stored one is kept then.
		/// </summary>
		private static void StoreTokens (JObject tokens) {
			ConfigManager.timeGoogleDriveAccessTokenExpires = DateTime.Now.AddSeconds ((double)tokens["expires_in"]);
			ConfigManager.googleDriveAccessToken = (string)tokens["access_token"];

			string refreshToken = (string)tokens["refresh_token"];
			if (!string.IsNullOrEmpty (refreshToken))
				ConfigManager.googleDriveRefreshToken = refreshToken;
		}

		private static WebClient CreateWebClient (string accessToken) {
			var client = new WebClient ();
			client.Encoding = Encoding.UTF8;
			client.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken;
			return client;
		}

		private static void WriteText (Stream stream, string text) {
			byte[] bytes = Encoding.UTF8.GetBytes (text);
			stream.Write (bytes, 0, bytes.Length);
		}
	}
}
