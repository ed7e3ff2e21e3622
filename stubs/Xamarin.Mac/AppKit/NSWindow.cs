// Stand-in for Xamarin.Mac's AppKit windows and controllers: NSWindow, NSWindowDelegate,
// NSWindowController, NSViewController, NSPopover, NSStatusBar/NSStatusItem and NSScreen, plus the
// nib stand-in (NibLoader). A window becoming visible or hidden is printed as "[window] ...".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSRectEdge : ulong { MinYEdge = 1 }

	public class NSWindowDelegate : NSObject
	{
		public NSWindowDelegate () { }
		public virtual bool WindowShouldClose (NSObject sender) => true;
		public virtual void WillClose (NSNotification notification) { }
		public virtual void DidResize (NSNotification notification) { }
		public virtual void DidBecomeKey (NSNotification notification) { }
	}

	public class NSWindow : NSResponder
	{
		NSView _contentView;
		CGRect _frame = new CGRect (0, 0, 480, 360);
		bool _visible;

		public NSWindow () { Register (); }
		public NSWindow (IntPtr handle) : base (handle) { Register (); }
		public NSWindow (NSCoder coder) : base (coder) { Register (); }

		void Register () => NSApplication.SharedApplication.AddWindow (this);

		public string Title { get; set; } = "";
		public NSWindowController WindowController { get; set; }
		public NSWindowDelegate Delegate { get; set; }

		/// <summary>Name used by the console when this window has no title (status item, popover).</summary>
		internal string StandInName { get; set; }

		public event EventHandler WillClose;
		public event EventHandler DidResize;
		public event EventHandler DidBecomeKey;

		public NSView ContentView {
			get {
				if (_contentView == null)
					ContentView = new NSView (new CGRect (CGPoint.Empty, _frame.Size));
				return _contentView;
			}
			set {
				_contentView?.MoveToWindow (null);
				_contentView = value;
				if (value != null) {
					value.RemoveFromSuperview ();
					value.MoveToWindow (this);
				}
			}
		}

		public bool IsVisible { get => _visible; set => SetVisible (value); }

		public void SetFrame (CGRect frame, bool display)
		{
			bool resized = frame.Size != _frame.Size;
			_frame = frame;
			if (resized)
				OnResize ();
		}
		public void SetContentSize (CGSize size)
		{
			ContentView.SetFrameSize (size);
			SetFrame (new CGRect (_frame.Location, size), true);
		}
		public void SetFrameTopLeftPoint (CGPoint point) => _frame = new CGRect (new CGPoint (point.X, point.Y - _frame.Height), _frame.Size);
		public void DisplayIfNeeded () { }

		void OnResize ()
		{
			var n = new NSNotification ("NSWindowDidResizeNotification", this);
			Delegate?.DidResize (n);
			DidResize?.Invoke (this, EventArgs.Empty);
		}

		internal void SetVisible (bool visible)
		{
			if (_visible == visible)
				return;
			_visible = visible;
			Console.WriteLine ("[window] " + (visible ? "shown: " : "hidden: ") + NSApplication.Describe (this));
			if (visible) {
				NSApplication.SharedApplication.KeyWindow = this;
				Delegate?.DidBecomeKey (new NSNotification ("NSWindowDidBecomeKeyNotification", this));
				DidBecomeKey?.Invoke (this, EventArgs.Empty);
			} else if (NSApplication.SharedApplication.KeyWindow == this) {
				NSApplication.SharedApplication.KeyWindow = null;
			}
			MainLoop.Wake ();
		}

		public virtual void MakeKeyAndOrderFront (NSObject sender) => SetVisible (true);
		public virtual void OrderFront (NSObject sender) => SetVisible (true);
		public virtual void OrderOut (NSObject sender) => SetVisible (false);

		/// <summary>Closes: WillClose goes to the delegate and the event, then the window hides.</summary>
		public virtual void Close ()
		{
			var n = new NSNotification ("NSWindowWillCloseNotification", this);
			Delegate?.WillClose (n);
			WillClose?.Invoke (this, EventArgs.Empty);
			SetVisible (false);
		}

		/// <summary>The close button: the delegate's WindowShouldClose may refuse, otherwise Close.</summary>
		public virtual void PerformClose (NSObject sender)
		{
			if (Delegate != null && !Delegate.WindowShouldClose (this))
				return;
			Close ();
		}

		public override string ToString () => NSApplication.Describe (this);
	}

	public class NSWindowController : NSResponder
	{
		NSWindow _window;
		bool _loading;

		public NSWindowController () { }
		public NSWindowController (IntPtr handle) : base (handle) { }
		public NSWindowController (NSCoder coder) : base (coder) { }
		public NSWindowController (string windowNibName) { WindowNibName = windowNibName; }

		public string WindowNibName { get; }

		/// <summary>With a nib name, the first read loads the nib stand-in (see NibLoader).</summary>
		public virtual NSWindow Window {
			get {
				if (_window == null && WindowNibName != null && !_loading) {
					_loading = true;
					try {
						WindowWillLoad ();
						NibLoader.LoadWindow (this, w => { _window = w; w.WindowController = this; });
					} finally {
						_loading = false;
					}
					WindowDidLoad ();
				}
				return _window;
			}
			set {
				_window = value;
				if (value != null)
					value.WindowController = this;
			}
		}

		public virtual void WindowWillLoad () { }
		public virtual void WindowDidLoad () { }
		public virtual void Close () => Window?.Close ();
	}

	public class NSViewController : NSResponder
	{
		NSView _view;
		bool _loading;

		public NSViewController () { }
		public NSViewController (IntPtr handle) : base (handle) { }
		public NSViewController (NSCoder coder) : base (coder) { }
		public NSViewController (string nibNameOrNull, NSBundle nibBundleOrNull) { NibName = nibNameOrNull; NibBundle = nibBundleOrNull; }

		public string NibName { get; }
		public NSBundle NibBundle { get; }

		/// <summary>With a nib name, the first read loads the nib stand-in (see NibLoader).</summary>
		public virtual NSView View {
			get {
				if (_view == null && !_loading) {
					_loading = true;
					try {
						if (NibName != null)
							NibLoader.LoadView (this, v => SetView (v));
						else
							LoadView ();
					} finally {
						_loading = false;
					}
					ViewDidLoad ();
				}
				return _view;
			}
			set => SetView (value);
		}

		void SetView (NSView v)
		{
			_view = v;
			if (v != null)
				v.ViewController = this;
		}

		public virtual void LoadView ()
		{
			if (_view == null)
				SetView (new NSView ());
		}
		public virtual void ViewDidLoad () { }
	}

	public class NSPopover : NSResponder
	{
		NSWindow _window;

		public NSPopover () { }

		public NSViewController ContentViewController { get; set; }
		public bool Animates { get; set; }
		public bool Shown => _window != null && _window.IsVisible;
		public event EventHandler DidClose;
		public event EventHandler WillShow;

		/// <summary>Shows the content controller's view in a window of its own (named "popover").</summary>
		public void Show (CGRect relativeToRect, NSView positioningView, NSRectEdge preferredEdge)
		{
			if (_window == null)
				_window = new NSWindow { StandInName = "popover" };
			var view = ContentViewController?.View;
			if (view != null && _window.ContentView != view)
				_window.ContentView = view;
			WillShow?.Invoke (this, EventArgs.Empty);
			_window.MakeKeyAndOrderFront (this);
		}

		public void PerformClose (NSObject sender) => Close ();

		public void Close ()
		{
			if (!Shown)
				return;
			_window.OrderOut (this);
			DidClose?.Invoke (this, EventArgs.Empty);
		}
	}

	public class NSStatusItem : NSObject
	{
		readonly NSWindow _window = new NSWindow { StandInName = "status-item" };
		NSView _view;

		internal NSStatusItem (nfloat length) { Length = length; }
		internal void Remove () => _window.OrderOut (this);

		public nfloat Length { get; set; }

		/// <summary>The item's custom view lives in a window named "status-item", shown while the item exists.</summary>
		public NSView View {
			get => _view;
			set {
				_view = value;
				var holder = new NSView ();
				if (value != null)
					holder.AddSubview (value);
				_window.ContentView = holder;
				_window.OrderFront (this);
			}
		}
	}

	public class NSStatusBar : NSObject
	{
		public static NSStatusBar SystemStatusBar { get; } = new NSStatusBar ();
		public NSStatusItem CreateStatusItem (nfloat length) => new NSStatusItem (length);
		public void RemoveStatusItem (NSStatusItem item) => item?.Remove ();
	}

	public class NSScreen : NSObject
	{
		public static NSScreen MainScreen { get; } = new NSScreen ();
		public CGRect Frame => new CGRect (0, 0, 1440, 900);
	}

	/// <summary>
	/// The nib stand-in. A controller with a nib name gets, on first use of View or Window, an
	/// instance of the class registered ([Register]) under that nib name, else (for a window) the
	/// class the controller's Window property is typed as, or else the base class.
	/// Each [Outlet] property of the controller and of that view or window (and, a few levels deep,
	/// of the objects made for them) that is null gets a new instance of its declared type; views
	/// made this way become subviews of the view or window content they belong to. Then AwakeFromNib
	/// runs on every object made, the root and the controller. A view controller whose own outlets
	/// include the nib's class (a second, mirrored layout) gets a plain container view holding one
	/// instance of that class as its first subview. A window nib that no class is registered under
	/// gets the class of the controller's strongly typed Window property.
	/// </summary>
	public static class NibLoader
	{
		static Dictionary<string, Type> _registered;
		/// <summary>
		/// Menu items that a nib holds, by "class.outlet", for code that goes through a menu's items
		/// before it asks for any of them by title.
		/// </summary>
		static readonly Dictionary<string, string[]> MenuItems = new Dictionary<string, string[]> {
			["WindowSettings.menuPhotoViewers"] = new [] { "Finder", "Preview", "Photos", "iPhoto" },
		};
		const int MaxDepth = 4;

		public static Type FindRegistered (string name)
		{
			if (_registered == null) {
				var map = new Dictionary<string, Type> ();
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ()) {
					Type[] types;
					try { types = asm.GetTypes (); } catch (ReflectionTypeLoadException e) { types = e.Types.Where (t => t != null).ToArray (); } catch { continue; }
					foreach (var t in types) {
						var reg = t.GetCustomAttribute<RegisterAttribute> (false);
						if (reg?.Name != null && typeof (NSObject).IsAssignableFrom (t) && !map.ContainsKey (reg.Name))
							map [reg.Name] = t;
					}
				}
				_registered = map;
			}
			return name != null && _registered.TryGetValue (name, out var type) ? type : null;
		}

		internal static void LoadWindow (NSWindowController owner, Action<NSWindow> setWindow)
		{
			// A nib whose name no class is registered under (a mirrored layout) holds a window of
			// the class the controller's strongly typed Window property names.
			var type = FindRegistered (owner.WindowNibName) ?? owner.GetType ().GetProperty ("Window", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)?.PropertyType;
			var window = (type != null && typeof (NSWindow).IsAssignableFrom (type) ? Create (type) as NSWindow : null) ?? new NSWindow ();
			setWindow (window);
			var made = new List<NSObject> ();
			Fill (window, window.ContentView, made, 1);
			Fill (owner, window.ContentView, made, 1);
			Awake (made, window, owner);
		}

		internal static void LoadView (NSViewController owner, Action<NSView> setView)
		{
			var type = FindRegistered (owner.NibName);
			if (type != null && !typeof (NSView).IsAssignableFrom (type))
				type = null;
			var made = new List<NSObject> ();
			NSView root;
			if (type != null && Outlets (owner.GetType ()).Any (p => p.PropertyType == type)) {
				root = new NSView ();
				var first = (NSView) Create (type);
				root.AddSubview (first);
				root.SetFrameSize (first.Frame.Size);
				Fill (first, first, made, 1);
				made.Add (first);
			} else {
				root = (type != null ? Create (type) as NSView : null) ?? new NSView ();
			}
			setView (root);
			Fill (root, root, made, 1);
			Fill (owner, root, made, 1, type);
			Awake (made, root, owner);
		}

		static void Awake (List<NSObject> made, NSObject root, NSObject owner)
		{
			foreach (var o in made)
				o.AwakeFromNib ();
			root.AwakeFromNib ();
			owner.AwakeFromNib ();
		}

		internal static IEnumerable<PropertyInfo> Outlets (Type type)
		{
			for (var t = type; t != null && t != typeof (NSObject); t = t.BaseType)
				foreach (var p in t.GetProperties (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (p.IsDefined (typeof (OutletAttribute), false))
						yield return p;
		}

		static void Fill (NSObject obj, NSView container, List<NSObject> made, int depth, Type skipAsSubview = null)
		{
			foreach (var p in Outlets (obj.GetType ())) {
				if (p.GetIndexParameters ().Length > 0 || !p.CanRead || !p.CanWrite || p.GetValue (obj) != null)
					continue;
				var value = Create (p.PropertyType);
				if (value == null)
					continue;
				if (value is NSMenu menu && MenuItems.TryGetValue (obj.GetType ().Name + "." + p.Name, out var titles))
					foreach (var title in titles)
						menu.AddItem (new NSMenuItem (title));
				p.SetValue (obj, value);
				made.Add (value);
				if (value is NSView view && container != null && view != container && p.PropertyType != skipAsSubview && view.Superview == null)
					container.AddSubview (view);
				if (depth < MaxDepth)
					Fill (value, value as NSView, made, depth + 1);
			}
		}

		/// <summary>A new object of the type: parameterless constructor, else (NSCoder), else (IntPtr).</summary>
		internal static NSObject Create (Type type)
		{
			if (type.IsAbstract || !typeof (NSObject).IsAssignableFrom (type))
				return null;
			const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			NSObject o = null;
			var ctor = type.GetConstructor (any, null, Type.EmptyTypes, null);
			if (ctor != null)
				o = (NSObject) ctor.Invoke (null);
			else if ((ctor = type.GetConstructor (any, null, new [] { typeof (NSCoder) }, null)) != null)
				o = (NSObject) ctor.Invoke (new object[] { new NSCoder () });
			else if ((ctor = type.GetConstructor (any, null, new [] { typeof (IntPtr) }, null)) != null)
				o = (NSObject) ctor.Invoke (new object[] { IntPtr.Zero });
			if (o is NSMenu menu)
				menu.FromNib = true;
			if (o is NSMatrix matrix)
				matrix.FromNib = true;
			if (o is NSPopUpButton popup)
				popup.Menu.FromNib = true;
			return o;
		}
	}
}
