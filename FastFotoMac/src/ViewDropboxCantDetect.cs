/*
 * Content view telling the user that Dropbox could not be detected, with cancel and go-to-Dropbox
 * buttons whose actions are handled in ViewDropboxCantDetectController. The background, label and
 * button titles are set once in AwakeFromNib, after the nib has connected the outlets. The window
 * title is set in OnShow, because the view belongs to a window only after the window controller
 * has added it.
 */
using System;
using Foundation;
using AppKit;
using System.CodeDom.Compiler;
using FastFotoCore.Localization;

namespace FastFotoMac
{
	[Register ("ViewDropboxCantDetect")]
	public class ViewDropboxCantDetect : NSView
	{
	    public ViewDropboxCantDetect (IntPtr handle) : base (handle)
	    {
	        Initialize();
	    }

	    [Export("initWithCoder:")]
	    public ViewDropboxCantDetect(NSCoder coder) : base(coder)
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
            // The view must be layer-backed before Layer can be given a colour; without
            // WantsLayer, Layer would have no layer object here.
            WantsLayer = true;
            Layer.BackgroundColor = NSColor.White.CGColor;
            SetupLocalization();
        }

        public void OnShow()
        {
            UpdateLocalization();
        }

        private void SetupLocalization()
        {
            labelCouldDetect.StringValue = "could_not_detect_text".ToLocalize();
            buttonCancel.Title = "button_cancel".ToLocalize();
            buttonGotoDropbox.Title = "go_to_dropbox".ToLocalize();
        }

        private void UpdateLocalization()
        {
            Window.Title = "cant_detect_title".ToLocalize();
        }

        [Outlet]
        private NSButton buttonCancel { get; set; }

        [Outlet]
        private NSButton buttonGotoDropbox { get; set; }

        [Outlet]
        private NSTextField labelCouldDetect { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (buttonCancel != null)
            {
                buttonCancel.Dispose();
                buttonCancel = null;
            }
            if (buttonGotoDropbox != null)
            {
                buttonGotoDropbox.Dispose();
                buttonGotoDropbox = null;
            }
            if (labelCouldDetect != null)
            {
                labelCouldDetect.Dispose();
                labelCouldDetect = null;
            }
        }
    }
}
