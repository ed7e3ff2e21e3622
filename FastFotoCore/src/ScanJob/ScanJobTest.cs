/*
 * Imitates a scan job with timers instead of a scanner. The scanning timer counts one photo per
 * second up to a batch of eight, and the first photo starts an enhancement timer that counts one
 * photo as processed every two seconds. FinishScanning either ends at once, when all photos are
 * processed, or shows enhancement progress, which later ticks update until the counts match or
 * enhancement is cancelled. The timers raise Elapsed on thread-pool threads, so the counters are
 * changed from those threads.
 */
using FastFotoCore.Config;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;
using System;
using System.Timers;

namespace FastFotoCore.ScanJob
{
    public class ScanJobTest : BaseScanJob, IScanJob
    {
        /// <summary>
        /// Times are in milliseconds: eight scans at 1 s take about 8 s, and processing eight at 2
        /// s takes about 16 s from the first scan.
        /// </summary>
        private int _batchSize = 8;
        private int _intervalTimerScanning = 1000;
        private int _intervalTimerEnhancement = 2000;

        private int _scannedPhotosCount = 0;
        private int _processedPhotosCount = 0;

        private Timer _timerScanning;
        private int _ticks;

        private Timer _timerEnhancement;
        /// <summary>
        /// Photos counted as scanned but not yet processed; the enhancement timer stops when this
        /// reaches 0 and is created again by the next scan tick.
        /// </summary>
        private int _unprocessedPhotosCount;
        private bool _isScanningFinished = false;
        private bool _isEnhancementCancelled = false;
        private bool _isScanningCancelled = false;

        private IProgressable _viewScanProgress;
        private IProgressable _viewEnhancementProgress;

        public ScanJobTest()
        {
            _viewScanProgress = UiManager.instance.GetView("scan_progress") as IProgressable;
        }

        /// <summary>
        /// Only the cancel flags and the tick count are reset, so photo counts add up across
        /// repeated batches.
        /// </summary>
        public void StartScanning()
        {
            _isEnhancementCancelled = false;
            _isScanningCancelled = false;

            _viewScanProgress.UpdateProgress(_scannedPhotosCount);

            _ticks = 0;
            _timerScanning = new Timer
            {
                Interval = _intervalTimerScanning
            };
            _timerScanning.Elapsed += TimerScanningOnTick;
            _timerScanning.Start();
        }

        public bool TrySetup()
        {
            return true;
        }

        public void Cleanup()
        {
            currentScanJob = null;
        }

        /***************************** IScanJobTest *********************************/

        //Scanning job is in infinite, until this method is called. This method is called when user push stop/pause button
        public void FinishScanning()
        {
            // Three cases follow: everything processed ends the job, fewer processed shows the
            // progress view, and more processed than scanned throws.
            _isScanningFinished = true;
            _timerScanning?.Stop();

            if (_processedPhotosCount == _scannedPhotosCount)
            {
                OnEnhancementFinish();
            }
            else if (_processedPhotosCount < _scannedPhotosCount)
            {
                _viewEnhancementProgress = UiManager.instance.GetView("enhancement_progress") as IProgressable;
                UiManager.instance.ShowView(_viewEnhancementProgress, "window_scan", _scannedPhotosCount);
                // Without that view there is no progress to show, so the method returns;
                // enhancement ticks then still use _viewEnhancementProgress.
                if (_viewEnhancementProgress == null) { return; }
                _viewEnhancementProgress.UpdateProgress(_processedPhotosCount);
            }
            else
                throw new Exception(string.Format("ProcessedPhotosCount ({0}) is larger than scannedPhotosCount ({1})!", _processedPhotosCount, _scannedPhotosCount));
        }

        public void End(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Called when user cancel enhancement
        /// </summary>
        public void CancelEnhancement()
        {
            // Subscribers are told first; the next enhancement tick stops its timer and, once
            // scanning has finished, ends the job.
            _eventOnEnhancementCancel.Invoke();
            _isEnhancementCancelled = true;
        }

        /// <summary>
        /// Called when user cancel scanning
        /// </summary>
        public void CancelScanning()
        {
            _eventOnScanningCancel.Invoke();
            // The next scanning tick sees the flag, stops and disposes the scanning timer and
            // shows the repeat view.
            _isCancellingEnhancements = true;
            _isScanningCancelled = true;
        }

        public void End()
        {
        }

        /**************************** private ***************************************/
        private void TimerScanningOnTick(object sender, EventArgs eventArgs)
        {
            // Each tick adds one scanned photo to both the job and the config totals until the
            // batch is full or scanning is cancelled.
            if (_ticks < _batchSize && !_isScanningCancelled)
            {
                ++_scannedPhotosCount;
                ConfigManager.scannedPhotosCount += 1;
                ++_unprocessedPhotosCount;

                if (_timerEnhancement == null)
                {
                    _timerEnhancement = new Timer
                    {
                        Interval = _intervalTimerEnhancement
                    };
                    _timerEnhancement.Elapsed += TimerEnhancementOnTick;
                    _timerEnhancement.Start();
                }

                _viewScanProgress.UpdateProgress(_scannedPhotosCount);
                ++_ticks;
            }

            // Stops after the eighth tick or on cancel and offers to scan another batch, passing
            // the running total.
            if (_ticks == _batchSize || _isScanningCancelled)
            {
                _timerScanning.Elapsed -= TimerScanningOnTick;
                _timerScanning.Stop();
                _timerScanning.Dispose();

                UiManager.instance.ShowView("scan_repeat", "window_scan", _scannedPhotosCount);
            }
        }

        private void TimerEnhancementOnTick(object sender, EventArgs eventArgs)
        {
            // Each tick processes one photo. With 3 scanned, three ticks bring processed to 3 and
            // unprocessed to 0, which disposes the timer.
            --_unprocessedPhotosCount;
            ++_processedPhotosCount;

            if (_unprocessedPhotosCount == 0 || _isEnhancementCancelled)
            {
                _timerEnhancement.Elapsed -= TimerEnhancementOnTick;
                _timerEnhancement.Stop();
                _timerEnhancement.Dispose();
                _timerEnhancement = null;
            }

            // Progress is only reported after FinishScanning, because that is where
            // _viewEnhancementProgress is set.
            if (_isScanningFinished)
            {
                _viewEnhancementProgress.UpdateProgress(_processedPhotosCount);
                if (_processedPhotosCount == _scannedPhotosCount || _isEnhancementCancelled)
                {
                    OnEnhancementFinish();
                }
            }
        }

        /// <summary>
        /// Leaves the scan and cancel windows and returns to the main window.
        /// </summary>
        private void OnEnhancementFinish()
        {
            UiManager.instance.ShowView("scan_name_file", "window_scan", false);
            UiManager.instance.HideWindow("window_scan");
            UiManager.instance.HideWindow("window_cancel");
            UiManager.instance.ShowWindow("window_main");

            End(null, null);
        }
    }
}
