// Stand-in for Xamarin.Mac's WebKit: WebView that loads nothing. Each page
// asked for is printed as "[web] <url>". An OAuth authorize URL (with redirect_uri and
// response_type) goes on to redirect_uri with a fresh token, as a signed-in user's browser would:
// "#access_token=...&token_type=bearer&expires_in=3600" for response_type=token, "?code=..." for
// response_type=code (state is passed back).
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace WebKit
{
	static class StandInBrowser
	{
		static Dictionary<string, string> Query (Uri uri)
		{
			var d = new Dictionary<string, string> ();
			foreach (var part in uri.Query.TrimStart ('?').Split ('&')) {
				var kv = part.Split (new [] { '=' }, 2);
				if (kv [0].Length > 0)
					d [Uri.UnescapeDataString (kv [0])] = kv.Length > 1 ? Uri.UnescapeDataString (kv [1].Replace ('+', ' ')) : "";
			}
			return d;
		}

		/// <summary>Where the page at url ends up: the redirect for an OAuth authorize URL, else url itself.</summary>
		internal static string Follow (string url)
		{
			if (!Uri.TryCreate (url, UriKind.Absolute, out var uri))
				return url;
			var q = Query (uri);
			if (!q.TryGetValue ("redirect_uri", out var redirect) || !q.TryGetValue ("response_type", out var type))
				return url;
			var token = "standin-" + Guid.NewGuid ().ToString ("N");
			var state = q.TryGetValue ("state", out var s) ? "&state=" + Uri.EscapeDataString (s) : "";
			if (type.Split (' ').Contains ("code"))
				return redirect + (redirect.Contains ("?") ? "&" : "?") + "code=" + token + state;
			return redirect + "#access_token=" + token + "&token_type=bearer&expires_in=3600" + state;
		}
	}

	public class WebFrameEventArgs : EventArgs
	{
		public WebFrameEventArgs (WebFrame frame) { ForFrame = frame; }
		public WebFrame ForFrame { get; }
	}

	public class WebFrame : NSObject
	{
		internal WebFrame () { }
	}

	public class WebView : NSView
	{
		string _url = "";

		public WebView () { MainFrame = new WebFrame (); }

		public WebFrame MainFrame { get; }
		public bool IsLoading { get; private set; }

		/// <summary>The page shown; setting it loads that page.</summary>
		public string MainFrameUrl { get => _url; set => Navigate (value); }

		public event EventHandler<WebFrameEventArgs> StartedProvisionalLoad;
		public event EventHandler<WebFrameEventArgs> ReceivedServerRedirectForProvisionalLoad;
		public event EventHandler<WebFrameEventArgs> CommitedLoad;
		public event EventHandler<WebFrameEventArgs> FinishedLoad;

		internal void Navigate (string url)
		{
			_url = url ?? "";
			IsLoading = true;
			Console.WriteLine ("[web] " + _url);
			StartedProvisionalLoad?.Invoke (this, new WebFrameEventArgs (MainFrame));
			var target = StandInBrowser.Follow (_url);
			MainLoop.Post (() => {
				if (target != _url) {
					_url = target;
					Console.WriteLine ("[web] redirected to " + _url);
					ReceivedServerRedirectForProvisionalLoad?.Invoke (this, new WebFrameEventArgs (MainFrame));
				}
				CommitedLoad?.Invoke (this, new WebFrameEventArgs (MainFrame));
				IsLoading = false;
				FinishedLoad?.Invoke (this, new WebFrameEventArgs (MainFrame));
			});
		}
	}
}
