/*
 * Wraps Graph API calls behind a sharing screen. The constructor reads the stored access token.
 * GetUserName fetches the signed-in user and caches its id for ShowUserTimeline. GetAlbums loads
 * the albums that accept uploads into an id-to-name map, and UploadPhotos uses that map to reuse
 * an album by name or to create one. Upload progress and completion go out through events.
 * Failures pass through a shared handler, and token errors clear the stored token together with
 * the shared cookies and URL cache.
 */
using System;
using Foundation;
using FastFotoCore;
using ZGLib.Legacy;
using FastFotoCore.Ui;
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using System.Collections.Generic;
using System.Collections;
using System.Dynamic;
using AppKit;
using System.IO;
using Facebook;
using System.Threading.Tasks;

namespace FastFotoMac
{
	/// <summary>
	/// String values used as Graph API privacy settings; the model keys its localized labels by
	/// them.
	/// </summary>
	public class FacebookPrivacy
	{
		public const string everyone = "EVERYONE";
		public const string allFriends = "ALL_FRIENDS";
		public const string friendsOfFriends = "FRIENDS_OF_FRIENDS";
		public const string self = "SELF";
	}

	class FacebookShareModel 
	{
		private FacebookClient _client;
		private string _token;
		private string _userId;
		/// <summary>
		/// {0} takes a user id, so id "123" gives .../v2.11/123/picture?size=large.
		/// </summary>
		private const string _imageUri = "https://graph.facebook.com/v2.11/{0}/picture?size=large";
		/// <summary>
		/// Album id to album name, filled by GetAlbums and by album creation in UploadPhotos, and
		/// searched by name so an album can be reused.
		/// </summary>
		private ZBiDictionary<string, string> _albumsIdToName; 
		/// <summary>
		/// Each FacebookPrivacy value paired with its localized label.
		/// </summary>
		private ZBiDictionary<string, string> _privacyValueToText; 

		public FacebookShareModel()
		{
			// The token is read once, so clearing it later leaves this client unchanged; only a
			// newly built model starts without it.
			_token = ConfigManager.facebookAccessToken;
			_client = new FacebookClient(_token);
			_albumsIdToName = new ZBiDictionary<string, string>();
			_privacyValueToText = new ZBiDictionary<string, string>();

			_privacyValueToText.Add (FacebookPrivacy.everyone, "EVERYONE".ToLocalize());
			_privacyValueToText.Add (FacebookPrivacy.friendsOfFriends, "FRIENDS_OF_FRIENDS".ToLocalize());
			_privacyValueToText.Add (FacebookPrivacy.allFriends, "ALL_FRIENDS".ToLocalize());
			_privacyValueToText.Add (FacebookPrivacy.self, "SELF".ToLocalize());
		}

		public string userId { get {return _userId; }}

		public async Task GetUserName(System.Action<string, bool> onUserNameLoaded)
		{
			try {
				// The "me" request returns the signed-in user; its id is kept for
				// ShowUserTimeline.
				dynamic result = await _client.GetTaskAsync ("me");
				_userId = result.id;
				Log.Debug("facebook", "user id: " + _userId);
				onUserNameLoaded.Invoke (result.name, true);
			} catch (Exception ex) {
				ProcessNoInternetException(ex);

				// Error 190 is matched in the message text. In that case the callback gets (null,
				// false); other failures leave the callback uninvoked.
				if (ex.Message.Contains ("OAuthException - #190")) {
					ForgetAccessToken ();
					onUserNameLoaded.Invoke(null, false);
				}
			}
		}

		public Uri GetUserPhotoUri(string userId)
		{
			return new Uri(String.Format(_imageUri, userId));
		}

		public async Task GetAlbums(OnAlbumsLoadedDelegate onAlbumsLoaded)
		{
			try
			{
				// Only the listed fields are requested, and albums whose can_upload is false are
				// left out of the map.
				dynamic albums = await _client.GetTaskAsync ("me/albums", new {fields = "can_upload, name, from, type, privacy"});
				foreach (var album in albums.data)
				{
					if (album.can_upload)
					{
						_albumsIdToName.Add (album.id, album.name);
					}
				}

				// The callback gets the name side of the map, with true marking the token as
				// valid.
				onAlbumsLoaded (_albumsIdToName.GetRights (), true);

			} catch (Exception ex) {
				ProcessNoInternetException(ex);

				if (ex.Message.Contains ("OAuthException - #190")) {
					ForgetAccessToken ();
					onAlbumsLoaded (null, false);
				}
			}
		}

