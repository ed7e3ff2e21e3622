/*
 * Drives the "facebook_share" page. Show takes the list of photos to upload, creates a new share
 * model and asks it for the user's name and albums, and the callbacks fill the view. Share moves
 * the window to the progress page with the model, then starts the upload with the chosen album and
 * comment. Cancel hides the window. When either callback reports an invalid token, the change-user
 * path forgets the token and opens the login browser. If a token was stored by then, it reopens
 * this page with the same photos.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using Foundation;
using AppKit;

using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Ui;
using FastFotoCore.Config;
using FastFotoCore.Localization;

namespace FastFotoMac
{
	[Register("ViewFacebookShareController"), AttView("facebook_share")]
	public class ViewFacebookShareController : NSViewController, IView
	{
		FacebookShareModel _model = null;
		/// <summary>
		/// Empty until Show receives a list. The list is handed back to Show when the page is
		/// reopened after a login.
		/// </summary>
		IList _photosToUpload = new ArrayList();

		public ViewFacebookShareController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export ("initWithCoder:")]
		public ViewFacebookShareController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		public ViewFacebookShareController() : base("ViewFacebookShare", NSBundle.MainBundle)
		{
			Initialize();
		}

		void Initialize()
		{
		}

		new public ViewFacebookShare View
		{
			get { return (ViewFacebookShare)base.View.Subviews[0]; }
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
            // Without a parameter, the previous list and count are kept.
            if (parameters.Count() > 0)
            {
                _photosToUpload = (IList)parameters[0];
                View.photosCount = _photosToUpload.Count;
            }

			_model = new FacebookShareModel();
			LoadUserInfo();

			View.OnShow();
		}

		void LoadUserInfo()
		{
            _model.GetUserName(OnUserNameLoaded);
			_model.GetAlbums(OnAlbumsLoaded);
		}

        void OnUserNameLoaded(string name, bool isTokenValid)
        {
            if(isTokenValid)
            {
                View.loggedInLabel.StringValue = string.Format("facebook_logged_in".ToLocalize(), name);
                // The picture address is built from the model's userId. If it is null, the image
                // view keeps its current image.
                Uri pictureUri = _model.GetUserPhotoUri(_model.userId);
                if(pictureUri != null)
                {
                    View.userPhotoImageView.Image = new NSImage(new NSUrl(pictureUri.ToString()));
                }
            }
            else
            {
                onPushChangeUser(this);
            }
        }

        void OnAlbumsLoaded(IEnumerable<string> albumNames, bool isTokenValid)
        {
            if(isTokenValid)
            {
                foreach (string albumName in albumNames)
                {
                    View.albumPopupButton.AddItem(albumName);
                }
                // This album name is added when the user has no album by that name, so the list
                // always has at least one item after a valid load.
                string defaultAlbumName = "FastFoto Photos";
                if (View.albumPopupButton.IndexOfItem(defaultAlbumName) < 0)
                {
                    View.albumPopupButton.AddItem(defaultAlbumName);
                }
            }
            else
            {
                onPushChangeUser(this);
            }
        }

		[Action ("onPushCancelButton:")]
		void onPushCancelButton(NSObject sender)
		{
			UiManager.instance.HideWindow("window_facebook_share");
		}

		[Action ("onPushShareButton:")]
		void onPushShareButton(NSObject sender)
		{
            // The page is switched before the upload starts, so the progress controller has
            // subscribed to the model's events before UploadPhotos can raise any.
            UiManager.instance.ShowView("facebook_progress", "window_facebook_share", _model);
            _model.UploadPhotos(_photosToUpload, View.albumName, View.comments);
		}

		[Action ("onPushChangeUser:")]
		void onPushChangeUser(NSObject sender)
		{
			// Both the name and the album callbacks come here on a rejected token; the login that
			// the first one opened is left to finish.
			if (UiManager.instance.GetIsWindowOpen("window_browser"))
				return;
			UiManager.instance.HideWindow("window_facebook_share");
			_model.ForgetAccessToken();
			// The token is checked right after the login window opens. It is found here only if
			// that call returns after the login has stored it.
			UiManager.instance.ShowWindow("window_browser", "facebook_login", "Facebook Login");
			if(!string.IsNullOrEmpty(ConfigManager.facebookAccessToken))
			{
                UiManager.instance.ShowView("facebook_share", "window_facebook_share", _photosToUpload);
                UiManager.instance.ShowWindow("window_facebook_share");
            }

        }

		[Outlet]
		public ViewFacebookShare rToLView
		{
			get;
			private set;
		}

		[Outlet]
		public ViewFacebookShare standardView
		{
			get;
			private set;
		}

		void ReleaseDesignerOutlets()
		{
			if (rToLView != null)
			{
				rToLView.Dispose();
				rToLView = null;
			}

			if (standardView != null)
			{
				standardView.Dispose();
				standardView = null;
			}
		}
	}
}
