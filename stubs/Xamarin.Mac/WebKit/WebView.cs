// Stand-in for Xamarin.Mac's WebKit: WebView (and a small WKWebView) that load nothing. Each page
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

	public class WebFrameErrorEventArgs : EventArgs
	{
		public WebFrameErrorEventArgs (NSObject error, WebFrame frame) { Error = error; ForFrame = frame; }
		public NSObject Error { get; }
		public WebFrame ForFrame { get; }
	}

	public class WebFrame : NSObject
	{
		readonly WebView _view;
		internal WebFrame (WebView view) { _view = view; }
		public WebView WebView => _view;
		public void LoadRequest (NSUrlRequest request) => _view.Navigate (request?.Url?.AbsoluteString);
		public void LoadHtmlString (string html, NSUrl baseUrl) => _view.Navigate (baseUrl?.AbsoluteString ?? "about:blank");
		public void Reload () => _view.Navigate (_view.MainFrameUrl);
		public void StopLoading () { }
	}

	public class WebView : NSView
	{
		string _url = "";

		public WebView () { MainFrame = new WebFrame (this); }
		public WebView (IntPtr handle) : base (handle) { MainFrame = new WebFrame (this); }
		public WebView (NSCoder coder) : base (coder) { MainFrame = new WebFrame (this); }
		public WebView (CGRect frame, string frameName, string groupName) : base (frame) { MainFrame = new WebFrame (this); }

		public WebFrame MainFrame { get; }
		public string MainFrameTitle { get; private set; } = "";
		public bool IsLoading { get; private set; }
		public NSObject FrameLoadDelegate { get; set; }
		public NSObject PolicyDelegate { get; set; }
		public NSObject ResourceLoadDelegate { get; set; }
		public string CustomUserAgent { get; set; }

		/// <summary>The page shown; setting it loads that page.</summary>
		public string MainFrameUrl { get => _url; set => Navigate (value); }

		public event EventHandler<WebFrameEventArgs> StartedProvisionalLoad;
		public event EventHandler<WebFrameEventArgs> ReceivedServerRedirectForProvisionalLoad;
		public event EventHandler<WebFrameEventArgs> CommitedLoad;
		public event EventHandler<WebFrameEventArgs> FinishedLoad;
		public event EventHandler<WebFrameErrorEventArgs> FailedLoadWithError;
		public event EventHandler<WebFrameErrorEventArgs> FailedProvisionalLoad;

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

		public void GoBack () { }
		public void StopLoading (NSObject sender) { }
		public void Reload (NSObject sender) => Navigate (_url);
	}

	public class WKNavigation : NSObject { }

	public class WKNavigationDelegate : NSObject
	{
		public virtual void DidStartProvisionalNavigation (WKWebView webView, WKNavigation navigation) { }
		public virtual void DidReceiveServerRedirectForProvisionalNavigation (WKWebView webView, WKNavigation navigation) { }
		public virtual void DidFinishNavigation (WKWebView webView, WKNavigation navigation) { }
		public virtual void DidFailNavigation (WKWebView webView, WKNavigation navigation, NSObject error) { }
	}

	public class WKWebViewConfiguration : NSObject { }

	public class WKWebView : NSView
	{
		public WKWebView () { }
		public WKWebView (IntPtr handle) : base (handle) { }
		public WKWebView (NSCoder coder) : base (coder) { }
		public WKWebView (CGRect frame, WKWebViewConfiguration configuration) : base (frame) { }

		public NSUrl Url { get; private set; }
		public bool IsLoading { get; private set; }
		public string Title { get; private set; } = "";
		public WKNavigationDelegate NavigationDelegate { get; set; }

		public WKNavigation LoadRequest (NSUrlRequest request)
		{
			var nav = new WKNavigation ();
			var url = request?.Url?.AbsoluteString ?? "";
			Url = new NSUrl (url);
			IsLoading = true;
			Console.WriteLine ("[web] " + url);
			NavigationDelegate?.DidStartProvisionalNavigation (this, nav);
			var target = StandInBrowser.Follow (url);
			MainLoop.Post (() => {
				if (target != url) {
					Url = new NSUrl (target);
					Console.WriteLine ("[web] redirected to " + target);
					NavigationDelegate?.DidReceiveServerRedirectForProvisionalNavigation (this, nav);
				}
				IsLoading = false;
				NavigationDelegate?.DidFinishNavigation (this, nav);
			});
			return nav;
		}

		public WKNavigation LoadHtmlString (string html, NSUrl baseUrl) => LoadRequest (new NSUrlRequest (baseUrl ?? new NSUrl ("about:blank")));
		public void StopLoading () { }
	}
}
