/*
 * Drives the app's main window, which has a scan tab and a cloud-storage tab and refreshes itself
 * from static shared state instead of holding its own copy. AwakeFromNib subscribes to language,
 * configuration and installation events, and each of them ends in one of the Update methods;
 * installation changes re-run the full OnShow refresh on the main thread. The scan tab is a scroll
 * view whose panels are shown or hidden by which helper programs InstallationUtility reports as
 * installed, then stacked one after another by height. The cloud tab shows either a Dropbox setup
 * prompt or the sync options, chosen from ConfigManager after DropboxManager rechecks its state.
 * Button actions write the chosen push-button program and sync choices back to ConfigManager, open
 * other windows through UiManager, or launch external tools and web pages with the macOS open
 * command.
 */
using System;
using System.Diagnostics;
using System.Timers;
using AppKit;
using CoreGraphics;
using Foundation;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.Localization;
using FastFotoCore.PushButtonCore;
using FastFotoCore.Dropbox;
using FastFotoCore.Ui;

namespace FastFotoMac
{
    /// <summary>
    /// The Register name is the Objective-C class name the interface file refers to, so renaming it
    /// breaks loading of the window from the nib.
    /// </summary>
    [Register ("WindowMain")]
    public class WindowMain : NSWindow
    {
        /// <summary>
        /// Used only in OnClickChooseAndDownload, together with _bundleIdSoftwareUpdater, to decide
        /// whether to launch the helper application or show the download window.
        /// </summary>
        private const string _pathToSoftwareUpdater =
            "/Applications/Mivolix Software/MIVOLIX Software Updater.app";

        /// <summary>
        /// Created in AwakeFromNib, so it is null until the nib has loaded;
        /// OnClickChooseAndDownload is its only user.
        /// </summary>
        private InstallationCheckerMac _installationChecker;
        /// <summary>
        /// Serves twice: as a lookup key for the installation check and as the argument of open -b,
        /// which launches an application by its bundle identifier.
        /// </summary>
        private readonly string _bundleIdSoftwareUpdater = "com.mivolix.MIVOLIX_Software_Updater";
        private WindowMainTab _selectedTab = WindowMainTab.Scan;

        /// <summary>
        /// Assigning through this property, not the field, is what switches the visible tab,
        /// because the setter calls UpdateTabsState every time, even when the value does not
        /// change. The field's initial Scan value is set without that call, so the tab buttons
        /// first reflect it only once OnShow or a language change runs UpdateTabsState.
        /// </summary>
        private WindowMainTab selectedTab
        {
            get => _selectedTab;
            set
            {
                _selectedTab = value;
                UpdateTabsState();
            }
        }

        /// <summary>
        /// UpdateTabsState compares against each value, so a new tab needs its own button and view
        /// handled there.
        /// </summary>
        private enum WindowMainTab
        {
            Scan,
            Cloud
        }

