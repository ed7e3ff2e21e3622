/*
 * Confirmation dialog shared by several "are you sure" cases. The controller picks a model class
 * from the DialogCancelType passed to Show, creates it with itself as argument, copies the model's
 * texts into the window and runs the window modally. The Yes and No buttons forward to the model,
 * which first hides the dialog and then performs its case-specific action. Models here cover
 * cancelling setup, cancelling enhancement and discarding settings changes.
 */
using System;
using AppKit;
using FastFotoCore;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;
using System.Collections.Generic;
using FastFotoCore.Localization;
using FastFotoCore.Ui.Model;
using Foundation;

namespace FastFotoMac
{
	/// <summary>
	/// Base for dialog models: subclasses supply the question text and the two actions, and may
	/// override the title and button texts.
	/// </summary>
	public abstract class WindowModelCancelBase
	{
		/// <summary>
		/// Held as NSObject but cast to IWindow when hiding, so the controller passed in must
		/// implement both.
		/// </summary>
		protected NSObject _windowController;
		public abstract string labelQuestion {get;}

		protected abstract void DoOnClickYes();
		protected abstract void DoOnClickCancel();

		protected WindowModelCancelBase (NSObject windowController)
		{
			_windowController = windowController;
		}

		#region virtual properties
		public virtual string labelWindowName {
			get {
				// Empty by default, so the dialog title stays blank unless a model overrides it.
				return string.Empty;
			}
		}

		public virtual string labelButtonCancel {
			get {
				return LocalizationManager.GetLocalizedString ("button_no");
			}
		}

		public virtual string labelButtonYes {
			get {
				return LocalizationManager.GetLocalizedString ("button_yes");
			}
		}
		#endregion

		#region public api
		public void OnClickYes ()
		{
			// The dialog that owns this model (window_cancel or window_cancel_rtl) is hidden first,
			// so the action runs after its modal loop has ended. This matters when the action opens
			// or closes other windows.
			((IWindow)_windowController).Hide ();
			DoOnClickYes();
		}

		public void OnClickCancel ()
		{
			((IWindow)_windowController).Hide ();
			DoOnClickCancel();
		}
		#endregion
	}

	public class WindowModelCancelSetup : WindowModelCancelBase
	{
		public WindowModelCancelSetup (NSObject windowController) : base(windowController) {}
		
		protected override void DoOnClickCancel ()
		{
			
		}

		protected override void DoOnClickYes ()
		{
			// Clears the configuration before quitting the application, passing the dialog
			// controller as sender.
			FastFotoCore.Config.ConfigManager.ResetConfig();
			NSApplication.SharedApplication.Terminate(_windowController);
		}

		public override string labelQuestion {
			get {
				return LocalizationManager.GetLocalizedString ("are_you_sure_cancel_setup");
			}
		}
	}

	public class WindowModelCancelEnhancement : WindowModelCancelBase
	{
		public WindowModelCancelEnhancement (NSObject windowController) : base(windowController) {}

		protected override void DoOnClickCancel ()
		{
			
		}

		protected override void DoOnClickYes ()
		{
			// Yes asks the current scan job to stop enhancing; No does nothing beyond hiding the
			// dialog.
			FastFotoCore.ScanJob.BaseScanJob.currentScanJob.CancelEnhancement();
		}

		public override string labelQuestion {
			get {
				return LocalizationManager.GetLocalizedString ("question_cancel_enhancement");
			}
		}
	}

	public class WindowModelCancelSettings : WindowModelCancelBase
	{
		public WindowModelCancelSettings (NSObject windowController) : base(windowController) {}
		
		/// <summary>
		/// No discards edits: the configuration is rolled back to the last saved point before the
		/// settings window is hidden, while Yes keeps them and only hides it.
		/// </summary>
		protected override void DoOnClickCancel ()
		{
			FastFotoCore.Config.ConfigManager.RestoreFromLastPoint();
			UiManager.instance.HideWindow ("window_settings");
		}

