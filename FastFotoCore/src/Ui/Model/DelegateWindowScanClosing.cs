/*
 * Decides what closing the scan window does, depending on which view it currently shows. A running
 * scan is cancelled. During enhancement a cancel dialog is shown, unless a cancel is already in
 * progress. The naming view is dismissed together with the window, and the repeat view finishes
 * the job. The checks run in this order, and any other view makes the close do nothing here.
 */
using FastFotoCore.ScanJob;

namespace FastFotoCore.Ui.Model
{
    public static class DelegateWindowScanClosing
    {
        public static void OnTryCloseWindowScan()
        {
            if (UiManager.instance.GetIsViewShownOnWindow("scan_progress", "window_scan"))
            {
                BaseScanJob.currentScanJob?.CancelScanning();
            }
            else if (UiManager.instance.GetIsViewShownOnWindow("enhancement_progress", "window_scan"))
            {
                if (!BaseScanJob.currentScanJob.isCancellingEnhancements)
                {       
                    UiManager.instance.ShowWindow("window_cancel", DialogCancelType.CancelEnhancement);
                }
            }
            else if (UiManager.instance.GetIsViewShownOnWindow("scan_name_file", "window_scan"))
            {
                UiManager.instance.ShowView("scan_name_file", "window_scan", false);
                UiManager.instance.HideWindow("window_scan");
            }
            else if(UiManager.instance.GetIsViewShownOnWindow("scan_repeat", "window_scan"))
            {
                BaseScanJob.currentScanJob?.FinishScanning();
            }
        }
    }
}