		public async Task UploadPhotos(IList photosPaths, string albumName, string comments)
		{
			try
			{
				// The body used to create the album, posted only when no known album has this
				// name.
				dynamic newAlbum = new ExpandoObject ();
				newAlbum.name = albumName;
				newAlbum.@default = true;

				string albumId = "";

				// The new album's id is added to the map, so a later upload with the same name
				// reuses the album.
				if (!_albumsIdToName.ContainsValue (albumName))
				{
					var retAlbum = await _client.PostTaskAsync ("/me/albums", newAlbum);
					albumId = retAlbum.id;
					Log.Debug("facebook album id: " + albumId, albumName + "album id " + albumId);
					_albumsIdToName.Add (retAlbum.id, albumName);
				}
				else
				{
					albumId = _albumsIdToName[albumName];
				}
				// Photos go up one at a time, each awaited before the next starts, so progress
				// counts rise in order; a failure skips the remaining photos and jumps to a catch.
				for (int i = 0; i < photosPaths.Count; i++)
				{					
					FacebookMediaStream photo = new FacebookMediaStream();
					string photoPath = (string)photosPaths[i];
					// Every file is sent as JPEG, whatever its extension.
					photo.ContentType = "image/jpeg";			
					photo.FileName = Path.GetFileName(photoPath);
					// The stream opened here is handed to the SDK and closed once the photo is sent.
					photo.SetValue (System.IO.File.OpenRead (photoPath));
					dynamic fbParams = new ExpandoObject ();
					fbParams.message = comments;
					fbParams.source = photo; 
					dynamic result = await _client.PostTaskAsync(String.Format("/{0}/photos", albumId), fbParams);
					photo.Value.Dispose ();
					
					string url = String.Format ("https://www.facebook.com/photo.php?fbid={0}&makeprofile=1",result.id);
					Log.Debug ("FacebookParams", "uploaded photo url" + url);	
					// Reports completed and total counts, for example 5 photos after the second
					// upload gives (2, 5).
					onUploadProgressUpdate (i + 1, photosPaths.Count);
				}
			}
			catch (FacebookOAuthException _)
			{
				// A token error clears the credentials without showing a dialog or hiding the
				// share window.
				ForgetAccessToken();
			}
			catch (Exception ex)
			{
				ProcessNoInternetException(ex);
			}

			// Reached both after success and after a caught failure, so listeners hear of the end
			// either way.
			onUploadCompleted();
		}

		public void ForgetAccessToken()
		{
			// The empty token makes the next model start signed out; the cache and cookies are
			// removed so a web sign-in cannot pick up the old session.
			ConfigManager.facebookAccessToken = "";

			NSUrlCache.SharedCache.RemoveAllCachedResponses ();
			foreach (var c in NSHttpCookieStorage.SharedStorage.Cookies) {
				NSHttpCookieStorage.SharedStorage.DeleteCookie (c);
			}
		}

		public void ShowUserTimeline()
		{
			// Uses the macOS open command to load the profile in the default browser; before
			// GetUserName sets _userId, the URL ends at the site root.
			System.Diagnostics.Process.Start("open", "https://www.facebook.com/" + _userId);
		}

		/// <summary>
		/// Empty default handlers let both events be raised without null checks.
		/// </summary>
		public event Action<int,int> onUploadProgressUpdate = (c, e) => {};
		public event Action onUploadCompleted = () => {};

		public delegate void OnAlbumsLoadedDelegate(IEnumerable<string> albumNames, bool isTokenValid);

		#region NoInternetConnection

		/// <summary>
		/// The dialog appears only while the share or progress view is showing in the share window.
		/// </summary>
		void ProcessNoInternetException(Exception ex)
		{
			bool isNoInternetException = CheckIsNoInternet (ex);

			if (isNoInternetException)
			{
				bool isSharePage = UiManager.instance.GetIsViewShownOnWindow("facebook_share","window_facebook_share");
				bool isProcessPage = UiManager.instance.GetIsViewShownOnWindow("facebook_progress","window_facebook_share");

				if (isSharePage || isProcessPage)
				{
					ErrorMessageDialog.Show("there_is_no_internet_connection".ToLocalize());
				}
			}

			// Hides the share window after every error, not only a connection error, unless an
			// earlier error has hidden it already: hiding again would end the modal loop on top,
			// such as the sign-in window's.
			if (UiManager.instance.GetIsWindowOpen("window_facebook_share"))
				UiManager.instance.HideWindow("window_facebook_share");
		}

		/// <summary>
		/// Checks the outer message first and then only the first inner one, so a wrapper whose
		/// inner message starts with "Unable to connect to the remote server" counts as offline.
		/// </summary>
		bool CheckIsNoInternet(Exception ex)
		{
			bool isNoInternet = false;

			if (ex != null)
			{
				isNoInternet = IsExceptionMessageAboutInternetConnection(ex.Message);

				if (!isNoInternet)
				{
					if (ex.InnerException != null)
					{
						isNoInternet = IsExceptionMessageAboutInternetConnection(ex.InnerException.Message);
					}
				}
			}

			return isNoInternet;
		}

		/// <summary>
		/// Matches fixed message prefixes, so the result depends on the exact wording of the
		/// framework's messages.
		/// </summary>
		static public bool IsExceptionMessageAboutInternetConnection(string exceptionMessage)
		{
			//The remote name could not be resolved: 'graph.facebook.com'
			//The underlying connection was closed: An unexpected error occurred on a receive.

			if (exceptionMessage.StartsWith("The remote name could not be resolved") || 
				exceptionMessage.StartsWith("The underlying connection was closed") ||
				exceptionMessage.StartsWith("Unable to connect to the remote server") ||
				exceptionMessage.StartsWith("An existing connection was forcibly closed by the remote host") ||
				//Unable to read data from the transport connection: The connection was closed.
				exceptionMessage.StartsWith("Unable to read data from the transport connection: The connection was closed"))
			{
				return true;
			}

			return false;
		}

		#endregion
	}
}
