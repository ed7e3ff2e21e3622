// Stand-in for Xamarin.Mac's CoreAnimation: CALayer keeps its properties, animations are kept
// by key and never run.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
	public class CALayer : NSObject
	{
		readonly Dictionary<string, CAAnimation> _animations = new Dictionary<string, CAAnimation> ();
		public CGColor BackgroundColor { get; set; }
		public CGColor BorderColor { get; set; }
		public nfloat BorderWidth { get; set; }
		public nfloat CornerRadius { get; set; }
		public float Opacity { get; set; } = 1;
		public bool Hidden { get; set; }
		public bool MasksToBounds { get; set; }
		public CGRect Frame { get; set; }
		public CGRect Bounds { get => new CGRect (CGPoint.Empty, Frame.Size); set => Frame = new CGRect (Frame.Location, value.Size); }
		public CGPoint Position { get; set; }
		public CGPoint AnchorPoint { get; set; } = new CGPoint (0.5, 0.5);
		public CGImage Contents { get; set; }
		public List<CALayer> Sublayers { get; } = new List<CALayer> ();
		public CALayer SuperLayer { get; private set; }
		public virtual CGSize PreferredFrameSize () => Frame.Size;
		public void AddSublayer (CALayer layer) { layer.SuperLayer = this; Sublayers.Add (layer); }
		public void RemoveFromSuperLayer () { SuperLayer?.Sublayers.Remove (this); SuperLayer = null; }
		public void AddAnimation (CAAnimation animation, string key) => _animations [key ?? ""] = animation;
		public void RemoveAnimation (string key) => _animations.Remove (key ?? "");
		public void RemoveAllAnimations () => _animations.Clear ();
		public CAAnimation AnimationForKey (string key) => _animations.TryGetValue (key ?? "", out var a) ? a : null;
		public void SetNeedsDisplay () { }
	}

	public class CAAnimation : NSObject
	{
		public double Duration { get; set; }
		public float RepeatCount { get; set; }
		public bool RemovedOnCompletion { get; set; } = true;
	}

	public class CAPropertyAnimation : CAAnimation
	{
		public string KeyPath { get; set; }
		public bool Cumulative { get; set; }
		public bool Additive { get; set; }
	}

	public class CABasicAnimation : CAPropertyAnimation
	{
		public static CABasicAnimation FromKeyPath (string path) => new CABasicAnimation { KeyPath = path };
		public NSObject From { get; set; }
		public NSObject To { get; set; }
		public NSObject By { get; set; }
	}
}
