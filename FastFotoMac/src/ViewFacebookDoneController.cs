/*
 * Controls the "facebook_done" page. The loaded root view holds one ViewFacebookDone as its first
 * subview, swapped for the right-to-left copy when the configured language reads right to left.
 * Show stores the share model handed over by the progress page and refreshes the view. OK hides
 * the share window, and the view-photo button asks the model to open the user's timeline.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;

using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;
using FastFotoCore.Config;

namespace FastFotoMac
{
	[Register("ViewFacebookDoneController"), AttView("facebook_done")]
	public class ViewFacebookDoneController : NSViewController, IView
	{
		FacebookShareModel _model;

		public ViewFacebookDoneController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export ("initWithCoder:")]
		public ViewFacebookDoneController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		public ViewFacebookDoneController() : base("ViewFacebookDone", NSBundle.MainBundle)
		{
			Initialize();
		}

		void Initialize()
		{
		}

		new public ViewFacebookDone View
		{
			// Casts the first subview, so it is valid only after ViewDidLoad and returns whichever
			// layout was left in place.
			get { return (ViewFacebookDone)base.View.Subviews[0]; }
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			if (ConfigManager.isRtoLLanguage)
			{
				base.View.Subviews[0].RemoveFromSuperview();
				base.View.AddSubview(rToLView);
			}
		}

		public void Show(params object[] parameters)
		{
			if (parameters != null && parameters.Count() > 0)
			{
				_model = (FacebookShareModel)parameters[0];
			}

			View.OnShow();
		}

		[Action ("onPushOKButton:")]
		void onPushOKButton(NSObject sender)
		{
			UiManager.instance.HideWindow("window_facebook_share");
		}

		[Action ("onPushViewPhotoButton:")]
		void onPushViewPhotoButton(NSObject sender)
		{
			// _model is set only by a Show call that carries a parameter.
			_model.ShowUserTimeline();
		}

		[Outlet]
		ViewFacebookDone rToLView
		{
			get;
			set;
		}

		[Outlet]
		ViewFacebookDone standardView
		{
			get;
			set;
		}

		void ReleaseDesignerOutlets()
		{
			if (standardView != null)
			{
				standardView.Dispose();
				standardView = null;
			}

			if (rToLView != null)
			{
				rToLView.Dispose();
				rToLView = null;
			}
		}
	}
}
