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
		public NSColor (IntPtr handle) : base (handle) { }
		public NSColor (NSCoder coder) : base (coder) { }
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
		public static NSColor FromRgba (int r, int g, int b, int a) => new NSColor (r / 255f, g / 255f, b / 255f, a / 255f);
		public static NSColor FromCalibratedRgb (nfloat r, nfloat g, nfloat b) => FromRgb (r, g, b);
		public static NSColor FromCalibratedRgba (nfloat r, nfloat g, nfloat b, nfloat a) => FromRgba (r, g, b, a);
		public static NSColor FromDeviceRgba (nfloat r, nfloat g, nfloat b, nfloat a) => FromRgba (r, g, b, a);
		public static NSColor FromWhite (nfloat w, nfloat a) => new NSColor (w, w, w, a);
		public static NSColor FromCGColor (CGColor c) => c == null ? null : new NSColor (c.Components [0], c.Components [1], c.Components [2], c.Components [3]);
		public NSColor ColorWithAlphaComponent (nfloat alpha) => new NSColor (RedComponent, GreenComponent, BlueComponent, alpha, Name);
		public NSColor UsingColorSpace (NSString name) => this;
		public void Set () { }
		public void SetFill () { }
		public void SetStroke () { }

		static NSColor Named (string name, double r, double g, double b, double a = 1) => new NSColor ((nfloat) r, (nfloat) g, (nfloat) b, (nfloat) a, name);
		public static NSColor Black => Named ("black", 0, 0, 0);
		public static NSColor White => Named ("white", 1, 1, 1);
		public static NSColor Red => Named ("red", 1, 0, 0);
		public static NSColor Green => Named ("green", 0, 1, 0);
		public static NSColor Blue => Named ("blue", 0, 0, 1);
		public static NSColor Gray => Named ("gray", 0.5, 0.5, 0.5);
		public static NSColor DarkGray => Named ("darkGray", 1 / 3.0, 1 / 3.0, 1 / 3.0);
		public static NSColor LightGray => Named ("lightGray", 2 / 3.0, 2 / 3.0, 2 / 3.0);
		public static NSColor Orange => Named ("orange", 1, 0.5, 0);
		public static NSColor Yellow => Named ("yellow", 1, 1, 0);
		public static NSColor Clear => Named ("clear", 0, 0, 0, 0);
		public static NSColor Control => Named ("control", 0.93, 0.93, 0.93);
		public static NSColor ControlText => Named ("controlText", 0, 0, 0);
		public static NSColor ControlBackground => Named ("controlBackground", 1, 1, 1);
		public static NSColor WindowBackground => Named ("windowBackground", 0.93, 0.93, 0.93);
		public static NSColor LabelColor => Named ("label", 0, 0, 0);
		public static NSColor SecondaryLabelColor => Named ("secondaryLabel", 0.5, 0.5, 0.5);
		public static NSColor KeyboardFocusIndicator => Named ("keyboardFocusIndicator", 0.23, 0.6, 0.99);
		public static NSColor SelectedControl => Named ("selectedControl", 0.7, 0.84, 1);
		public static NSColor LinkColor => Named ("link", 0, 0.4, 0.9);

		public override string ToString () => Name ?? $"rgba({(double) RedComponent:0.###}, {(double) GreenComponent:0.###}, {(double) BlueComponent:0.###}, {(double) AlphaComponent:0.###})";
		protected override bool IsEqualTo (NSObject other) => other is NSColor c && c.RedComponent == RedComponent && c.GreenComponent == GreenComponent && c.BlueComponent == BlueComponent && c.AlphaComponent == AlphaComponent;
		public override int GetHashCode () => RedComponent.GetHashCode () ^ GreenComponent.GetHashCode () ^ BlueComponent.GetHashCode ();
	}

	public class NSFont : NSObject
	{
		NSFont (string name, nfloat size) { FontName = name; PointSize = size; }
		public string FontName { get; }
		public string FamilyName => FontName;
		public nfloat PointSize { get; }
		public static NSFont FromFontName (string name, nfloat size) => new NSFont (name, size);
		public static NSFont SystemFontOfSize (nfloat size) => new NSFont ("System", size);
		public static NSFont BoldSystemFontOfSize (nfloat size) => new NSFont ("System Bold", size);
		public static NSFont LabelFontOfSize (nfloat size) => new NSFont ("System", size);
		public static NSFont UserFontOfSize (nfloat size) => new NSFont ("System", size);
		public static nfloat SystemFontSize => 13;
		public override string ToString () => $"{FontName} {PointSize}";
	}

	/// <summary>A blank image: it knows where it came from and its size, and draws nothing.</summary>
	public class NSImage : NSObject
	{
		public NSImage () { }
		public NSImage (IntPtr handle) : base (handle) { }
		public NSImage (NSCoder coder) : base (coder) { }
		public NSImage (string fileName) { Name = fileName; ReadSize (fileName); }
		public NSImage (NSUrl url) { Name = url?.ToString (); if (url != null && url.IsFileUrl) ReadSize (url.Path); }
		public NSImage (CGSize size) { Size = size; }
		public NSImage (CGImage image, CGSize size) { Size = size; }
		public NSImage (NSData data) { }

		public string Name { get; set; }
		public CGSize Size { get; set; }
		public bool Template { get; set; }
		public CGImage CGImage => new CGImage ((nint) (long) Size.Width, (nint) (long) Size.Height);

		public static NSImage ImageNamed (string name) => new NSImage { Name = name, Size = new CGSize (32, 32) };
		public CGImage AsCGImage (ref CGRect rect, NSGraphicsContext context, NSDictionary hints) => CGImage;
		public void LockFocus () { }
		public void UnlockFocus () { }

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

	public class NSData : NSObject
	{
		public NSData (byte[] bytes) { Bytes = bytes; }
		public byte[] Bytes { get; }
		public nuint Length => (nuint) (ulong) (Bytes?.Length ?? 0);
		public static NSData FromArray (byte[] bytes) => new NSData (bytes);
		public static NSData FromFile (string path) => System.IO.File.Exists (path) ? new NSData (System.IO.File.ReadAllBytes (path)) : null;
		public byte[] ToArray () => Bytes;
	}

	public class NSGraphicsContext : NSObject
	{
		public static NSGraphicsContext CurrentContext { get; set; }
	}

	public class NSParagraphStyle : NSObject
	{
		public static NSParagraphStyle DefaultParagraphStyle => new NSParagraphStyle ();
		public virtual NSTextAlignment Alignment { get; set; }
		public virtual NSLineBreakMode LineBreakMode { get; set; }
		public virtual nfloat LineSpacing { get; set; }
	}

	public class NSMutableParagraphStyle : NSParagraphStyle
	{
	}

	public enum NSLineBreakMode : ulong { ByWordWrapping = 0, CharWrapping = 1, Clipping = 2, TruncatingHead = 3, TruncatingTail = 4, TruncatingMiddle = 5 }

	public class NSShadow : NSObject
	{
		public NSColor ShadowColor { get; set; }
		public CGSize ShadowOffset { get; set; }
		public nfloat ShadowBlurRadius { get; set; }
	}

	[Flags]
	public enum NSUnderlineStyle : long { None = 0, Single = 1, Thick = 2, Double = 9 }

	public enum NSLigatureType : long { None = 0, Default = 1, All = 2 }

	public static class NSStringAttributeKey
	{
		public static readonly NSString Font = new NSString ("NSFont");
		public static readonly NSString ForegroundColor = new NSString ("NSColor");
		public static readonly NSString BackgroundColor = new NSString ("NSBackgroundColor");
		public static readonly NSString ParagraphStyle = new NSString ("NSParagraphStyle");
		public static readonly NSString UnderlineStyle = new NSString ("NSUnderline");
		public static readonly NSString UnderlineColor = new NSString ("NSUnderlineColor");
		public static readonly NSString Link = new NSString ("NSLink");
		public static readonly NSString KerningAdjustment = new NSString ("NSKern");
		public static readonly NSString StrikethroughStyle = new NSString ("NSStrikethrough");
		public static readonly NSString Shadow = new NSString ("NSShadow");
		public static readonly NSString Ligature = new NSString ("NSLigature");
	}

	public class NSDatePicker : NSControl
	{
		public NSDatePicker () { }
		public NSDatePicker (IntPtr handle) : base (handle) { }
		public NSDatePicker (NSCoder coder) : base (coder) { }
		public NSDate DateValue { get; set; } = NSDate.Now;
		public NSDate MinDate { get; set; }
		public NSDate MaxDate { get; set; }
		public event EventHandler<NSDatePickerValidatorEventArgs> ValidateProposedDateValue;

		/// <summary>What picking a date does: the validator event sees the proposed date first.</summary>
		internal void Pick (NSDate date)
		{
			var args = new NSDatePickerValidatorEventArgs (date, 0);
			ValidateProposedDateValue?.Invoke (this, args);
			DateValue = args.ProposedDateValue;
			OnActivated ();
		}

		public override string StringValue { get => ((DateTime) DateValue).ToString ("yyyy-MM-dd"); set { if (DateTime.TryParse (value, out var d)) DateValue = (NSDate) d; } }
	}

	public class NSDatePickerValidatorEventArgs : EventArgs
	{
		public NSDatePickerValidatorEventArgs (NSDate proposedDateValue, double proposedTimeInterval)
		{
			ProposedDateValue = proposedDateValue;
			ProposedTimeInterval = proposedTimeInterval;
		}
		public NSDate ProposedDateValue { get; set; }
		public double ProposedTimeInterval { get; set; }
	}
}
