/*
 * Drives the Google Drive upload panel in one of two modes, which OnShow chooses. One mode asks
 * whether to upload the photos already in the photo folder. The other shows the progress of an
 * upload without asking. Each mode subscribes its own GoogleDriveUtility events, counts uploaded
 * photos in _uploadedPhotosCount and redraws a "done/total" label and progress bar through
 * UpdateViewProgress. Completion or cancellation handlers then detach themselves and either hide
 * the "window_google_drive" window or switch it to a done view. OnShow must run before any button
 * handler, because it sets the mode that OnClickCancel and UpdateViewProgress read.
 */
using Foundation;
using System;
using AppKit;
using FastFotoCore;
using Config = FastFotoCore.Config;
using Localization = FastFotoCore.Localization;
using Ui = FastFotoCore.Ui;
using Utils = FastFotoCore.Utils;

namespace FastFotoMac
{
    [Register("ViewGoogleDriveUploadOldPhotos")]
    public class ViewGoogleDriveUploadOldPhotos : NSView
    {
        /// <summary>
        /// Mode flag set by OnShow. True means the existing-photos flow: question first, the
        /// existing-photo events and totalExistingPhotosCount. False means the direct upload flow,
        /// with its own events and total.
        /// </summary>
        private bool _shouldUploadPreviouslyScannedPhotos;
        /// <summary>
        /// Photos reported as uploaded in the current run. It is reset to 0 when a run's progress
        /// view appears and is incremented only inside main-thread callbacks.
        /// </summary>
        private int _uploadedPhotosCount = 0;

