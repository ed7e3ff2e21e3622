/*
 * Lets the user pick the photo folder and the file-name prefix during setup. Both go straight into
 * ConfigManager, and the fields show the values read back from it. A prefix that the config stores
 * differently from what was typed shows a hint about forbidden symbols. A 3-second timer waits,
 * then a 50 ms timer fades the hint's alpha in 0.05 steps on the main thread, and the preview
 * label returns when the fade ends. These two timers are shared fields, replaced on each such
 * keystroke, and their ticks arrive on thread-pool threads.
 */
using System;
using System.CodeDom.Compiler;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Localization;
using FastFotoCore.Ui;
using Foundation;
using AppKit;
using System.Timers;

namespace FastFotoMac 
{
    [Register("ViewSetupFolderChoice")]
    public class ViewSetupFolderChoice : NSView 
    {
        /// <summary>
        /// Fade timer. It is null before the first fade and after a fade finishes, and the tick
        /// handler checks for that.
        /// </summary>
        Timer _timerFadingOutHintWrongSymbol;
        /// <summary>
        /// Delay before the fade starts. Each keystroke that triggers the hint restarts it, so the
        /// hint stays fully visible until typing pauses for 3 seconds.
        /// </summary>
        Timer _timerPreFadingOut;
        /// <summary>
        /// Alpha removed per fade tick. Starting from 0.85, it takes 17 ticks of 50 ms, about 850
        /// ms, to reach zero.
        /// </summary>
        nfloat _deltaAlpha = 0.05f;
        
        #region Constructors
        
