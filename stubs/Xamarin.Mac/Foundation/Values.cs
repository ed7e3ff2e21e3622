// Stand-in for Xamarin.Mac's Foundation value classes: NSString, NSNumber, NSDate, NSArray,
// NSMutableArray, NSDictionary, NSMutableDictionary, NSUrl, NSRange, NSNotification and the
// attributed strings. They are plain managed containers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
	public class NSString : NSObject, IComparable<NSString>
	{
		readonly string _value;
		public NSString (string s) { _value = s ?? ""; }
		public static implicit operator string (NSString s) => s?._value;
		public override string ToString () => _value;
		public override string Description => _value;
		protected override bool IsEqualTo (NSObject other) => other is NSString s && s._value == _value;
		public override int GetHashCode () => _value.GetHashCode ();
		public int CompareTo (NSString other) => string.CompareOrdinal (_value, other?._value);
		public static bool operator == (NSString a, NSString b) => ReferenceEquals (a, b) || (!ReferenceEquals (a, null) && a.Equals (b));
		public static bool operator != (NSString a, NSString b) => !(a == b);
		public override bool Equals (object obj) => obj is NSObject o && Equals (o);
	}

	public class NSNumber : NSObject, IComparable<NSNumber>
	{
		readonly double _value;
		readonly bool _isBool;
		public NSNumber (bool v) { _value = v ? 1 : 0; _isBool = true; }
		public NSNumber (int v) { _value = v; }
		public NSNumber (long v) { _value = v; }
		public NSNumber (float v) { _value = v; }
		public NSNumber (double v) { _value = v; }
		public NSNumber (nint v) { _value = v.Value; }

		public static NSNumber FromInt32 (int v) => new NSNumber (v);

		public bool BoolValue => _value != 0;
		public int Int32Value => (int) _value;
		public nint NIntValue => (long) _value;

		public override string ToString () => _isBool ? (_value != 0 ? "1" : "0") : _value.ToString (System.Globalization.CultureInfo.InvariantCulture);
		protected override bool IsEqualTo (NSObject other) => other is NSNumber n && n._value == _value;
		public override int GetHashCode () => _value.GetHashCode ();
		public int CompareTo (NSNumber other) => _value.CompareTo (other?._value ?? 0);
	}

	public class NSDate : NSObject
	{
		static readonly DateTime _reference = new DateTime (2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public NSDate () { SecondsSinceReferenceDate = (DateTime.UtcNow - _reference).TotalSeconds; }
		NSDate (double seconds) { SecondsSinceReferenceDate = seconds; }
		public double SecondsSinceReferenceDate { get; }
		public static explicit operator NSDate (DateTime d) => new NSDate (((d.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind (d, DateTimeKind.Local) : d).ToUniversalTime () - _reference).TotalSeconds);
		public static explicit operator DateTime (NSDate d) => _reference.AddSeconds (d.SecondsSinceReferenceDate);
		public override string ToString () => ((DateTime) this).ToString ("yyyy-MM-dd HH:mm:ss +0000");
		protected override bool IsEqualTo (NSObject other) => other is NSDate d && d.SecondsSinceReferenceDate == SecondsSinceReferenceDate;
		public override int GetHashCode () => SecondsSinceReferenceDate.GetHashCode ();
	}

	public class NSArray : NSObject, IEnumerable<NSObject>
	{
		protected readonly List<NSObject> _items = new List<NSObject> ();
		public NSArray () { }
		protected NSArray (IEnumerable<NSObject> items) { _items.AddRange (items); }
		public nuint Count => (nuint) (ulong) _items.Count;
		public T GetItem<T> (nuint index) where T : class => _items [(int) index.Value] as T;
		public IEnumerator<NSObject> GetEnumerator () => _items.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
		public override string ToString () => "(" + string.Join (", ", _items.Select (i => i?.ToString ())) + ")";
	}

	public class NSArray<T> : NSArray, IEnumerable<T> where T : class
	{
		public NSArray () { }
		public NSArray (IEnumerable<NSObject> items) : base (items) { }
		public new IEnumerator<T> GetEnumerator () => _items.Cast<T> ().GetEnumerator ();
	}

	public class NSMutableArray : NSArray
	{
		public NSMutableArray () { }
		public void Add (NSObject item) => _items.Add (item);
	}

	public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
	{
		protected readonly List<KeyValuePair<NSObject, NSObject>> _pairs = new List<KeyValuePair<NSObject, NSObject>> ();

		public NSDictionary () { }
		/// <summary>Keys and values alternate; strings and numbers become NSString/NSNumber.</summary>
		public NSDictionary (object key, object value, params object[] more)
		{
			Set (FromObject (key), FromObject (value));
			for (int i = 0; i + 1 < more.Length; i += 2)
				Set (FromObject (more [i]), FromObject (more [i + 1]));
		}
		public NSDictionary (NSObject key, NSObject value) { Set (key, value); }

		/// <summary>Reads an XML property list file; null when it is missing or not a dictionary.</summary>
		public static NSDictionary FromFile (string path)
		{
			try {
				return System.IO.File.Exists (path) ? NSBundle.ReadPlist (path) as NSDictionary : null;
			} catch (Exception) {
				return null;
			}
		}

		protected void Set (NSObject key, NSObject value)
		{
			int i = _pairs.FindIndex (p => Equals (p.Key, key));
			if (i >= 0)
				_pairs.RemoveAt (i);
			if (value != null)
				_pairs.Add (new KeyValuePair<NSObject, NSObject> (key, value));
		}

		public NSObject ObjectForKey (NSObject key) => _pairs.FirstOrDefault (p => Equals (p.Key, key)).Value;
		public override NSObject ValueForKey (NSString key) => ObjectForKey (key);
		public bool ContainsKey (NSObject key) => _pairs.Any (p => Equals (p.Key, key));
		public virtual NSObject this [string key] { get => ObjectForKey (new NSString (key)); set => Set (new NSString (key), value); }
		public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator () => _pairs.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
		public override string ToString () => "{" + string.Join (", ", _pairs.Select (p => p.Key + " = " + p.Value)) + "}";
	}

	public class NSMutableDictionary : NSDictionary
	{
		public NSMutableDictionary () { }
		public override void SetValueForKey (NSObject value, NSString key) => Set (key, value);
		public void SetObject (NSObject value, NSObject key) => Set (key, value);
		public void SetValuesForKeysWithDictionary (NSDictionary other) { foreach (var p in other) Set (p.Key, p.Value); }
	}

	public class NSUrl : NSObject
	{
		public NSUrl (string url) { AbsoluteString = url; }
		public static NSUrl FromString (string s) => s == null ? null : new NSUrl (s);
		public static NSUrl FromFilename (string path) => new NSUrl (new Uri (System.IO.Path.GetFullPath (path)).AbsoluteUri);
		/// <summary>
		/// isDir and relativeTo are ignored here; Foundation ends a directory URL with a slash and
		/// resolves a relative path against relativeTo.
		/// </summary>
		public static NSUrl CreateFileUrl (string path, bool isDir, NSUrl relativeTo) => FromFilename (path);
		public string AbsoluteString { get; }
		public bool IsFileUrl => AbsoluteString.StartsWith ("file:", StringComparison.Ordinal) || AbsoluteString.StartsWith ("/", StringComparison.Ordinal);
		public string Path {
			get {
				if (AbsoluteString.StartsWith ("/", StringComparison.Ordinal))
					return Uri.UnescapeDataString (AbsoluteString);
				return Uri.TryCreate (AbsoluteString, UriKind.Absolute, out var u) ? Uri.UnescapeDataString (u.AbsolutePath) : AbsoluteString;
			}
		}
		public override string ToString () => AbsoluteString;
		public override string Description => AbsoluteString;
		protected override bool IsEqualTo (NSObject other) => other is NSUrl u && u.AbsoluteString == AbsoluteString;
		public override int GetHashCode () => AbsoluteString.GetHashCode ();
	}

	public struct NSRange
	{
		public nint Location;
		public nint Length;
		public NSRange (nint location, nint length) { Location = location; Length = length; }
		public NSRange (int location, int length) { Location = location; Length = length; }
		public override string ToString () => $"[{Location}, {Length}]";
	}

	public class NSNotification : NSObject
	{
		public NSNotification (string name, NSObject obj = null, NSDictionary userInfo = null) { Name = name; Object = obj; UserInfo = userInfo; }
		public string Name { get; }
		public NSObject Object { get; }
		public NSDictionary UserInfo { get; }
		public override string Description => Name;
		public override string ToString () => Name;
	}

	public class NSAttributedString : NSObject
	{
		protected readonly List<Tuple<string, NSObject, NSRange>> _attributes = new List<Tuple<string, NSObject, NSRange>> ();
		public NSAttributedString (string value) { Value = value ?? ""; }
		/// <summary>The long AppKit form (font, colors, styles...): only the text is kept.</summary>
		public NSAttributedString (string str, AppKit.NSFont font = null, AppKit.NSColor foregroundColor = null, AppKit.NSColor backgroundColor = null,
			AppKit.NSColor strokeColor = null, AppKit.NSColor underlineColor = null, AppKit.NSParagraphStyle paragraphStyle = null,
			AppKit.NSUnderlineStyle underlineStyle = AppKit.NSUnderlineStyle.None, AppKit.NSUnderlineStyle strikethroughStyle = AppKit.NSUnderlineStyle.None,
			AppKit.NSShadow shadow = null, float strokeWidth = 0, NSObject textEffect = null, NSObject link = null, bool superscript = false,
			NSObject toolTip = null, AppKit.NSLigatureType ligature = AppKit.NSLigatureType.Default) : this (str)
		{
			// Only the foreground colour is kept as an attribute; the Xamarin.Mac constructor
			// stores each attribute it is given.
			if (foregroundColor != null)
				_attributes.Add (Tuple.Create ("NSColor", (NSObject) foregroundColor, new NSRange (0, Value.Length)));
		}
		public string Value { get; protected set; }
		public nint Length => Value.Length;
		public override NSObject MutableCopy ()
		{
			var m = new NSMutableAttributedString (Value);
			m._attributes.AddRange (_attributes);
			return m;
		}
		public NSObject GetAttribute (NSString attribute, nint location, out NSRange effectiveRange)
		{
			for (int i = _attributes.Count - 1; i >= 0; i--) {
				var a = _attributes [i];
				if (a.Item1 == (string) attribute && location >= a.Item3.Location && location < a.Item3.Location + a.Item3.Length) {
					effectiveRange = a.Item3;
					return a.Item2;
				}
			}
			// Without a match this stub gives the whole text as the range; AppKit gives only the
			// run around location that lacks the attribute.
			effectiveRange = new NSRange (0, Value.Length);
			return null;
		}
		public override string ToString () => Value;
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString (string value) : base (value) { }
		public void AddAttribute (NSString attribute, NSObject value, NSRange range) => _attributes.Add (Tuple.Create ((string) attribute, value, range));
		/// <summary>
		/// Does nothing in this stub, unlike AppKit, which sets the alignment of the paragraphs in
		/// the range.
		/// </summary>
		public void SetAlignment (AppKit.NSTextAlignment alignment, NSRange range) { }
	}
}
