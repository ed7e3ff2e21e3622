// Stand-in for Xamarin.Mac (AppKit): the text console that replaces the screen, mouse and
// keyboard. Lines are read from standard input on a background thread and each command runs on
// the main loop. End of input quits (as "quit" does).
//
// Commands (<win> is a number from "windows", a title, the controller or window class name,
// the UiManager window name such as window_main, or status-item / popover / open-panel):
//   windows                          list the visible windows (number, title, controller, name)
//   all                              list every window, visible or not
//   show <win>                       each outlet of the window's controller, the window and the
//                                    views shown in it (and their controllers), with its value,
//                                    and the action selectors they offer
//   set <win> <outlet> <value>       type text into a field (Changed fires), set a checkbox
//                                    (on/off/1/0), a radio group's selected tag, a slider's value,
//                                    a popup/combo item (title or #index), a menu's item (title,
//                                    its action goes);
//                                    the control's Activated event fires as a click would
//   press <win> <selector> [<outlet>] call the [Action]/[Export] method with that selector on the
//                                    window's controller, the window, or a shown view or its
//                                    controller; the outlet (if given) is the sender
//   click <win> <outlet|ViewClass>   mouse down on a view (e.g. "click status-item ImageView")
//   close <win>                      the window's close button (WindowShouldClose, then WillClose)
//   alert                            show the alert that waits for an answer
//   answer <n>                       answer that alert with button n (1 = first)
//   choose <path>                    choose this folder/file in the open panel that waits
//   cancel                           cancel that open panel
//   notifications                    list delivered user notifications
//   notification <n>                 click user notification n
//   call <service> <selector> [args] call an [Export]ed selector on the object vended with
//                                    NSConnection.CreateService; args are separated by spaces:
//                                    "text" or bare words -> NSString, 12 / 1.5 / true -> NSNumber,
//                                    @2020-05-01T10:00:00 -> NSDate, [a, b] -> NSArray,
//                                    {"key": value} -> NSDictionary, null
//   event <class> <id> [<key>=<value> ...]  send an Apple event to the handler registered with
//                                    NSAppleEventManager.SetEventHandler; class, id and keys are
//                                    numbers or four-character codes, values are strings; one sent
//                                    before the handler exists (first line: a launch by the event)
//                                    is held and delivered when the handler is registered
//   wait <win|ViewClass|view name|alert|panel> [seconds]   block until it shows (default 30 s);
//                                    "wait !<...>" blocks until it is gone
//   sleep <seconds>                  pause the script
//   quit                             quit the application (WillTerminate runs)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Foundation;

namespace AppKit
{
	static class StandInConsole
	{
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static Thread _thread;

		internal static void Start ()
		{
			if (_thread != null)
				return;
			_thread = new Thread (ReadLoop) { IsBackground = true, Name = "stand-in console" };
			_thread.Start ();
		}

		static void Say (string text) => Console.WriteLine ("[console] " + text);

		static void ReadLoop ()
		{
			string line;
			while ((line = Console.In.ReadLine ()) != null) {
				line = line.Trim ();
				if (line.Length == 0 || line.StartsWith ("#", StringComparison.Ordinal))
					continue;
				if (Console.IsInputRedirected)
					Say ("> " + line);
				var words = Split (line);
				var verb = words [0].ToLowerInvariant ();
				try {
					if (verb == "wait")
						Wait (words);
					else if (verb == "event")
						AppleEvent (words);
					else if (verb == "sleep")
						Thread.Sleep (TimeSpan.FromSeconds (double.Parse (words [1], CultureInfo.InvariantCulture)));
					else
						RunOnMain (() => Execute (verb, words, line));
				} catch (Exception e) {
					Say ("error: " + e.Message);
				}
			}
			Say ("end of input: quitting");
			MainLoop.Post (() => NSApplication.SharedApplication.Terminate (null));
		}

		/// <summary>Runs the command on the main loop; returns when it is done or waits in a modal loop.</summary>
		static void RunOnMain (Action action)
		{
			int depth = MainLoop.Depth;
			var done = new ManualResetEventSlim ();
			MainLoop.Post (() => {
				try {
					action ();
				} catch (UsageError e) {
					Say ("error: " + e.Message);
				} finally {
					done.Set ();
				}
			});
			while (!done.Wait (20)) {
				if (MainLoop.Depth > depth && MainLoop.IsIdle)
					break;
			}
		}