        public ViewGoogleDriveUploadOldPhotos(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewGoogleDriveUploadOldPhotos(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // A view has a layer only when it is layer-backed, so WantsLayer must be set before
            // Layer is used for the white background.
            WantsLayer = true;
            Layer.BackgroundColor = NSColor.White.CGColor;
        }

        public void OnShow(bool shouldUploadPreviouslyScannedPhotos)
        {
            // Refreshes every text on each show, which also restores the Cancel title that
            // OnClickCancel replaced with the cancelling text.
            UpdateLocalization();
            _shouldUploadPreviouslyScannedPhotos = shouldUploadPreviouslyScannedPhotos;

            if (shouldUploadPreviouslyScannedPhotos)
            {
                // Question mode shows only the question pane and subscribes no events yet;
                // OnClickYes attaches them once the user agrees.
                viewProgress.Hidden = true;
                viewQuestion.Hidden = false;
                buttonCancel.Enabled = true;
                Window.Title = Localization.StringExtentions.ToLocalize("label_question_title_drive");
                labelPhotoFolders.StringValue = Config.ConfigManager.rootPathToSavePhoto;
            }
            else
            {
                // Direct mode skips the question: the handlers are attached here and the progress
                // pane appears at once, starting from 0/total.
                GoogleDriveUtility.eventOnPhotoUploaded += OnPhotoUploaded;
                GoogleDriveUtility.eventOnPhotoUploadingCompleted += OnUploadingPhotosCompleted;
                viewProgress.Hidden = false;
                viewQuestion.Hidden = true;
                buttonCancel.Enabled = true;
                Window.Title = Localization.StringExtentions.ToLocalize("label_uploading_title");
                _uploadedPhotosCount = 0;
                UpdateViewProgress();
            }
        }

        [Export("OnClickYes:")]
        void OnClickYes(Foundation.NSObject sender)
        {
            // Handlers are attached before the run starts, so no early progress or completion
            // event is missed.
            GoogleDriveUtility.eventOnExistingPhotoUploaded += OnExistingPhotoUploaded;
            GoogleDriveUtility.eventOnExistingPhotoUploadingCompleted += OnUploadingExistingPhotosCompleted;
            GoogleDriveUtility.RunUploadingExistingPhotos();

            viewProgress.Hidden = false;
            viewQuestion.Hidden = true;
            Window.Title = Localization.StringExtentions.ToLocalize("label_uploading_title");
            // Resetting here gives a run started from the question pane a fresh 0/total display.
            _uploadedPhotosCount = 0;
            UpdateViewProgress();

        }

        [Export("OnClickNo:")]
        void OnClickNo(Foundation.NSObject sender)
        {
            // Declining only hides the window; question mode subscribes no upload events, so there
            // is nothing to detach.
            Ui.UiManager.instance.HideWindow("window_google_drive");
        }

        [Export("OnClickCancel:")]
        void OnClickCancel(Foundation.NSObject sender)
        {
            // The canceled handler is attached before cancelling, so its event cannot be missed.
            // The completed handler is detached, so the cancel path rather than the completion
            // path closes the window.
            if (_shouldUploadPreviouslyScannedPhotos)
            {
                GoogleDriveUtility.eventOnUploadingExistingPhotosCanceled += OnUploadingExistingPhotosCanceled;
                GoogleDriveUtility.eventOnExistingPhotoUploadingCompleted -= OnUploadingExistingPhotosCompleted;
                GoogleDriveUtility.CancelUploadingExistingPhotos();
            } 
            else
            {
                GoogleDriveUtility.eventOnUploadingPhotosCanceled += OnUploadingPhotosCanceled;
                GoogleDriveUtility.eventOnPhotoUploadingCompleted -= OnUploadingPhotosCompleted;
                GoogleDriveUtility.CancelUploadingPhotos();
            }

            // Cancel stays disabled and shows the cancelling text until the canceled handler
            // closes the window, so it cannot be clicked again meanwhile.
            buttonCancel.Enabled = false;
            buttonCancel.Title = Localization.StringExtentions.ToLocalize("cancelling");
        }

        /// <summary>
        /// Ends the existing-photos flow after cancellation. It detaches its own handler and the
        /// per-photo handler, closes the window and reports the count reached so far. The flag is
        /// true only when at least one photo was uploaded.
        /// </summary>
        private void OnUploadingExistingPhotosCanceled()
        {
            GoogleDriveUtility.eventOnUploadingExistingPhotosCanceled -= OnUploadingExistingPhotosCanceled;
            GoogleDriveUtility.eventOnExistingPhotoUploaded -= OnExistingPhotoUploaded;
            Ui.UiManager.instance.HideWindow("window_google_drive");
            GoogleDriveUtility.ShowNotificationIfNeeded(_uploadedPhotosCount > 0, _uploadedPhotosCount);
        }

        /// <summary>
        /// Ends the direct flow after cancellation; unlike the existing-photos path, it shows no
        /// notification.
        /// </summary>
        private void OnUploadingPhotosCanceled()
        {
            GoogleDriveUtility.eventOnUploadingPhotosCanceled -= OnUploadingPhotosCanceled;
            GoogleDriveUtility.eventOnPhotoUploaded -= OnPhotoUploaded;
            Ui.UiManager.instance.HideWindow("window_google_drive");
        }

        private void OnExistingPhotoUploaded()
        {
            // The increment and redraw are posted to the main thread, where AppKit controls are
            // updated, so count changes are serialised with the other UI work.
            BeginInvokeOnMainThread(() =>
            {
                _uploadedPhotosCount++;
                UpdateViewProgress();
            });
        }

        private void OnPhotoUploaded()
        {
            // Same main-thread counting as OnExistingPhotoUploaded, for the direct upload flow.
            BeginInvokeOnMainThread(() =>
            {
                _uploadedPhotosCount++;
                UpdateViewProgress();
            });
        }

        private void OnUploadingExistingPhotosCompleted()
        {
            // Both handlers are detached so that a later run, which subscribes again, does not
            // hold two subscriptions and count each photo twice.
            GoogleDriveUtility.eventOnExistingPhotoUploadingCompleted -= OnUploadingExistingPhotosCompleted;
            GoogleDriveUtility.eventOnExistingPhotoUploaded -= OnExistingPhotoUploaded;

            Ui.UiManager.instance.HideWindow("window_google_drive");
            // Queued behind the count updates, so the notification counts the last photo too.
            BeginInvokeOnMainThread(() => GoogleDriveUtility.ShowNotificationIfNeeded(_uploadedPhotosCount > 0, _uploadedPhotosCount));
        }


        private void OnUploadingPhotosCompleted()
        {
            // Detaching here mirrors the subscriptions made in OnShow, so the next direct-mode
            // show adds exactly one handler of each.
            GoogleDriveUtility.eventOnPhotoUploaded -= OnPhotoUploaded;
            GoogleDriveUtility.eventOnPhotoUploadingCompleted -= OnUploadingPhotosCompleted;

            // Shows the done view inside the Google Drive window; its OK hides the window.
            Ui.UiManager.instance.ShowView("cloud_service_sync_done", "window_google_drive", "google_drive");
        }

        /// <summary>
        /// Builds the label as count, then "/" and total. For 3 of 12 the text is "3/12": range1
        /// (0,1) colours "3" blue, range2 (1,3) colours "/12" black, and range3 (0,4) centres the
        /// whole string and sets its font.
        /// </summary>
        private void UpdateViewProgress()
        {
            NSRange range1;
            NSRange range2;
            NSRange range3;
            String partOfStringWithCurrentPhotosCount = _uploadedPhotosCount.ToString();
            String partOfStringWithTotalPhotosCount = "";
            if (_shouldUploadPreviouslyScannedPhotos)
            {
                partOfStringWithTotalPhotosCount = "/" + GoogleDriveUtility.totalExistingPhotosCount.ToString();
            }
            else
            {
                partOfStringWithTotalPhotosCount = "/" + GoogleDriveUtility.totalUploadingPhotosCount.ToString();
            }

            range1 = new NSRange(0, partOfStringWithCurrentPhotosCount.Length);
            range2 = new NSRange(partOfStringWithCurrentPhotosCount.Length, partOfStringWithTotalPhotosCount.Length);
            range3 = new NSRange(0, partOfStringWithCurrentPhotosCount.Length + partOfStringWithTotalPhotosCount.Length);

            NSMutableAttributedString attrString;
            NSMutableParagraphStyle paragraphStyle;
            attrString = new NSMutableAttributedString(partOfStringWithCurrentPhotosCount + partOfStringWithTotalPhotosCount);
            paragraphStyle = new NSMutableParagraphStyle();
            paragraphStyle.Alignment = NSTextAlignment.Center;
            attrString.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.Blue, range1);
            attrString.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.Black, range2);
            attrString.AddAttribute(NSStringAttributeKey.ParagraphStyle, paragraphStyle, range3);
            // Falls back to the system label font when Helvetica cannot be loaded and FromFontName
            // gives null.
            attrString.AddAttribute(NSStringAttributeKey.Font, NSFont.FromFontName("helvetica", 13) ?? NSFont.LabelFontOfSize(13), range3);
            labelProgress.AttributedStringValue = attrString;
            labelProgress.Alignment = NSTextAlignment.Center;