		protected override void DoOnClickYes ()
		{
			UiManager.instance.HideWindow ("window_settings");
		}

		public override string labelQuestion {
			get {
				// Header and question are joined with one space into a single label text.
				return string.Format("{0} {1}", LocalizationManager.GetLocalizedString ("save_settings_question_header"), 
				                     LocalizationManager.GetLocalizedString ("save_settings_question"));
			}
		}
	}

	[Register ("WindowDialogCancel")]
	public class WindowDialogCancel : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public WindowDialogCancel (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDialogCancel (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}

	[AttWindow("window_cancel")]
	[Register ("WindowDialogCancelController")]
	public partial class WindowDialogCancelController : NSWindowController, IWindow
	{
		private const string LOG_TAG = "modal";

		/// <summary>
		/// Maps each dialog kind to its model type; a kind missing from this table makes Show throw
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<DialogCancelType, Type> _dictDialogCancelTypes = new Dictionary<DialogCancelType, Type>(){{DialogCancelType.CancelSetup, typeof(FastFotoMac.WindowModelCancelSetup)}, 
																														                 {DialogCancelType.CancelEnhancement, typeof(FastFotoMac.WindowModelCancelEnhancement)}, 
																														                 {DialogCancelType.CancelSettingsChanges, typeof(FastFotoMac.WindowModelCancelSettings)},
																														                 {DialogCancelType.PhotosIsNotSetup, typeof(FastFotoMac.WindowModelPhotosIsNotSetup)}};
		private WindowModelCancelBase _model;

		#region Constructors

		// Called when created from unmanaged code
		public WindowDialogCancelController (IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public WindowDialogCancelController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public WindowDialogCancelController () : base ("WindowDialogCancel")
		{
		}
		#endregion

		//strongly typed window accessor
		public new WindowDialogCancel Window {
			get {
				return (WindowDialogCancel)base.Window;
			}
		}

		#region override methods
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Any close of the window, not only one through Hide, ends the modal loop so
			// RunModalForWindow in Show returns.
			this.Window.WillClose += (object sender, EventArgs e) => {Log.Debug (LOG_TAG, "Stop modal for DialogCancel");NSApplication.SharedApplication.StopModal();};
		}
		#endregion
			
		#region IWindow implementation
		public void Show (params object[] windowParams)
		{
			// Texts must be set before the modal run starts, because RunModalForWindow does not
			// return until the loop is stopped.
			UpdateModel (_dictDialogCancelTypes [(DialogCancelType)windowParams [0]]);
			Log.Debug (LOG_TAG, "Starting modal for DialogCancel");
			NSApplication.SharedApplication.RunModalForWindow (this.Window);
		}

		public void ShowView (IView view, params object[] viewParams)
		{
			throw new NotSupportedException ();
		}

		public void Hide()
		{
			// Off the main thread the call is re-posted and returns at once, so the dialog closes
			// later.
			if (!NSThread.Current.IsMainThread)
				{this.BeginInvokeOnMainThread(()=>{Hide();}); return;}

			this.Window.Close ();
			Log.Debug (LOG_TAG, "Stop modal for DialogCancel");
			NSApplication.SharedApplication.StopModal();
		}

		public void OnTryingClose ()
		{
		}
		#endregion

		private void UpdateModel (Type modelType)
		{
			// Each model type needs a public constructor taking the controller; a fresh model is
			// created on every Show.
			_model = Activator.CreateInstance (modelType, this) as WindowModelCancelBase;
			this.Window.Title = _model.labelWindowName;
			buttonYes.Title = _model.labelButtonYes;
			buttonCancel.Title = _model.labelButtonCancel;
			labelQuestion.StringValue = _model.labelQuestion;
		}

		#region Action methods
		partial void onClickCancel (NSObject sender)
		{
			// Both buttons rely on Show having created _model first.
			_model.OnClickCancel();
		}

		partial void onClickYes (NSObject sender)
		{
			_model.OnClickYes();
		}
		#endregion
	}
}