		static void Execute (string verb, List<string> w, string line)
		{
			switch (verb) {
			case "windows":
			case "w":
				ListWindows (true);
				break;
			case "all":
				ListWindows (false);
				break;
			case "show":
				Show (FindWindow (Arg (w, 1)));
				break;
			case "set":
				Set (FindWindow (Arg (w, 1)), Arg (w, 2), Rest (line, 3));
				break;
			case "press":
				Press (FindWindow (Arg (w, 1), true), Arg (w, 2), w.Count > 3 ? w [3] : null);
				break;
			case "click":
				Click (FindWindow (Arg (w, 1), true), Arg (w, 2));
				break;
			case "close":
				var win = FindWindow (Arg (w, 1), true);
				win.PerformClose (win);
				if (win.IsVisible)
					Say ("the window did not close");
				break;
			case "alert":
				var shown = NSApplication.Waiting (NSAlert.Waiting);
				Say (shown == null ? "no alert waits" : "alert: " + shown.MessageText + " | buttons: " + shown.ButtonList);
				break;
			case "answer":
				var alert = NSApplication.Waiting (NSAlert.Waiting);
				if (alert == null)
					throw new UsageError ("no alert waits for an answer");
				if (!alert.Answer (int.Parse (Arg (w, 1))))
					throw new UsageError ("the alert has no button " + w [1]);
				break;
			case "choose":
			case "cancel":
				var panel = NSApplication.Waiting (NSSavePanel.Waiting);
				if (panel == null)
					throw new UsageError ("no open panel waits");
				if (verb == "cancel")
					panel.Cancel ();
				else
					panel.Choose (System.IO.Path.GetFullPath (Rest (line, 1)));
				break;
			case "notifications":
				var all = NSUserNotificationCenter.DefaultUserNotificationCenter.DeliveredNotifications;
				for (int i = 0; i < all.Length; i++)
					Say ($"{i + 1}: {all [i].Title}: {all [i].InformativeText}");
				break;
			case "notification":
				var list = NSUserNotificationCenter.DefaultUserNotificationCenter.DeliveredNotifications;
				int n = int.Parse (Arg (w, 1));
				if (n < 1 || n > list.Length)
					throw new UsageError ("no notification " + n);
				NSUserNotificationCenter.DefaultUserNotificationCenter.Activate (list [n - 1]);
				break;
			case "call":
				Call (Arg (w, 1), Arg (w, 2), Rest (line, 3));
				break;
			case "quit":
			case "q":
				NSApplication.SharedApplication.Terminate (null);
				break;
			default:
				Say ("unknown command '" + verb + "' (windows, all, show, set, press, click, close, alert, answer, choose, cancel, notifications, notification, call, event, wait, sleep, quit)");
				break;
			}
		}

		#region Words

		/// <summary>Words split at blanks; "double quotes" anywhere in a word keep blanks (shell-like).</summary>
		static List<string> Split (string line)
		{
			var words = new List<string> ();
			int i = 0;
			while (i < line.Length) {
				if (char.IsWhiteSpace (line [i])) { i++; continue; }
				var sb = new StringBuilder ();
				bool quoted = false;
				while (i < line.Length && (quoted || !char.IsWhiteSpace (line [i]))) {
					if (line [i] == '"') {
						quoted = !quoted;
						i++;
						continue;
					}
					if (quoted && line [i] == '\\' && i + 1 < line.Length)
						i++;
					sb.Append (line [i++]);
				}
				words.Add (sb.ToString ());
			}
			return words;
		}

		static string Arg (List<string> w, int i)
		{
			if (i >= w.Count)
				throw new UsageError ("missing argument " + i + " for '" + w [0] + "'");
			return w [i];
		}

		/// <summary>The line after the first n words, unquoted when it is one quoted word.</summary>
		static string Rest (string line, int n)
		{
			int i = 0;
			for (int k = 0; k < n; k++) {
				while (i < line.Length && char.IsWhiteSpace (line [i])) i++;
				if (i < line.Length && line [i] == '"') {
					i++;
					while (i < line.Length && line [i] != '"') { if (line [i] == '\\') i++; i++; }
					i++;
				} else {
					while (i < line.Length && !char.IsWhiteSpace (line [i])) i++;
				}
			}
			var rest = i < line.Length ? line.Substring (i).Trim () : "";
			if (rest.Length >= 2 && rest [0] == '"' && rest [rest.Length - 1] == '"' && rest.IndexOf ('"', 1) == rest.Length - 1)
				rest = rest.Substring (1, rest.Length - 2);
			return rest;
		}

