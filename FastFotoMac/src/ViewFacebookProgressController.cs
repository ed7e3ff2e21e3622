/*
 * Drives the "facebook_progress" page. Show takes the share model, zeroes the counters and
 * subscribes to the model's progress and completion events. Each progress event stores the counts,
 * sets the bar to a percentage and refreshes the count text. On completion both handlers are
 * removed, and the done page may follow with the same model. ViewDidLoad swaps in the
 * right-to-left layout when needed.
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
	[Register("ViewFacebookProgressController"), AttView("facebook_progress")]
	public class ViewFacebookProgressController : NSViewController, IView
	{
		FacebookShareModel _model;

		int _uploaded;
		int _total;

		public ViewFacebookProgressController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export ("initWithCoder:")]
		public ViewFacebookProgressController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		public ViewFacebookProgressController() : base("ViewFacebookProgress", NSBundle.MainBundle)
		{
			Initialize();
		}

		void Initialize()
		{
		}

		new public ViewFacebookProgress View
		{
			get { return (ViewFacebookProgress)base.View.Subviews[0]; }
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
				// The counts are reset before subscribing so that completion is never judged on an
				// earlier upload's numbers.
				_uploaded = _total = 0;
				_model.onUploadCompleted += OnUploadCompleted;
				_model.onUploadProgressUpdate += OnUploadProgressUpdate;
			}

			View.OnShow();
		}

		void OnUploadProgressUpdate(int uploaded, int total)
		{
			_uploaded = uploaded;
			_total = total;
			// Percentage for the bar: 3 of 12 gives 100f * 3 / 12 = 25. The float factor keeps
			// fractions such as 33.3 for 1 of 3.
			View.faceBookProgress.DoubleValue = 100f * uploaded / total;
			UpdateProgressText();
		}

		void OnUploadCompleted()
		{
			// Removing both handlers keeps a later Show on the same model from adding a second
			// pair.
			_model.onUploadCompleted -= OnUploadCompleted;
			_model.onUploadProgressUpdate -= OnUploadProgressUpdate;

			// Only an upload of every photo ends on the done page; an error ends it where it is.
			if (_total > 0 && _uploaded == _total)
				UiManager.instance.ShowView("facebook_done", "window_facebook_share", _model);
		}

		void UpdateProgressText()
		{
			View.UploadedCount = _uploaded;
			View.UpdateUploadedCount();
		}

		[Outlet]
		ViewFacebookProgress rToLView
		{
			get;
			set;
		}

		[Outlet]
		ViewFacebookProgress standardView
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
