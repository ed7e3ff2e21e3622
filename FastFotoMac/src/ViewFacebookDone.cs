/*
 * Renders the Facebook upload-done page. When the view is loaded from the nib, AwakeFromNib gives
 * it a white layer background, fills its labels and buttons from localization keys, and turns the
 * click-here title blue. OnShow runs on each display but calls the empty UpdateLocalization, so
 * the texts are set only once per load.
 */
using FastFotoCore.Localization;
using Foundation;
using System;
using System.CodeDom.Compiler;

using FastFotoCore.Config;

using AppKit;
using FastFotoMac.View;

namespace FastFotoMac
{
    [Register("ViewFacebookDone")]
    public class ViewFacebookDone : NSView
    {
        public ViewFacebookDone(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewFacebookDone(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The view is made layer-backed first so that Layer exists for the background color.
			WantsLayer = true;
			Layer.BackgroundColor = NSColor.White.CGColor;

			SetupLocalization();
		}

		public void OnShow()
		{
			UpdateLocalization();
		}

		void SetupLocalization()
		{
			successfulLabel.StringValue = "facebook_upload_success".ToLocalize();
			okButton.Title = "facebook_button_ok".ToLocalize();
			toViewYourPhotoLabel.StringValue = "facebook_done_to_view".ToLocalize();
			clickHereButton.Title = "facebook_done_click_here".ToLocalize();

            // The title must be localized before this copy is made so the copy holds the localized
            // text. The blue covers the range from 0 to the full length, and the button shows it
            // only once the attributed title is assigned back.
            var str = clickHereButton.AttributedTitle.MutableCopy() as NSMutableAttributedString;
            str.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.FromRgb(18f / 255f, 100f / 255f, 251f / 255f), new NSRange(0, str.Length));
            clickHereButton.AttributedTitle = str;
        }

		void UpdateLocalization()
		{
		}

		[Outlet]
		NSButton clickHereButton
		{
			get;
			set;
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

		[Outlet]
		NSTextField toViewYourPhotoLabel
		{
			get;
			set;
		}

		/// <summary>
		/// Disposes and clears each outlet that is set, so a second call skips it.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (successfulLabel != null)
			{
				successfulLabel.Dispose();
				successfulLabel = null;
			}

			if (clickHereButton != null)
			{
				clickHereButton.Dispose();
				clickHereButton = null;
			}

			if (toViewYourPhotoLabel != null)
			{
				toViewYourPhotoLabel.Dispose();
				toViewYourPhotoLabel = null;
			}

			if (okButton != null)
			{
				okButton.Dispose();
				okButton = null;
			}
		}
    }
}
