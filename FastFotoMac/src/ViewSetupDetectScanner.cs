/*
 * Drives the scanner-detection step of setup. Each run puts the view into the Detecting state,
 * starts a ScannerDetectorMac, and races its detection event against a timeout timer. Whichever
 * fires first sets the state. The state property shows exactly one of three panels, and it does so
 * on the main thread because the timeout arrives on a timer thread. A detection also starts a
 * short delay timer, whose tick asks UiManager to replace this view with folder_choice in
 * window_setup. OnShow refreshes the texts and starts a run, and the Retry button starts another.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using System.Timers;
using FastFotoCore.Localization;
using FastFotoCore.Config;

namespace FastFotoMac 
{
    [Register("ViewSetupDetectScanner")]
    public class ViewSetupDetectScanner : NSView 
    {
        /// <summary>
        /// Each value matches one panel, and the detectingState setter hides the other two.
        /// </summary>
        enum DetectingState
        {
            Detecting,
            Detected,
            TimeOut
        }
        
        /// <summary>
        /// A new detector is built on every run, so this refers to the latest one.
        /// </summary>
        ScannerDetectorMac _scannerDetector;
        /// <summary>
        /// Timeout for the current run. The detection handler stops it so that a later tick cannot
        /// switch the view from Detected to TimeOut.
        /// </summary>
        Timer _timerErrorTimeout;
        /// <summary>
        /// Backing field for detectingState. Write through the property so the panels stay in step
        /// with it.
        /// </summary>
        DetectingState _detectingState;

        #region Constructors

        // Called when created from unmanaged code
        public ViewSetupDetectScanner (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ViewSetupDetectScanner (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {
        }
        
        #endregion

        DetectingState detectingState
        {
            get
            {
                return _detectingState;
            }

            set
            {
                _detectingState = value;
                // Panel visibility is changed on the main thread because the setter is called from
                // timer callbacks. The field is updated at once, so a read right after the set
                // sees the new value before the panels change.
                BeginInvokeOnMainThread(delegate
                {
                    // With three states and three panels, exactly one panel is visible after each
                    // update.
                    panelDetected.Hidden = _detectingState != DetectingState.Detected;
                    panelDetecting.Hidden = _detectingState != DetectingState.Detecting;
                    panelIsNotDetected.Hidden = _detectingState != DetectingState.TimeOut;
                });
            }
        }
        
            [Outlet] NSButton buttonRetry { get; set; }

            [Outlet] NSTextField labelCanTryAgain { get; set; }
            [Outlet] NSTextField labelPlugInScanner { get; set; }
            [Outlet] NSTextField labelReinsertScanner { get; set; }
            [Outlet] NSTextField labelScannerDetected { get; set; }
            [Outlet] NSTextField labelScannerIsNotDetected { get; set; }

            [Outlet] NSView panelDetected { get; set; }
            [Outlet] NSView panelDetecting { get; set; }
            [Outlet] NSView panelIsNotDetected { get; set; }

            [Outlet] NSTextField labelPlugInSetupWillContinue { get; set; }
            [Outlet] NSTextField labelReinsertScannerNotDetected { get; set; }

            public override void AwakeFromNib()
            {
                // Re-applies the texts whenever the language changes, not only when the view is
                // shown.
                LocalizationManager.eventLanguageChanged += UpdateLocalization;
            }

            public void OnShow()
            {
                // Texts are refreshed before detection starts, so the detecting panel shown next
                // is already in the current language.
                UpdateLocalization();
                RunDetect();
            }

            void RunDetect()
            {
                // Setting the state first shows the detecting panel before any detector or timer
                // callback can arrive.
                detectingState = DetectingState.Detecting;
                // Each run, including a retry, builds its own detector instead of reusing the
                // previous one.
                _scannerDetector = new ScannerDetectorMac(ConfigConstant.delayDeviceDetectionInterval);
                _scannerDetector.StartDetecting();
                // On detection: show the detected panel, start a delay timer that moves setup on
                // to the folder choice, and stop the timeout so it cannot override the result.
                _scannerDetector.eventOnDeviceDetected += delegate {
                    detectingState = DetectingState.Detected;
                    // System.Timers.Timer repeats by default, so this timer relies on
                    // OnTickTimerScannerDetected stopping it after its first tick.
                    Timer t = new Timer{ Interval = ConfigConstant.delayDeviceDetected };
                    t.Elapsed += OnTickTimerScannerDetected;
                    t.Start();
                    _timerErrorTimeout.Stop();
                };
                _timerErrorTimeout = new Timer {Interval = ConfigConstant.delayDeviceIsNotDetected};
                // If no detection arrives within delayDeviceIsNotDetected, the detector is
                // stopped. The timer is also stopped so this fires only once, and the not-detected
                // panel is shown.
                _timerErrorTimeout.Elapsed += delegate(object sender, ElapsedEventArgs args)
                {
                    _scannerDetector.StopDetecting();
                    _timerErrorTimeout.Stop();
                    detectingState = DetectingState.TimeOut;
                };
                _timerErrorTimeout.Start();
            }

            /// <summary>
            /// Runs on a timer thread. It navigates to the view registered as folder_choice in
            /// window_setup, then stops the sender so the navigation happens once.
            /// </summary>
            void OnTickTimerScannerDetected(object sender, EventArgs eventArgs)
            {
                FastFotoCore.Ui.UiManager.instance.ShowView("folder_choice", "window_setup");
                ((Timer) sender).Stop();
            }

            #region Inbound and Out actions

            /// <summary>
            /// Starts a complete new run: the state goes back to Detecting, and a new detector and
            /// a new timeout are created.
            /// </summary>
            [Action ("OnClickRetry:")]
            void OnClickRetry (NSObject sender)
            {
                RunDetect();
            }
            #endregion
            
            #region Menu Listeners

            /// <summary>
            /// Called from OnShow and on every language change. It writes to the outlets, so the
            /// nib must already be loaded.
            /// </summary>
            void UpdateLocalization()
            {
                labelPlugInScanner.StringValue = LocalizationManager.GetLocalizedString("plug_in_scanner");
                labelScannerDetected.StringValue = LocalizationManager.GetLocalizedString("scanner_detected");
                labelScannerIsNotDetected.StringValue = LocalizationManager.GetLocalizedString("scanner_not_detected");
                labelCanTryAgain.StringValue = LocalizationManager.GetLocalizedString("can_try_again");
                buttonRetry.Title = LocalizationManager.GetLocalizedString("retry");
                // The detecting panel and the not-detected panel share this hint, so both labels
                // take the same key.
                labelReinsertScanner.StringValue = LocalizationManager.GetLocalizedString("plug_in_scanner_hint");
                labelPlugInSetupWillContinue.StringValue = LocalizationManager.GetLocalizedString("plug_in_setup_will_continue");
                labelReinsertScannerNotDetected.StringValue = LocalizationManager.GetLocalizedString("plug_in_scanner_hint");
            }
            #endregion                                                 

            /// <summary>
            /// Disposes each outlet's managed wrapper and clears the reference. The null checks
            /// make a second call do nothing.
            /// </summary>
            void ReleaseDesignerOutlets ()
            {
                if (buttonRetry != null) {
                    buttonRetry.Dispose ();
                    buttonRetry = null;
                }

                if (labelCanTryAgain != null) {
                    labelCanTryAgain.Dispose ();
                    labelCanTryAgain = null;
                }

                if (labelPlugInScanner != null) {
                    labelPlugInScanner.Dispose ();
                    labelPlugInScanner = null;
                }

                if (labelReinsertScanner != null) {
                    labelReinsertScanner.Dispose ();
                    labelReinsertScanner = null;
                }

                if (labelScannerDetected != null) {
                    labelScannerDetected.Dispose ();
                    labelScannerDetected = null;
                }

                if (labelScannerIsNotDetected != null) {
                    labelScannerIsNotDetected.Dispose ();
                    labelScannerIsNotDetected = null;
                }

                if (panelDetected != null) {
                    panelDetected.Dispose ();
                    panelDetected = null;
                }

                if (panelDetecting != null) {
                    panelDetecting.Dispose ();
                    panelDetecting = null;
                }

                if (panelIsNotDetected != null) {
                    panelIsNotDetected.Dispose ();
                    panelIsNotDetected = null;
                }

                if (labelPlugInSetupWillContinue != null) {
                    labelPlugInSetupWillContinue.Dispose ();
                    labelPlugInSetupWillContinue = null;
                }

                if (labelReinsertScannerNotDetected != null) {
                    labelReinsertScannerNotDetected.Dispose ();
                    labelReinsertScannerNotDetected = null;
                }
            }
            
    }
}
