/*
 * Controller for the enhancement progress view, exposed through IView and IProgressable so shared
 * code can show it and report progress from any thread. Both entry points re-post themselves to
 * the main thread before touching AppKit views.
 */
using System;

using Foundation;
using AppKit;

using FastFotoCore.Config;
using FastFotoCore.ScanJob;
using FastFotoCore.Ui;
using FastFotoCore.Ui.Model;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac.View
{
	[AttView("enhancement_progress")]
	public partial class ViewEnhancmentController :NSViewController, IProgressable, IView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ViewEnhancmentController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ViewEnhancmentController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Call to load from the XIB/NIB file
		public ViewEnhancmentController () : base ("ViewEnhancment", NSBundle.MainBundle)
		{
			Initialize ();
		}
		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion
		
		//strongly typed view accessor
		public new ViewEnhancment View {
			get {
				// Throws InvalidCastException if the loaded view is not a ViewEnhancment.
				return (ViewEnhancment)base.View;
			}
		}
		
		#region IView implementation
		public void Show (params object[] parameters)
		{
			if (!NSThread.Current.IsMainThread)
				{this.BeginInvokeOnMainThread(()=>{Show(parameters);}); return;}

			View.OnShow();
			// The first parameter must be a boxed int total; it has to be set before
			// UpdateProgress, because the view divides by it.
			View.totalCount = (int) parameters [0];
		}
		#endregion

		#region IProgressable implementation
		public void UpdateProgress (int progress)
		{
			if (!NSThread.Current.IsMainThread)
				{this.BeginInvokeOnMainThread(()=>{UpdateProgress(progress);}); return;}

			View.progress = progress;
		}
		#endregion
	}
}
