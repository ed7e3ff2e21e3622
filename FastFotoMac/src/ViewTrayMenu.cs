/*
 * Lays out the tray popover menu and keeps its buttons' on/off states in step with the program
 * stored in ConfigManager. Show sizes the view for the sections whose programs are installed and
 * places them from y = 0 with increasing y, putting the header after the last one. It then
 * refreshes button states and texts. Clicking a section stores its program in ConfigManager. The
 * language and config events subscribed in AwakeFromNib refresh the labels and buttons later.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;

using FastFotoCore;
using FastFotoCore.PushButtonCore;
using FastFotoCore.Localization;
using FastFotoCore.Config;

namespace FastFotoMac
{
	[Register("ViewTrayMenu")]
	public partial class ViewTrayMenu : NSView
	{
		#region Creation and destruction

		#region Constructors

		#region With NSCoder

		[Export("initWithCoder:")]
		public ViewTrayMenu(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		#endregion

		#region With IntPtr

		public ViewTrayMenu(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		#endregion

		#endregion

		private void Initialize()
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			LocalizationManager.eventLanguageChanged += UpdateLocalization;
			ConfigManager.eventOnConfigChanged += OnConfigChanged;
		}

		public void Show()
		{
			// The height uses the same install checks as the TryDrawView calls below, and it
			// counts every shown section as tall as viewFastFoto.
			nfloat height = GetTrayMenuHeight();
			SetFrameSize(new CGSize(viewHeader.Frame.Width, height));

			nfloat cursorPositionY = 0;
			TryDrawView(viewDocumentCapture, InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixDocumentCapturePro), ref cursorPositionY);
			TryDrawView(viewScan, InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixScan), ref cursorPositionY);
			// FastFoto is always shown and Receipt Organizer never is.
			TryDrawView(viewFastFoto, true, ref cursorPositionY);
			TryDrawView(viewReceiptOrganizer, false, ref cursorPositionY);

		    viewHeader.SetFrameOrigin(new CGPoint(0, cursorPositionY));

			UpdateButtonsState();
			UpdateLocalization();
		}

		public void UpdateLocalization()
		{
			string additionalSpaces = "  ";

			labelTrayTitle.StringValue = LocalizationManager.GetLocalizedString("tray_menu_title");
			labelHeaderHint.StringValue = LocalizationManager.GetLocalizedString("launch_if");

			buttonDocumentScanning.Title = additionalSpaces + LocalizationManager.GetLocalizedString("document_scanning");
			labelDocumentCapture.StringValue = LocalizationManager.GetLocalizedString("with_document_capture_pro_mac");

			buttonAdvancedScanning.Title = additionalSpaces + LocalizationManager.GetLocalizedString("advanced_scanning");
			labelScan.StringValue = LocalizationManager.GetLocalizedString("with_mivolix_scan");

			buttonPhotoScanning.Title = additionalSpaces + LocalizationManager.GetLocalizedString("photo_scanning");
			labelFastFoto.StringValue = LocalizationManager.GetLocalizedString("with_fast_foto");

			buttonReceiptScanning.Title = additionalSpaces + LocalizationManager.GetLocalizedString("receipt_scanning");
			labelReceiptOrganizer.StringValue = LocalizationManager.GetLocalizedString("with_receipt_organizer");
		}

		#region Infrastructure

		private void OnConfigChanged()
		{
			// Config changes may be raised off the main thread. In that case the handler re-posts
			// itself to the main thread and returns, so the buttons are only touched there.
			if (!NSThread.Current.IsMainThread)
			{
				BeginInvokeOnMainThread(OnConfigChanged);
				return;
			}

			UpdateButtonsState();
		}

		private void UpdateButtonsState()
		{
			buttonDocumentScanning.State = GetState(ConfigManager.bindedPushButtonProgram == PushButtonProgram.MivolixDocumentCapturePro);
			buttonAdvancedScanning.State = GetState(ConfigManager.bindedPushButtonProgram == PushButtonProgram.MivolixScan);
			buttonPhotoScanning.State = GetState(ConfigManager.bindedPushButtonProgram == PushButtonProgram.MivolixFastFoto);
			// The receipt button is never checked, whatever the config holds.
			buttonReceiptScanning.State = GetState(false);
		}

		private NSCellStateValue GetState(bool isChecked)
		{
			return isChecked ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		/// <summary>
		/// A hidden view keeps its old frame and does not move the cursor. A shown view is placed
		/// at the cursor, and the cursor then grows by that view's height. For example, two shown
		/// 40-point sections sit at 0 and 40 and leave the cursor at 80 for the header.
		/// </summary>
		private void TryDrawView(NSView view, bool isViewVisible, ref nfloat cursorPositionY)
		{
			view.Hidden = !isViewVisible;

			if (isViewVisible)
			{
				view.SetFrameOrigin(new CGPoint(0, cursorPositionY));
				cursorPositionY += view.Frame.Height;
			}
		}

		/// <summary>
		/// The height is the header plus one section height for FastFoto and one more for each
		/// installed program. For example, a 50-point header with 40-point sections and both
		/// programs installed gives 50 + 40 × 3 = 170.
		/// </summary>
		private nfloat GetTrayMenuHeight()
		{
			nfloat height = viewHeader.Frame.Height;
			int viewButtonCount = 1;
			
			if (InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixDocumentCapturePro))
			{
				viewButtonCount += 1;
			}

			if (InstallationUtility.IsProgramInstalled(PushButtonProgram.MivolixScan))
			{
				viewButtonCount += 1;
			}

			height += viewFastFoto.Frame.Height * viewButtonCount;	
			return height;
		}

		#endregion

		#region Events

		[Action("OnClickDocumentCapture:")]
		private void OnClickDocumentCapture(NSObject sender)
		{
			ConfigManager.bindedPushButtonProgram = PushButtonProgram.MivolixDocumentCapturePro;
			UpdateButtonsState();
		}

		[Action("OnClickFastFoto:")]
		void OnClickFastFoto(NSObject sender)
		{
			ConfigManager.bindedPushButtonProgram = PushButtonProgram.MivolixFastFoto;
			UpdateButtonsState();
		}

		/// <summary>
		/// This click leaves the config unchanged, so it only resets the on/off states to match the
		/// stored program.
		/// </summary>
		[Action("OnClickReceiptOrganizer:")]
		void OnClickReceiptOrganizer(NSObject sender)
		{
			UpdateButtonsState();
		}

		[Action("OnClickScan:")]
		void OnClickScan(NSObject sender)
		{
			ConfigManager.bindedPushButtonProgram = PushButtonProgram.MivolixScan;
			UpdateButtonsState();
		}

		#endregion
	}
}
