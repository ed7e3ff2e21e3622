using System;

namespace FastFotoMac
{
	/// <summary>
	/// The model of a page shown in window_browser (one of BrowserPageName). The window hands
	/// itself in when it shows the page, and disposes the model when it hides.
	/// </summary>
	public abstract class WindowModelBrowserBase : IDisposable
	{
		protected WindowBrowserController _windowBrowser;

		public void Show(WindowBrowserController windowBrowser)
		{
			_windowBrowser = windowBrowser;
			DoOnShow();
		}

		public void Dispose()
		{
			DoDispose();
		}

		protected abstract void DoOnShow();

		protected abstract void DoDispose();
	}
}
