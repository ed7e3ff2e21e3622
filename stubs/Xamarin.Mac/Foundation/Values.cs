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
		public static readonly NSString Empty = new NSString ("");
		readonly string _value;
		public NSString (string s) { _value = s ?? ""; }
		public nint Length => _value.Length;
		public static implicit operator string (NSString s) => s?._value;
		public static explicit operator NSString (string s) => s == null ? null : new NSString (s);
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
		public NSNumber (uint v) { _value = v; }
		public NSNumber (long v) { _value = v; }
		public NSNumber (ulong v) { _value = v; }
		public NSNumber (float v) { _value = v; }
		public NSNumber (double v) { _value = v; }
		public NSNumber (nint v) { _value = v.Value; }
		public NSNumber (nfloat v) { _value = v.Value; }

		public static NSNumber FromBoolean (bool v) => new NSNumber (v);
		public static NSNumber FromInt32 (int v) => new NSNumber (v);
		public static NSNumber FromInt64 (long v) => new NSNumber (v);
		public static NSNumber FromUInt32 (uint v) => new NSNumber (v);
		public static NSNumber FromFloat (float v) => new NSNumber (v);
		public static NSNumber FromDouble (double v) => new NSNumber (v);
		public static NSNumber FromNInt (nint v) => new NSNumber (v);

		public bool BoolValue => _value != 0;
		public int Int32Value => (int) _value;
		public uint UInt32Value => (uint) _value;
		public long Int64Value => (long) _value;
		public nint NIntValue => (long) _value;
		public float FloatValue => (float) _value;
		public double DoubleValue => _value;
		public string StringValue => ToString ();

		public static implicit operator NSNumber (bool v) => new NSNumber (v);
		public static implicit operator NSNumber (int v) => new NSNumber (v);
		public static implicit operator NSNumber (long v) => new NSNumber (v);
		public static implicit operator NSNumber (float v) => new NSNumber (v);
		public static implicit operator NSNumber (double v) => new NSNumber (v);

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
		public static NSDate Now => new NSDate ();
		public static NSDate FromTimeIntervalSinceReferenceDate (double seconds) => new NSDate (seconds);
		public static NSDate FromTimeIntervalSince1970 (double seconds) => new NSDate (seconds - (_reference - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
		public static NSDate FromTimeIntervalSinceNow (double seconds) => new NSDate (new NSDate ().SecondsSinceReferenceDate + seconds);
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
		public NSObject this [nuint index] => _items [(int) index.Value];
		public static NSArray FromObjects (params object[] items) => new NSArray (items.Select (FromObject));
		public static NSArray FromNSObjects (params NSObject[] items) => new NSArray (items);
		public static NSArray FromStrings (params string[] items) => new NSArray (items.Select (s => (NSObject) new NSString (s)));
		public static NSArray FromArray (NSArray a) => new NSArray (a._items);
		public static T[] ArrayFromHandle<T> (IntPtr handle) where T : class => new T[0];
		public IEnumerator<NSObject> GetEnumerator () => _items.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
		public override string ToString () => "(" + string.Join (", ", _items.Select (i => i?.ToString ())) + ")";
	}

	public class NSArray<T> : NSArray, IEnumerable<T> where T : class
	{
		public NSArray () { }
		public NSArray (IEnumerable<NSObject> items) : base (items) { }
		public new T this [nuint index] => _items [(int) index.Value] as T;
		public static NSArray<T> FromNSObjects (params T[] items) => new NSArray<T> (items.Cast<NSObject> ());
		public new IEnumerator<T> GetEnumerator () => _items.Cast<T> ().GetEnumerator ();
	}

	public class NSMutableArray : NSArray
	{
		public NSMutableArray () { }
		public NSMutableArray (nuint capacity) { }
		public void Add (NSObject item) => _items.Add (item);
		public void Insert (NSObject item, nint index) => _items.Insert ((int) index, item);
		public void RemoveObject (nint index) => _items.RemoveAt ((int) index);
		public void RemoveAllObjects () => _items.Clear ();
		public void AddObjects (params NSObject[] items) => _items.AddRange (items);
	}

	public class NSMutableArray<T> : NSMutableArray, IEnumerable<T> where T : class
	{
		public void Add (T item) => _items.Add (item as NSObject);
		public new IEnumerator<T> GetEnumerator () => _items.Cast<T> ().GetEnumerator ();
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

		public static NSDictionary FromObjectsAndKeys (object[] objects, object[] keys)
		{
			var d = new NSDictionary ();
			for (int i = 0; i < keys.Length; i++)
				d.Set (FromObject (keys [i]), FromObject (objects [i]));
			return d;
		}

		protected void Set (NSObject key, NSObject value)
		{
			int i = _pairs.FindIndex (p => Equals (p.Key, key));
			if (i >= 0)
				_pairs.RemoveAt (i);
			if (value != null)
				_pairs.Add (new KeyValuePair<NSObject, NSObject> (key, value));
		}

		public nuint Count => (nuint) (ulong) _pairs.Count;
		public NSObject[] Keys => _pairs.Select (p => p.Key).ToArray ();
		public NSObject[] Values => _pairs.Select (p => p.Value).ToArray ();
		public NSObject ObjectForKey (NSObject key) => _pairs.FirstOrDefault (p => Equals (p.Key, key)).Value;
		public override NSObject ValueForKey (NSString key) => ObjectForKey (key);
		public bool ContainsKey (NSObject key) => _pairs.Any (p => Equals (p.Key, key));
		public bool TryGetValue (NSObject key, out NSObject value) { value = ObjectForKey (key); return value != null; }
		public virtual NSObject this [NSObject key] { get => ObjectForKey (key); set => Set (key, value); }
		public virtual NSObject this [NSString key] { get => ObjectForKey (key); set => Set (key, value); }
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
		public void Add (NSObject key, NSObject value) => Set (key, value);
		public void Remove (NSObject key) => Set (key, null);
		public void RemoveObjectForKey (NSObject key) => Set (key, null);
		public void Clear () => _pairs.Clear ();
		public void SetValuesForKeysWithDictionary (NSDictionary other) { foreach (var p in other) Set (p.Key, p.Value); }
	}

	public class NSUrl : NSObject
	{
		public NSUrl (string url) { AbsoluteString = url; }
		public NSUrl (string path, bool isDir) { AbsoluteString = new Uri (path).AbsoluteUri; }
		public static NSUrl FromString (string s) => s == null ? null : new NSUrl (s);
		public static NSUrl FromFilename (string path) => new NSUrl (new Uri (System.IO.Path.GetFullPath (path)).AbsoluteUri);
		public static NSUrl CreateFileUrl (string path, NSUrl relativeTo = null) => FromFilename (path);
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
		public string Scheme => Uri.TryCreate (AbsoluteString, UriKind.Absolute, out var u) ? u.Scheme : "";
		public string Host => Uri.TryCreate (AbsoluteString, UriKind.Absolute, out var u) ? u.Host : "";
		public string Query => Uri.TryCreate (AbsoluteString, UriKind.Absolute, out var u) ? u.Query.TrimStart ('?') : "";
		public string Fragment => Uri.TryCreate (AbsoluteString, UriKind.Absolute, out var u) ? u.Fragment.TrimStart ('#') : "";
		public string LastPathComponent => System.IO.Path.GetFileName (Path.TrimEnd ('/'));
		public override string ToString () => AbsoluteString;
		public override string Description => AbsoluteString;
		public static implicit operator NSUrl (Uri u) => new NSUrl (u.AbsoluteUri);
		public static implicit operator Uri (NSUrl u) => new Uri (u.AbsoluteString);
		protected override bool IsEqualTo (NSObject other) => other is NSUrl u && u.AbsoluteString == AbsoluteString;
		public override int GetHashCode () => AbsoluteString.GetHashCode ();
	}

	public class NSUrlRequest : NSObject
	{
		public NSUrlRequest (NSUrl url) { Url = url; }
		public static NSUrlRequest FromUrl (NSUrl url) => new NSUrlRequest (url);
		public NSUrl Url { get; }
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
			effectiveRange = new NSRange (0, Value.Length);
			return null;
		}
		public override string ToString () => Value;
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString (string value) : base (value) { }
		public NSMutableAttributedString (NSAttributedString other) : base (other?.Value) { }
		public void AddAttribute (NSString attribute, NSObject value, NSRange range) => _attributes.Add (Tuple.Create ((string) attribute, value, range));
		public void SetAlignment (AppKit.NSTextAlignment alignment, NSRange range) { }
		public void Append (NSAttributedString other) => Value += other?.Value;
		public void BeginEditing () { }
		public void EndEditing () { }
	}
}
