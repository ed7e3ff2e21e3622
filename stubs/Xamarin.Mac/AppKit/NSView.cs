// Stand-in for Xamarin.Mac's AppKit views and controls: NSResponder, NSView, NSControl,
// NSTextField, NSButton, NSCell/NSButtonCell, NSMatrix, NSSlider, NSProgressIndicator,
// NSImageView, NSBox, NSScrollView/NSClipView, NSComboBox, NSPopUpButton, NSMenu, NSMenuItem,
// NSTrackingArea and NSEvent. They draw nothing and keep their state.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSEvent : NSObject
	{
		public NSEventType Type { get; set; }
		public NSWindow Window { get; set; }
	}

	public enum NSEventType : ulong { LeftMouseDown = 1 }

	[Flags]
	public enum NSTrackingAreaOptions : ulong
	{
		MouseEnteredAndExited = 0x01,
		ActiveAlways = 0x80,
	}

	public class NSTrackingArea : NSObject
	{
		public NSTrackingArea (CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo)
		{
			Rect = rect; Options = options; Owner = owner; UserInfo = userInfo;
		}
		public CGRect Rect { get; }
		public NSTrackingAreaOptions Options { get; }
		public NSObject Owner { get; }
		public NSDictionary UserInfo { get; }
	}

	public class NSResponder : NSObject
	{
		public NSResponder () { }
		public NSResponder (IntPtr handle) : base (handle) { }
		public NSResponder (NSCoder coder) : base (coder) { }

		public virtual void MouseDown (NSEvent theEvent) { }
		public virtual void MouseUp (NSEvent theEvent) { }
		public virtual void RightMouseDown (NSEvent theEvent) { }
		public virtual void MouseEntered (NSEvent theEvent) { }
		public virtual void MouseExited (NSEvent theEvent) { }
		public virtual void MouseMoved (NSEvent theEvent) { }
	}

	public class NSView : NSResponder
	{
		readonly List<NSView> _subviews = new List<NSView> ();
		readonly List<NSTrackingArea> _trackingAreas = new List<NSTrackingArea> ();
		CGRect _frame;
		CALayer _layer;
		NSWindow _window;

		public NSView () { }
		public NSView (IntPtr handle) : base (handle) { }
		public NSView (NSCoder coder) : base (coder) { }
		public NSView (CGRect frameRect) { _frame = frameRect; }

		/// <summary>The controller whose View this is (set by NSViewController).</summary>
		internal NSViewController ViewController { get; set; }

		public virtual CGRect Frame { get => _frame; set => _frame = value; }
		/// <summary>
		/// Bounds here always has a zero origin, and setting it resizes the frame. In AppKit,
		/// bounds can have its own origin, and setting it leaves the frame as it is.
		/// </summary>
		public virtual CGRect Bounds { get => new CGRect (CGPoint.Empty, Frame.Size); set => Frame = new CGRect (Frame.Location, value.Size); }
		public virtual void SetFrameOrigin (CGPoint origin) => Frame = new CGRect (origin, Frame.Size);
		public virtual void SetFrameSize (CGSize size) => Frame = new CGRect (Frame.Location, size);
		public virtual bool Hidden { get; set; }
		public bool IsHiddenOrHasHiddenAncestor => Hidden || (Superview?.IsHiddenOrHasHiddenAncestor ?? false);
		public virtual nint Tag { get; set; }
		public bool NeedsDisplay { get; set; }
		public bool NeedsLayout { get; set; }
		public virtual bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
		public virtual bool IsFlipped => false;
		/// <summary>No natural size for a plain view (-1, -1); text fields estimate their text's size.</summary>
		public virtual CGSize IntrinsicContentSize => new CGSize (-1, -1);

		public virtual bool WantsLayer { get; set; }
		/// <summary>
		/// This getter makes a layer for any view, even when WantsLayer is false. AppKit gives null
		/// for a view that is not layer-backed.
		/// </summary>
		public virtual CALayer Layer { get => _layer ?? (_layer = new CALayer { Frame = Frame }); set => _layer = value; }

		public NSView[] Subviews => _subviews.ToArray ();
		public NSView Superview { get; private set; }
		public NSWindow Window => _window;

		public virtual void AddSubview (NSView view)
		{
			if (view == null)
				return;
			view.RemoveFromSuperview ();
			_subviews.Add (view);
			view.Superview = this;
			view.MoveToWindow (_window);
		}

		public virtual void RemoveFromSuperview ()
		{
			if (Superview == null)
				return;
			Superview._subviews.Remove (this);
			Superview = null;
			MoveToWindow (null);
		}

		internal void MoveToWindow (NSWindow window)
		{
			if (_window == window)
				return;
			ViewWillMoveToWindow (window);
			_window = window;
			foreach (var v in _subviews.ToList ())
				v.MoveToWindow (window);
			ViewDidMoveToWindow ();
		}

		public virtual void ViewWillMoveToWindow (NSWindow newWindow) { }
		public virtual void ViewDidMoveToWindow () { }

		public void AddTrackingArea (NSTrackingArea area) => _trackingAreas.Add (area);
	}

	public enum NSTextAlignment : ulong { Center = 2 }

	public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }

	public class NSControl : NSView
	{
		string _stringValue = "";
		public NSControl () { }
		public NSControl (IntPtr handle) : base (handle) { }
		public NSControl (NSCoder coder) : base (coder) { }
		public NSControl (CGRect frameRect) : base (frameRect) { }

		public virtual string StringValue { get => _stringValue; set => _stringValue = value ?? ""; }
		public virtual double DoubleValue { get { double.TryParse (StringValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d); return d; } set => StringValue = value.ToString (System.Globalization.CultureInfo.InvariantCulture); }
		public virtual NSAttributedString AttributedStringValue { get => new NSAttributedString (StringValue); set => StringValue = value?.Value; }
		public virtual bool Enabled { get; set; } = true;
		public virtual NSTextAlignment Alignment { get; set; }

		public event EventHandler Activated;

		/// <summary>What a click or an edit would send: the Activated event.</summary>
		public virtual void PerformClick (NSObject sender) => OnActivated ();
		internal void OnActivated () => Activated?.Invoke (this, EventArgs.Empty);
	}

	public class NSTextField : NSControl
	{
		public NSTextField () { }

		/// <summary>
		/// A fixed estimate of 7 points per character plus 4, and 17 high: 10 characters give 74 ×
		/// 17. AppKit measures the text in the field's font instead.
		/// </summary>
		public override CGSize IntrinsicContentSize => new CGSize (7 * StringValue.Length + 4, 17);

		public NSColor TextColor { get; set; }

		public event EventHandler Changed;
		public event EventHandler EditingBegan;
		public event EventHandler EditingEnded;

		/// <summary>What typing into the field does: the text changes, then Changed fires.</summary>
		internal void TypeText (string text)
		{
			EditingBegan?.Invoke (this, EventArgs.Empty);
			StringValue = text;
			Changed?.Invoke (this, new NSNotificationEventArgs (new NSNotification ("NSControlTextDidChangeNotification", this)));
			EditingEnded?.Invoke (this, new NSNotificationEventArgs (new NSNotification ("NSControlTextDidEndEditingNotification", this)));
		}
	}

	public class NSNotificationEventArgs : EventArgs
	{
		public NSNotificationEventArgs (NSNotification notification) { Notification = notification; }
		public NSNotification Notification { get; }
	}

	public enum NSButtonType : ulong { PushOnPushOff = 1, Toggle = 2, Switch = 3, Radio = 4, OnOff = 6 }

	public class NSButton : NSControl
	{
		NSAttributedString _attributedTitle;
		string _title = "";

		public NSButton () { }
		public NSButton (IntPtr handle) : base (handle) { }
		public NSButton (NSCoder coder) : base (coder) { }

		public virtual string Title { get => _title; set { _title = value ?? ""; _attributedTitle = null; } }
		public virtual NSAttributedString AttributedTitle { get => _attributedTitle ?? new NSAttributedString (_title); set { _attributedTitle = value; _title = value?.Value ?? ""; } }
		public virtual NSCellStateValue State { get; set; }
		public override string StringValue { get => State == NSCellStateValue.On ? "1" : "0"; set => State = value == "1" ? NSCellStateValue.On : NSCellStateValue.Off; }
		public bool Bordered { get; set; } = true;
		/// <summary>
		/// No caller can set ButtonType, so it stays 0 and PerformClick never changes State. In
		/// AppKit a switch or radio button has its type set, and a click toggles or selects it.
		/// </summary>
		public NSButtonType ButtonType { get; private set; }
		public NSButtonCell Cell { get; set; } = new NSButtonCell ();

		public override void PerformClick (NSObject sender)
		{
			if (ButtonType == NSButtonType.Switch || ButtonType == NSButtonType.PushOnPushOff || ButtonType == NSButtonType.Toggle || ButtonType == NSButtonType.OnOff)
				State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			else if (ButtonType == NSButtonType.Radio)
				State = NSCellStateValue.On;
			base.PerformClick (sender);
		}
	}

	public class NSCell : NSObject
	{
		public NSCell () { }
		public virtual string Title { get; set; } = "";
		public virtual NSCellStateValue State { get; set; }
		public virtual nint Tag { get; set; }
		public NSView ControlView { get; set; }
	}

	public class NSButtonCell : NSCell
	{
		public NSButtonCell () { }
		public NSColor BackgroundColor { get; set; }
	}

	/// <summary>
	/// A radio group. A matrix that came from the nib stand-in has no cells to begin with: a cell
	/// asked for by tag comes into being then (the nib would have held it).
	/// </summary>
	public class NSMatrix : NSControl
	{
		readonly List<NSCell> _cells = new List<NSCell> ();
		NSCell _selected;

		public NSMatrix () { }

		internal bool FromNib { get; set; }

		public NSCell SelectedCell => _selected;
		public nint SelectedTag => _selected?.Tag ?? -1;
		public void AddCell (NSCell cell) { _cells.Add (cell); cell.ControlView = this; }

		public NSCell CellWithTag (nint tag)
		{
			var c = _cells.FirstOrDefault (x => x.Tag == tag);
			if (c == null && FromNib) {
				c = new NSButtonCell { Tag = tag, Title = "tag " + tag };
				AddCell (c);
			}
			return c;
		}

		public void SelectCell (NSCell cell)
		{
			if (cell == null)
				return;
			if (!_cells.Contains (cell))
				AddCell (cell);
			_selected = cell;
			foreach (var c in _cells)
				c.State = c == cell ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		public bool SelectCellWithTag (nint tag)
		{
			var c = CellWithTag (tag);
			SelectCell (c);
			return c != null;
		}

		public override nint Tag { get => base.Tag; set => base.Tag = value; }
		public override string StringValue { get => _selected?.Title ?? ""; set { } }
	}

	public class NSSlider : NSControl
	{
		double _value;
		public NSSlider () { }
		public override double DoubleValue { get => _value; set => _value = value; }
		public override string StringValue { get => _value.ToString (System.Globalization.CultureInfo.InvariantCulture); set => double.TryParse (value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _value); }
	}

	public class NSProgressIndicator : NSView
	{
		public NSProgressIndicator () { }
		public double DoubleValue { get; set; }
		public bool Animating { get; private set; }
		public void StartAnimation (NSObject sender) => Animating = true;
	}

	public class NSImageView : NSControl
	{
		public NSImageView () { }
		public NSImageView (IntPtr handle) : base (handle) { }
		public NSImageView (NSCoder coder) : base (coder) { }
		public NSImageView (CGRect frameRect) : base (frameRect) { }
		public virtual NSImage Image { get; set; }
	}

	public class NSBox : NSView
	{
		NSView _contentView;
		public NSBox () { }
		public string Title { get; set; } = "";

		/// <summary>The box's one content view; setting it replaces the shown view.</summary>
		public NSView ContentView {
			get {
				if (_contentView == null)
					ContentView = new NSView (Bounds);
				return _contentView;
			}
			set {
				_contentView?.RemoveFromSuperview ();
				AddSubview (_contentView = value);
			}
		}
	}

	public class NSClipView : NSView
	{
		NSView _documentView;
		public NSClipView () { }
		public NSView DocumentView {
			get {
				if (_documentView == null)
					DocumentView = new NSView (Bounds);
				return _documentView;
			}
			set {
				_documentView?.RemoveFromSuperview ();
				AddSubview (_documentView = value);
			}
		}
		/// <summary>
		/// Does nothing here. In AppKit it scrolls the clip view so the point is at its origin.
		/// </summary>
		public void ScrollPoint (CGPoint point) { }
	}

	public class NSScrollView : NSView
	{
		NSClipView _contentView;
		public NSScrollView () { }
		public NSClipView ContentView {
			get {
				if (_contentView == null)
					ContentView = new NSClipView { Frame = Bounds };
				return _contentView;
			}
			set {
				_contentView?.RemoveFromSuperview ();
				_contentView = value;
				if (value != null)
					AddSubview (value);
			}
		}
		/// <summary>
		/// Does nothing here. AppKit updates the scrollers to match the clip view's position.
		/// </summary>
		public void ReflectScrolledClipView (NSClipView view) { }
	}

	public abstract class NSComboBoxDataSource : NSObject
	{
		public virtual nint ItemCount (NSComboBox comboBox) => 0;
		public virtual NSObject ObjectValueForItem (NSComboBox comboBox, nint index) => null;
		public virtual nint IndexOfItem (NSComboBox comboBox, string value) => -1;
		public virtual string CompletedString (NSComboBox comboBox, string uncompletedString) => uncompletedString;
	}

	public class NSComboBox : NSTextField
	{
		readonly List<NSObject> _items = new List<NSObject> ();
		nint _selected = -1;

		public NSComboBox () { }

		public bool UsesDataSource { get; set; }
		public NSComboBoxDataSource DataSource { get; set; }
		public bool Completes { get; set; }

		public event EventHandler SelectionChanged;
		public event EventHandler WillDismiss;

		public nint Count => UsesDataSource && DataSource != null ? DataSource.ItemCount (this) : _items.Count;
		public NSObject[] Values => Enumerable.Range (0, (int) Count).Select (i => GetItemObject (i)).ToArray ();
		public NSObject GetItemObject (nint index) => UsesDataSource && DataSource != null ? DataSource.ObjectValueForItem (this, index) : (index >= 0 && index < _items.Count ? _items [(int) index] : null);
		public nint SelectedIndex => _selected;

		public void SelectItem (nint index)
		{
			_selected = index;
			var item = index >= 0 && index < Count ? GetItemObject (index) : null;
			if (item != null)
				StringValue = item.ToString ();
			SelectionChanged?.Invoke (this, EventArgs.Empty);
		}

		public void DeselectItem (nint index) { if (_selected == index) _selected = -1; }

		/// <summary>Picks the item with this text, as choosing it from the list would; the list then closes (WillDismiss).</summary>
		internal void ChooseText (string text)
		{
			for (int i = 0; i < Count; i++)
				if (GetItemObject (i)?.ToString () == text) {
					SelectItem (i);
					WillDismiss?.Invoke (this, EventArgs.Empty);
					return;
				}
			TypeText (text);
		}
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem () { }
		public NSMenuItem (string title) { Title = title; }
		public NSMenuItem (string title, EventHandler handler) : this (title) { if (handler != null) Activated += handler; }

		public static NSMenuItem SeparatorItem => new NSMenuItem ("") { IsSeparatorItem = true };

		public string Title { get; set; } = "";
		public bool Hidden { get; set; }
		public nint Tag { get; set; }
		public NSMenu Menu { get; internal set; }
		public bool IsSeparatorItem { get; private set; }

		public event EventHandler Activated;
		internal void OnActivated () => Activated?.Invoke (this, EventArgs.Empty);
		public override string ToString () => Title;
	}

	/// <summary>
	/// A menu. One that came from the nib stand-in starts empty; an item the code asks for by
	/// title comes into being then (the nib would have held it).
	/// </summary>
	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> _items = new List<NSMenuItem> ();

		public NSMenu () { }

		internal bool FromNib { get; set; }

		public nint Count => _items.Count;
		public NSMenuItem[] ItemArray () => _items.ToArray ();
		public NSMenuItem ItemAt (nint index) => index >= 0 && index < _items.Count ? _items [(int) index] : null;

		public NSMenuItem ItemWithTitle (string title)
		{
			var item = _items.FirstOrDefault (i => i.Title == title);
			if (item == null && FromNib)
				AddItem (item = new NSMenuItem (title));
			return item;
		}

		public NSMenuItem ItemWithTag (nint tag) => _items.FirstOrDefault (i => i.Tag == tag);
		public nint IndexOf (string title) => _items.FindIndex (i => i.Title == title);
		public nint IndexOf (NSMenuItem item) => _items.IndexOf (item);
		public void AddItem (NSMenuItem item) { _items.Add (item); item.Menu = this; }
		public void RemoveItem (NSMenuItem item) => _items.Remove (item);
		public void RemoveAllItems () => _items.Clear ();

		/// <summary>Sends the item's action (its Activated event); an index out of range does nothing.</summary>
		public void PerformActionForItem (nint index) => ItemAt (index)?.OnActivated ();
	}

	public class NSPopUpButton : NSButton
	{
		NSMenu _menu = new NSMenu ();
		nint _selected = -1;

		public NSPopUpButton () { }

		public NSMenu Menu { get => _menu; set => _menu = value ?? new NSMenu (); }
		public string[] ItemTitles () => _menu.ItemArray ().Select (i => i.Title).ToArray ();
		public nint IndexOfItem (string title) => _menu.IndexOf (title);
		public nint IndexOfItemWithTag (nint tag) => _menu.ItemArray ().ToList ().FindIndex (i => i.Tag == tag);
		/// <summary>As AppKit does: an item of the same title is replaced, and the first item added is selected.</summary>
		public void AddItem (string title) { RemoveItem (title); _menu.AddItem (new NSMenuItem (title)); if (_selected < 0) _selected = 0; }
		public void RemoveItem (string title) { var i = _menu.ItemWithTitle (title); if (i != null) _menu.RemoveItem (i); }
		public NSMenuItem SelectedItem => _menu.ItemAt (_selected);
		public nint SelectedTag => SelectedItem?.Tag ?? -1;
		public string TitleOfSelectedItem => SelectedItem?.Title;
		public override string Title { get => SelectedItem?.Title ?? base.Title; set => base.Title = value; }
		public void SelectItem (nint index) => _selected = index >= 0 && index < _menu.Count ? index : -1;
		public void SelectItem (NSMenuItem item) => SelectItem (_menu.IndexOf (item));
		public bool SelectItemWithTag (nint tag) { SelectItem (IndexOfItemWithTag (tag)); return _selected >= 0; }

		/// <summary>What choosing an item does: it becomes selected, then its action and the button's go.</summary>
		internal void Choose (nint index)
		{
			SelectItem (index);
			SelectedItem?.OnActivated ();
			OnActivated ();
		}
	}
}
