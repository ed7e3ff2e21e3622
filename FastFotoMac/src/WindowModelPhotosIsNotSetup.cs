/*
 * Yes/cancel prompt shown when Photos has no library set up. It supplies a localized question, OK
 * and Cancel labels, and an empty window name. OK launches the Photos app so the user can set up a
 * library, and Cancel does nothing.
 */
using FastFotoCore.Ui;
using FastFotoCore.Localization;
using FastFotoCore;
using Foundation;
using AppKit;
using System;

namespace FastFotoMac
{
	public class WindowModelPhotosIsNotSetup : WindowModelCancelBase
	{
		public WindowModelPhotosIsNotSetup(NSObject windowController)
			: base(windowController)
		{
		}

		protected override void DoOnClickCancel()
		{
		}

		protected override void DoOnClickYes()
		{
			PhotoViewersConductor.LaunchPhotoViewer("Photos");
		}

		public override string labelQuestion 
		{
			get
			{
				return LocalizationManager.GetLocalizedString("error_photos_is_not_setup");
			}
		}
		public override string labelButtonYes
		{
			get
			{
				return LocalizationManager.GetLocalizedString("button_ok");
			}
		}
		public override string labelButtonCancel
		{
			get
			{
				return LocalizationManager.GetLocalizedString("button_cancel");
			}
		}
		public override string labelWindowName
		{
			get
			{
				return String.Empty;
			}
		}
	}
}
