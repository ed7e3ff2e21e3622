/*
 * Controls the main window and implements IWindow, so shared code can show or hide it from any
 * thread. Show and Hide re-post themselves to the main thread when called from elsewhere.
 * AwakeFromNib installs a closing delegate that also relays resize notifications to the window's
 * layout code.
 */
using System;

using AppKit;
using Foundation;

using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;


namespace FastFotoMac
{
	[AttWindow("window_main")]
	[Register("WindowMainController")]
	public class WindowMainController : NSWindowController, IWindow
	{
		#region Delegates

		/// <summary>
		/// Extends the shared closing delegate with a resize event. The event starts with an empty
		/// handler, so raising it needs no null check.
		/// </summary>
		private class DelegateClosingMain : DelegateClosing
		{
			#region Events

			public event System.Action eventDidResize = delegate {};

			#endregion

			#region Constructor

			public DelegateClosingMain(IWindow window) : base(window)
			{}

			#endregion

			#region Public Methods

			public override void DidResize(NSNotification notification)
			{
				eventDidResize();
			}

			#endregion
		}

		#endregion

		#region Constructors

		#region With NSCoder

		[Export("initWithCoder:")]
		public WindowMainController(NSCoder coder) : base(coder)
		{}

		#endregion

		#region With NSObjectFlag

		public WindowMainController() : base("WindowMain")
		{}

		#endregion

		#region With IntPtr

		public WindowMainController(IntPtr handle) : base(handle)
		{}

		#endregion

		#endregion

		#region Properties

		public new WindowMain Window
		{
			get { return (WindowMain) base.Window; }
		}

		#endregion

		#region Override Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			var delegateClosingMain = new DelegateClosingMain(this);
			// Subscribing before the delegate is installed means every resize, including the
			// first, calls RepositionTabScanElements.
			delegateClosingMain.eventDidResize += Window.RepositionTabScanElements;

			Window.Delegate = delegateClosingMain;
		}

		#endregion

		#region IWindow

		public void Show(params object[] windowParams)
		{
			if (!NSThread.Current.IsMainThread)
			{
				BeginInvokeOnMainThread(() => Show(windowParams));
			}

			else
			{
				Window.OnShow();
				Window.MakeKeyAndOrderFront(this);
			}
		}

		public void ShowView(IView view, params object[] viewParams)
		{
			throw new NotImplementedException();
		}

		public void Hide()
		{
			if (!NSThread.Current.IsMainThread)
			{
				BeginInvokeOnMainThread(() => Hide());
			}

			else
			{
				Window.Close();
			}
		}

		/// <summary>
		/// A close request is treated as hiding and routed through Hide, so it also works when
		/// called off the main thread.
		/// </summary>
		public void OnTryingClose()
		{
			Hide();
		}

		#endregion
	}
}
