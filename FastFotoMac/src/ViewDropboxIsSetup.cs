/*
 * Content view shown once Dropbox setup has finished, with one explanatory label and an OK button.
 * The white layer and the localized label and button text are set in AwakeFromNib, once the
 * outlets exist. The window title is set in OnShow, when the view is already inside a window.
 */
using System;
using Foundation;
using AppKit;
using System.CodeDom.Compiler;
using FastFotoCore.Localization;

namespace FastFotoMac
{
	[Register ("ViewDropboxIsSetup")]
	public class ViewDropboxIsSetup : NSView
	{
	    public ViewDropboxIsSetup (IntPtr handle) : base (handle)
	    {
	        Initialize();
	    }

        [Export("initWithCoder:")]
        public ViewDropboxIsSetup(NSCoder coder) : base(coder)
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
            SetupLocalization();
        }

        public void OnShow()
        {
            UpdateLocalization();
        }
        
        private void SetupLocalization()
        {
            label_after_scanning.StringValue = "label_after_scanning".ToLocalize();
            buttonOk.Title = "button_ok".ToLocalize();
        }

        private void UpdateLocalization()
        {
            // Window is null until the view sits in a window, so this must run after ShowView has
            // added the view.
            Window.Title = "label_all_setup_header".ToLocalize();
        }

        [Outlet]
        private NSButton buttonOk { get; set; }

        [Outlet]
        private NSTextField label_after_scanning { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (buttonOk != null)
            {
                buttonOk.Dispose();
                buttonOk = null;
            }
            if (label_after_scanning != null)
            {
                label_after_scanning.Dispose();
                label_after_scanning = null;
            }
        }
    }
}
