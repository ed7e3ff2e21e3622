using System;

using Foundation;
using AppKit;

using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui.Model;

namespace FastFotoMac
{
	[AttView("scan_repeat")]
	public partial class ViewScanRepeatController :NSViewController, IView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ViewScanRepeatController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ViewScanRepeatController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public ViewScanRepeatController () : base ("ViewScanRepeat", NSBundle.MainBundle)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
			
		}
		#endregion

		//strongly typed view accessor
		public new ViewScanRepeat View {
			get {
				return (ViewScanRepeat)base.View;
			}
		}

		#region IView implementation
		public void Show (params object[] parameters)
		{
			// parameters[0] must be a boxed int photo count. Any other type throws
			// InvalidCastException.
			View.fotoCount = (int)parameters [0];
		}
		#endregion
	}
}
