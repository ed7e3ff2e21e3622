using System;
using AppKit;
using Foundation;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	/// <summary>
	/// The name under which this view is shown through the UI manager.
	/// </summary>
	[AttView("scan_name_file")]
	[Register("ViewScanNameFileController")]
    public class ViewScanNameFileController : NSViewController, IView
    {
		#region Constructors

		// Called when created from unmanaged code
		public ViewScanNameFileController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ViewScanNameFileController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Call to load from the XIB/NIB file
		public ViewScanNameFileController() : base("ViewScanNameFile", NSBundle.MainBundle)
		{
			Initialize();
		}

		// Shared initialization code
		void Initialize()
		{
		}

		#endregion


		/// <summary>
		/// Typed access to the root view; the cast throws if the nib's root view is not a
		/// ViewScanNameFile.
		/// </summary>
		public new ViewScanNameFile View
		{
			get
			{
				return (ViewScanNameFile) base.View;
			}
		}

		/// <summary>
		/// Parameters are ignored; each show resets the screen through OnShow.
		/// </summary>
		public void Show(params object[] parameters)
		{
			View.OnShow();
		}
	}
}
