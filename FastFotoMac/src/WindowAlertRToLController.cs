using System;

using AppKit;
using Foundation;
using ErrorMessageDialogEnum = FastFotoCore.ErrorMessageDialog.Enum;
using FastFotoCore.Localization;
using FastFotoCore;

namespace FastFotoMac {
	[Register ("WindowAlertRToL")]
	public class WindowAlertRToL : NSWindow {

		#region Constructors

		// Called when created from unmanaged code
		public WindowAlertRToL (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowAlertRToL (NSCoder coder) : base (coder)
		{
		}


		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}

	[Register ("WindowAlertRToLController")]
	public class WindowAlertRToLController : NSWindowController {


		#region Constructors

		public WindowAlertRToLController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowAlertRToLController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Call to load from the XIB/NIB file
		public WindowAlertRToLController () : base ("WindowAlertRToL")
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
			// Reading Window forces the nib to load, so outlets are set before Message or Button
			// setters are used.
			var window = Window;
		}
		#endregion

		//strongly typed window accessor
		public new WindowAlertRToL Window {
			get {
				return (WindowAlertRToL)base.Window;
			}
		}



		public string Message {
			get { return messageLabel.StringValue; }
			set { messageLabel.StringValue = value; }
		}


		/// <summary>
		/// The button kind is read back by matching the localized title, so any title not matching
		/// continue or cancel reads as OK.
		/// </summary>
		public ErrorMessageDialogEnum.ErrorMessageButton Button1 {
			get { return ErrorMessageButtonFromString(firstButton.Title); }
			set { firstButton.Title = StringFromErrorMessageButton(value); }
		}


		public ErrorMessageDialogEnum.ErrorMessageButton Button2 {
			get { return ErrorMessageButtonFromString(secondButton.Title); }
			set { 
				secondButton.Title = StringFromErrorMessageButton(value);
				// Assigning a second button is what makes it visible; it starts hidden after load.
				secondButton.Hidden = false;	
			}
		}
			


		public override void WindowDidLoad ()
		{

			base.WindowDidLoad ();
			secondButton.Hidden = true;
		}


		/// <summary>
		/// Returns 1000 or 1001 from the button handlers, or another code if the modal is stopped
		/// elsewhere.
		/// </summary>
		public nint RunModal() {
			return NSApplication.SharedApplication.RunModalForWindow (Window);
		}
			
		#region events
		[Action ("onPushFirstButton:")]
		private void onPushFirstButton(NSObject sender){
			// 1001 for a cancel button, 1000 for any other, matching the pair NSAlert uses for its
			// first and second buttons.
			var returnState = (nint)(Button1 == ErrorMessageDialogEnum.ErrorMessageButton.Cancel ? 1001 : 1000);

			CloseWindow (returnState);
		}

		[Action ("onPushSecondButton:")]
		private void onPushSecondButton(NSObject sender){
			var returnState = (nint)(Button2 == ErrorMessageDialogEnum.ErrorMessageButton.Cancel ? 1001 : 1000);
			
			CloseWindow (returnState);
		}
		#endregion

		#region private

		void CloseWindow(nint result) {
			if (!NSThread.Current.IsMainThread) {
				BeginInvokeOnMainThread(() => { CloseWindow(result); });
				return;
			}
			Close ();
			// Close runs first, then the code set here is what RunModal returns.
			NSApplication.SharedApplication.StopModalWithCode (result);
		}

		ErrorMessageDialogEnum.ErrorMessageButton ErrorMessageButtonFromString (string stringButton)
		{
			var button = ErrorMessageDialogEnum.ErrorMessageButton.Ok;
			// Comparison is against the current localized texts, so changing language while the
			// alert is open breaks the match.
			if (stringButton == "button_continue".ToLocalize ()) {
				button = ErrorMessageDialogEnum.ErrorMessageButton.Continue;
			} else if (stringButton == "button_cancel".ToLocalize ()) {
				button = ErrorMessageDialogEnum.ErrorMessageButton.Cancel;
			}

			return button;
		}

		string StringFromErrorMessageButton(ErrorMessageDialogEnum.ErrorMessageButton button) {
			switch (button) {
				case ErrorMessageDialogEnum.ErrorMessageButton.Ok:
					return "button_ok".ToLocalize();
				case ErrorMessageDialogEnum.ErrorMessageButton.Continue:
					return "button_continue".ToLocalize();
				case ErrorMessageDialogEnum.ErrorMessageButton.Cancel:
					return "button_cancel".ToLocalize();
				// Unknown values leave the button with an empty title, which reads back as OK.
				default: return "";
			}
		}

		#endregion

		#region outlets
		[Outlet]
		NSButton firstButton { get; set; }

		[Outlet]
		NSTextField messageLabel { get; set; }

		[Outlet]
		NSButton secondButton { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (firstButton != null) {
				firstButton.Dispose ();
				firstButton = null;
			}

			if (secondButton != null) {
				secondButton.Dispose ();
				secondButton = null;
			}

			if (messageLabel != null) {
				messageLabel.Dispose ();
				messageLabel = null;
			}
		}
		#endregion
	}


}
