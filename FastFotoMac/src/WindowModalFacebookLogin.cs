using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Ui;
using Facebook;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Linq;
using System.Timers;

namespace FastFotoMac
{
	public class WindowModalFacebookLogin : WindowModelBrowserBase
	{
		Timer _timerUrlChangingDetector;

		/// <summary>
		/// The timer treats any browser address starting with this prefix, or ending in "close", as
		/// the end of the login flow.
		/// </summary>
		const string _redirectUri = "https://localhost/";
		const string _clientId = "YOUR_FACEBOOK_APP_ID";
		const string _clientSecret = "YOUR_FACEBOOK_APP_SECRET";
		/// <summary>
		/// Seconds taken off the reported lifetime so the stored expiry comes before the real one.
		/// </summary>
		const double _bufferSecondsAccessTokenExpiresIn = 30f;

		Uri _loginUrl = null;

		public WindowModalFacebookLogin()
		{
		}

		/// <summary>
		/// Opens the login page in the embedded browser and polls its address every 10 ms, because
		/// the token only shows up in the address the browser is redirected to.
		/// </summary>
		protected override void DoOnShow()
		{
			// Stops any timer left from an earlier showing, so only one poller runs.
			TryDisposeTimer();

			var facebookClient = new FacebookClient();
			dynamic parameters = new ExpandoObject();
			parameters.client_id = _clientId;
			parameters.client_secret = _clientSecret;
			parameters.redirect_uri = _redirectUri;
			parameters.response_type = "token";
			parameters.display = "popup";
			parameters.scope = "publish_actions, user_photos";

			// The requested response: an access token (token), an authorization code (code), or both (code token).

			// additional request parameters
			// https://developers.facebook.com/docs/facebook-login/permissions/#reference-publish_actions

			_loginUrl = facebookClient.GetLoginUrl(parameters);
			_windowBrowser.ShowUrl(_loginUrl.ToString());

			_timerUrlChangingDetector = new Timer(10);
			_timerUrlChangingDetector.Elapsed += OnTimerElapsed;
			_timerUrlChangingDetector.Start();
		}

		protected override void DoDispose()
		{
			TryDisposeTimer();
		}

		/// <summary>
		/// Splits "a=1&amp;b=2,3" into a=1, b=2 and b=3. A pair with no '=' is stored under a null
		/// key. Both '+' and "%20" become spaces.
		/// </summary>
		static NameValueCollection ParseQueryString(string query)
		{
			var result = new NameValueCollection();
			foreach (var kvp in query.Split('&'))
			{
				var kvps = kvp.Split('=');
				var key = kvps.Length == 1 ? null : Uri.UnescapeDataString(kvps[0]).Replace('+', ' ');
				var values = Uri.UnescapeDataString(kvps.Length == 1 ? kvps[0] : kvps[1]).Replace('+', ' ').Split(',');
				foreach (var value in values)
					result.Add(key, value);
			}
			return result;
		}

		void TryGetAccessTokenFromUri(Uri uri)
		{
			Log.Debug("facebook", "0 " + (uri != null ? uri.GetLeftPart(UriPartial.Path) : null));

			if (uri != null && uri.AbsoluteUri.StartsWith(_redirectUri))
			{
				Log.Debug("facebook", "1");
				// The "#" of a fragment or the "?" of a query is dropped with the prefix, so the
				// first key is read by its own name.
				var parameters = ParseQueryString(uri.AbsoluteUri.Remove(0, _redirectUri.Length).TrimStart('#', '?'));
				Log.Debug("facebook", "2");

				// When the response has an error or no token, no token is stored, but the browser
				// still closes.
				if (parameters["error"] == null && parameters["access_token"] != null && parameters["expires_in"] != null)
				{
					var seconds = int.Parse(parameters.GetValues("expires_in").First());
					var accessToken = parameters.GetValues("access_token").First();

					Log.Debug("facebook", "3");

					ConfigManager.facebookAccessToken = accessToken;
					// For example, expires_in=5184000 is saved as now plus 5183970 seconds.
					ConfigManager.timeFacebookAccessTokenExpires = DateTime.Now.AddSeconds(seconds - _bufferSecondsAccessTokenExpiresIn);
				}

				Log.Debug("facebook", "4");

				UiManager.instance.HideWindow("window_browser");
			}
			else if (uri != null && uri.AbsoluteUri.EndsWith("close"))
			{
				Log.Debug("facebook", "5");
				UiManager.instance.HideWindow("window_browser");
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread, not on the UI thread.
		/// </summary>
		void OnTimerElapsed(object sender, ElapsedEventArgs  e)
		{
			Uri currentUrl = new Uri(_windowBrowser.mainFrameUrl);
			Log.Debug("facebook", "currentUrl = {0}", currentUrl.GetLeftPart(UriPartial.Path));
			if((currentUrl.ToString().StartsWith(_redirectUri) || currentUrl.AbsoluteUri.EndsWith("close")) && TryDisposeTimer())
			{
				// The timer is stopped before parsing, and only the callback that stopped it goes
				// on, so the same redirect is handled only once.
				TryGetAccessTokenFromUri(currentUrl);
			}
		}

		bool TryDisposeTimer()
		{
			Timer timer = System.Threading.Interlocked.Exchange(ref _timerUrlChangingDetector, null);
			if (timer != null) {
				timer.Stop ();
				timer.Dispose ();
			}
			return timer != null;
		}
	}
}