            // The percentage is computed in integer arithmetic before it becomes a double, so it
            // is truncated: 1 of 3 gives 100 / 3 = 33, not 33.33.
            if (_shouldUploadPreviouslyScannedPhotos)
            {
                progressBar.DoubleValue = _uploadedPhotosCount * 100 / GoogleDriveUtility.totalExistingPhotosCount;
            }
            else
            {
                progressBar.DoubleValue = _uploadedPhotosCount * 100 / GoogleDriveUtility.totalUploadingPhotosCount;
            }
        }

        private void UpdateLocalization()
        {
            // The number of images in the root photo folder is counted afresh on each show and
            // formatted into the localized notice.
            labelNoticed.StringValue = String.Format(Localization.StringExtentions.ToLocalize("label_contains_foto_count"), Utils.FileUtility.GetImagesCountInFolder(Config.ConfigManager.rootPathToSavePhoto));
            labelWouldYouLike.StringValue = Localization.StringExtentions.ToLocalize("label_would_you_like_upload_drive");
            labelCopying.StringValue = Localization.StringExtentions.ToLocalize("label_uploading_please_wait");
            buttonYes.Title = Localization.StringExtentions.ToLocalize("button_yes");
            buttonNo.Title = Localization.StringExtentions.ToLocalize("button_cancel");
            buttonCancel.Title = Localization.StringExtentions.ToLocalize("button_cancel");
        }

        [Outlet]
        AppKit.NSButton buttonCancel { get; set; }

        [Outlet]
        AppKit.NSButton buttonNo { get; set; }

        [Outlet]
        AppKit.NSButton buttonYes { get; set; }

        [Outlet]
        AppKit.NSTextField labelContainsPhoto { get; set; }

        [Outlet]
        AppKit.NSTextField labelCopying { get; set; }

        [Outlet]
        AppKit.NSTextField labelNoticed { get; set; }

        [Outlet]
        AppKit.NSTextField labelPhotoFolders { get; set; }

        [Outlet]
        AppKit.NSTextField labelProgress { get; set; }

        [Outlet]
        AppKit.NSTextField labelWouldYouLike { get; set; }

        [Outlet]
        AppKit.NSProgressIndicator progressBar { get; set; }

        [Outlet]
        AppKit.NSView viewProgress { get; set; }

        [Outlet]
        AppKit.NSView viewQuestion { get; set; }

        /// <summary>
        /// Disposes each outlet's managed wrapper and clears the property; the null checks skip
        /// outlets that were never connected.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (viewProgress != null)
            {
                viewProgress.Dispose();
                viewProgress = null;
            }

            if (viewQuestion != null)
            {
                viewQuestion.Dispose();
                viewQuestion = null;
            }

            if (labelProgress != null)
            {
                labelProgress.Dispose();
                labelProgress = null;
            }

            if (progressBar != null)
            {
                progressBar.Dispose();
                progressBar = null;
            }

            if (labelNoticed != null)
            {
                labelNoticed.Dispose();
                labelNoticed = null;
            }

            if (labelContainsPhoto != null)
            {
                labelContainsPhoto.Dispose();
                labelContainsPhoto = null;
            }

            if (labelWouldYouLike != null)
            {
                labelWouldYouLike.Dispose();
                labelWouldYouLike = null;
            }

            if (labelCopying != null)
            {
                labelCopying.Dispose();
                labelCopying = null;
            }

            if (buttonYes != null)
            {
                buttonYes.Dispose();
                buttonYes = null;
            }

            if (buttonNo != null)
            {
                buttonNo.Dispose();
                buttonNo = null;
            }

            if (buttonCancel != null)
            {
                buttonCancel.Dispose();
                buttonCancel = null;
            }

            if (labelPhotoFolders != null)
            {
                labelPhotoFolders.Dispose();
                labelPhotoFolders = null;
            }
        }
    }
}
