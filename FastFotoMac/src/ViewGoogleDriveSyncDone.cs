/*
 * Renders the Google Drive sync-done page. AwakeFromNib gives it a white layer background and sets
 * the success text and the OK title from localization. OnShow runs the empty UpdateLocalization
 * and then brings the hosting window to the front as the key window.
 */
using System;
using Foundation;
using AppKit;

using FastFotoCore.Localization;
using FastFotoMac.View;

namespace FastFotoMac
{
    [Register("ViewGoogleDriveSyncDone")]
    public class ViewGoogleDriveSyncDone : NSView
    {
        public ViewGoogleDriveSyncDone(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewGoogleDriveSyncDone(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            WantsLayer = true;
            Layer.BackgroundColor = NSColor.White.CGColor;

            SetupLocalization();
        }

        public void OnShow()
        {
            UpdateLocalization();

            // Window is the window this view sits in, so OnShow needs the view to be added to a
            // window already.
            Window.MakeKeyAndOrderFront(null);
        }

        void SetupLocalization()
        {
            successfulLabel.StringValue = "google_drive_sync_done_success".ToLocalize();
            okButton.Title = "button_ok".ToLocalize();
        }

        void UpdateLocalization()
        {
        }

        [Outlet]
        BlueImageButton okButton
        {
            get;
            set;
        }

        [Outlet]
        NSTextField successfulLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Disposes and clears each outlet that is set, so a second call skips it.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (okButton != null)
            {
                okButton.Dispose();
                okButton = null;
            }

            if (successfulLabel != null)
            {
                successfulLabel.Dispose();
                successfulLabel = null;
            }
        }
    }
}
