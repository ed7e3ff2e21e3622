using System;
using System.Linq;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Ui;
using WebKit;

namespace FastFotoMac
{
	/// <summary>
	/// The google_login page: Google's sign-in for the Drive scope with response_type=code. Google
	/// redirects the browser to the redirect address with "?code=..." (or "?error=..."), and the
	/// code goes to GoogleDriveUtility.
	/// </summary>
	public class WindowModalGoogleLogin : WindowModelBrowserBase
	{
		/// <summary>
		/// Nothing listens at this address; the page only reads the code from the redirect.
		/// </summary>
		const string _redirectUri = "http://localhost/";
		const string _authorizeUrl = "https://accounts.google.com/o/oauth2/v2/auth";
		const string _scope = "https://www.googleapis.com/auth/drive.file";

		public WindowModalGoogleLogin()
		{
		}

		protected override void DoOnShow()
		{
			_windowBrowser.webView.ReceivedServerRedirectForProvisionalLoad += OnRedirect;

			// access_type=offline asks for the refresh token that GoogleDriveUtility keeps.
			_windowBrowser.ShowUrl(string.Format("{0}?client_id={1}&redirect_uri={2}&response_type=code&scope={3}&access_type=offline",
				_authorizeUrl, Uri.EscapeDataString(ConfigManager.googleDriveClientId), Uri.EscapeDataString(_redirectUri), Uri.EscapeDataString(_scope)));
		}

		protected override void DoDispose()
		{
			_windowBrowser.webView.ReceivedServerRedirectForProvisionalLoad -= OnRedirect;
		}

		void OnRedirect(object sender, WebFrameEventArgs e)
		{
			var uri = new Uri(_windowBrowser.mainFrameUrl);
			if (!uri.AbsoluteUri.StartsWith(_redirectUri))
				return;

			var code = uri.Query.TrimStart('?').Split('&').Select(x => x.Split('=')).FirstOrDefault(x => x[0] == "code" && x.Length > 1);
			Log.Debug("google_drive", "Redirected. Has code : {0}", code != null);

			if (code != null)
			{
				GoogleDriveUtility.ExchangeAuthorizationCode(Uri.UnescapeDataString(code[1]), _redirectUri);
			}

			UiManager.instance.HideWindow("window_browser");
		}
	}
}
