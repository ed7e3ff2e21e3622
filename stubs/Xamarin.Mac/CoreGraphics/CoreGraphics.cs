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
		public CGPoint (int x, int y) { X = x; Y = y; }
		public static bool operator == (CGPoint a, CGPoint b) => a.X == b.X && a.Y == b.Y;
		public static bool operator != (CGPoint a, CGPoint b) => !(a == b);
		public override bool Equals (object o) => o is CGPoint p && p == this;
		public override int GetHashCode () => X.GetHashCode () ^ Y.GetHashCode ();
		public override string ToString () => $"{{{X}, {Y}}}";
	}

	public struct CGSize
	{
		public nfloat Width, Height;
		public CGSize (nfloat width, nfloat height) { Width = width; Height = height; }
		public CGSize (int width, int height) { Width = width; Height = height; }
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
		public CGRect (CGPoint location, CGSize size) { Location = location; Size = size; }
		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height) { Location = new CGPoint (x, y); Size = new CGSize (width, height); }
		public CGRect (int x, int y, int width, int height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height) { }
		public nfloat X { get => Location.X; set => Location.X = value; }
		public nfloat Y { get => Location.Y; set => Location.Y = value; }
		public nfloat Width { get => Size.Width; set => Size.Width = value; }
		public nfloat Height { get => Size.Height; set => Size.Height = value; }
		public nfloat Left => X;
		public nfloat Right => X + Width;
		public nfloat Top => Y;
		public static bool operator == (CGRect a, CGRect b) => a.Location == b.Location && a.Size == b.Size;
		public static bool operator != (CGRect a, CGRect b) => !(a == b);
		public override bool Equals (object o) => o is CGRect r && r == this;
		public override int GetHashCode () => Location.GetHashCode () ^ Size.GetHashCode ();
		public override string ToString () => $"{{{Location}, {Size}}}";
	}

	public class CGColor
	{
		public CGColor (nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new [] { red, green, blue, alpha }; }
		public nfloat[] Components { get; }
		public override string ToString () => $"rgba({Components [0]}, {Components [1]}, {Components [2]}, {Components [3]})";
	}

	public class CGImage : IDisposable
	{
		public CGImage (nint width, nint height) { Width = width; Height = height; }
		public nint Width { get; }
		public nint Height { get; }
		/// <summary>
		/// Frees nothing here. The real CGImage releases its native image on Dispose.
		/// </summary>
		public void Dispose () { }
	}

	[Flags]
	public enum CGWindowListOption : uint
	{
		All = 0,
	}

	public enum CGEventSourceStateID : int
	{
	}

	public enum CGEventTapLocation : int
	{
	}
}
