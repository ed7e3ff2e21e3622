/*
 * Shows progress of photo enhancement: a controller pushes the total and each progress count,
 * which drive a percentage bar and two labels. The cancel button opens a confirmation dialog, and
 * the current scan job's cancel event switches the button to a disabled "cancelling" state. Texts
 * are re-read whenever the language changes.
 */
using System;

using Foundation;
using AppKit;

using FastFotoCore;
using FastFotoCore.Localization;
using FastFotoCore.ScanJob;
using FastFotoCore.Ui;

namespace FastFotoMac.View
{
	public partial class ViewEnhancment : NSView
	{
		private const string LOG_TAG = "view_enhancement";

		#region Constructors

		// Called when created from unmanaged code
		public ViewEnhancment (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ViewEnhancment (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
			
		}
		#endregion		

		public override void AwakeFromNib ()
		{
			LocalizationManager.eventLanguageChanged += UpdateLocalization;
		}

		private int _progress = 0;
		private int _totalCount = 0;
		private bool _isCancelling = false;

		public int progress
		{
			set 
			{
				_progress = value;
				UpdateProgres();
			}
		}

		public int totalCount
		{
			set 
			{
				_totalCount = value;
				label_scanned_photos_count.StringValue = _totalCount.ToString();
			}
		}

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
			// Clears any cancelling state left over from an earlier run before subscribing to the
			// new job.
			isCancelling = false;
			//subscribe events for current scan job
			if (BaseScanJob.currentScanJob != null)
				BaseScanJob.currentScanJob.eventOnEnhancementCancel += delegate {isCancelling = true;};
			else
				Log.Warn (LOG_TAG, "Current ScanJob is null. Cannot subscribe for eventOnEnhancementCancel.");

			UpdateLocalization ();
		}
		partial void OnStopEnhansmentClick (Foundation.NSObject sender)
		{
			// The dialog maps CancelEnhancement to a model whose Yes button calls
			// CancelEnhancement on the current scan job.
			UiManager.instance.ShowWindow ("window_cancel", DialogCancelType.CancelEnhancement);
		}

		private void UpdateProgres()
		{
			// Integer arithmetic gives a whole percent: 3 of 8 gives 300 / 8 = 37. It relies on
			// totalCount having been set to a nonzero value first, as the controller's Show does
			// before any progress arrives.
			progress_bar.DoubleValue = _progress * 100 / _totalCount;
			label_progress.StringValue = _progress.ToString ();
		}

		private void UpdateLocalization ()
		{
			label_please_wait.StringValue = LocalizationManager.GetLocalizedString ("view_enhancement_progress_processing");
			UpdateLabelButtonCancel ();
		}

		private void UpdateLabelButtonCancel ()
		{
			string textKey = _isCancelling ? "cancelling" : "button_cancel";
			buttonCancel.Title = LocalizationManager.GetLocalizedString (textKey);
			buttonCancel.Enabled = !_isCancelling;
		}
	}
}
