using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using WebKit;
using FastFotoCore;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	/// <summary>
	/// Shows a sign-in page in a web view, modally. The page's model, picked by page name, loads
	/// the page and hides the window when it is done.
	/// </summary>
	[AttWindow("window_browser")]
	[Register("WindowBrowserController")]
	public class WindowBrowserController : NSWindowController, IWindow
	{
		Dictionary<string, Func<WindowModelBrowserBase>> _dictPageModels = new Dictionary<string, Func<WindowModelBrowserBase>>
		{
			{ BrowserPageName.googleLogin, () => new WindowModalGoogleLogin() },
			{ BrowserPageName.facebookLogin, () => new WindowModalFacebookLogin() }
		};

		WindowModelBrowserBase _pageModel;

		public WindowBrowserController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WindowBrowserController(NSCoder coder) : base(coder)
		{
		}

		public WindowBrowserController() : base("WindowBrowser")
		{
		}

		public override void WindowDidLoad()
		{
			base.WindowDidLoad();
			Window.Delegate = new DelegateClosing(this);
		}

		public string mainFrameUrl
		{
			get { return webView.MainFrameUrl; }
		}

		public void ShowUrl(string url)
		{
			webView.MainFrameUrl = url;
		}

		/// <summary>
		/// windowParams[0] is the page name; a title may follow, as the last parameter
		/// ("facebook_login", null, "Facebook Login" or "facebook_login", "Facebook Login"). Returns
		/// when the window is hidden, also when called from another thread, so a caller that
		/// polls GetIsWindowOpen never sees the window closed before it opened.
		/// </summary>
		public void Show(params object[] windowParams)
		{
			if (!NSThread.Current.IsMainThread)
			{
				InvokeOnMainThread(() => { Show(windowParams); });
				return;
			}

			string title = windowParams.Length > 1 ? windowParams[windowParams.Length - 1] as string : null;
			if (title != null)
			{
				Window.Title = title;
			}

			Log.Debug("browser", "Show page {0}", windowParams[0]);
			Window.MakeKeyAndOrderFront(this);
			_pageModel = _dictPageModels[(string)windowParams[0]]();
			_pageModel.Show(this);
			NSApplication.SharedApplication.RunModalForWindow(Window);
		}

		public void ShowView(IView view, params object[] viewParams)
		{
			throw new NotSupportedException();
		}

		public void Hide()
		{
			if (!NSThread.Current.IsMainThread)
			{
				BeginInvokeOnMainThread(() => { Hide(); });
				return;
			}

			if (_pageModel != null)
			{
				_pageModel.Dispose();
				_pageModel = null;
			}

			Window.Close();
			NSApplication.SharedApplication.StopModal();
		}

		/// <summary>
		/// The close button gives up the sign-in.
		/// </summary>
		public void OnTryingClose()
		{
			Hide();
		}

		[Outlet]
		public WebView webView { get; set; }
	}
}
