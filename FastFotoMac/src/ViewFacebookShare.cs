/*
 * Renders the Facebook share form: the photo-count header, album picker, comment field, logged-in
 * user name and picture, and the share, cancel and change-user buttons. AwakeFromNib gives it a
 * white layer background and fills the static texts from localization. OnShow rebuilds the header
 * from photosCount, so the controller sets the count first. The controller reads the chosen album
 * and comment back through albumName and comments, and fills the user label, picture and album
 * list through the public outlets.
 */
using FastFotoCore.Localization;
using FastFotoMac.View;
using Foundation;
using System;
using System.CodeDom.Compiler;

using FastFotoCore.Config;

using AppKit;

namespace FastFotoMac
{
    [Register("ViewFacebookShare")]
    public class ViewFacebookShare : NSView
    {
        public ViewFacebookShare(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewFacebookShare(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

		/// <summary>
		/// Set by the controller from the length of the photo list before OnShow, and used only for
		/// the header text.
		/// </summary>
		public int photosCount
		{
			get;
			set;
		}

		public string comments
		{
			get { return commentsTextField.StringValue; }
		}

		public string albumName
		{
			// Reads the title of the popup's selected item, so it needs the album list to be
			// filled first.
			get { return albumPopupButton.SelectedItem.Title; }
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
			UpdateHeaderDescription();
        }

        void SetupLocalization()
		{
			albumLabel.StringValue = "facebook_albums_description".ToLocalize();
			commentsLabel.StringValue = "facebook_comments_description".ToLocalize();
			// The share and cancel titles are padded with a space on each side; the other texts
			// are not.
			shareButton.Title = " " + "button_share".ToLocalize() + " ";
			cancelButton.Title = " " + "button_cancel".ToLocalize() + " ";

            changeUserButton.Title = "facebook_change_user".ToLocalize();
            // As on the done page, the title is localized first, then copied, colored blue over
            // its full length and assigned back.
            var str = changeUserButton.AttributedTitle.MutableCopy() as NSMutableAttributedString;
            str.AddAttribute(NSStringAttributeKey.ForegroundColor, NSColor.FromRgb(18f/255f, 100f/255f, 251f/255f), new NSRange(0, str.Length));
            changeUserButton.AttributedTitle = str;
        }

		void UpdateHeaderDescription()
		{
			// Counts above one take the plural key, so 0 and 1 both get the singular text. For
			// example, 5 photos give the plural format filled with 5.
			string localizationKey = (photosCount > 1) ? "facebook_share_header_plural" : "facebook_share_header";
			textHeaderDescription.StringValue = string.Format(localizationKey.ToLocalize(), photosCount);
		}

		[Outlet]
		public NSTextField albumLabel
		{
			get;
			set;
		}

		[Outlet]
		public NSPopUpButton albumPopupButton
		{
			get;
			set;
		}

		[Outlet]
		public GrayImageButton cancelButton
		{
			get;
			set;
		}

		[Outlet]
		public NSButton changeUserButton
		{
			get;
			set;
		}

		[Outlet]
		public NSTextField commentsLabel
		{
			get;
			set;
		}

		[Outlet]
		public NSTextField commentsTextField
		{
			get;
			set;
		}

		[Outlet]
		public NSTextField loggedInLabel
		{
			get;
			set;
		}

		[Outlet]
		public BlueImageButton shareButton
		{
			get;
			set;
		}

		[Outlet]
		public NSTextField textHeaderDescription
		{
			get;
			set;
		}

		[Outlet]
		public NSImageView userPhotoImageView
		{
			get;
			set;
		}

		/// <summary>
		/// Disposes and clears each outlet that is set, so a second call skips it.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (textHeaderDescription != null)
			{
				textHeaderDescription.Dispose();
				textHeaderDescription = null;
			}

			if (albumLabel != null)
			{
				albumLabel.Dispose();
				albumLabel = null;
			}

			if (albumPopupButton != null)
			{
				albumPopupButton.Dispose();
				albumPopupButton = null;
			}

			if (commentsLabel != null)
			{
				commentsLabel.Dispose();
				commentsLabel = null;
			}

			if (commentsTextField != null)
			{
				commentsTextField.Dispose();
				commentsTextField = null;
			}

			if (userPhotoImageView != null)
			{
				userPhotoImageView.Dispose();
				userPhotoImageView = null;
			}

			if (loggedInLabel != null)
			{
				loggedInLabel.Dispose();
				loggedInLabel = null;
			}

			if (changeUserButton != null)
			{
				changeUserButton.Dispose();
				changeUserButton = null;
			}

			if (shareButton != null)
			{
				shareButton.Dispose();
				shareButton = null;
			}

			if (cancelButton != null)
			{
				cancelButton.Dispose();
				cancelButton = null;
			}
		}
    }
}
