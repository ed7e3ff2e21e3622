/*
 * Final screen of the setup flow. OnShow fills in localized text and, if the registration app
 * bundle exists, hides this window and starts a background thread. That thread launches the app
 * and polls the system window list every 100 ms until a window whose description contains the
 * registration process name appears. Then it moves this window and, through AppleScript, the
 * registration window so the two sit side by side. OnShow marks configuration complete and shows
 * the tray icon whether or not the app was launched. OK hides the setup window and returns to the
 * main window unless scanning is on screen.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore.Ui;
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;

namespace FastFotoMac
{
    public partial class ViewSetupCongratulations : NSView
    {
        /// <summary>
        /// Window sizes in points, used only to work out where each window goes.
        /// </summary>
        const int _widthWinCongratulation = 781;
        const int _heigthWinCongratulation = 305;
        const int _widthWinEreg = 640;
        const int _heigthWinEreg = 600;
        /// <summary>
        /// Matched against window descriptions and repeated literally inside the AppleScript below.
        /// </summary>
        const string _eRegProcessName = "Mivolix Registration";

        /// <summary>
        /// Captured on the main thread in OnShow before the thread starts, then read by that
        /// thread.
        /// </summary>
        nfloat _screenWidth = 0;
        nfloat _screenHeight = 0;
        string _eRegPathToExecutableFile = "/Applications/FastFoto.app/Contents/Resources/MivolixReg.app";

        /// <summary>
        /// Doubled braces survive string.Format as literal braces, so arguments 640 and 100 give
        /// the AppleScript list {640,100}.
        /// </summary>
        string _appleScriptBody = "tell application \"System Events\" to tell application process \"Mivolix Registration\"\n" +
                                  "    set the position of the front window to {{{0},{1}}}\n" + "end tell";

        #region Constructors

        // Called when created from unmanaged code
        public ViewSetupCongratulations(IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ViewSetupCongratulations (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion

        #region Override Methods

        public override void AwakeFromNib ()
        {
            // Keeps the labels in step with later language switches, not only with the refresh
            // done in OnShow.
            LocalizationManager.eventLanguageChanged += UpdateLocalization;
        }

        #endregion

        public void OnShow ()
        {
            UpdateLocalization();

            // An .app bundle is a directory, which is why Directory.Exists is used for the path.
            if (Directory.Exists(_eRegPathToExecutableFile))
            {
                _screenWidth = NSScreen.MainScreen.Frame.Width;
                _screenHeight = NSScreen.MainScreen.Frame.Height;
                // Stays hidden until the registration window is found, so both windows appear
                // already positioned.
                Window.IsVisible = false;

                var changeWindowPosition = new Thread(RepositionWindow) {Name = "reposition_eReg"};
                changeWindowPosition.Start();
            }
            else
            {
                Log.Error("congratulation_screen", 
                          "Cant find eReg Executable File {0}", _eRegPathToExecutableFile);
            }

            // Set on both branches, so a missing registration app does not block completing setup.
            ConfigManager.isConfigurationCompleted = true;
            TrayIcon.Show();
        }

        void RepositionWindow ()
        {
            Process.Start(_eRegPathToExecutableFile);

            // For a 1280-wide screen (under 1421) x = 1280 - 640 = 640, aligning the registration
            // window with the right edge; for 1920, x = 960, starting it at the centre. On an
            // 800-high screen, y = (800 - 600) / 2 = 100.
            var newWindowPositionX = (int) (_screenWidth < 1421 
                                ? _screenWidth - _widthWinEreg
                                : _screenWidth * 0.5);
            var newWindowPositionY = (int) ((_screenHeight - _heigthWinEreg) * 0.5);
            var finded = false;
            
            // The loop ends only once a matching window has been seen.
            while (!finded)
            {
                Thread.Sleep(100);
                var winlist = OperatingSystemUtils.CGWindowListCopyWindowInfo(CGWindowListOption.All, 0);
                var arrWindows = Runtime.GetNSObject<NSArray> (winlist);
                // The wrapper holds its own reference; the one the copy handed us is released.
                OperatingSystemUtils.CFRelease(winlist);
                for (nuint n = 0; n < arrWindows.Count; n++)
                {
                    var win = arrWindows.GetItem<NSDictionary>(n);
                    // Matches on the whole dictionary description, so the name may appear in any
                    // field of the window entry.
                    if (win.ToString().Contains(_eRegProcessName))
                    {
                        finded = true;
                        try
                        {
                            // AppKit window changes must run on the main thread, and this method
                            // runs on the background thread.
                            BeginInvokeOnMainThread(() =>
                            {
                                // On 1280 width x = 0; on 1920 x = 960 - 781 = 179, so this
                                // window's right edge meets the registration window's left edge at
                                // the centre. With height 800, the top edge is at (800 + 305) / 2
                                // = 552.5 in bottom-left coordinates, which centres the window
                                // vertically.
                                var x = _screenWidth < 1421
                                           ? 0
                                           : _screenWidth * 0.5 - _widthWinCongratulation;
                                var y = (nfloat)((_screenHeight + _heigthWinCongratulation) * 0.5);
                                Window.SetFrameTopLeftPoint(new CGPoint(x, y));
                                Window.IsVisible = true;
                            });
                            NSDictionary error;
                            // System Events uses top-left screen coordinates, so the centred y
                            // computed above is already in the form AppleScript expects.
                            var appleScriptString = string.Format(_appleScriptBody, newWindowPositionX, newWindowPositionY);
                            var anAppleScript = new NSAppleScript(appleScriptString);
                            anAppleScript.ExecuteAndReturnError(out error);
                            if (error != null)
                            {
                                foreach (var entry in error)
                                {
                                    Log.Error("congratulation_screen", "Cant move eRegWindow {0}", entry.Value);
                                }
                            }

                            // Leaves the for loop; finded is already true, so the while loop ends
                            // too.
                            break;
                        }
                        catch (Exception e)
                        {
                            // finded stays true, so a failure here is logged once and not retried.
                            Log.Error("congratulation_screen", "Error {0}", e);
                            break;
                        }
                    }
                }
            }
        }

        #region Actions
        
        [Action ("OnClickOk:")]
        void OnClickOk (NSObject sender)
        {
            UiManager.instance.HideWindow("window_setup");
            // The cast assumes the window registered as window_scan is a WindowScanController.
            if (!((WindowScanController) UiManager.instance.GetWindow("window_scan")).isShown)
            {
                UiManager.instance.ShowWindow("window_main");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Window can be null while the view is not yet in a window; the labels are still updated.
        /// </summary>
        void UpdateLocalization ()
        {
            if (Window != null)
            {
                Window.Title = LocalizationManager.GetLocalizedString("title_congratulation");
            }
            labelInstruction.StringValue = LocalizationManager.GetLocalizedString("instruction_for_scanning");
            labelParagraphOne.StringValue = LocalizationManager.GetLocalizedString("place_your_photos");
            labelParagraphTwo.StringValue = LocalizationManager.GetLocalizedString("set_the_edge");
            labelParagraphThree.StringValue = LocalizationManager.GetLocalizedString("extend_the_tray");
            labelParagraphFour.StringValue = LocalizationManager.GetLocalizedString("press_the_blue_button");
            buttonOk.Title = LocalizationManager.GetLocalizedString("button_close");
            labelCongratulations.StringValue = LocalizationManager.GetLocalizedString("label_congratulations_mac");
        }

        #endregion
    }
}
