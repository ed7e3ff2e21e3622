/*
 * Lazily creates the tray icon view once by loading its controller, then shows it; later Show
 * calls reuse that same view.
 */
using AppKit;
using FastFotoCore;

namespace FastFotoMac
{
	public static class TrayIcon
	{
		#region Private

		private static ViewTrayIcon viewTrayIcon
		{
			get
			{
				if (_viewTrayIcon == null)
				{
					_viewTrayIcon = new ViewTrayIconController().View;
				}

				return _viewTrayIcon;
			}
		}
		private static ViewTrayIcon _viewTrayIcon;

		#endregion

		#region Public

		public static void Show()
		{
            Log.Debug("tray", "Calling TrayIcon.Show()");
			viewTrayIcon.Show();
		}

		#endregion
	}
}
