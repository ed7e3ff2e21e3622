/*
 * Answers whether a UI window is open by reading its AppKit controller's window visibility.
 */
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	public class UIWindowFacadeMac : IUiWindowFacade
	{
		public UIWindowFacadeMac()
		{
		}

		public bool IsWindowOpen(IWindow window)
		{
			return (window as AppKit.NSWindowController).Window.IsVisible;
		}
	}
}
