// Stand-in for Xamarin.Mac's AppKit drawing types: NSColor, NSFont, NSImage (blank images),
// paragraph styles, shadows and the attributed-string keys. Nothing is drawn.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSColor : NSObject
	{
		public NSColor () { }
		NSColor (nfloat r, nfloat g, nfloat b, nfloat a, string name = null) { RedComponent = r; GreenComponent = g; BlueComponent = b; AlphaComponent = a; Name = name; }

		public nfloat RedComponent { get; }
		public nfloat GreenComponent { get; }
		public nfloat BlueComponent { get; }
		public nfloat AlphaComponent { get; }
		string Name { get; }

		public virtual CGColor CGColor => new CGColor (RedComponent, GreenComponent, BlueComponent, AlphaComponent);

		public static NSColor FromRgb (nfloat r, nfloat g, nfloat b) => new NSColor (r, g, b, 1);
		public static NSColor FromRgba (nfloat r, nfloat g, nfloat b, nfloat a) => new NSColor (r, g, b, a);
		public static NSColor FromRgb (int r, int g, int b) => new NSColor (r / 255f, g / 255f, b / 255f, 1);
		public static NSColor FromCGColor (CGColor c) => c == null ? null : new NSColor (c.Components [0], c.Components [1], c.Components [2], c.Components [3]);

		/// <summary>
		/// Every named color here has fixed, readable RGB components. In AppKit, Control is a
		/// catalog color whose components throw unless it is first converted to an RGB color space.
		/// </summary>
		static NSColor Named (string name, double r, double g, double b, double a = 1) => new NSColor ((nfloat) r, (nfloat) g, (nfloat) b, (nfloat) a, name);
		public static NSColor Black => Named ("black", 0, 0, 0);
		public static NSColor White => Named ("white", 1, 1, 1);
		public static NSColor Red => Named ("red", 1, 0, 0);
		public static NSColor Blue => Named ("blue", 0, 0, 1);
		public static NSColor DarkGray => Named ("darkGray", 1 / 3.0, 1 / 3.0, 1 / 3.0);
		public static NSColor Control => Named ("control", 0.93, 0.93, 0.93);
		public static NSColor KeyboardFocusIndicator => Named ("keyboardFocusIndicator", 0.23, 0.6, 0.99);

		public override string ToString () => Name ?? $"rgba({(double) RedComponent:0.###}, {(double) GreenComponent:0.###}, {(double) BlueComponent:0.###}, {(double) AlphaComponent:0.###})";
		protected override bool IsEqualTo (NSObject other) => other is NSColor c && c.RedComponent == RedComponent && c.GreenComponent == GreenComponent && c.BlueComponent == BlueComponent && c.AlphaComponent == AlphaComponent;
		public override int GetHashCode () => RedComponent.GetHashCode () ^ GreenComponent.GetHashCode () ^ BlueComponent.GetHashCode ();
	}

	public class NSFont : NSObject
	{
		NSFont (string name, nfloat size) { FontName = name; PointSize = size; }
		public string FontName { get; }
		public nfloat PointSize { get; }
		public static NSFont FromFontName (string name, nfloat size) => new NSFont (name, size);
		public static NSFont LabelFontOfSize (nfloat size) => new NSFont ("System", size);
		public override string ToString () => $"{FontName} {PointSize}";
	}

	/// <summary>A blank image: it knows where it came from and its size, and draws nothing.</summary>
	public class NSImage : NSObject
	{
		public NSImage () { }
		public NSImage (string fileName) { Name = fileName; ReadSize (fileName); }
		public NSImage (NSUrl url) { Name = url?.ToString (); if (url != null && url.IsFileUrl) ReadSize (url.Path); }

		public string Name { get; set; }
		public CGSize Size { get; set; }
		public CGImage CGImage => new CGImage ((nint) (long) Size.Width, (nint) (long) Size.Height);

		/// <summary>
		/// Any name gives a blank 32 by 32 image here, unlike AppKit, which returns null when no
		/// image of that name is found.
		/// </summary>
		public static NSImage ImageNamed (string name) => new NSImage { Name = name, Size = new CGSize (32, 32) };

		void ReadSize (string path)
		{
			try {
				if (path != null && System.IO.File.Exists (path))
					using (var img = System.Drawing.Image.FromFile (path))
						Size = new CGSize (img.Width, img.Height);
			} catch (Exception) {
			}
		}

		public override string ToString () => "image " + (Name ?? "(blank)");
	}

	public class NSParagraphStyle : NSObject
	{
		public virtual NSTextAlignment Alignment { get; set; }
	}

	public class NSMutableParagraphStyle : NSParagraphStyle
	{
	}

	public class NSShadow : NSObject
	{
	}

	[Flags]
	public enum NSUnderlineStyle : long { None = 0 }

	public enum NSLigatureType : long { Default = 1 }

	public static class NSStringAttributeKey
	{
		public static readonly NSString Font = new NSString ("NSFont");
		public static readonly NSString ForegroundColor = new NSString ("NSColor");
		public static readonly NSString ParagraphStyle = new NSString ("NSParagraphStyle");
		public static readonly NSString UnderlineStyle = new NSString ("NSUnderline");
	}

	public class NSDatePickerValidatorEventArgs : EventArgs
	{
		public NSDate ProposedDateValue { get; set; }
	}
}