		#endregion

		#region Windows and outlets

		static NSWindow[] Visible () => NSApplication.SharedApplication.Windows.Where (x => x.IsVisible).ToArray ();

		static void ListWindows (bool visibleOnly)
		{
			var list = visibleOnly ? Visible () : NSApplication.SharedApplication.Windows;
			if (list.Length == 0)
				Say (visibleOnly ? "no visible windows" : "no windows");
			for (int i = 0; i < list.Length; i++)
				Say ($"{i + 1}: {NSApplication.Describe (list [i])}" + (list [i].IsVisible ? "" : " (hidden)") + (NSApplication.SharedApplication.ModalWindow == list [i] ? " (modal)" : "") + ShownViews (list [i]));
		}

		static string ShownViews (NSWindow w)
		{
			var names = Views (w).Where (v => v.ViewController != null && !v.IsHiddenOrHasHiddenAncestor).Select (v => v.ViewController.GetType ().Name).ToList ();
			return names.Count == 0 ? "" : " showing " + string.Join (", ", names);
		}

		static bool Matches (NSWindow w, string name)
		{
			return string.Equals (w.Title, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals (w.StandInName, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals (w.WindowController?.GetType ().Name, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals (w.GetType ().Name, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals (NSApplication.WindowName (w), name, StringComparison.OrdinalIgnoreCase);
		}

		static NSWindow FindWindow (string name, bool mustBeVisible = false)
		{
			var visible = Visible ();
			if (int.TryParse (name, out int n)) {
				if (n >= 1 && n <= visible.Length)
					return visible [n - 1];
				throw new UsageError ("no visible window " + n);
			}
			var w = visible.FirstOrDefault (x => Matches (x, name));
			if (w == null && !mustBeVisible)
				w = NSApplication.SharedApplication.Windows.LastOrDefault (x => Matches (x, name));
			if (w == null)
				throw new UsageError ("no " + (mustBeVisible ? "visible " : "") + "window '" + name + "'");
			return w;
		}

		static IEnumerable<NSView> Views (NSWindow w)
		{
			var stack = new Stack<NSView> ();
			if (w.ContentView != null)
				stack.Push (w.ContentView);
			while (stack.Count > 0) {
				var v = stack.Pop ();
				yield return v;
				foreach (var s in v.Subviews.Reverse ())
					stack.Push (s);
			}
		}

		/// <summary>The objects whose outlets and actions a window offers: controller, window, then shown views and their controllers.</summary>
		static List<NSObject> Owners (NSWindow w)
		{
			var owners = new List<NSObject> ();
			if (w.WindowController != null)
				owners.Add (w.WindowController);
			owners.Add (w);
			foreach (var v in Views (w)) {
				if (v.IsHiddenOrHasHiddenAncestor)
					continue;
				if (v.ViewController != null && !owners.Contains (v.ViewController))
					owners.Add (v.ViewController);
				if (!owners.Contains (v) && (NibLoader.Outlets (v.GetType ()).Any () || Actions (v.GetType ()).Any ()))
					owners.Add (v);
			}
			return owners;
		}

		static IEnumerable<Tuple<string, MethodInfo>> Actions (Type type)
		{
			for (var t = type; t != null && t != typeof (NSObject); t = t.BaseType) {
				if (t.Assembly == typeof (NSObject).Assembly)
					break;
				foreach (var m in t.GetMethods (AnyInstance | BindingFlags.DeclaredOnly)) {
					var e = m.GetCustomAttribute<ExportAttribute> (false);
					if (e?.Selector != null && !m.IsAbstract && m.GetMethodBody () != null)
						yield return Tuple.Create (e.Selector, m);
				}
			}
		}

		static object FindOutlet (NSWindow w, string name, out NSObject owner)
		{
			foreach (var exact in new [] { true, false })
				foreach (var o in Owners (w))
					foreach (var p in NibLoader.Outlets (o.GetType ()))
						if (exact ? p.Name == name : string.Equals (p.Name, name, StringComparison.OrdinalIgnoreCase)) {
							owner = o;
							return p.GetValue (o);
						}
			throw new UsageError ("no outlet '" + name + "' on " + NSApplication.Describe (w));
		}

		static void Show (NSWindow w)
		{
			Say ("window " + NSApplication.Describe (w) + (w.IsVisible ? " visible" : " hidden"));
			foreach (var o in Owners (w)) {
				Say ("  " + (o is NSWindowController ? "controller " : o is NSViewController ? "view controller " : o is NSWindow ? "window " : "view ") + o.GetType ().Name);
				foreach (var p in NibLoader.Outlets (o.GetType ()))
					Say ("    " + p.Name + " = " + Value (p.GetValue (o)));
				var actions = Actions (o.GetType ()).Select (a => a.Item1).Where (s => s != "initWithCoder:").Distinct ().ToList ();
				if (actions.Count > 0)
					Say ("    actions: " + string.Join (" ", actions));
			}
		}

		static string Quote (string s) => "\"" + (s ?? "").Replace ("\n", "\\n") + "\"";

		static string Value (object o)
		{
			string flags = "";
			if (o is NSView v && v.IsHiddenOrHasHiddenAncestor)
				flags += v.Hidden ? " [hidden]" : " [hidden by superview]";
			if (o is NSControl c && !c.Enabled)
				flags += " [disabled]";
			switch (o) {
			case null: return "null";
			case NSPopUpButton p: return $"{o.GetType ().Name} selected {Quote (p.TitleOfSelectedItem)} items [{string.Join (", ", p.ItemTitles ().Select (Quote))}]" + flags;
			case NSButton b: return $"{o.GetType ().Name} title {Quote (b.Title)} state {b.State}" + flags;
			case NSComboBox cb: return $"{o.GetType ().Name} text {Quote (cb.StringValue)} items [{string.Join (", ", cb.Values.Select (x => Quote (x?.ToString ())))}]" + flags;
			case NSTextField t: return $"{o.GetType ().Name} text {Quote (t.StringValue)}" + flags;
			case NSMatrix m: return $"{o.GetType ().Name} selected tag {m.SelectedTag}" + flags;
			case NSSlider s: return $"{o.GetType ().Name} value {s.DoubleValue}" + flags;
			case NSImageView iv: return $"{o.GetType ().Name} {iv.Image?.ToString () ?? "no image"}" + flags;
			case NSProgressIndicator pi: return $"{o.GetType ().Name} value {pi.DoubleValue}" + (pi.Animating ? " animating" : "") + flags;
			case NSBox box: return $"{o.GetType ().Name} title {Quote (box.Title)}" + flags;
			case NSView view: return view.GetType ().Name + flags;
			case NSButtonCell bc: return $"{o.GetType ().Name} title {Quote (bc.Title)} state {bc.State}";
			case NSCell cell: return $"{o.GetType ().Name} {Quote (cell.Title)}";
			case NSMenu menu: return $"NSMenu [{string.Join (", ", menu.ItemArray ().Select (i => Quote (i.Title) + (i.Hidden ? " hidden" : "")))}]";
			default: return o.GetType ().Name + " " + o;
			}
		}

		static void Set (NSWindow w, string outlet, string value)
		{
			var target = FindOutlet (w, outlet, out _);
			if (target is NSControl control && !control.Enabled)
				throw new UsageError (outlet + " is disabled");
			if (target is NSView view && view.IsHiddenOrHasHiddenAncestor)
				throw new UsageError (outlet + " is hidden");
			switch (target) {
			case NSPopUpButton p:
				p.Choose (value.StartsWith ("#", StringComparison.Ordinal) ? int.Parse (value.Substring (1)) : p.IndexOfItem (value));
				break;
			case NSMenu menu:
				(menu.ItemArray ().FirstOrDefault (i => i.Title == value && !i.Hidden) ?? throw new UsageError ("no item " + value)).OnActivated ();
				break;
			case NSButton b:
				b.State = OnOff (value);
				b.OnActivated ();
				break;
			case NSComboBox cb:
				if (value.StartsWith ("#", StringComparison.Ordinal))
					cb.SelectItem (int.Parse (value.Substring (1)));
				else
					cb.ChooseText (value);
				break;
			case NSTextField t:
				t.TypeText (value);
				break;
			case NSMatrix m:
				if (!m.SelectCellWithTag (int.Parse (value)))
					throw new UsageError ("no cell with tag " + value);
				m.OnActivated ();
				break;
			case NSSlider s:
				s.DoubleValue = double.Parse (value, CultureInfo.InvariantCulture);
				s.OnActivated ();
				break;
			case NSCell c:
				c.State = OnOff (value);
				break;
			case NSControl c:
				c.StringValue = value;
				c.OnActivated ();
				break;
			default:
				throw new UsageError ("cannot set " + outlet + " (" + (target?.GetType ().Name ?? "null") + ")");
			}
			Say (outlet + " = " + Value (target));
		}

		static NSCellStateValue OnOff (string v)
		{
			switch (v.ToLowerInvariant ()) {
			case "on": case "1": case "true": case "yes": return NSCellStateValue.On;
			case "mixed": case "-1": return NSCellStateValue.Mixed;
			default: return NSCellStateValue.Off;
			}
		}

		static void Press (NSWindow w, string selector, string outlet)
		{
			object sender = null;
			if (outlet != null)
				sender = FindOutlet (w, outlet, out _);
			foreach (var o in Owners (w))
				foreach (var a in Actions (o.GetType ()))
					if (a.Item1 == selector || a.Item1 == selector + ":" || string.Equals (a.Item2.Name, selector, StringComparison.OrdinalIgnoreCase)) {
						var ps = a.Item2.GetParameters ();
						var args = ps.Select ((p, i) => i == 0 && sender != null && p.ParameterType.IsInstanceOfType (sender) ? sender : (p.ParameterType.IsValueType ? Activator.CreateInstance (p.ParameterType) : null)).ToArray ();
						Say ("pressing " + a.Item1 + " on " + o.GetType ().Name);
						a.Item2.Invoke (o, args);
						return;
					}
			throw new UsageError ("no action '" + selector + "' on " + NSApplication.Describe (w));
		}

		static void Click (NSWindow w, string name)
		{
			NSView view = null;
			try {
				view = FindOutlet (w, name, out _) as NSView;
			} catch (Exception) {
			}
			view = view ?? Views (w).FirstOrDefault (v => string.Equals (v.GetType ().Name, name, StringComparison.OrdinalIgnoreCase));
			if (view == null)
				throw new UsageError ("no view '" + name + "' in " + NSApplication.Describe (w));
			// The synthesized event sets only its type and window, and the view gets MouseDown and
			// MouseUp one right after the other. For a control, PerformClick then sends the
			// action. In AppKit, the window dispatches a real mouse event that carries a location,
			// and the control tracks the mouse itself.
			var ev = new NSEvent { Type = NSEventType.LeftMouseDown, Window = w };
			view.MouseDown (ev);
			view.MouseUp (ev);
			if (view is NSControl c)
				c.PerformClick (null);
		}

		#endregion

		#region Wait

		static void Wait (List<string> w)
		{
			var what = Arg (w, 1);
			bool gone = what.StartsWith ("!", StringComparison.Ordinal);
			if (gone)
				what = what.Substring (1);
			double seconds = w.Count > 2 ? double.Parse (w [2], CultureInfo.InvariantCulture) : 30;
			var until = DateTime.UtcNow.AddSeconds (seconds);
			while (true) {
				bool shown = false;
				var check = new ManualResetEventSlim ();
				MainLoop.Post (() => { try { shown = IsShown (what); } finally { check.Set (); } });
				check.Wait ();
				if (shown != gone) {
					Say ("wait: " + (gone ? "gone: " : "shown: ") + what);
					return;
				}
				if (DateTime.UtcNow > until) {
					Say ("wait: timed out for " + (gone ? "!" : "") + what);
					return;
				}
				Thread.Sleep (50);
			}
		}

		static bool IsShown (string what)
		{
			switch (what.ToLowerInvariant ()) {
			case "alert":
				return NSApplication.Waiting (NSAlert.Waiting) != null;
			case "panel":
			case "open-panel":
				return NSApplication.Waiting (NSSavePanel.Waiting) != null;
			}
			foreach (var win in Visible ()) {
				if (Matches (win, what))
					return true;
				foreach (var v in Views (win)) {
					if (v.IsHiddenOrHasHiddenAncestor)
						continue;
					if (string.Equals (v.GetType ().Name, what, StringComparison.OrdinalIgnoreCase))
						return true;
					var c = v.ViewController;
					if (c != null && (string.Equals (c.GetType ().Name, what, StringComparison.OrdinalIgnoreCase) || string.Equals (ViewName (c), what, StringComparison.OrdinalIgnoreCase)))
						return true;
				}
			}
			return false;
		}

		/// <summary>The UiManager view name from the controller's [AttView("...")] attribute, if any.</summary>
		static string ViewName (NSViewController c)
		{
			foreach (var a in c.GetType ().GetCustomAttributes (true)) {
				var f = a.GetType ().GetField ("viewName");
				if (f != null)
					return f.GetValue (a) as string;
			}
			return null;
		}

		#endregion

		#region Messages from other programs

		static void Call (string service, string selector, string args)
		{
			NSObject target;
			lock (NSConnection.Services)
				NSConnection.Services.TryGetValue (service, out target);
			if (target == null)
				throw new UsageError ("no service vended as '" + service + "'");
			var action = Actions (target.GetType ()).FirstOrDefault (a => a.Item1 == selector)
				?? Actions (target.GetType ()).FirstOrDefault (a => a.Item1 == selector + ":");
			if (action == null)
				throw new UsageError ("'" + service + "' has no selector " + selector);
			var values = new ValueParser (args).All ();
			var ps = action.Item2.GetParameters ();
			if (values.Count != ps.Length)
				throw new UsageError ($"{action.Item1} takes {ps.Length} argument(s), {values.Count} given");
			var converted = ps.Select ((p, i) => Convert (values [i], p.ParameterType)).ToArray ();
			object result;
			try {
				result = action.Item2.Invoke (target, converted);
			} catch (TargetInvocationException e) {
				// As with distributed objects, the exception goes back to the caller and the app goes on.
				Say (action.Item1 + " raised " + e.InnerException);
				return;
			}
			Say (action.Item1 + " returned " + (action.Item2.ReturnType == typeof (void) ? "(void)" : result == null ? "nil" : result.ToString ()));
		}

		static object Convert (object v, Type type)
		{
			if (v == null)
				return type.IsValueType ? Activator.CreateInstance (type) : null;
			if (type == typeof (string))
				return v.ToString ();
			if (type == typeof (bool))
				return v is bool b ? b : System.Convert.ToDouble (v, CultureInfo.InvariantCulture) != 0;
			if (type.IsPrimitive)
				return System.Convert.ChangeType (v is bool bb ? (bb ? 1 : 0) : v, type, CultureInfo.InvariantCulture);
			if (type == typeof (nint))
				return (nint) System.Convert.ToInt64 (v, CultureInfo.InvariantCulture);
			if (type == typeof (DateTime))
				return v is DateTime d ? d : DateTime.Parse (v.ToString (), CultureInfo.InvariantCulture);
			var ns = ToNS (v);
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof (NSArray<>) && ns is NSArray arr)
				return Activator.CreateInstance (type, (IEnumerable<NSObject>) arr.ToList ());
			return ns;
		}

		static NSObject ToNS (object v)
		{
			switch (v) {
			case null: return null;
			case string s: return new NSString (s);
			case bool b: return new NSNumber (b);
			case long l: return new NSNumber (l);
			case double d: return new NSNumber (d);
			case DateTime t: return (NSDate) t;
			case List<object> list:
				var a = new NSMutableArray ();
				foreach (var x in list)
					a.Add (ToNS (x));
				return a;
			case List<KeyValuePair<string, object>> pairs:
				var dict = new NSMutableDictionary ();
				foreach (var p in pairs)
					dict.SetObject (ToNS (p.Value), new NSString (p.Key));
				return dict;
			default: return new NSString (v.ToString ());
			}
		}

		/// <summary>JSON-ish values: "text", bare words, numbers, true/false, null, @date, [..], {..}.</summary>
		class ValueParser
		{
			readonly string _s;
			int _i;
			public ValueParser (string s) { _s = s ?? ""; }

			void Skip () { while (_i < _s.Length && (char.IsWhiteSpace (_s [_i]) || _s [_i] == ',')) _i++; }

			public List<object> All ()
			{
				var list = new List<object> ();
				Skip ();
				while (_i < _s.Length) {
					list.Add (Value ());
					Skip ();
				}
				return list;
			}

			object Value ()
			{
				Skip ();
				char c = _s [_i];
				if (c == '"' || c == '\'')
					return Quoted ();
				if (c == '[') {
					_i++;
					var list = new List<object> ();
					Skip ();
					while (_i < _s.Length && _s [_i] != ']') {
						list.Add (Value ());
						Skip ();
					}
					_i++;
					return list;
				}
				if (c == '{') {
					_i++;
					var pairs = new List<KeyValuePair<string, object>> ();
					Skip ();
					while (_i < _s.Length && _s [_i] != '}') {
						var key = Value ()?.ToString ();
						Skip ();
						if (_i < _s.Length && _s [_i] == ':')
							_i++;
						pairs.Add (new KeyValuePair<string, object> (key, Value ()));
						Skip ();
					}
					_i++;
					return pairs;
				}
				int start = _i;
				while (_i < _s.Length && !char.IsWhiteSpace (_s [_i]) && ",]}".IndexOf (_s [_i]) < 0 && !(_s [_i] == ':' && start < _i && _i + 1 < _s.Length && char.IsWhiteSpace (_s [_i + 1])))
					_i++;
				var word = _s.Substring (start, _i - start);
				if (word == "null" || word == "nil")
					return null;
				if (word == "true" || word == "yes")
					return true;
				if (word == "false" || word == "no")
					return false;
				if (word.StartsWith ("@", StringComparison.Ordinal))
					return DateTime.Parse (word.Substring (1), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
				if (long.TryParse (word, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l))
					return l;
				if (double.TryParse (word, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
					return d;
				return word;
			}

			string Quoted ()
			{
				char q = _s [_i++];
				var sb = new StringBuilder ();
				while (_i < _s.Length && _s [_i] != q) {
					if (_s [_i] == '\\' && _i + 1 < _s.Length)
						_i++;
					sb.Append (_s [_i++]);
				}
				_i++;
				return sb.ToString ();
			}
		}

		static uint Code (string s)
		{
			if (uint.TryParse (s, out uint n))
				return n;
			if (s.Length == 4)
				return (uint) (s [0] << 24 | s [1] << 16 | s [2] << 8 | s [3]);
			throw new UsageError ("'" + s + "' is neither a number nor a four-character code");
		}

		/// <summary>
		/// An event sent before the app has registered its handler (e.g. the first input line: the
		/// app launched by the event) is held and delivered when SetEventHandler registers it.
		/// </summary>
		static void AppleEvent (List<string> w)
		{
			uint cls = Code (Arg (w, 1)), id = Code (Arg (w, 2));
			Tuple<NSObject, ObjCRuntime.Selector> handler;
			var ev = new NSAppleEventDescriptor (cls, id);
			foreach (var kv in w.Skip (3)) {
				int eq = kv.IndexOf ('=');
				if (eq <= 0)
					throw new UsageError ("keyword parameters are written key=value");
				ev.SetParamDescriptorforKeyword (new NSAppleEventDescriptor (kv.Substring (eq + 1)), Code (kv.Substring (0, eq)));
			}
			var manager = NSAppleEventManager.SharedAppleEventManager;
			lock (manager.Handlers) {
				if (!manager.Handlers.TryGetValue (Tuple.Create (cls, id), out handler)) {
					manager.Held.Add (ev);
					Say ($"Apple event {cls}/{id} held until a handler is registered");
					return;
				}
			}
			RunOnMain (() => DeliverAppleEvent (handler, ev));
		}

		internal static void DeliverAppleEvent (Tuple<NSObject, ObjCRuntime.Selector> handler, NSAppleEventDescriptor ev)
		{
			var action = Actions (handler.Item1.GetType ()).FirstOrDefault (a => a.Item1 == handler.Item2.Name);
			if (action == null)
				throw new UsageError ("the handler has no method exported as " + handler.Item2.Name);
			// The reply is a fresh, empty descriptor that nothing reads afterwards, so anything
			// the handler writes into it is discarded. In AppKit, the Apple Event Manager supplies
			// the reply event, and that reply goes back to the sender.
			action.Item2.Invoke (handler.Item1, new object[] { ev, new NSAppleEventDescriptor () });
			Say ("Apple event delivered to " + handler.Item1.GetType ().Name + "." + action.Item2.Name);
		}

		#endregion
	}

	/// <summary>A console command that cannot be carried out: reported, and the app goes on.</summary>
	class UsageError : Exception
	{
		public UsageError (string message) : base (message) { }
	}
}
