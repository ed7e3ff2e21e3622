using System;

using Foundation;
using AppKit;

using FastFotoCore;
using FastFotoCore.ScanJob;
using FastFotoCore.Ui;
using FastFotoCore.Ui.Model;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac.View
{
	[AttView("scan_progress")]
	[Register ("ViewScaningController")]
	public class ViewScaningController :NSViewController, IProgressable, IView
	{
		private const string LOG_TAG = "view_scanning";

		#region Constructors

		// Called when created from unmanaged code
		public ViewScaningController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ViewScaningController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public ViewScaningController () : base ("ViewScaning", NSBundle.MainBundle)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		//strongly typed view accessor
		public new ViewScaning View {
			get {
				return (ViewScaning)base.View;
			}
		}

		#region IView implementation

		public void Show (params object[] parameters)
		{
			if (!NSThread.Current.IsMainThread)
				{this.BeginInvokeOnMainThread(()=>{Show(parameters);}); return;}

			Log.Debug (LOG_TAG, "ViewScanningController.Show()");
			// OnShow subscribes to the job's events before scanning starts, so no early scan
			// update or cancel event is missed.
			View.OnShow ();
			// Throws if currentScanJob is null. OnShow only logs that case.
			BaseScanJob.currentScanJob.StartScanning ();
		}

		#endregion

		#region IProgressable implementation

		/// <summary>
		/// Scanning progress is shown through the scan update event and the spinner, so progress
		/// numbers are ignored.
		/// </summary>
		public void UpdateProgress (int progress)
		{
			
		}

		#endregion
	}
}
