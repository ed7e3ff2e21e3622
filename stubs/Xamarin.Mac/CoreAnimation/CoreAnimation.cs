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
		public bool Hidden { get; set; }
		public CGRect Frame { get; set; }
		public CGPoint Position { get; set; }
		public CGImage Contents { get; set; }
		public List<CALayer> Sublayers { get; } = new List<CALayer> ();
		public virtual CGSize PreferredFrameSize () => Frame.Size;
		public void AddSublayer (CALayer layer) => Sublayers.Add (layer);
		public void AddAnimation (CAAnimation animation, string key) => _animations [key ?? ""] = animation;
		public void RemoveAllAnimations () => _animations.Clear ();
	}

	public class CAAnimation : NSObject
	{
		public double Duration { get; set; }
		public float RepeatCount { get; set; }
	}

	public class CAPropertyAnimation : CAAnimation
	{
		public string KeyPath { get; set; }
		public bool Cumulative { get; set; }
	}

	public class CABasicAnimation : CAPropertyAnimation
	{
		public static CABasicAnimation FromKeyPath (string path) => new CABasicAnimation { KeyPath = path };
		public NSObject From { get; set; }
		public NSObject To { get; set; }
	}
}
