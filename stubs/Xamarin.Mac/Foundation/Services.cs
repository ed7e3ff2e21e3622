// Stand-in for Xamarin.Mac's Foundation services that reach other programs or the system:
// NSConnection (vended objects, called from the console), NSDistributedNotificationCenter
// (posts are printed), NSAppleScript (printed, not run), NSAppleEventManager and
// NSAppleEventDescriptor (events come from the console), NSUserNotification(Center) (printed),
// NSUserDefaults (a named suite kept in its preferences file), NSProcessInfo, NSHttpCookieStorage and NSUrlCache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Foundation
{
	public class NSConnection : NSObject
	{
		internal static readonly Dictionary<string, NSObject> Services = new Dictionary<string, NSObject> ();

		/// <summary>Vends obj under name; the console's "call" command reaches it.</summary>
		public static NSConnection CreateService (string name, NSObject root)
		{
			lock (Services)
				Services [name] = root;
			return new NSConnection ();
		}
	}

	public class NSDistributedNotificationCenter : NSObject
	{
		public void PostNotificationName (string name, string anObject, NSDictionary userInfo, bool deliverImmediately)
		{
			Console.WriteLine ("[distributed-notification] " + name + (anObject != null ? " object=" + anObject : "") + (userInfo != null ? " " + userInfo : ""));
		}
	}

	public class NSAppleScript : NSObject
	{
		public NSAppleScript (string source) { Source = source; }
		public string Source { get; }

		/// <summary>Nothing runs AppleScript here: the script is printed and succeeds.</summary>
		public NSAppleEventDescriptor ExecuteAndReturnError (out NSDictionary errorInfo)
		{
			Console.WriteLine ("[applescript] " + (Source ?? "").Replace ("\r", "").Replace ("\n", " \\n "));
			errorInfo = null;
			return new NSAppleEventDescriptor ("");
		}
	}

	public enum AEEventClass : uint { }
	public enum AEEventID : uint { }

	public class NSAppleEventDescriptor : NSObject
	{
		readonly Dictionary<uint, NSAppleEventDescriptor> _params = new Dictionary<uint, NSAppleEventDescriptor> ();

		public NSAppleEventDescriptor () { }
		public NSAppleEventDescriptor (string value) { StringValue = value; }
		public NSAppleEventDescriptor (uint eventClass, uint eventID) { EventClass = eventClass; EventID = eventID; }

		public uint EventClass { get; }
		public uint EventID { get; }
		public string StringValue { get; }
		public int Int32Value {
			get {
				int.TryParse (StringValue, out int v);
				return v;
			}
		}

		public NSAppleEventDescriptor DescriptorForKeyword (uint keyword) => _params.TryGetValue (keyword, out var d) ? d : null;
		public void SetParamDescriptorforKeyword (NSAppleEventDescriptor d, uint keyword) => _params [keyword] = d;
		public override string ToString () => StringValue ?? $"event {EventClass}/{EventID}";
	}

	public class NSAppleEventManager : NSObject
	{
		internal readonly Dictionary<Tuple<uint, uint>, Tuple<NSObject, ObjCRuntime.Selector>> Handlers = new Dictionary<Tuple<uint, uint>, Tuple<NSObject, ObjCRuntime.Selector>> ();

		public static NSAppleEventManager SharedAppleEventManager { get; } = new NSAppleEventManager ();

		internal readonly List<NSAppleEventDescriptor> Held = new List<NSAppleEventDescriptor> ();

		/// <summary>Registers the handler, then delivers to it the events held for it (sent before it existed).</summary>
		public void SetEventHandler (NSObject handler, ObjCRuntime.Selector handleEventSelector, AEEventClass eventClass, AEEventID eventID)
		{
			List<NSAppleEventDescriptor> held;
			lock (Handlers) {
				Handlers [Tuple.Create ((uint) eventClass, (uint) eventID)] = Tuple.Create (handler, handleEventSelector);
				held = Held.FindAll (e => e.EventClass == (uint) eventClass && e.EventID == (uint) eventID);
				Held.RemoveAll (held.Contains);
			}
			foreach (var e in held)
				AppKit.StandInConsole.DeliverAppleEvent (Tuple.Create (handler, handleEventSelector), e);
		}
	}

	public class NSUserNotification : NSObject
	{
		public static readonly NSString NSUserNotificationDefaultSoundName = new NSString ("DefaultSoundName");
		public string Title { get; set; }
		public string InformativeText { get; set; }
		public bool HasActionButton { get; set; }
		public string ActionButtonTitle { get; set; } = "Show";
		public string OtherButtonTitle { get; set; } = "Close";
		public string SoundName { get; set; }
		public NSDate DeliveryDate { get; set; }
		public NSDictionary UserInfo { get; set; }
		public bool Presented { get; internal set; }
	}

	public class UNCDidActivateNotificationEventArgs : EventArgs
	{
		public UNCDidActivateNotificationEventArgs (NSUserNotification notification) { Notification = notification; }
		public NSUserNotification Notification { get; }
	}

	public class UNCDidDeliverNotificationEventArgs : EventArgs
	{
		public UNCDidDeliverNotificationEventArgs (NSUserNotification notification) { Notification = notification; }
		public NSUserNotification Notification { get; }
	}

	public delegate bool UNCShouldPresentNotification (NSUserNotificationCenter center, NSUserNotification notification);

	public class NSUserNotificationCenter : NSObject
	{
		readonly List<NSUserNotification> _delivered = new List<NSUserNotification> ();

		public static NSUserNotificationCenter DefaultUserNotificationCenter { get; } = new NSUserNotificationCenter ();

		public UNCShouldPresentNotification ShouldPresentNotification { get; set; }
		public event EventHandler<UNCDidActivateNotificationEventArgs> DidActivateNotification;
		public event EventHandler<UNCDidDeliverNotificationEventArgs> DidDeliverNotification;

		public NSUserNotification[] DeliveredNotifications { get { lock (_delivered) return _delivered.ToArray (); } }

		/// <summary>Printed at once with its number; the console's "notification n" activates it.</summary>
		public void ScheduleNotification (NSUserNotification n) => DeliverNotification (n);

		public void DeliverNotification (NSUserNotification n)
		{
			int index;
			lock (_delivered) {
				_delivered.Add (n);
				index = _delivered.Count;
			}
			// ShouldPresentNotification is never asked and Presented is always set. The real
			// center asks the delegate before showing a notification it would otherwise hold back.
			n.Presented = true;
			Console.WriteLine ($"[notification] {index}: {n.Title}: {n.InformativeText}" + (n.HasActionButton ? $" [{n.ActionButtonTitle}]" : ""));
			DidDeliverNotification?.Invoke (this, new UNCDidDeliverNotificationEventArgs (n));
		}

		public void RemoveAllDeliveredNotifications () { lock (_delivered) _delivered.Clear (); }

		internal void Activate (NSUserNotification n) => DidActivateNotification?.Invoke (this, new UNCDidActivateNotificationEventArgs (n));
	}

	public enum NSUserDefaultsType { SuiteName = 1 }

	public class NSUserDefaults : NSObject
	{
		static readonly Dictionary<string, Dictionary<string, NSObject>> _suites = new Dictionary<string, Dictionary<string, NSObject>> ();
		readonly Dictionary<string, NSObject> _values;
		readonly string _file;

		/// <summary>A suite is its preferences file, $HOME/Library/Preferences/name.plist: read at first use, written by Synchronize.</summary>
		public NSUserDefaults (string name, NSUserDefaultsType type)
		{
			_file = Path.Combine (Environment.GetEnvironmentVariable ("HOME") ?? "", "Library", "Preferences", name + ".plist");
			lock (_suites) {
				if (!_suites.TryGetValue (name, out _values)) {
					_suites [name] = _values = new Dictionary<string, NSObject> ();
					foreach (var p in NSDictionary.FromFile (_file) ?? new NSDictionary ())
						_values [p.Key.ToString ()] = p.Value;
				}
			}
		}

		public override NSObject ValueForKey (NSString key) { lock (_values) return _values.TryGetValue (key, out var v) ? v : null; }
		public override void SetValueForKey (NSObject value, NSString key) { lock (_values) _values [key] = value; }
		public bool Synchronize ()
		{
			Directory.CreateDirectory (Path.GetDirectoryName (_file));
			lock (_values)
				new XDocument (new XElement ("plist", new XAttribute ("version", "1.0"), Plist (_values))).Save (_file);
			// Always true here, because a failed write throws instead. The real method returns
			// false when it cannot save.
			return true;
		}

		/// <summary>
		/// Every value that is not a dictionary is written as a string element, so numbers and
		/// booleans read back as NSString. A real preferences file keeps their types.
		/// </summary>
		static XElement Plist (object value)
		{
			var pairs = value as IEnumerable<KeyValuePair<string, NSObject>> ?? (value as NSDictionary)?.Select (p => new KeyValuePair<string, NSObject> (p.Key.ToString (), p.Value));
			return pairs == null ? new XElement ("string", value.ToString ())
				: new XElement ("dict", pairs.SelectMany (p => new[] { new XElement ("key", p.Key), Plist (p.Value) }));
		}
	}

	public struct NSOperatingSystemVersion
	{
		public nint Major, Minor, PatchVersion;
		public NSOperatingSystemVersion (nint major, nint minor, nint patch) { Major = major; Minor = minor; PatchVersion = patch; }
	}

	public class NSProcessInfo : NSObject
	{
		public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo ();
		/// <summary>Claims macOS 10.15, a version the app supports.</summary>
		public NSOperatingSystemVersion OperatingSystemVersion => new NSOperatingSystemVersion (10, 15, 0);
	}

	public class NSHttpCookie : NSObject
	{
	}

	public class NSHttpCookieStorage : NSObject
	{
		readonly List<NSHttpCookie> _cookies = new List<NSHttpCookie> ();
		public static NSHttpCookieStorage SharedStorage { get; } = new NSHttpCookieStorage ();
		public NSHttpCookie[] Cookies => _cookies.ToArray ();
		public void DeleteCookie (NSHttpCookie cookie) => _cookies.Remove (cookie);
	}

	public class NSUrlCache : NSObject
	{
		public static NSUrlCache SharedCache { get; } = new NSUrlCache ();
		public void RemoveAllCachedResponses () { }
	}
}
