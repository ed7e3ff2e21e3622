// Stand-in for Xamarin.Mac's CoreGraphics: the geometry structs (CGPoint, CGSize, CGRect),
// CGColor, CGImage and the enums the app passes to its own native calls.
using System;

namespace CoreGraphics
{
	public struct CGPoint
	{
		public nfloat X, Y;
		public static readonly CGPoint Empty = new CGPoint (0, 0);
		public CGPoint (nfloat x, nfloat y) { X = x; Y = y; }
		public CGPoint (double x, double y) { X = (nfloat) x; Y = (nfloat) y; }
		public CGPoint (float x, float y) { X = x; Y = y; }
		public CGPoint (int x, int y) { X = x; Y = y; }
		public bool IsEmpty => X == 0 && Y == 0;
		public static bool operator == (CGPoint a, CGPoint b) => a.X == b.X && a.Y == b.Y;
		public static bool operator != (CGPoint a, CGPoint b) => !(a == b);
		public override bool Equals (object o) => o is CGPoint p && p == this;
		public override int GetHashCode () => X.GetHashCode () ^ Y.GetHashCode ();
		public override string ToString () => $"{{{X}, {Y}}}";
	}

	public struct CGSize
	{
		public nfloat Width, Height;
		public static readonly CGSize Empty = new CGSize (0, 0);
		public CGSize (nfloat width, nfloat height) { Width = width; Height = height; }
		public CGSize (double width, double height) { Width = (nfloat) width; Height = (nfloat) height; }
		public CGSize (float width, float height) { Width = width; Height = height; }
		public CGSize (int width, int height) { Width = width; Height = height; }
		public bool IsEmpty => Width == 0 && Height == 0;
		public static bool operator == (CGSize a, CGSize b) => a.Width == b.Width && a.Height == b.Height;
		public static bool operator != (CGSize a, CGSize b) => !(a == b);
		public override bool Equals (object o) => o is CGSize s && s == this;
		public override int GetHashCode () => Width.GetHashCode () ^ Height.GetHashCode ();
		public override string ToString () => $"{{{Width}, {Height}}}";
	}

	public struct CGRect
	{
		public CGPoint Location;
		public CGSize Size;
		public static readonly CGRect Empty = new CGRect (0, 0, 0, 0);
		public CGRect (CGPoint location, CGSize size) { Location = location; Size = size; }
		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height) { Location = new CGPoint (x, y); Size = new CGSize (width, height); }
		public CGRect (double x, double y, double width, double height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height) { }
		public CGRect (float x, float y, float width, float height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height) { }
		public CGRect (int x, int y, int width, int height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height) { }
		public nfloat X { get => Location.X; set => Location.X = value; }
		public nfloat Y { get => Location.Y; set => Location.Y = value; }
		public nfloat Width { get => Size.Width; set => Size.Width = value; }
		public nfloat Height { get => Size.Height; set => Size.Height = value; }
		public nfloat Left => X;
		public nfloat Right => X + Width;
		public nfloat Top => Y;
		public nfloat Bottom => Y + Height;
		public nfloat GetMinX () => X;
		public nfloat GetMinY () => Y;
		public nfloat GetMaxX () => X + Width;
		public nfloat GetMaxY () => Y + Height;
		public nfloat GetMidX () => X + Width / 2;
		public nfloat GetMidY () => Y + Height / 2;
		public bool IsEmpty => Width <= 0 || Height <= 0;
		public bool Contains (CGPoint p) => p.X >= X && p.X < Right && p.Y >= Y && p.Y < Bottom;
		public CGRect Inset (nfloat dx, nfloat dy) => new CGRect (X + dx, Y + dy, Width - 2 * dx, Height - 2 * dy);
		public static bool operator == (CGRect a, CGRect b) => a.Location == b.Location && a.Size == b.Size;
		public static bool operator != (CGRect a, CGRect b) => !(a == b);
		public override bool Equals (object o) => o is CGRect r && r == this;
		public override int GetHashCode () => Location.GetHashCode () ^ Size.GetHashCode ();
		public override string ToString () => $"{{{Location}, {Size}}}";
	}

	public class CGColor
	{
		public CGColor (nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new [] { red, green, blue, alpha }; }
		public CGColor (nfloat red, nfloat green, nfloat blue) : this (red, green, blue, 1) { }
		public nfloat[] Components { get; }
		public nfloat Alpha => Components [3];
		public nint NumberOfComponents => Components.Length;
		public IntPtr Handle => IntPtr.Zero;
		public override string ToString () => $"rgba({Components [0]}, {Components [1]}, {Components [2]}, {Components [3]})";
	}

	public class CGImage : IDisposable
	{
		public CGImage (nint width, nint height) { Width = width; Height = height; }
		public nint Width { get; }
		public nint Height { get; }
		public IntPtr Handle => IntPtr.Zero;
		public void Dispose () { }
	}

	[Flags]
	public enum CGWindowListOption : uint
	{
		All = 0,
		OnScreenOnly = 1 << 0,
		OnScreenAboveWindow = 1 << 1,
		OnScreenBelowWindow = 1 << 2,
		IncludingWindow = 1 << 3,
		ExcludeDesktopElements = 1 << 4,
	}

	public enum CGEventSourceStateID : int
	{
		Private = -1,
		CombinedSession = 0,
		HidSystem = 1,
	}

	public enum CGEventTapLocation : int
	{
		HID = 0,
		Session = 1,
		AnnotatedSession = 2,
	}
}
