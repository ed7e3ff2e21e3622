/*
 * Shows a spinning busy indicator. The image view starts hidden. StartProcessing shows it and
 * attaches an endless rotation to a sublayer that holds the scanning icon, and StopProcessing
 * removes the rotation and hides both. The sublayer and animation are set up in AwakeFromNib.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace FastFotoMac.View
{
	[Register("ProcessingView")]
	public class ProcessingView : NSImageView
	{
		readonly CALayer animationLayer = new CALayer();
		CABasicAnimation rotateAnimation = CABasicAnimation.FromKeyPath("transform.rotation");

		public ProcessingView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ProcessingView (NSCoder coder) : base(coder)
		{
			Initialize ();
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			try {
				// One full turn, 0 to -2π radians, every 2 seconds, repeated without end;
				// Cumulative makes each turn carry on from where the last one ended.
				rotateAnimation.From = NSObject.FromObject ((nfloat)0);
				rotateAnimation.To = NSObject.FromObject (-Math.PI * 2);
				rotateAnimation.Duration = 2;
				rotateAnimation.RepeatCount = Single.PositiveInfinity;
				rotateAnimation.Cumulative = true;

				animationLayer.Frame = Frame;
				animationLayer.Contents = NSImage.ImageNamed ("icn_edit_scanning")?.CGImage;
				// Centers the sublayer at half of its preferred width and height.
				animationLayer.Position = new CGPoint (animationLayer.PreferredFrameSize ().Width / 2, animationLayer.PreferredFrameSize ().Height / 2);
				WantsLayer = true; // We want layer backed view
				Layer?.AddSublayer (animationLayer);	
			} catch (Exception) {}	
		}

		private void Initialize ()
		{
			Hidden = true;
		}

		public void StartProcessing()
		{
			Hidden = false;
			animationLayer.Hidden = false;
			// Adding under the same key replaces a running copy instead of stacking a second one.
			animationLayer.AddAnimation (rotateAnimation, key: "ProcessingViewRotation");
		}

		public void StopProcessing()
		{
			animationLayer.RemoveAllAnimations();
			animationLayer.Hidden = true;
			Hidden = true;
		}
	}
}
