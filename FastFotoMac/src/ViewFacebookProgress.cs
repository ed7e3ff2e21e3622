/*
 * Renders the Facebook upload-progress page. AwakeFromNib gives it a white layer background and
 * sets the static header and description. The count label is rebuilt from UploadedCount whenever
 * OnShow or the controller calls UpdateUploadedCount. The progress bar outlet is public so the
 * controller can set its value directly.
 */
using FastFotoCore.Localization;
using Foundation;
using System;
using System.CodeDom.Compiler;

using FastFotoCore.Config;

using AppKit;

namespace FastFotoMac
{
    [Register("ViewFacebookProgress")]
    public class ViewFacebookProgress : NSView
    {
        public ViewFacebookProgress(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ViewFacebookProgress(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

		/// <summary>
		/// Number of photos uploaded so far. The controller writes it before each
		/// UpdateUploadedCount call, and it starts at 0.
		/// </summary>
		public int UploadedCount
		{
			get;
			set;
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
            UpdateUploadedCount();
        }

        void SetupLocalization()
		{
			facebookDescription.StringValue = "facebook_progress_description".ToLocalize();
			facebookHeader.StringValue = "facebook_progress_header".ToLocalize();
		}

		public void UpdateUploadedCount()
		{
			// The plural key is used only above one, so 0 and 1 both get the singular text. For
			// example, 3 selects the plural key, and its localized format is filled with 3.
			string localizationKey = (UploadedCount > 1) ? "facebook_photos_uploaded_plural" : "facebook_photos_uploaded";
			facebookProgressLabel.StringValue = string.Format(localizationKey.ToLocalize(), UploadedCount);
		}

		[Outlet]
		NSTextField facebookDescription
		{
			get;
			set;
		}

		[Outlet]
		NSTextField facebookHeader
		{
			get;
			set;
		}

		[Outlet]
		public NSProgressIndicator faceBookProgress
		{
			get;
			set;
		}

		[Outlet]
		NSTextField facebookProgressLabel
		{
			get;
			set;
		}

		void ReleaseDesignerOutlets()
		{
			if (facebookHeader != null)
			{
				facebookHeader.Dispose();
				facebookHeader = null;
			}

			if (facebookDescription != null)
			{
				facebookDescription.Dispose();
				facebookDescription = null;
			}

			if (faceBookProgress != null)
			{
				faceBookProgress.Dispose();
				faceBookProgress = null;
			}

			if (facebookProgressLabel != null)
			{
				facebookProgressLabel.Dispose();
				facebookProgressLabel = null;
			}
		}
	}
}
