using System;
using Foundation;
using AppKit;
using FastFotoCore.Config;
using FastFotoCore.Dropbox;
using FastFotoCore.Localization;
using FastFotoCore.Ui;

namespace FastFotoMac
{
    /// <summary>
    /// View for copying photos into the Dropbox folder, with two panes: a question asking whether
    /// to copy the photos already scanned, and a progress pane with a counter, a bar and a cancel
    /// button. DropboxManager's copying events drive the progress pane.
    /// </summary>
    [Register("ViewDropboxCopyFoto")]
    public class ViewDropboxCopyFoto : NSView
    {
        /// <summary>
        /// True when shown at the end of the Dropbox setup, which is then reported complete once
        /// the copying ends or is declined.
        /// </summary>
        private bool _isConfigurator;
        private bool _isCancelled;
        private int _copiedPhotosCount;

        public ViewDropboxCopyFoto(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewDropboxCopyFoto(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
            // empty
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            WantsLayer = true;
            Layer.BackgroundColor = NSColor.White.CGColor;
        }

        /// <summary>
        /// Shows the question pane for the photos already scanned; otherwise the copying has
        /// already been started and the progress pane follows it.
        /// </summary>
        public void OnShow(bool shouldCopyPreviouslyScannedPhotos)
        {
            UpdateLocalization();
            _isConfigurator = shouldCopyPreviouslyScannedPhotos;

            if (shouldCopyPreviouslyScannedPhotos)
            {
                viewProgress.Hidden = true;
                viewQuestion.Hidden = false;
                Window.Title = "label_question_title".ToLocalize();
                labelPhotoFolders.StringValue = ConfigManager.rootPathToSavePhoto;
            }
            else
            {
                ShowProgress();
            }
        }

        [Export("OnClickYes:")]
        private void OnClickYes(NSObject sender)
        {
            ShowProgress();
            DropboxManager.TrySyncWithDropbox(DropboxManager.dropboxConfigurator.fileList);
            UpdateViewProgress();
        }

        [Export("OnClickNo:")]
        private void OnClickNo(NSObject sender)
        {
            UiManager.instance.HideWindow("window_dropbox");
            DropboxManager.dropboxConfigurator.ConfigurationComplete(true);
        }

        /// <summary>
        /// The copying stops after the photo in hand; its complete event then closes the window.
        /// </summary>
        [Export("OnClickCancel:")]
        private void OnClickCancel(NSObject sender)
        {
            _isCancelled = true;
            DropboxManager.CancelCopying();
            buttonCancel.Enabled = false;
            buttonCancel.Title = "cancelling".ToLocalize();
        }

        /// <summary>
        /// Subscribes before the copying thread starts its work, so no progress or completion
        /// event is missed; the completion handler unsubscribes.
        /// </summary>
        private void ShowProgress()
        {
            DropboxManager.eventOnCopyingProgress += OnCopyingProgress;
            DropboxManager.eventOnCopyingComplete += OnCopyingComplete;
            viewProgress.Hidden = false;
            viewQuestion.Hidden = true;
            buttonCancel.Enabled = true;
            Window.Title = "label_copying_title".ToLocalize();
            _isCancelled = false;
            _copiedPhotosCount = 0;
            UpdateViewProgress();
        }

        /// <summary>
        /// Copying events come from the copying thread, so the UI is touched on the main thread.
        /// </summary>
        private void OnCopyingProgress(int copiedPhotosCount)
        {
            BeginInvokeOnMainThread(() =>
            {
                _copiedPhotosCount = copiedPhotosCount;
                UpdateViewProgress();
            });
        }

        private void OnCopyingComplete()
        {
            DropboxManager.eventOnCopyingProgress -= OnCopyingProgress;
            DropboxManager.eventOnCopyingComplete -= OnCopyingComplete;
            BeginInvokeOnMainThread(() =>
            {
                if (_isCancelled)
                {
                    UiManager.instance.HideWindow("window_dropbox");
                }
                else
                {
                    UiManager.instance.ShowView("cloud_service_sync_done", "window_dropbox", "dropbox");
                }

                if (_isConfigurator)
                {
                    DropboxManager.dropboxConfigurator.ConfigurationComplete(true);
                }
            });
        }

        /// <summary>
        /// Shows "copied/total", the total being the list DropboxManager copies.
        /// </summary>
        private void UpdateViewProgress()
        {
            int total = DropboxManager.dropboxConfigurator.fileList.Count;
            labelProgress.StringValue = _copiedPhotosCount + "/" + total;
            progressBar.DoubleValue = total > 0 ? _copiedPhotosCount * 100 / total : 0;
        }

        private void UpdateLocalization()
        {
            labelNoticed.StringValue = string.Format("label_contains_foto_count".ToLocalize(), DropboxManager.dropboxConfigurator.fileList.Count);
            labelWouldYouLike.StringValue = "label_would_you_like_copy".ToLocalize();
            labelCopying.StringValue = "label_copying_please_wait".ToLocalize();
            buttonYes.Title = "button_yes".ToLocalize();
            buttonNo.Title = "button_no".ToLocalize();
            buttonCancel.Title = "button_cancel".ToLocalize();
        }

        [Outlet]
        private NSButton buttonCancel { get; set; }

        [Outlet]
        private NSButton buttonNo { get; set; }

        [Outlet]
        private NSButton buttonYes { get; set; }

        [Outlet]
        private NSTextField labelCopying { get; set; }

        [Outlet]
        private NSTextField labelNoticed { get; set; }

        [Outlet]
        private NSTextField labelPhotoFolders { get; set; }

        [Outlet]
        private NSTextField labelProgress { get; set; }

        [Outlet]
        private NSTextField labelWouldYouLike { get; set; }

        [Outlet]
        private NSProgressIndicator progressBar { get; set; }

        [Outlet]
        private NSView viewProgress { get; set; }

        [Outlet]
        private NSView viewQuestion { get; set; }
    }
}
