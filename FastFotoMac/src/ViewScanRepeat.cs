/*
 * Screen offered between scan batches: it shows how many photos have been scanned so far and lets
 * the user either finish or scan another batch. The count arrives through fotoCount, and all texts
 * are reloaded both when the language changes and whenever the view is placed in a window.
 */
using System;
using Foundation;
using AppKit;
using FastFotoCore.Localization;
using FastFotoCore.ScanJob;
using FastFotoCore.Ui;

namespace FastFotoMac
{
	public partial class ViewScanRepeat : AppKit.NSView
	{
		private int _scannedPhotosCount = 0;

		#region Constructors

		// Called when created from unmanaged code
		public ViewScanRepeat (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ViewScanRepeat (NSCoder coder) : base (coder)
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
		public override void ViewDidMoveToWindow ()
		{
			UpdateLocalization ();
		}
		#endregion

		#region public api
		public int fotoCount
		{
			set 
			{
				_scannedPhotosCount = value;
				UpdateLabelScannedPhotos();
			}
		}
		#endregion
		private void UpdateLocalization ()
		{
			label_have_more_foto.StringValue = LocalizationManager.GetLocalizedString ("have_more_photos");
			// The placeholder in the instruction is filled with the localized Scan Next button
			// title, so the text names the button as it is actually labelled.
			label_place_more_foto.StringValue = string.Format(LocalizationManager.GetLocalizedString ("place_more_photos"), LocalizationManager.GetLocalizedString ("button_scan_next"));
			buttonDoneScanning.Title = LocalizationManager.GetLocalizedString("button_finish");
			buttonScanNextBatch.Title = LocalizationManager.GetLocalizedString("button_scan_next");
			UpdateLabelScannedPhotos ();
		}
			
		private void UpdateLabelScannedPhotos ()
		{
			string foto_label = string.Empty;
			// Only a count of exactly 1 uses the singular text; 0 and larger counts go through the
			// formatted plural, e.g. 5 gives photos_scanned with 5 substituted.
			if (_scannedPhotosCount == 1) {
				foto_label = LocalizationManager.GetLocalizedString ("one_photo_scanned");
			} else {
				foto_label = string.Format(LocalizationManager.GetLocalizedString ("photos_scanned"), _scannedPhotosCount);
			}

			label_foto_count.StringValue =  foto_label;
		}

		partial void OnDoneScanClick (NSObject sender)
		{
			BaseScanJob.currentScanJob.FinishScanning();
		}

		partial void OnScanNextBathClick (NSObject sender)
		{
			UiManager.instance.ShowView ("scan_progress", "window_scan");
		}
	}
}