        // Called when created from unmanaged code
        public ViewSetupFolderChoice (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ViewSetupFolderChoice (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize ()
        {
        }
        
        #endregion
        
            [Outlet] NSButton buttonAdvancedSettings { get; set; }
            [Outlet] NSButton buttonContinue { get; set; }
            
            [Outlet] NSTextField labelAdvancedUser { get; set; }
            [Outlet] NSTextField labelFilePrefix { get; set; }
            [Outlet] NSTextField labelFilePrefixHint { get; set; }
            [Outlet] NSTextField labelFolderPathHint { get; set; }
            [Outlet] NSTextField labelHintWrongSymbol { get; set; }
            [Outlet] NSTextField labelPreview { get; set; }
            [Outlet] NSTextField textFieldFilePrefix { get; set; }
            [Outlet] NSTextField textFieldFolderPath { get; set; }

            public override void AwakeFromNib()
            {
                LocalizationManager.eventLanguageChanged += UpdateLocalization;
                // Config changes refresh the displayed folder and prefix, not just the texts.
                ConfigManager.eventOnConfigChanged += OnConfigChanged;
                // Each edit of the prefix field is written straight to the config, with no
                // separate save step.
                textFieldFilePrefix.Changed += OnChangedTextFieldFilePrefix;
            }

            public void OnShow()
            {
                UpdateLocalization();
            }

            void OnConfigChanged()
            {
                // Re-posts itself to the main thread when raised on another thread, because
                // UpdateLocalization touches AppKit controls.
                if (NSThread.Current.IsMainThread)
                {
                    UpdateLocalization();
                }
                else
                {
                    BeginInvokeOnMainThread(OnConfigChanged);
                }
            }
            
            #region Inbound and Out actions

            [Action ("OnClickChooseFolder:")]
            void OnClickChooseFolder (NSObject sender)
            {
                bool bIsChosenFolder = false;
                // Opens in the current save folder, allows only directories, and lets the user
                // create new folders.
                NSOpenPanel openPanel = new NSOpenPanel
                {
                    CanChooseDirectories =  true,
                    CanChooseFiles = false,
                    CanCreateDirectories = true,
                    DirectoryUrl = new NSUrl(ConfigManager.rootPathToSavePhoto)
                };

                // RunModal returns 1 for OK, so Cancel ends the loop. A folder that the config
                // refuses reopens the panel until one is accepted or the user cancels.
                while (!bIsChosenFolder && openPanel.RunModal() == 1)
                {
                    Log.Debug("path_to_save", "User wants to choose folder '{0}' (from ViewSetupFolderChoice).", openPanel.Url.Path);
                    if(ConfigManager.TrySetPathToSavePhoto(openPanel.Url.Path))
                        bIsChosenFolder = true;
                }
            }

            [Action ("OnClickContinue:")]
            void OnClickContinue (NSObject sender)
            {
                // Moves to the next setup view in the same window.
                UiManager.instance.ShowView("setup_enhancement_settings", "window_setup");
            }

            [Action ("OnClickAdvancedSettings:")]
            void OnClickAdvancedSettings(NSObject sender)
            {
                // Opens the settings window, passing organization as its parameter.
                UiManager.instance.ShowWindow("window_settings", "organization");
            }

            #endregion

            #region Menu Listeners

            void OnChangedTextFieldFilePrefix(object sender, EventArgs e)
            {
                // Keeps the typed text so the check below can tell whether the config stored it
                // unchanged.
                string oldPrefixName = textFieldFilePrefix.StringValue;
                ConfigManager.defaultPhotoPrefixName = textFieldFilePrefix.StringValue;
                // The hint shows only when the config holds something other than the typed text
                // and the stored prefix is shorter than filePrefixMaxLength. Text that is kept
                // exactly as typed shows nothing.
                if (oldPrefixName != ConfigManager.defaultPhotoPrefixName && ConfigManager.defaultPhotoPrefixName.Length < ConfigConstant.filePrefixMaxLength)
                {
                    
                    // Any fade or delay already running is stopped and disposed, so only one hint
                    // cycle is active and the new delay restarts the 3-second wait.
                    if (_timerFadingOutHintWrongSymbol != null)
                    {
                        _timerFadingOutHintWrongSymbol.Stop();
                        _timerFadingOutHintWrongSymbol.Dispose();
                    }

                    if (_timerPreFadingOut != null)
                    {
                        _timerPreFadingOut.Stop();
                        _timerPreFadingOut.Dispose();
                    }

                    _timerPreFadingOut = new Timer(3000);
                    _timerPreFadingOut.Elapsed += OnTimerPreFadingOut;
                    _timerPreFadingOut.Start();
                    
                    // Resets the hint to dark text at alpha 0.85 and hides the preview until the
                    // fade ends.
                    labelHintWrongSymbol.TextColor = NSColor.FromRgba(0, 0, 0, 0.85f);
                    labelPreview.Hidden = true;
                }

            }

            /// <summary>
            /// Runs on a thread-pool thread once the 3-second delay passes. Because
            /// System.Timers.Timer repeats by default, the sender is stopped here so the delay
            /// fires only once.
            /// </summary>
            void OnTimerPreFadingOut(object sender, ElapsedEventArgs e)
            {
                // Fade ticks come every 50 ms, and each tick posts its alpha change to the main
                // thread.
                _timerFadingOutHintWrongSymbol = new Timer(50);
                _timerFadingOutHintWrongSymbol.Elapsed += OnTimerFadingOutElapsed;
                _timerFadingOutHintWrongSymbol.Start();
                
                // Stops the timer that fired; a keystroke may already have put a new one in the field.
                ((Timer)sender).Stop();
                ((Timer)sender).Dispose();
                // Clears the field only if it still holds the timer that fired, so a newer delay
                // timer set by a later keystroke stays referenced and can still be stopped.
                System.Threading.Interlocked.CompareExchange(ref _timerPreFadingOut, null, (Timer)sender);
            }
        
            void OnTimerFadingOutElapsed(object sender, ElapsedEventArgs e)
            {
                BeginInvokeOnMainThread(() =>
                {
                    // Lowers the current alpha by one step, clamped at zero: 0.85, 0.80, and so on
                    // down to 0.05, then 0.
                    nfloat newAlpha = (nfloat) Math.Max(labelHintWrongSymbol.TextColor.AlphaComponent - _deltaAlpha, 0);
                    labelHintWrongSymbol.TextColor = NSColor.FromRgba(0, 0, 0, newAlpha);
                    // The fade ends once alpha is within half a step of zero, which also avoids
                    // comparing the float exactly with zero.
                    // A tick queued before the timer was stopped finds it already gone.
                    if (Math.Abs(newAlpha) < _deltaAlpha / 2 && _timerFadingOutHintWrongSymbol != null)
                    {
                        _timerFadingOutHintWrongSymbol.Stop();
                        _timerFadingOutHintWrongSymbol.Dispose();
                        _timerFadingOutHintWrongSymbol = null;
                        // The preview comes back only when the fade completes. A keystroke that
                        // restarts the hint hides it again.
                        labelPreview.Hidden = false;
                    }
                });
            }
            
            /// <summary>
            /// Reloads the window title, labels and both text fields from localization and config.
            /// The preview label is written several times, and the last write comes from
            /// UpdateFilePrefix.
            /// </summary>
            void UpdateLocalization()
            {
                // The view may not be in a window yet, so the title is set only when one exists.
                if(Window != null)
                    Window.Title = LocalizationManager.GetLocalizedString("header_window_setup");
                labelFilePrefixHint.StringValue = LocalizationManager.GetLocalizedString("they_will_be_named");
                labelFilePrefix.StringValue = LocalizationManager.GetLocalizedString("filename_prefix");
                labelPreview.StringValue = LocalizationManager.GetLocalizedString("preview") + " " + ConfigManager.defaultPhotoPrefixName;
                labelFolderPathHint.StringValue = LocalizationManager.GetLocalizedString("photos_folder_hint");
                textFieldFolderPath.StringValue = ConfigManager.rootPathToSavePhoto;
                textFieldFilePrefix.StringValue = ConfigManager.defaultPhotoPrefixName;
                labelPreview.StringValue = LocalizationManager.GetLocalizedString("preview") + " " + ConfigManager.filenameExample;
                buttonContinue.Title = LocalizationManager.GetLocalizedString("button_continue");
                // The tooltip format receives the forbidden characters (backslash, slash and
                // colon) as its argument.
                labelHintWrongSymbol.StringValue = string.Format(LocalizationManager.GetLocalizedString("tooltip_prefix"), "\\ / :");
                labelAdvancedUser.StringValue = LocalizationManager.GetLocalizedString("advanced_user");
                buttonAdvancedSettings.Title = LocalizationManager.GetLocalizedString("button_all_settings");
                UpdateFilePrefix();
            }

            /// <summary>
            /// Puts the stored prefix back into the field and rebuilds the preview from
            /// filenameExample, so both follow whatever the config holds.
            /// </summary>
            void UpdateFilePrefix()
            {
                textFieldFilePrefix.StringValue = ConfigManager.defaultPhotoPrefixName;
                labelPreview.StringValue = string.Format("{0} {1}", LocalizationManager.GetLocalizedString("preview"), ConfigManager.filenameExample);
            }

            #endregion                                                 

            /// <summary>
            /// Disposes each outlet wrapper and clears it. The null checks make repeated calls
            /// harmless.
            /// </summary>
            void ReleaseDesignerOutlets ()
            {
                if (buttonContinue != null) {
                    buttonContinue.Dispose ();
                    buttonContinue = null;
                }

                if (labelFilePrefix != null) {
                    labelFilePrefix.Dispose ();
                    labelFilePrefix = null;
                }

                if (labelFilePrefixHint != null) {
                    labelFilePrefixHint.Dispose ();
                    labelFilePrefixHint = null;
                }

                if (labelFolderPathHint != null) {
                    labelFolderPathHint.Dispose ();
                    labelFolderPathHint = null;
                }

                if (labelHintWrongSymbol != null) {
                    labelHintWrongSymbol.Dispose ();
                    labelHintWrongSymbol = null;
                }

                if (labelPreview != null) {
                    labelPreview.Dispose ();
                    labelPreview = null;
                }

                if (textFieldFilePrefix != null) {
                    textFieldFilePrefix.Dispose ();
                    textFieldFilePrefix = null;
                }

                if (textFieldFolderPath != null) {
                    textFieldFolderPath.Dispose ();
                    textFieldFolderPath = null;
                }

                if (buttonAdvancedSettings != null) {
                    buttonAdvancedSettings.Dispose ();
                    buttonAdvancedSettings = null;
                }

                if (labelAdvancedUser != null) {
                    labelAdvancedUser.Dispose ();
                    labelAdvancedUser = null;
                }
            }
            
    }
}
