/*
 * Shows a service-specific sync-complete view inside an NSBox. Show takes a service key as its
 * first parameter, builds a new child controller from the factory dictionary and makes that
 * controller's view the box's content.
 */
using AppKit;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;
using FastFotoMac.View.DropboxConfig;
using Foundation;
using System;
using System.Collections.Generic;

namespace FastFotoMac
{
	[AttView("cloud_service_sync_done")]
	[Register("ViewCloudServiceSyncDoneController")]
	public class ViewCloudServiceSyncDoneController : NSViewController, IView
	{
		/// <summary>
		/// Each call makes a new controller. A key other than "google_drive" or "dropbox" makes the
		/// indexer throw KeyNotFoundException.
		/// </summary>
		Dictionary<string, Func<NSViewController>> _dictViewController = new Dictionary<string, Func<NSViewController>>
		{
			{ "google_drive",() => { return new ViewGoogleDriveSyncDoneController(); } },
			{ "dropbox", () => { return new ViewDropboxSyncDoneController (); } }
		};

		public ViewCloudServiceSyncDoneController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ViewCloudServiceSyncDoneController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public ViewCloudServiceSyncDoneController () : base ("ViewCloudServiceSyncDone", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		new public ViewCloudServiceSyncDone View {
			get {
				return (ViewCloudServiceSyncDone)base.View;
			}
		}

		public void Show (params object [] parameters)
		{
			// With no parameters the box keeps its current content.
			if (parameters.Length > 0) {
				NSViewController viewController = _dictViewController [(string)parameters [0]] ();
				contentsView.ContentView = viewController.View;
			}
		}

		[Outlet]
		AppKit.NSBox contentsView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (contentsView != null) {
				contentsView.Dispose ();
				contentsView = null;
			}
		}
	}
}
