/*
 * Loads the ViewTrayIcon nib from the main bundle and exposes its root view typed as ViewTrayIcon.
 * TrayIcon reads this View to obtain the status bar icon view. Initialize is empty.
 */
using System;

using AppKit;
using Foundation;

namespace FastFotoMac
{
	[Register("ViewTrayIconController")]
	public class ViewTrayIconController : NSViewController
	{
		#region Constructors

		#region With NSCoder

		[Export("initWithCoder:")]
		public ViewTrayIconController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		#endregion

		#region With NSObjectFlag

		public ViewTrayIconController () : base("ViewTrayIcon", NSBundle.MainBundle)
		{
			Initialize();
		}

		#endregion

		#region With IntPtr

		public ViewTrayIconController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		#endregion

		#endregion

		#region Properties

		public new ViewTrayIcon View
		{
			get { return (ViewTrayIcon) base.View; }
		}

		#endregion

		#region Infrastructure

		private void Initialize()
		{
		}

		#endregion
	}
}