        /// <summary>
        /// Called by the Xamarin.Mac runtime when it wraps an existing native window object; it
        /// must stay even though it only calls the base constructor.
        /// </summary>
        public WindowMain (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Used when the window is unarchived from the nib; outlets are not yet connected here,
        /// which is why setup waits for AwakeFromNib.
        /// </summary>
        [Export ("initWithCoder:")]
        public WindowMain (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Runs after all outlets are connected, so it is the earliest point where the views can be
        /// touched.
        /// </summary>
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            viewTabScan.ContentView.TranslatesAutoresizingMaskIntoConstraints = false;
            // A language change needs two handlers because the tab titles are built in
            // UpdateTabsState, not in UpdateLocalization.
            LocalizationManager.eventLanguageChanged += UpdateLocalization;
            LocalizationManager.eventLanguageChanged += UpdateTabsState;
            ConfigManager.eventOnConfigChanged += OnConfigChanged;
            // OnShow is posted to the main thread instead of called, so the whole refresh runs
            // there whichever thread raises the event.
            InstallationUtility.onInstallationsUpdated += () => { BeginInvokeOnMainThread (OnShow); };
            _installationChecker = new InstallationCheckerMac ();
        }

        /// <summary>
        /// Full refresh of both tabs; AwakeFromNib's installation handler calls it after every
        /// installation change. The scan panels are restacked before the scroll to the origin is
        /// scheduled, and that scroll itself runs later, after this method returns.
        /// </summary>
        public void OnShow ()
        {
            UpdateTabsState ();
            UpdateButtonsSelectedProgramState ();
            UpdateLocalization ();
            RepositionTabScanElements ();
            ScheduleScrollingViewsToTop ();
            UpdateDropboxView ();
            // Hidden only when both programs checked here are installed; the next two lines then
            // hide each program's own panel one by one.
            viewTabScanBottom.Hidden = InstallationUtility.IsProgramInstalled (PushButtonProgram.MivolixDocumentCapturePro)
                                       && InstallationUtility.IsProgramInstalled (PushButtonProgram.MivolixAbbyy);
            viewDocumentCapturePro.Hidden =
                InstallationUtility.IsProgramInstalled (PushButtonProgram.MivolixDocumentCapturePro);
            viewAbbyyFineReader.Hidden = InstallationUtility.IsProgramInstalled (PushButtonProgram.MivolixAbbyy);
            // When the first panel is hidden and the second is not, the second moves to the first
            // panel's Left and Top so no gap is left where the first one was.
            if (viewDocumentCapturePro.Hidden && !viewAbbyyFineReader.Hidden)
            {
                viewAbbyyFineReader.SetFrameOrigin (new CGPoint (viewDocumentCapturePro.Frame.Left,
                    viewDocumentCapturePro.Frame.Top));
            }
        }

        /// <summary>
        /// Sizes the scroll view's document view first, from GetTabScanHeight, then lays the panels
        /// out one after another. Each visible panel is placed at the cursor and advances it by its
        /// own height; hidden panels leave it unchanged. Example: top 100, fast-photo 60 and bottom
        /// 80 with no optional program installed gives origins 0, 100 and 160 and a total of 240.
        /// </summary>
        public void RepositionTabScanElements ()
        {
            var cursorPositionY = GetTabScanHeight ();
            CGSize size = new CGSize (viewTabScan.ContentView.DocumentView.Frame.Width, cursorPositionY);
            viewTabScan.ContentView.DocumentView.SetFrameSize (size);
            // The same variable is reused as the stacking cursor, so it must be reset here;
            // otherwise the first panel would start at the total height.
            cursorPositionY = 0;
            TryDrawView (viewTabScanTop, true, ref cursorPositionY);
            // The receipt panel is always hidden and takes no space, whatever is installed.
            TryDrawView (viewTabScanReceiptOrganizer, false, ref cursorPositionY);
            TryDrawView (viewTabScanFastFoto, true, ref cursorPositionY);
            // Each optional panel is shown only when its program is installed, matching the two
            // checks GetTabScanHeight counts.
            TryDrawView (viewTabScanMivolixScan, InstallationUtility.IsProgramInstalled (PushButtonProgram.MivolixScan),
                ref cursorPositionY);
            TryDrawView (viewTabScanDocumentCapture,
                InstallationUtility.IsProgramInstalled (PushButtonProgram.MivolixDocumentCapturePro), ref cursorPositionY);
            TryDrawView (viewTabScanBottom, true, ref cursorPositionY);
        }

        private void OnConfigChanged ()
        {
            // The config event can arrive from any thread. Off the main thread, the method
            // re-posts itself, so the UI updates always run on the main thread. The texts are
            // refreshed too, since the after-scanning label follows the enhancement settings.
            if (NSThread.Current.IsMainThread)
            {
                UpdateButtonsSelectedProgramState ();
                UpdateDropboxView ();
                UpdateLocalization ();
            }
            else BeginInvokeOnMainThread (OnConfigChanged);

        }

        /// <summary>
        /// Sets every fixed text of both tabs from the current language; the tab button titles are
        /// the exception and are built in UpdateTabsState.
        /// </summary>
        void UpdateLocalization ()
        {
            labelScanPhotos.StringValue = LocalizationManager.GetLocalizedString ("scan_photos_and_more");
            labelButtonScan.StringValue = LocalizationManager.GetLocalizedString ("scan");
            labelButtonSettings.StringValue = LocalizationManager.GetLocalizedString ("settings");

            labelScanButton.StringValue = LocalizationManager.GetLocalizedString ("fast_foto_scan_button");
            labelScanButtonHint.StringValue = LocalizationManager.GetLocalizedString ("scan_button_hint");

            var spaceForButtons = " ";
            buttonDocumentScanning.Title =
                spaceForButtons + LocalizationManager.GetLocalizedString ("document_scanning_main");
            labelWithDocumentCapturePro.StringValue =
                LocalizationManager.GetLocalizedString ("with_document_capture_pro_version_one_and_half_mac");
            buttonAdvancedScanning.Title =
                spaceForButtons + LocalizationManager.GetLocalizedString ("advanced_scanning_main");
            labelWithMivolixScan.StringValue =
                LocalizationManager.GetLocalizedString ("with_mivolix_scan_version_one_and_half");
            buttonPhotoScanning.Title = spaceForButtons + LocalizationManager.GetLocalizedString ("photo_scanning");
            labelWithFastFoto.StringValue = LocalizationManager.GetLocalizedString ("with_fast_foto");
            buttonReceiptScanning.Title = spaceForButtons + LocalizationManager.GetLocalizedString ("receipt_scanning");
            labelWithReceiptOrganizer.StringValue = LocalizationManager.GetLocalizedString ("with_receipt_organizer");

            labelAditionalApps.StringValue = LocalizationManager.GetLocalizedString ("additional_apps");
            labelAditionalAppsHint.StringValue = LocalizationManager.GetLocalizedString ("additional_apps_hint");
            
            labelAdditionalDocumentScanning.StringValue =
                LocalizationManager.GetLocalizedString ("document_scanning");
            labelAdditionalWithDocumentCapture.StringValue =
                LocalizationManager.GetLocalizedString ("with_document_capture_pro_mac");
            labelButtonChooseAndDownloadDocCapture.Title =
                LocalizationManager.GetLocalizedString ("choose_and_download");
            labelMakeScannedDocument.StringValue = LocalizationManager.GetLocalizedString ("make_scanned_main");
            labelWithFineReader.StringValue =
                LocalizationManager.GetLocalizedString ("with_abby_fine_reader");
            labelButtonChooseAndDownloadFineReader.Title =
                LocalizationManager.GetLocalizedString ("choose_and_download");

            labelAdditionalReceiptScanning.StringValue =
                LocalizationManager.GetLocalizedString ("receipt_scanning");
            labelAdditionalWithReceiptOrganizer.StringValue =
                LocalizationManager.GetLocalizedString ("with_receipt_organizer");
            buttonGetStarted.Title = LocalizationManager.GetLocalizedString ("fast_foto_get_started");

            labelCloudStorage.StringValue = LocalizationManager.GetLocalizedString ("cloud_storage");
            labelCloudStorageHint.StringValue =
                LocalizationManager.GetLocalizedString ("automatically_upload");
            labelClickToSetupPrograms.StringValue =
                LocalizationManager.GetLocalizedString ("click_now_to_setup");
            labelOtherServicesComingSoon.StringValue =
                LocalizationManager.GetLocalizedString ("other_services_coming_soon");
            // Rebuilt as a new attributed string on each call, with plain gray text and a blue
            // underlined link part, so the split follows the current language's wording.
            labelSeeWebsite.AttributedStringValue = GetTextSeeWebsite (NSColor.DarkGray, NSColor.Blue);
            //Enchancement
            if (ConfigManager.hasEnchancement && !ConfigManager.shouldApplyEnchancementsToOriginal)
            {
                // Same condition as the checkbox branch in UpdateDropboxView: when it holds, this
                // text refers to the extra settings and the two sync checkboxes are shown there.
                labelAfterScanning.StringValue =
                    LocalizationManager.GetLocalizedString ("after_scanning_copy_to_dropbox_additional_settings");
            }
            else
            {
                labelAfterScanning.StringValue =
                    LocalizationManager.GetLocalizedString ("after_scanning_copy_to_dropbox");
            }

            labelWeeSee.StringValue = LocalizationManager.GetLocalizedString ("wee_see_settings_shange");
            labelDropboxSync.StringValue = LocalizationManager.GetLocalizedString ("dropbox_will_sync");
            checkboxEnchanced.Title = LocalizationManager.GetLocalizedString ("enchanced_photo");
            checkboxOriginal.Title =LocalizationManager.GetLocalizedString ("original_photo");
        }

        /// <summary>
        /// Hides or shows one panel and, only when it is shown, places it at x 0 and the current
        /// cursor, then advances the cursor by the panel's height; the ref parameter carries the
        /// running position from one call to the next.
        /// </summary>
        private void TryDrawView (NSView view, bool isViewVisible, ref nfloat cursorPositionY)
        {
            view.Hidden = !isViewVisible;
            if (isViewVisible)
            {
                view.SetFrameOrigin (new CGPoint (0, cursorPositionY));
                cursorPositionY += view.Frame.Height;
            }
        }

        /// <summary>
        /// Predicts the document height before layout: top plus bottom, plus one fast-photo panel
        /// height per visible middle panel. The count starts at 1 for the always-shown fast-photo
        /// panel and adds one per installed optional program, counting each optional panel at the
        /// fast-photo panel's height. Example: top 100, bottom 80, panel 60 and both programs
        /// installed gives 100 + 80 + 3 × 60 = 360.
        /// </summary>
        private nfloat GetTabScanHeight ()
        {
            var height = viewTabScanBottom.Frame.Height + viewTabScanTop.Frame.Height;
            var countProgramInstalled = 1;
            if (InstallationUtility.IsProgramInstalled (PushButtonProgram.MivolixDocumentCapturePro))
                countProgramInstalled++;
            if (InstallationUtility.IsProgramInstalled (PushButtonProgram.MivolixScan))
                countProgramInstalled++;
            height += viewTabScanFastFoto.Frame.Height * countProgramInstalled;

            return height;
        }

        /// <summary>
        /// A System.Timers.Timer with a 1 ms interval fires on a thread-pool thread, so the scroll
        /// happens on a later main-loop turn, after OnShow has returned, not inside it.
        /// </summary>
        private void ScheduleScrollingViewsToTop ()
        {
            var timer = new Timer {Interval = 1};
            timer.Elapsed += OnScrollingDelayElapsed;
            timer.Start ();
        }

        /// <summary>
        /// AutoReset is on by default, so without Stop the timer would fire again every
        /// millisecond; removing the handler as well makes it one-shot. The scroll is posted to the
        /// main thread because this handler runs on a pool thread.
        /// </summary>
        private void OnScrollingDelayElapsed (object sender, ElapsedEventArgs e)
        {
            ((Timer) sender).Stop ();
            ((Timer) sender).Elapsed -= OnScrollingDelayElapsed;
            BeginInvokeOnMainThread (ScrollTabScanToTop);
        }

        /// <summary>
        /// ScrollPoint moves the clip view to the document origin, and ReflectScrolledClipView then
        /// updates the scroll bars to match the new position.
        /// </summary>
        private void ScrollTabScanToTop ()
        {
            viewTabScan.ContentView.ScrollPoint (new CGPoint (0, 0));
            viewTabScan.ReflectScrolledClipView (viewTabScan.ContentView);
        }

        /// <summary>
        /// Sets each of the three program buttons On only when it matches the program bound in
        /// ConfigManager; if the bound program is none of these three, all of them end Off.
        /// </summary>
        private void UpdateButtonsSelectedProgramState ()
        {
            buttonDocumentScanning.State = GetState (ConfigManager.bindedPushButtonProgram ==
                                                     PushButtonProgram.MivolixDocumentCapturePro);
            buttonAdvancedScanning.State =
                GetState (ConfigManager.bindedPushButtonProgram == PushButtonProgram.MivolixScan);
            buttonPhotoScanning.State = GetState (ConfigManager.bindedPushButtonProgram == PushButtonProgram.MivolixFastFoto);
        }

        private NSCellStateValue GetState (bool isChecked)
        {
            return isChecked ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        /// <summary>
        /// Colors the two tab buttons and shows only the selected tab's view. Titles are localized
        /// here with two leading spaces, which is why a language change must also call this method.
        /// </summary>
        private void UpdateTabsState ()
        {
            UpdateButtonTabState (buttonTabScan, selectedTab == WindowMainTab.Scan,
                $"  {LocalizationManager.GetLocalizedString ("scan_photos_and_more")}");
            UpdateButtonTabState (buttonTabCloud, selectedTab == WindowMainTab.Cloud,
                $"  {LocalizationManager.GetLocalizedString ("cloud_storage")}");
            viewTabScan.Hidden = !(selectedTab == WindowMainTab.Scan);
            viewTabCloud.Hidden = !(selectedTab == WindowMainTab.Cloud);
        }

        /// <summary>
        /// A chosen tab gets the focus-indicator background with white text, the other the control
        /// background with black text. The 16-point font falls back to the system label font when
        /// the named font cannot be loaded; every other attribute argument is left empty, so only
        /// font and text color are set.
        /// </summary>
        private void UpdateButtonTabState (NSButton button, bool isChosen, string title)
        {
            button.Cell.BackgroundColor = isChosen ? NSColor.KeyboardFocusIndicator : NSColor.Control;
            var fontColor = isChosen ? NSColor.White : NSColor.Black;
            button.AttributedTitle = new NSAttributedString (title,
                NSFont.FromFontName ("helvetica", 16) ?? NSFont.LabelFontOfSize (16),
                fontColor, null, null, null, null, NSUnderlineStyle.None,
                NSUnderlineStyle.None, null, 0, null, null, false, null, NSLigatureType.Default);
        }

        /// <summary>
        /// Splits the localized sentence around its link so each part can be styled alone. The
        /// please_see text must contain {0}: without it IndexOf returns -1 and Substring throws,
        /// and a stray brace or higher placeholder makes string.Format throw. Example: "Please see
        /// {0} for details" with link "our site" gives index 11, full text length 31 and ranges (0,
        /// 11), (11, 8) and (19, 12). Ranges count UTF-16 units, the same units NSString uses, so
        /// they line up for any text.
        /// </summary>
        private NSAttributedString GetTextSeeWebsite (NSColor colorNormal, NSColor colorHyperlink)
        {
            var textFastFotoHyperlink = LocalizationManager.GetLocalizedString ("please_see_website");
            var textPleaseSee = LocalizationManager.GetLocalizedString ("please_see");
            var indexOfHyperlink = textPleaseSee.IndexOf ("{0}");
            textPleaseSee = string.Format (textPleaseSee, textFastFotoHyperlink);
            var textBeforeHyperlink = textPleaseSee.Substring (0, indexOfHyperlink);
            var textAfterHyperlink = textPleaseSee.Substring (textBeforeHyperlink.Length + textFastFotoHyperlink.Length);
            var fontBeforeHyperlinkTextRange =
                new NSRange (0, textBeforeHyperlink.Length);
            var fontHyperlinkTextRange =
                new NSRange (textBeforeHyperlink.Length, textFastFotoHyperlink.Length);
            var fontAfterHyperlinkTextRange =
                new NSRange (textBeforeHyperlink.Length + textFastFotoHyperlink.Length,
                    textAfterHyperlink.Length);
            var textFullRange = new NSRange (0,
                textPleaseSee.Length);
            var attributeString = new NSMutableAttributedString (textPleaseSee);
            attributeString.AddAttribute (NSStringAttributeKey.ForegroundColor, colorNormal,
                fontBeforeHyperlinkTextRange);
            attributeString.AddAttribute (NSStringAttributeKey.ForegroundColor, colorHyperlink,
                fontHyperlinkTextRange);
            // Underline style 1 is a single line; only the link range gets it.
            attributeString.AddAttribute (NSStringAttributeKey.UnderlineStyle, NSNumber.FromInt32 (1),
                fontHyperlinkTextRange);
            attributeString.AddAttribute (NSStringAttributeKey.ForegroundColor, colorNormal,
                fontAfterHyperlinkTextRange);
            // One font over the whole text, with the same label-font fallback as the tab buttons
            // if the named font is missing.
            attributeString.AddAttribute (NSStringAttributeKey.Font,
                NSFont.FromFontName ("Times New Roman", 16) ?? NSFont.LabelFontOfSize (16),
                textFullRange);

            return attributeString;
        }

        // Сlick on "Scan" tab
        [Action ("OnClickTabScan:")]
        void OnClickTabScan (NSObject sender)
        {
            // The property setter redraws the tabs, so nothing else is needed here.
            selectedTab = WindowMainTab.Scan;
        }

        // Сlick on "Clound" tab
        [Action ("OnClickTabCloud:")]
        void OnClickTabCloud (NSObject sender)
        {
            // Switching to the cloud tab also refreshes the Dropbox view, so its state is
            // rechecked each time the tab is opened.
            selectedTab = WindowMainTab.Cloud;
            UpdateDropboxView ();
        }

        [Action ("OnClickScan:")]
        void OnClickScan (NSObject sender)
        {
            // A new detector is built for each click with the configured detection interval;
            // scanning starts only when a device is reported, otherwise a localized error dialog
            // opens and nothing else changes.
            var detector = new ScannerDetectorMac (ConfigConstant.delayDeviceDetectionInterval);
            if (detector.IsDeviceConnected ())
            {
                LaunchUtility.StartScan ();
            }
            else
            {
                ErrorMessageDialog.Show (LocalizationManager.GetLocalizedString ("cannot_comunicate_with_scanner"));
            }
        }

        [Action ("OnClickSettings:")]
        void OnClickSettings (NSObject sender)
        {
            UiManager.instance.ShowWindow ("window_settings");
        }


        [Action ("OnClickAdvancedScanning:")]
        void OnClickAdvancedScanning (NSObject sender)
        {
            // Writes the binding to ConfigManager first and then redraws the three buttons from
            // it, so the button states come from the stored value, not from the click; the two
            // handlers below follow the same pattern.
            ConfigManager.bindedPushButtonProgram = PushButtonProgram.MivolixScan;
            UpdateButtonsSelectedProgramState ();
        }

        [Action ("OnClickDocumentScanning:")]
        void OnClickDocumentScanning (NSObject sender)
        {
            ConfigManager.bindedPushButtonProgram = PushButtonProgram.MivolixDocumentCapturePro;
            UpdateButtonsSelectedProgramState ();
        }

        [Action ("OnClickPhotoScanning:")]
        void OnClickPhotoScanning (NSObject sender)
        {
            ConfigManager.bindedPushButtonProgram = PushButtonProgram.MivolixFastFoto;
            UpdateButtonsSelectedProgramState ();
        }

        [Action ("OnClickReceiptScanning:")]
        void OnClickReceiptScanning (NSObject sender)
        {
        }

        [Action ("OnClickChooseAndDownload:")]
        void OnClickChooseAndDownload (NSObject sender)
        {
            // If the helper application is found, it is launched with open -b; otherwise the
            // download window opens instead. Process.Start returns without waiting for the
            // launched application.
            if (_installationChecker.CheckIsProgramInstalled (_bundleIdSoftwareUpdater, _pathToSoftwareUpdater))
            {
                Process.Start (new ProcessStartInfo ("open", $"-b {_bundleIdSoftwareUpdater}"));
            }
            else
            {
                UiManager.instance.ShowWindow ("window_download_software_updater");
            }
        }

        [Action ("OnClickGetStartedReceiptOrganizer:")]
        void OnClickGetStartedReceiptOrganizer (NSObject sender)
        {
            // Passing an address to open hands it to the default browser; the started process is
            // not awaited.
            Process.Start ("open", "https://receipts.example/#/");
        }

        [Action ("OnClickHyperlinkFFWebsite:")]
        void OnClickHyperlinkFFWebsite (NSObject sender)
        {
            // Opened the same way as the receipt link above.
            Process.Start ("open", "http://photos.example/getstarted");
        }

        [Action ("OnClickDropbox:")]
        void OnClickDropbox (NSObject sender)
        {
            // Configuration starts only when Dropbox is not yet set up; a click while it is set up
            // does nothing. The setup button is hidden while the configurator runs, and
            // OnDropboxConfigurate is subscribed before StartConfigurate so a completion raised
            // during that call is still received.
            if (!ConfigManager.isDropboxConfigured)
            {
                buttonSetupDropbox.Hidden = true;
                DropboxManager.dropboxConfigurator.eventDropboxConfigurate += OnDropboxConfigurate;
                DropboxManager.dropboxConfigurator.StartConfigurate ();
            }
        }

        [Action ("OnClickDropboxEnableDisable:")]
        void OnClickDropboxEnableDisable (NSObject sender)
        {
            // Marks Dropbox as not configured and shows the setup button again; UpdateDropboxView
            // then rechecks the state through DropboxManager before redrawing, so the final view
            // follows whatever that check leaves in ConfigManager.
            ConfigManager.isDropboxConfigured = false;
            buttonSetupDropbox.Hidden = false;
            UpdateDropboxView ();
        }

        [Action ("OnEnchancedClick:")]
        void OnEnchancedClick (NSObject sender)
        {
            // Only the On state stores true; Off and Mixed both store false. The original-photo
            // checkbox below follows the same rule.
            ConfigManager.shouldDropboxSynchronizeEnchancement =
                checkboxEnchanced.State == NSCellStateValue.On ? true : false;
        }

        [Action ("OnOriginalClick:")]
        void OnOriginalClick (NSObject sender)
        {
            ConfigManager.shouldDropboxSynchronizeOriginal =
                checkboxOriginal.State == NSCellStateValue.On ? true : false;
        }

        [Action ("OnClickHelp:")]
        void OnClickHelp (NSObject sender)
        {
            // The help address comes from ConfigConstant and is opened like the other links.
            Process.Start ("open", ConfigConstant.urlHelp);
        }

        private void OnDropboxConfigurate ()
        {
            // Removing the handler first makes each subscription from OnClickDropbox fire once; a
            // later setup click subscribes again.
            DropboxManager.dropboxConfigurator.eventDropboxConfigurate -= OnDropboxConfigurate;
            UpdateDropboxView ();
        }

        /// <summary>
        /// CheckDropboxState runs before isDropboxConfigured is read, so the status label and the
        /// panels below reflect the current state.
        /// </summary>
        private void UpdateDropboxView ()
        {
            // The setup button's state is reset to On on every refresh, before the configured flag
            // is read.
            buttonSetupDropbox.State = NSCellStateValue.On;
            DropboxManager.CheckDropboxState (); 
            labelDropboxStatus.StringValue = ConfigManager.isDropboxConfigured
                ? LocalizationManager.GetLocalizedString ("service_is_setup")
                : LocalizationManager.GetLocalizedString ("click_now_to_setup");
            // The setup button and the status text both follow the configured flag read just after
            // CheckDropboxState, so they agree after each call.
            buttonSetupDropbox.Hidden = ConfigManager.isDropboxConfigured;
            buttonDropboxEnableDisable.Title = LocalizationManager.GetLocalizedString ("disable");
            if (ConfigManager.isDropboxConfigured)
            {
                borderDropbox.Hidden = true;
                dropboxView.Hidden = false;
                grayBox.Hidden = false;
                viewDropboxSettings.Hidden = false;
                // Shows both checkboxes, loaded from the stored sync flags, and the extra label,
                // under the same condition UpdateLocalization uses for the after-scanning text.
                if (ConfigManager.hasEnchancement && !ConfigManager.shouldApplyEnchancementsToOriginal)
                {
                    checkboxEnchanced.Hidden = false;
                    checkboxOriginal.Hidden = false;
                    checkboxEnchanced.State = ConfigManager.shouldDropboxSynchronizeEnchancement ? NSCellStateValue.On : NSCellStateValue.Off;
                    checkboxOriginal.State = ConfigManager.shouldDropboxSynchronizeOriginal ? NSCellStateValue.On : NSCellStateValue.Off;
                    labelWeeSee.Hidden = false; 
                    // Checkbox layout: the gray box spans y 0 to 301 (0 + 301) and the sync label
                    // sits at y 8, leaving room for the checkboxes.
                    labelDropboxSync.SetFrameOrigin (new CGPoint (24, 8));
                    grayBox.SetFrameOrigin (new CGPoint (20, 0));
                    grayBox.SetFrameSize (new CGSize (480, 301));
                } 
                else
                {
                    checkboxEnchanced.Hidden = true;
                    checkboxOriginal.Hidden = true;
                    labelWeeSee.Hidden = true; 
                    // Without checkboxes the gray box spans y 135 to 301 (135 + 166), so its edge
                    // at 301 stays where the other layout has it and the box shrinks by 135
                    // points; the sync label moves up by 116 points.
                    labelDropboxSync.SetFrameOrigin (new CGPoint (24, 124));
                    grayBox.SetFrameOrigin (new CGPoint (20, 135));
                    grayBox.SetFrameSize (new CGSize (480, 166));
                }
            }
            else
            {
                // When not configured, only the setup border shows and the whole settings view is
                // hidden; the checkboxes and gray box keep whatever layout they last had.
                borderDropbox.Hidden = false; 
                dropboxView.Hidden = true;
            }
        }

        /// <summary>
        /// Outlets are connected by the runtime from the interface file by property name, so
        /// renaming one breaks its binding; all are null until the nib has loaded.
        /// </summary>
        [Outlet]
        NSBox borderDropbox { get; set; }

        [Outlet]
        NSButton buttonAdvancedScanning { get; set; }

        [Outlet]
        NSButton buttonDocumentScanning { get; set; }

        [Outlet]
        NSButton buttonDropboxEnableDisable { get; set; }

        [Outlet]
        NSButton buttonGetStarted { get; set; }

        [Outlet]
        NSButton buttonPhotoScanning { get; set; }

        [Outlet]
        NSButton buttonReceiptScanning { get; set; }

        [Outlet]
        NSButton buttonSetupDropbox { get; set; }

        [Outlet]
        NSButton buttonTabCloud { get; set; }

        [Outlet]
        NSButton buttonTabScan { get; set; }

        [Outlet]
        NSButton checkboxEnchanced { get; set; }

        [Outlet]
        NSButton checkboxOriginal { get; set; }

        [Outlet]
        NSView dropboxView { get; set; }

        /// <summary>
        /// Moved and resized by UpdateDropboxView depending on whether the sync checkboxes are
        /// shown.
        /// </summary>
        [Outlet]
        NSBox grayBox { get; set; }

        [Outlet]
        NSTextField labelAdditionalDocumentScanning { get; set; }

        [Outlet]
        NSTextField labelAdditionalReceiptScanning { get; set; }

        [Outlet]
        NSTextField labelAdditionalWithDocumentCapture { get; set; }

        [Outlet]
        NSTextField labelAdditionalWithReceiptOrganizer { get; set; }

        [Outlet]
        NSTextField labelAditionalApps { get; set; }

        [Outlet]
        NSTextField labelAditionalAppsHint { get; set; }

        [Outlet]
        NSTextField labelAfterScanning { get; set; }

        [Outlet]
        NSButton labelButtonChooseAndDownloadDocCapture { get; set; }

        [Outlet]
        NSButton labelButtonChooseAndDownloadFineReader { get; set; }

        [Outlet]
        NSTextField labelButtonScan { get; set; }

        [Outlet]
        NSTextField labelButtonSettings { get; set; }

        [Outlet]
        NSTextField labelClickToSetupPrograms { get; set; }

        [Outlet]
        NSTextField labelCloudStorage { get; set; }

        [Outlet]
        NSTextField labelCloudStorageHint { get; set; }

        [Outlet]
        NSTextField labelDropboxStatus { get; set; }

        [Outlet]
        NSTextField labelDropboxSync { get; set; }

        [Outlet]
        NSTextField labelMakeScannedDocument { get; set; }

        [Outlet]
        NSTextField labelOtherServicesComingSoon { get; set; }

        [Outlet]
        NSTextField labelScanButton { get; set; }

        [Outlet]
        NSTextField labelScanButtonHint { get; set; }

        [Outlet]
        NSTextField labelScanPhotos { get; set; }

        [Outlet]
        NSTextField labelSeeWebsite { get; set; }

        [Outlet]
        NSTextField labelWeeSee { get; set; }

        [Outlet]
        NSTextField labelWithDocumentCapturePro { get; set; }

        [Outlet]
        NSTextField labelWithMivolixScan { get; set; }

        [Outlet]
        NSTextField labelWithFastFoto { get; set; }

        [Outlet]
        NSTextField labelWithFineReader { get; set; }

        [Outlet]
        NSTextField labelWithReceiptOrganizer { get; set; }

        [Outlet]
        NSView viewAbbyyFineReader { get; set; }

        [Outlet]
        NSView viewDocumentCapturePro { get; set; }

        [Outlet]
        NSView viewDropboxSettings { get; set; }

        [Outlet]
        NSView viewTabCloud { get; set; }

        /// <summary>
        /// Its ContentView is the clip view that ScrollTabScanToTop moves, and its DocumentView
        /// holds the scan panels stacked and sized by RepositionTabScanElements.
        /// </summary>
        [Outlet]
        NSScrollView viewTabScan { get; set; }

        [Outlet]
        NSView viewTabScanBottom { get; set; }

        [Outlet]
        NSView viewTabScanDocumentCapture { get; set; }

        [Outlet]
        NSView viewTabScanMivolixScan { get; set; }

        /// <summary>
        /// Its height also serves as the per-panel height in GetTabScanHeight.
        /// </summary>
        [Outlet]
        NSView viewTabScanFastFoto { get; set; }

        [Outlet]
        NSView viewTabScanReceiptOrganizer { get; set; }

        [Outlet]
        NSView viewTabScanTop { get; set; }

        [Outlet]
        NSBox whiteBox { get; set; }

        /// <summary>
        /// Disposes each outlet's managed wrapper and sets the property to null; the null check on
        /// each lets it run again without touching disposed objects. After it, any method that
        /// reads an outlet, such as OnShow, would throw a NullReferenceException.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (borderDropbox != null) {
                borderDropbox.Dispose ();
                borderDropbox = null;
            }

            if (buttonAdvancedScanning != null) {
                buttonAdvancedScanning.Dispose ();
                buttonAdvancedScanning = null;
            }

            if (buttonDocumentScanning != null) {
                buttonDocumentScanning.Dispose ();
                buttonDocumentScanning = null;
            }

            if (buttonDropboxEnableDisable != null) {
                buttonDropboxEnableDisable.Dispose ();
                buttonDropboxEnableDisable = null;
            }

            if (buttonGetStarted != null) {
                buttonGetStarted.Dispose ();
                buttonGetStarted = null;
            }

            if (buttonPhotoScanning != null) {
                buttonPhotoScanning.Dispose ();
                buttonPhotoScanning = null;
            }

            if (buttonReceiptScanning != null) {
                buttonReceiptScanning.Dispose ();
                buttonReceiptScanning = null;
            }

            if (buttonSetupDropbox != null) {
                buttonSetupDropbox.Dispose ();
                buttonSetupDropbox = null;
            }

            if (buttonTabCloud != null) {
                buttonTabCloud.Dispose ();
                buttonTabCloud = null;
            }

            if (buttonTabScan != null) {
                buttonTabScan.Dispose ();
                buttonTabScan = null;
            }

            if (checkboxEnchanced != null) {
                checkboxEnchanced.Dispose ();
                checkboxEnchanced = null;
            }

            if (checkboxOriginal != null) {
                checkboxOriginal.Dispose ();
                checkboxOriginal = null;
            }

            if (dropboxView != null) {
                dropboxView.Dispose ();
                dropboxView = null;
            }

            if (grayBox != null) {
                grayBox.Dispose ();
                grayBox = null;
            }

            if (labelAdditionalDocumentScanning != null) {
                labelAdditionalDocumentScanning.Dispose ();
                labelAdditionalDocumentScanning = null;
            }

            if (labelAdditionalReceiptScanning != null) {
                labelAdditionalReceiptScanning.Dispose ();
                labelAdditionalReceiptScanning = null;
            }

            if (labelAdditionalWithDocumentCapture != null) {
                labelAdditionalWithDocumentCapture.Dispose ();
                labelAdditionalWithDocumentCapture = null;
            }

            if (labelAdditionalWithReceiptOrganizer != null) {
                labelAdditionalWithReceiptOrganizer.Dispose ();
                labelAdditionalWithReceiptOrganizer = null;
            }

            if (labelAditionalApps != null) {
                labelAditionalApps.Dispose ();
                labelAditionalApps = null;
            }

            if (labelAditionalAppsHint != null) {
                labelAditionalAppsHint.Dispose ();
                labelAditionalAppsHint = null;
            }

            if (labelAfterScanning != null) {
                labelAfterScanning.Dispose ();
                labelAfterScanning = null;
            }

            if (labelButtonChooseAndDownloadDocCapture != null) {
                labelButtonChooseAndDownloadDocCapture.Dispose ();
                labelButtonChooseAndDownloadDocCapture = null;
            }

            if (labelButtonChooseAndDownloadFineReader != null) {
                labelButtonChooseAndDownloadFineReader.Dispose ();
                labelButtonChooseAndDownloadFineReader = null;
            }

            if (labelButtonScan != null) {
                labelButtonScan.Dispose ();
                labelButtonScan = null;
            }

            if (labelButtonSettings != null) {
                labelButtonSettings.Dispose ();
                labelButtonSettings = null;
            }

            if (labelClickToSetupPrograms != null) {
                labelClickToSetupPrograms.Dispose ();
                labelClickToSetupPrograms = null;
            }

            if (labelCloudStorage != null) {
                labelCloudStorage.Dispose ();
                labelCloudStorage = null;
            }

            if (labelCloudStorageHint != null) {
                labelCloudStorageHint.Dispose ();
                labelCloudStorageHint = null;
            }

            if (labelDropboxStatus != null) {
                labelDropboxStatus.Dispose ();
                labelDropboxStatus = null;
            }

            if (labelDropboxSync != null) {
                labelDropboxSync.Dispose ();
                labelDropboxSync = null;
            }

            if (labelMakeScannedDocument != null) {
                labelMakeScannedDocument.Dispose ();
                labelMakeScannedDocument = null;
            }

            if (labelOtherServicesComingSoon != null) {
                labelOtherServicesComingSoon.Dispose ();
                labelOtherServicesComingSoon = null;
            }

            if (labelScanButton != null) {
                labelScanButton.Dispose ();
                labelScanButton = null;
            }

            if (labelScanButtonHint != null) {
                labelScanButtonHint.Dispose ();
                labelScanButtonHint = null;
            }

            if (labelScanPhotos != null) {
                labelScanPhotos.Dispose ();
                labelScanPhotos = null;
            }

            if (labelSeeWebsite != null) {
                labelSeeWebsite.Dispose ();
                labelSeeWebsite = null;
            }

            if (labelWeeSee != null) {
                labelWeeSee.Dispose ();
                labelWeeSee = null;
            }

            if (labelWithDocumentCapturePro != null) {
                labelWithDocumentCapturePro.Dispose ();
                labelWithDocumentCapturePro = null;
            }

            if (labelWithMivolixScan != null) {
                labelWithMivolixScan.Dispose ();
                labelWithMivolixScan = null;
            }

            if (labelWithFastFoto != null) {
                labelWithFastFoto.Dispose ();
                labelWithFastFoto = null;
            }

            if (labelWithFineReader != null) {
                labelWithFineReader.Dispose ();
                labelWithFineReader = null;
            }

            if (labelWithReceiptOrganizer != null) {
                labelWithReceiptOrganizer.Dispose ();
                labelWithReceiptOrganizer = null;
            }

            if (viewAbbyyFineReader != null) {
                viewAbbyyFineReader.Dispose ();
                viewAbbyyFineReader = null;
            }

            if (viewDocumentCapturePro != null) {
                viewDocumentCapturePro.Dispose ();
                viewDocumentCapturePro = null;
            }

            if (viewDropboxSettings != null) {
                viewDropboxSettings.Dispose ();
                viewDropboxSettings = null;
            }

            if (viewTabCloud != null) {
                viewTabCloud.Dispose ();
                viewTabCloud = null;
            }

            if (viewTabScan != null) {
                viewTabScan.Dispose ();
                viewTabScan = null;
            }

            if (viewTabScanBottom != null) {
                viewTabScanBottom.Dispose ();
                viewTabScanBottom = null;
            }

            if (viewTabScanDocumentCapture != null) {
                viewTabScanDocumentCapture.Dispose ();
                viewTabScanDocumentCapture = null;
            }

            if (viewTabScanMivolixScan != null) {
                viewTabScanMivolixScan.Dispose ();
                viewTabScanMivolixScan = null;
            }

            if (viewTabScanFastFoto != null) {
                viewTabScanFastFoto.Dispose ();
                viewTabScanFastFoto = null;
            }

            if (viewTabScanReceiptOrganizer != null) {
                viewTabScanReceiptOrganizer.Dispose ();
                viewTabScanReceiptOrganizer = null;
            }

            if (viewTabScanTop != null) {
                viewTabScanTop.Dispose ();
                viewTabScanTop = null;
            }

            // The entries follow the same order as the outlet declarations above, so a new outlet
            // is easiest to add in matching places in both lists.
            if (whiteBox != null) {
                whiteBox.Dispose ();
                whiteBox = null;
            }
        }
    }
}
