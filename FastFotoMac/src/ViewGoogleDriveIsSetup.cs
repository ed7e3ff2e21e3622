using System;
using Foundation;
using AppKit;
using FastFotoCore.Localization;

namespace FastFotoMac
{
    [Register ("ViewGoogleDriveIsSetup")]
    public class ViewGoogleDriveIsSetup : NSView
    {
        public ViewGoogleDriveIsSetup (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public ViewGoogleDriveIsSetup(NSCoder coder) : base(coder)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Layer stays null on an NSView until WantsLayer is true, so this must come before the
            // background color is set.
            WantsLayer = true;
            Layer.BackgroundColor = NSColor.White.CGColor;
            label_after_scanning.StringValue = "label_after_scanning_drive".ToLocalize();
            buttonOk.Title = "button_ok".ToLocalize();
        }

        /// <summary>
        /// The title goes on the window, not this view, so it is set on every show rather than once
        /// in AwakeFromNib.
        /// </summary>
        public void OnShow()
        {
            Window.Title = "label_all_setup_header".ToLocalize();
        }

        [Outlet]
        private NSButton buttonOk { get; set; }

        [Outlet]
        private NSTextField label_after_scanning { get; set; }
    }
}
