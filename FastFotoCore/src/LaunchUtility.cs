/*
 * Decides whether a scan may begin and, if so, moves the interface from the main window to the
 * scan window. StartScan reads the _canLaunchScanning gate first. When the gate passes, a showing
 * repeat view is switched back to progress. Otherwise a new job is set up through
 * ScanJob.StartScanJob, or the file-naming view is shown first. When the gate fails, only an error
 * dialog appears and no window is hidden or shown.
 */
using FastFotoCore.Config;
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.Localization;
using FastFotoCore.ScanJob;
using FastFotoCore.Ui;
using ScanJob = FastFotoCore.ScanJob.ScanJob;

namespace FastFotoCore
{
	public class LaunchUtility
	{
		/// <summary>
		/// Public flags written outside this class; volatile so each read in _canLaunchScanning
		/// sees the latest write from any thread.
		/// </summary>
		public static volatile bool isPhotoRotating = false;
		public static volatile bool isPhotoDeleting = false;
		public static volatile bool isCropModeEnable = false;

		/// <summary>
		/// True only when none of the three flags is set and none of the six listed windows is
		/// open; any single one of them blocks the scan.
		/// </summary>
		private static bool _canLaunchScanning
		{
			get
            {
                return !isPhotoRotating &&
                       !isPhotoDeleting &&
                       !isCropModeEnable &&
                       !UiManager.instance.GetIsWindowOpen("window_facebook_share") &&
                       !UiManager.instance.GetIsWindowOpen("window_enchancement_progress_main_window") &&
                       !UiManager.instance.GetIsWindowOpen("window_add_date_tag") &&
                       !UiManager.instance.GetIsWindowOpen("window_dropbox") &&
                       !UiManager.instance.GetIsWindowOpen("window_browser") &&
                       !UiManager.instance.GetIsWindowOpen("window_google_drive");
            }
		}
	    
		public static void StartScan()
		{
			if (_canLaunchScanning)
			{
				// Close main window
				UiManager.instance.HideWindow("window_main");
				UiManager.instance.HideWindow("window_cancel");
				
				// When the repeat view is showing, only the view switches back to progress; no job
				// is created in this branch.
				if (UiManager.instance.GetIsViewShownOnWindow("scan_repeat", "window_scan"))	// scan repeat logic
				{
					Log.Debug("push_button", "LaunchUtility: ShowView(UiViewName.viewScanProgress)");
					UiManager.instance.ShowView("scan_progress", "window_scan");
				}
				else if (ScanJob.ScanJob.currentScanJob != null)
				{
					// Unsaved settings changes ask for confirmation first; unchanged settings are
					// just closed. Either answer closes the settings window; if the dialog is closed
					// without an answer, the settings stay open and no scan starts.
					if(UiManager.instance.GetIsWindowOpen("window_settings") && ConfigManager.isConfigChanged)
					{	
						UiManager.instance.ShowWindow("window_cancel", DialogCancelType.CancelSettingsChanges);
						if (UiManager.instance.GetIsWindowOpen("window_settings"))
							return;
					}
					else if(!ConfigManager.isConfigChanged)
					{
						UiManager.instance.HideWindow("window_settings");
					}

					if (ConfigManager.shouldShowViewNameFile)
					{
						Log.Debug("push_button", "LaunchUtility: ShowView({0})", "scan_name_file");
						UiManager.instance.ShowView("scan_name_file", "window_scan");
					}
					else if (ScanJob.ScanJob.StartScanJob() != null)
					{
						Log.Debug("push_button", "LaunchUtility: ShowView({0})", "scan_progress");
						UiManager.instance.ShowView("scan_progress", "window_scan");
					}


					// Reached after either inner branch, even when StartScanJob returned null and
					// the view was not switched.
					UiManager.instance.ShowWindow("window_scan");
				}
			}
			else
			{
				ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("message_photo_being_processed"));
			}
		}
	}
}
