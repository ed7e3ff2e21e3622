/*
 * Vetoes every standard close of a window and passes the request to its IWindow's OnTryingClose
 * instead.
 */
using Foundation;
using AppKit;

using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	public class DelegateClosing : NSWindowDelegate
	{
		private IWindow _window;

		public DelegateClosing (IWindow window)
		{
			_window = window;
		}

		public override bool WindowShouldClose (NSObject sender)
		{
			_window.OnTryingClose ();
			return false;
		}
	}
}
