// Stand-in for Xamarin.Mac's Foundation.NSBundle: the main bundle is the entry exe's folder, and
// its Info.plist (an XML property list beside the exe) gives the info dictionary.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Linq;

namespace Foundation
{
	public class NSBundle : NSObject
	{
		static NSBundle _main;
		NSDictionary _info;

		NSBundle (string path) { BundlePath = path; }

		public static NSBundle MainBundle => _main ?? (_main = new NSBundle (AppDomain.CurrentDomain.BaseDirectory));

		public string BundlePath { get; }

		public NSDictionary InfoDictionary {
			get {
				if (_info == null) {
					var file = Path.Combine (BundlePath, "Info.plist");
					_info = File.Exists (file) ? ReadPlist (file) as NSDictionary ?? new NSDictionary () : new NSDictionary ();
				}
				return _info;
			}
		}

		public NSObject ObjectForInfoDictionary (string key) => InfoDictionary [key];

		/// <summary>Reads an XML plist: dict, array, string, integer, real, true/false, date.</summary>
		public static NSObject ReadPlist (string file)
		{
			var root = XDocument.Load (file).Root;
			var first = root?.Elements ().FirstOrDefault ();
			return first == null ? null : Convert (first);
		}

		static NSObject Convert (XElement e)
		{
			switch (e.Name.LocalName) {
			case "dict":
				var d = new NSMutableDictionary ();
				var items = e.Elements ().ToList ();
				for (int i = 0; i + 1 < items.Count; i += 2)
					d.SetObject (Convert (items [i + 1]), new NSString (items [i].Value));
				return d;
			case "array":
				var a = new NSMutableArray ();
				foreach (var c in e.Elements ())
					a.Add (Convert (c));
				return a;
			case "integer": return new NSNumber (long.Parse (e.Value.Trim ()));
			case "real": return new NSNumber (double.Parse (e.Value.Trim (), System.Globalization.CultureInfo.InvariantCulture));
			case "true": return new NSNumber (true);
			case "false": return new NSNumber (false);
			case "date": return (NSDate) DateTime.Parse (e.Value.Trim (), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
			// Anything else, <data> included, becomes its text as an NSString. A real plist reader
			// gives NSData for <data>.
			default: return new NSString (e.Value);
			}
		}
	}
}
