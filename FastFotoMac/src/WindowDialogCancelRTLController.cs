using System;

using AppKit;
using Foundation;
using FastFotoCore.Ui;
using FastFotoCore;
using FastFotoCore.Localization;
using System.Collections.Generic;
using UiInterface = FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	/// <summary>
	/// Modal yes/cancel dialog whose texts and button handling come from a model chosen by
	/// DialogCancelType.
	/// </summary>
	[AttWindow ("window_cancel_rtl")]
	[Register ("WindowDialogCancelRTLController")]
	public class WindowDialogCancelRTLController : NSWindowController,  UiInterface.IWindow
	{
		WindowModelCancelBase _model;
		/// <summary>
		/// Every DialogCancelType passed to Show needs an entry here, or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		Dictionary<DialogCancelType, Type> _dictDialogCancelTypes = 
			new Dictionary<DialogCancelType, Type> {
				{ DialogCancelType.CancelSetup, typeof(WindowModelCancelSetup) },
				{ DialogCancelType.CancelEnhancement, typeof(WindowModelCancelEnhancement) },
				{ DialogCancelType.CancelSettingsChanges, typeof(WindowModelCancelSettings) },
				{ DialogCancelType.PhotosIsNotSetup, typeof(WindowModelPhotosIsNotSetup) }
			};

		#region Constructors

		public WindowDialogCancelRTLController (IntPtr handle) : base (handle)
		{

		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDialogCancelRTLController (NSCoder coder) : base (coder)
		{
			
		}

		// Call to load from the XIB/NIB file
		public WindowDialogCancelRTLController () : base ("WindowDialogCancelRTL")
		{
			
		}

		#endregion

		//strongly typed window accessor
		public new WindowDialogCancel Window {
			get {
				return (WindowDialogCancel)base.Window;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Closing the window any way, including the title bar, ends the modal session so
			// RunModalForWindow returns.
			Window.WillClose += (sender, e) => {

				Log.Debug("modal","Stop modal for DialogCancel");
				NSApplication.SharedApplication.StopModal();
			};

		}

		// IWindow implementation

		#pragma warning disable 67
		public void Show(params object[] windowParams){
			// windowParams[0] must be a DialogCancelType; the model is rebuilt on every show.
			UpdateModel(_dictDialogCancelTypes[(DialogCancelType)windowParams[0]]);

			Log.Debug("modal","Starting modal for DialogCancel");
			// Blocks until StopModal is called, so the model's button handlers must close or hide
			// the window.
			NSApplication.SharedApplication.RunModalForWindow (Window);

		}
		#pragma warning restore 67
		#pragma warning disable 67
		public void ShowView(UiInterface.IView view, params object[] viewParams)
		{
			throw new NotSupportedException ();
		}
		#pragma warning restore 67

		public void Hide() {
			// Closing and StopModal must run on the main thread, so calls from elsewhere are
			// queued there.
			if (!NSThread.Current.IsMainThread) {
				BeginInvokeOnMainThread(() => { Hide(); });
				return;
			}

			Window.Close ();
			Log.Debug("modal","Stop modal for DialogCancel");
			// The WillClose handler has already stopped the modal; this second call covers closes
			// where that handler was not hooked.
			NSApplication.SharedApplication.StopModal ();
		}

		public void OnTryingClose() {}

		void UpdateModel(Type modelType){
			// Each model type needs a constructor taking this controller; otherwise CreateInstance
			// throws.
			_model = Activator.CreateInstance (modelType, this) as WindowModelCancelBase;
			Window.Title = _model.labelWindowName;
			buttonYes.Title = _model.labelButtonYes;
			buttonCancel.Title = _model.labelButtonCancel;
			labelQuestion.StringValue = _model.labelQuestion;
		}


		#region actions
		[Action ("onClickCancel:")]
		private void onClickCancel(NSObject sender){
			_model.OnClickCancel ();
		}

		[Action ("onClickYes:")]
		private void onClickYes(NSObject sender){
			_model.OnClickYes ();
		}
		#endregion

		#region outlets
		[Outlet]
		NSButton buttonCancel { get; set; }

		[Outlet]
		NSButton buttonYes { get; set; }

		[Outlet]
		NSTextField labelQuestion { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (labelQuestion != null) {
				labelQuestion.Dispose ();
				labelQuestion = null;
			}

			if (buttonYes != null) {
				buttonYes.Dispose ();
				buttonYes = null;
			}

			if (buttonCancel != null) {
				buttonCancel.Dispose ();
				buttonCancel = null;
			}
		}
		#endregion
	}
}
