/*
 * Scanning screen: OnShow resets it to an animated acquiring state and subscribes to the current
 * scan job's events. A scan update swaps the animation for the scanned image loaded from the given
 * path, a cancel event disables the cancel button with a "cancelling" label, and a communication
 * error is forwarded as a notification to the main app. The stop button asks the scan job to
 * cancel.
 */
using System;
using AppKit;
using FastFotoCore;
using FastFotoCore.Localization;
using FastFotoCore.ScanJob;
using FastFotoCore.Ui;
using FastFotoCore.Ui.Model;
using Foundation;

namespace FastFotoMac.View
{
	public partial class ViewScaning : AppKit.NSView
	{
		private const string LOG_TAG = "view_scanning";

		private bool _isCancelling = false;

		#region Constructors

		// Called when created from unmanaged code
		public ViewScaning (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ViewScaning (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		
		#region override
		public override void AwakeFromNib ()
		{
			LocalizationManager.eventLanguageChanged += UpdateLocalization;
		}
		#endregion

		private bool isCancelling
		{
			get 
			{
				return _isCancelling;
			}
			set 
			{
				_isCancelling = value;
				UpdateLabelButtonCancel();
			}
		}

		public void OnShow()
		{
			Log.Debug (LOG_TAG, "ViewScanning.OnShow()");
			// Gives the window's content view a layer so its background can be painted white.
			this.Window.ContentView.WantsLayer = true;
			this.Window.ContentView.Layer.BackgroundColor = NSColor.White.CGColor;
			// Resets the cancel button, which may still be disabled from an earlier cancelled
			// scan.
			isCancelling = false;
			//subscribe events for current scan job
			if (BaseScanJob.currentScanJob != null)
			{
				// The cancel and scan-update handlers marshal their AppKit work onto the main
				// thread before touching controls.
				BaseScanJob.currentScanJob.eventOnScanningCancel += () => {this.BeginInvokeOnMainThread(()=> 
				                                                                                        		{ isCancelling = true; });};

				BaseScanJob.currentScanJob.eventOnComminucationError += delegate () {FastFotoService.SendNotificationToFFMainApp(FastFotoService.FFAppNotificationType.CommunicationError);};
				BaseScanJob.currentScanJob.eventOnScanUpdate += (path) => { InvokeOnMainThread(()=> {viewImageAcquiring.StopProcessing();
																										viewImageAcquiring.Hidden = true;
																										viewScannedImage.Hidden = false;
																										viewScannedImage.Image = new NSImage(path);});};
			}
			else
				Log.Warn ("view_scan", "Current ScanJob is null. Cannot subscribe for eventOnScanningCancel.");

			UpdateLocalization ();
			// Clears the previous image and shows the acquiring animation until the first scan
			// update arrives.
			viewScannedImage.Image = null;
			viewScannedImage.Hidden = true;
			viewImageAcquiring.Hidden = false;
			viewImageAcquiring.StartProcessing ();
			progressIndicator.StartAnimation (this);
		}

		#region IBActions

		partial void OnStopScanClick (NSObject sender)
		{
			// Only requests cancellation; the button turns to "cancelling" once the job raises
			// eventOnScanningCancel.
			BaseScanJob.currentScanJob.CancelScanning();
		}
		#endregion

		private void UpdateLocalization ()
		{
			Log.Debug (LOG_TAG, "ViewScanning.UpdateLocalization()");
			label_scaning_wait.StringValue = LocalizationManager.GetLocalizedString ("scan_waiting");
			UpdateLabelButtonCancel ();
		}

		private void UpdateLabelButtonCancel ()
		{
			string textKey = _isCancelling ? "cancelling" : "cancel_scanning";
			buttonCancelScanning.Title = LocalizationManager.GetLocalizedString (textKey);
			buttonCancelScanning.Enabled = !_isCancelling;
		}
	}
}
