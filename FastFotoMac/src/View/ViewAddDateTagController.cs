/*
 * Drives the add-date dialog. Show takes the image paths to tag and resets the view. Yes writes
 * the chosen date, which may be null, and an orientation read from each image into that file's
 * EXIF, then hides "window_add_date_tag"; No only hides it.
 */
using System;
using System.IO;

using AppKit;
using Foundation;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.ScanJob;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;
using FastFotoMac.Window;
using ImageIO;
using MetaData = FastFotoCore.ScanJob.MetaData;

namespace FastFotoMac.View
{
	[AttView("add_date_tag")]
	[Register("ViewAddDateTagController")]
	public class ViewAddDateTagController: NSViewController, IView
	{
		/// <summary>
		/// Starts empty so OnClickYes has nothing to loop over before Show runs.
		/// </summary>
		public string [] ImagePaths = new string[0];

		public ViewAddDateTagController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ViewAddDateTagController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public ViewAddDateTagController () : base ("ViewAddDateTag", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		private void ApplyDate(string destinationPath, DateTime? date)
		{
			// The stream stays open while ImageIO reads the same path, and
			// MetaDataEditor.ModifyExif writes through it.
			using (FileStream stream = new FileStream(destinationPath, FileMode.Open, FileAccess.ReadWrite))
			{
				
				var url = NSUrl.CreateFileUrl(destinationPath, false, null);
				CGImageSource image = CGImageSource.FromUrl(url);
				// If the image source cannot be made or has no orientation, this is null and
				// OrientationNone is used.
				CoreImage.CIImageOrientation? orientation = image?.GetProperties(null)?.Orientation;
				// OrientationNone is the fallback: only four orientations are mapped, and any
				// other value keeps it.
				MetaData.MetaDataEditor.Orientation orientationToSet = MetaData.MetaDataEditor.Orientation.OrientationNone;
				if(orientation.HasValue)
				{
					switch(orientation)
					{
						case CoreImage.CIImageOrientation.TopLeft:
							orientationToSet = MetaData.MetaDataEditor.Orientation.OrientationNone;
							break;
						case CoreImage.CIImageOrientation.BottomRight:
							orientationToSet = MetaData.MetaDataEditor.Orientation.Orientation180;
							break;
						case CoreImage.CIImageOrientation.LeftBottom:
							orientationToSet = MetaData.MetaDataEditor.Orientation.Orientation90;
							break;
						case CoreImage.CIImageOrientation.RightTop:
							orientationToSet = MetaData.MetaDataEditor.Orientation.Orientation270;
							break;
					}
				}
				MetaData.MetaDataEditor.ModifyExif(stream, date, orientationToSet);
			}
		}

		new public ViewAddDateTag View {
			get {
				return (ViewAddDateTag)base.View;
			}
		}

		public void Show (params object [] parameters)
		{
			// Gets the paths only when the caller passes a string[] as the whole params array,
			// which binds directly because of array covariance. Separate string arguments leave
			// ImagePaths null.
			ImagePaths = parameters as string[];
			View.OnShow();
		}

		public DateTime? SelectedDate
		{
			get {
				return View.SelectedDate;
			}
		}

		// ***** Action Event *****
		#region Action Event
		[Action("OnClickYes:")]
		private void OnClickYes(Foundation.NSObject sender)
		{
			foreach(string itPath in ImagePaths)
			{
				// SelectedDate is read again for each file, and null is passed through when the
				// picker is incomplete.
				ApplyDate(itPath, SelectedDate);
			}

            UiManager.instance.HideWindow("window_add_date_tag");
		}
		
		[Action("OnClickNo:")]
		private void OnClickNo(Foundation.NSObject sender)
		{
            UiManager.instance.HideWindow("window_add_date_tag");
		}

		#endregion

		void ReleaseDesignerOutlets ()
		{
		}
	}

}
