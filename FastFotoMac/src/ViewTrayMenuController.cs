/*
 * Loads the ViewTrayMenu nib from the main bundle and exposes its root view typed as ViewTrayMenu.
 * ViewTrayIcon sets a new instance as its popover content and reads this View to show the menu.
 */
using System;

using AppKit;
using Foundation;

namespace FastFotoMac
{
	[Register("ViewTrayMenuController")]
	public class ViewTrayMenuController : NSViewController
	{
		#region Constructors

		#region With NSCoder

		[Export("initWithCoder:")]
		public ViewTrayMenuController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		#endregion

		#region With NSObjectFlag

		public ViewTrayMenuController () : base("ViewTrayMenu", NSBundle.MainBundle)
		{
			Initialize();
		}

		#endregion

		#region With IntPtr

		public ViewTrayMenuController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		#endregion

		#endregion

		#region Properties

		public new ViewTrayMenu View
		{
			get { return (ViewTrayMenu) base.View; }
		}

		#endregion

		#region Infrastructure

		private void Initialize()
		{
		}

		#endregion
	}
}
