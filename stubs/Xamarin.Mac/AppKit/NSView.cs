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
		public CGPoint LocationInWindow { get; set; }
		public nint ClickCount { get; set; } = 1;
		public NSEventType Type { get; set; }
		public NSWindow Window { get; set; }
	}

	public enum NSEventType : ulong { LeftMouseDown = 1, LeftMouseUp = 2, RightMouseDown = 3, MouseMoved = 5, MouseEntered = 8, MouseExited = 9, KeyDown = 10 }

	[Flags]
	public enum NSTrackingAreaOptions : ulong
	{
		MouseEnteredAndExited = 0x01,
		MouseMoved = 0x02,
		CursorUpdate = 0x04,
		ActiveWhenFirstResponder = 0x10,
		ActiveInKeyWindow = 0x20,
		ActiveInActiveApp = 0x40,
		ActiveAlways = 0x80,
		AssumeInside = 0x100,
		InVisibleRect = 0x200,
		EnabledDuringMouseDrag = 0x400,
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
		protected NSResponder (NSObjectFlag t) : base (t) { }

		public virtual NSResponder NextResponder { get; set; }
		public virtual void MouseDown (NSEvent theEvent) { }
		public virtual void MouseUp (NSEvent theEvent) { }
		public virtual void RightMouseDown (NSEvent theEvent) { }
		public virtual void MouseEntered (NSEvent theEvent) { }
		public virtual void MouseExited (NSEvent theEvent) { }
		public virtual void MouseMoved (NSEvent theEvent) { }
		public virtual void KeyDown (NSEvent theEvent) { }
		public virtual bool AcceptsFirstResponder () => false;
		public virtual bool BecomeFirstResponder () => true;
		public virtual bool ResignFirstResponder () => true;
	}

	public enum NSViewResizingMask : ulong { NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32 }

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
		protected NSView (NSObjectFlag t) : base (t) { }

		/// <summary>The controller whose View this is (set by NSViewController).</summary>
		internal NSViewController ViewController { get; set; }

		public virtual CGRect Frame { get => _frame; set => _frame = value; }
		public virtual CGRect Bounds { get => new CGRect (CGPoint.Empty, Frame.Size); set => Frame = new CGRect (Frame.Location, value.Size); }
		public virtual void SetFrameOrigin (CGPoint origin) => Frame = new CGRect (origin, Frame.Size);
		public virtual void SetFrameSize (CGSize size) => Frame = new CGRect (Frame.Location, size);
		public virtual bool Hidden { get; set; }
		public bool IsHiddenOrHasHiddenAncestor => Hidden || (Superview?.IsHiddenOrHasHiddenAncestor ?? false);
		public nfloat AlphaValue { get; set; } = 1;
		public string ToolTip { get; set; }
		public string Identifier { get; set; }
		public virtual nint Tag { get; set; }
		public bool NeedsDisplay { get; set; }
		public bool NeedsLayout { get; set; }
		public virtual bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
		public NSViewResizingMask AutoresizingMask { get; set; }
		public bool AutoresizesSubviews { get; set; } = true;
		public virtual bool IsFlipped => false;
		/// <summary>No natural size for a plain view (-1, -1); text fields estimate their text's size.</summary>
		public virtual CGSize IntrinsicContentSize => new CGSize (-1, -1);
		public NSAppearance Appearance { get; set; }

		public virtual bool WantsLayer { get; set; }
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

		public void AddSubview (NSView view, NSWindowOrderingMode place, NSView otherView) => AddSubview (view);

		public virtual void RemoveFromSuperview ()
		{
			if (Superview == null)
				return;
			Superview._subviews.Remove (this);
			Superview = null;
			MoveToWindow (null);
		}

		public void ReplaceSubviewWith (NSView oldView, NSView newView)
		{
			int i = _subviews.IndexOf (oldView);
			if (i < 0) {
				AddSubview (newView);
				return;
			}
			oldView.RemoveFromSuperview ();
			newView.RemoveFromSuperview ();
			_subviews.Insert (i, newView);
			newView.Superview = this;
			newView.MoveToWindow (_window);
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

		internal void SetSuperviewOnly (NSView superview) => Superview = superview;

		public virtual void ViewWillMoveToWindow (NSWindow newWindow) { }
		public virtual void ViewDidMoveToWindow () { }
		public virtual void DrawRect (CGRect dirtyRect) { }
		public virtual void Layout () { }
		public virtual void UpdateTrackingAreas () { }
		public virtual void ResizeSubviewsWithOldSize (CGSize oldSize) { }

		public void AddTrackingArea (NSTrackingArea area) => _trackingAreas.Add (area);
		public void RemoveTrackingArea (NSTrackingArea area) => _trackingAreas.Remove (area);
		public NSTrackingArea[] TrackingAreas () => _trackingAreas.ToArray ();
		public void Display () { }
		public void DisplayIfNeeded () { }
		public void SetNeedsDisplayInRect (CGRect rect) { }
		public void LayoutSubtreeIfNeeded () { }
		public CGPoint ConvertPointToView (CGPoint point, NSView view) => point;
		public CGPoint ConvertPointFromView (CGPoint point, NSView view) => point;
		public CGRect ConvertRectToView (CGRect rect, NSView view) => rect;
		public bool IsDescendantOf (NSView view) { for (var v = this; v != null; v = v.Superview) if (v == view) return true; return false; }
		public NSView ViewWithTag (nint tag) => Tag == tag ? this : _subviews.Select (s => s.ViewWithTag (tag)).FirstOrDefault (s => s != null);
	}

	public enum NSWindowOrderingMode : long { Below = -1, Out = 0, Above = 1 }

	public class NSAppearance : NSObject
	{
		public static NSAppearance GetAppearance (NSString name) => new NSAppearance ();
		public static NSAppearance CurrentAppearance { get; set; }
	}

	public enum NSTextAlignment : ulong { Left = 0, Right = 1, Center = 2, Justified = 3, Natural = 4 }

	public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }

	public enum NSControlSize : ulong { Regular = 0, Small = 1, Mini = 2 }

	public class NSControl : NSView
	{
		string _stringValue = "";
		public NSControl () { }
		public NSControl (IntPtr handle) : base (handle) { }
		public NSControl (NSCoder coder) : base (coder) { }
		public NSControl (CGRect frameRect) : base (frameRect) { }
		protected NSControl (NSObjectFlag t) : base (t) { }

		public virtual string StringValue { get => _stringValue; set => _stringValue = value ?? ""; }
		public virtual double DoubleValue { get { double.TryParse (StringValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d); return d; } set => StringValue = value.ToString (System.Globalization.CultureInfo.InvariantCulture); }
		public virtual float FloatValue { get => (float) DoubleValue; set => DoubleValue = value; }
		public virtual int IntValue { get => (int) DoubleValue; set => DoubleValue = value; }
		public virtual nint IntegerValue { get => (nint) (long) DoubleValue; set => DoubleValue = value; }
		public virtual NSObject ObjectValue { get => new NSString (StringValue); set => StringValue = value?.ToString (); }
		public virtual NSAttributedString AttributedStringValue { get => new NSAttributedString (StringValue); set => StringValue = value?.Value; }
		public virtual bool Enabled { get; set; } = true;
		public virtual NSTextAlignment Alignment { get; set; }
		public virtual NSFont Font { get; set; }
		public ObjCRuntime.Selector Action { get; set; }
		public NSObject Target { get; set; }
		public NSControlSize ControlSize { get; set; }
		public bool Highlighted { get; set; }

		public event EventHandler Activated;

		/// <summary>What a click or an edit would send: the Activated event.</summary>
		public virtual void PerformClick (NSObject sender) => OnActivated ();
		internal void OnActivated () => Activated?.Invoke (this, EventArgs.Empty);
		public virtual void SizeToFit () { }
		public bool SendAction (ObjCRuntime.Selector action, NSObject target) { OnActivated (); return true; }
	}

	public enum NSTextFieldBezelStyle : ulong { Square = 0, Rounded = 1 }

	public class NSTextField : NSControl
	{
		public NSTextField () { }
		public NSTextField (IntPtr handle) : base (handle) { }
		public NSTextField (NSCoder coder) : base (coder) { }
		public NSTextField (CGRect frameRect) : base (frameRect) { }

		public override CGSize IntrinsicContentSize => new CGSize (7 * StringValue.Length + 4, 17);

		public static NSTextField CreateLabel (string text) => new NSTextField { StringValue = text, Editable = false, Bordered = false };

		public NSColor TextColor { get; set; }
		public NSColor BackgroundColor { get; set; }
		public bool Editable { get; set; } = true;
		public bool Selectable { get; set; } = true;
		public bool Bordered { get; set; }
		public bool Bezeled { get; set; }
		public NSTextFieldBezelStyle BezelStyle { get; set; }
		public bool DrawsBackground { get; set; }
		public string PlaceholderString { get; set; }
		public NSAttributedString PlaceholderAttributedString { get; set; }
		public nint MaximumNumberOfLines { get; set; }
		public nfloat PreferredMaxLayoutWidth { get; set; }
		public NSObject Delegate { get; set; }
		public NSObject WeakDelegate { get; set; }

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

		public void SelectText (NSObject sender) { }
	}

	public class NSNotificationEventArgs : EventArgs
	{
		public NSNotificationEventArgs (NSNotification notification) { Notification = notification; }
		public NSNotification Notification { get; }
	}

	public class NSSecureTextField : NSTextField
	{
		public NSSecureTextField () { }
		public NSSecureTextField (IntPtr handle) : base (handle) { }
		public NSSecureTextField (NSCoder coder) : base (coder) { }
	}

	public class NSTextView : NSView
	{
		public NSTextView () { }
		public NSTextView (IntPtr handle) : base (handle) { }
		public NSTextView (NSCoder coder) : base (coder) { }
		public string Value { get; set; } = "";
		public bool Editable { get; set; } = true;
	}

	public enum NSButtonType : ulong { MomentaryLightButton = 0, PushOnPushOff = 1, Toggle = 2, Switch = 3, Radio = 4, MomentaryChange = 5, OnOff = 6, MomentaryPushIn = 7 }
	public enum NSBezelStyle : ulong { Rounded = 1, RegularSquare = 2, SmallSquare = 10, TexturedSquare = 8, Recessed = 13, Inline = 15 }
	public enum NSCellImagePosition : ulong { NoImage = 0, ImageOnly = 1, ImageLeft = 2, ImageRight = 3, ImageBelow = 4, ImageAbove = 5, ImageOverlaps = 6 }

	public class NSButton : NSControl
	{
		NSAttributedString _attributedTitle;
		string _title = "";

		public NSButton () { }
		public NSButton (IntPtr handle) : base (handle) { }
		public NSButton (NSCoder coder) : base (coder) { }
		public NSButton (CGRect frameRect) : base (frameRect) { }

		public virtual string Title { get => _title; set { _title = value ?? ""; _attributedTitle = null; } }
		public virtual NSAttributedString AttributedTitle { get => _attributedTitle ?? new NSAttributedString (_title); set { _attributedTitle = value; _title = value?.Value ?? ""; } }
		public virtual NSCellStateValue State { get; set; }
		public override string StringValue { get => State == NSCellStateValue.On ? "1" : "0"; set => State = value == "1" ? NSCellStateValue.On : NSCellStateValue.Off; }
		public override nint IntegerValue { get => (long) State; set => State = (NSCellStateValue) (long) value; }
		public override int IntValue { get => (int) State; set => State = (NSCellStateValue) value; }
		public NSImage Image { get; set; }
		public NSImage AlternateImage { get; set; }
		public string AlternateTitle { get; set; }
		public bool Bordered { get; set; } = true;
		public bool Transparent { get; set; }
		public NSBezelStyle BezelStyle { get; set; }
		public NSCellImagePosition ImagePosition { get; set; }
		public string KeyEquivalent { get; set; }
		public bool ShowsBorderOnlyWhileMouseInside { get; set; }
		public NSButtonType ButtonType { get; private set; }
		public void SetButtonType (NSButtonType type) => ButtonType = type;
		public NSColor BezelColor { get; set; }
		public NSButtonCell Cell { get; set; } = new NSButtonCell ();
		public NSColor ContentTintColor { get; set; }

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
		public NSCell (IntPtr handle) : base (handle) { }
		public NSCell (NSCoder coder) : base (coder) { }
		public NSCell (string text) { Title = text; }
		public virtual string Title { get; set; } = "";
		public virtual string StringValue { get => Title; set => Title = value; }
		public virtual NSCellStateValue State { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual nint Tag { get; set; }
		public NSFont Font { get; set; }
		public NSTextAlignment Alignment { get; set; }
		public bool Highlighted { get; set; }
		public NSView ControlView { get; set; }
	}

	public class NSButtonCell : NSCell
	{
		public NSButtonCell () { }
		public NSButtonCell (IntPtr handle) : base (handle) { }
		public NSButtonCell (NSCoder coder) : base (coder) { }
		public NSButtonCell (string text) : base (text) { }
		public NSAttributedString AttributedTitle { get => new NSAttributedString (Title); set => Title = value?.Value; }
		public NSImage Image { get; set; }
		public NSColor BackgroundColor { get; set; }
		public bool Bordered { get; set; }
		public void SetButtonType (NSButtonType type) { }
	}

	public class NSTextFieldCell : NSCell
	{
		public NSTextFieldCell () { }
		public NSTextFieldCell (IntPtr handle) : base (handle) { }
		public NSTextFieldCell (NSCoder coder) : base (coder) { }
		public NSColor TextColor { get; set; }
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
		public NSMatrix (IntPtr handle) : base (handle) { }
		public NSMatrix (NSCoder coder) : base (coder) { }

		internal bool FromNib { get; set; }

		public NSCell[] Cells => _cells.ToArray ();
		public NSCell SelectedCell => _selected;
		public nint SelectedTag => _selected?.Tag ?? -1;
		public nint SelectedRow => _selected == null ? -1 : _cells.IndexOf (_selected);
		public nint SelectedColumn => _selected == null ? -1 : 0;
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

		public NSCell CellAtRowColumn (nint row, nint column) => row >= 0 && row < _cells.Count ? _cells [(int) row] : null;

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

		public void SelectCell (nint row, nint column) => SelectCell (CellAtRowColumn (row, column));
		public override nint Tag { get => base.Tag; set => base.Tag = value; }
		public override string StringValue { get => _selected?.Title ?? ""; set { } }
	}

	public enum NSSliderType : ulong { Linear = 0, Circular = 1 }

	public class NSSlider : NSControl
	{
		double _value;
		public NSSlider () { }
		public NSSlider (IntPtr handle) : base (handle) { }
		public NSSlider (NSCoder coder) : base (coder) { }
		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 100;
		public nint TickMarksCount { get; set; }
		public nint NumberOfTickMarks { get => TickMarksCount; set => TickMarksCount = value; }
		public bool AllowsTickMarkValuesOnly { get; set; }
		public override double DoubleValue { get => _value; set => _value = value; }
		public override string StringValue { get => _value.ToString (System.Globalization.CultureInfo.InvariantCulture); set => double.TryParse (value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _value); }
	}

	public enum NSProgressIndicatorStyle : ulong { Bar = 0, Spinning = 1 }

	public class NSProgressIndicator : NSView
	{
		public NSProgressIndicator () { }
		public NSProgressIndicator (IntPtr handle) : base (handle) { }
		public NSProgressIndicator (NSCoder coder) : base (coder) { }
		public NSProgressIndicator (CGRect frame) : base (frame) { }
		public double DoubleValue { get; set; }
		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 100;
		public bool Indeterminate { get; set; }
		public bool UsesThreadedAnimation { get; set; }
		public bool IsDisplayedWhenStopped { get; set; } = true;
		public NSProgressIndicatorStyle Style { get; set; }
		public bool Animating { get; private set; }
		public void StartAnimation (NSObject sender) => Animating = true;
		public void StopAnimation (NSObject sender) => Animating = false;
		public void IncrementBy (double delta) => DoubleValue += delta;
	}

	public enum NSImageScaling : ulong { ProportionallyDown = 0, AxesIndependently = 1, None = 2, ProportionallyUpOrDown = 3 }

	public class NSImageView : NSControl
	{
		public NSImageView () { }
		public NSImageView (IntPtr handle) : base (handle) { }
		public NSImageView (NSCoder coder) : base (coder) { }
		public NSImageView (CGRect frameRect) : base (frameRect) { }
		public virtual NSImage Image { get; set; }
		public NSImageScaling ImageScaling { get; set; }
		public bool Editable { get; set; }
		public bool Animates { get; set; }
	}

	public enum NSBoxType : ulong { Primary = 0, Secondary = 1, Separator = 2, OldStyle = 3, Custom = 4 }

	public class NSBox : NSView
	{
		NSView _contentView;
		public NSBox () { }
		public NSBox (IntPtr handle) : base (handle) { }
		public NSBox (NSCoder coder) : base (coder) { }
		public string Title { get; set; } = "";
		public NSBoxType BoxType { get; set; }
		public NSColor BorderColor { get; set; }
		public NSColor FillColor { get; set; }
		public nfloat BorderWidth { get; set; }
		public nfloat CornerRadius { get; set; }
		public bool Transparent { get; set; }

		/// <summary>The box's one content view; setting it replaces the shown view.</summary>
		public NSView ContentView {
			get {
				if (_contentView == null)
					ContentView = new NSView (Bounds);
				return _contentView;
			}
			set {
				_contentView?.RemoveFromSuperview ();
				_contentView = value;
				if (value != null)
					AddSubview (value);
			}
		}
	}

	public class NSClipView : NSView
	{
		NSView _documentView;
		public NSClipView () { }
		public NSClipView (IntPtr handle) : base (handle) { }
		public NSClipView (NSCoder coder) : base (coder) { }
		public NSView DocumentView {
			get {
				if (_documentView == null)
					DocumentView = new NSView (Bounds);
				return _documentView;
			}
			set {
				_documentView?.RemoveFromSuperview ();
				_documentView = value;
				if (value != null)
					AddSubview (value);
			}
		}
		public void ScrollToPoint (CGPoint point) { }
		public void ScrollPoint (CGPoint point) { }
		public NSColor BackgroundColor { get; set; }
		public bool DrawsBackground { get; set; }
	}

	public class NSScrollView : NSView
	{
		NSClipView _contentView;
		public NSScrollView () { }
		public NSScrollView (IntPtr handle) : base (handle) { }
		public NSScrollView (NSCoder coder) : base (coder) { }
		public NSScrollView (CGRect frame) : base (frame) { }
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
		public NSView DocumentView { get => ContentView.DocumentView; set => ContentView.DocumentView = value; }
		public bool HasVerticalScroller { get; set; }
		public bool HasHorizontalScroller { get; set; }
		public bool AutohidesScrollers { get; set; }
		public bool DrawsBackground { get; set; }
		public NSColor BackgroundColor { get; set; }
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
		public NSComboBox (IntPtr handle) : base (handle) { }
		public NSComboBox (NSCoder coder) : base (coder) { }
		public NSComboBox (CGRect frame) : base (frame) { }

		public bool UsesDataSource { get; set; }
		public NSComboBoxDataSource DataSource { get; set; }
		public bool Completes { get; set; }
		public nint VisibleItems { get; set; }
		public bool HasVerticalScroller { get; set; }

		public event EventHandler SelectionChanged;
		public event EventHandler SelectionIsChanging;
		public event EventHandler WillDismiss;
		public event EventHandler WillPopUp;

		public nint Count => UsesDataSource && DataSource != null ? DataSource.ItemCount (this) : _items.Count;
		public NSObject[] Values => Enumerable.Range (0, (int) Count).Select (i => GetItemObject (i)).ToArray ();
		public NSObject GetItemObject (nint index) => UsesDataSource && DataSource != null ? DataSource.ObjectValueForItem (this, index) : (index >= 0 && index < _items.Count ? _items [(int) index] : null);
		public void Add (NSObject item) => _items.Add (item);
		public void Add (NSObject[] items) => _items.AddRange (items);
		public void Insert (NSObject item, nint index) => _items.Insert ((int) index, item);
		public void RemoveAll () { _items.Clear (); _selected = -1; }
		public void RemoveAt (nint index) => _items.RemoveAt ((int) index);
		public void ReloadData () { }
		public void NoteNumberOfItemsChanged () { }
		public nint IndexOf (NSObject item) => _items.FindIndex (i => Equals (i, item));
		public nint SelectedIndex => _selected;
		public NSObject SelectedValue => _selected >= 0 ? GetItemObject (_selected) : null;

		public void SelectItem (nint index)
		{
			_selected = index;
			var item = index >= 0 && index < Count ? GetItemObject (index) : null;
			if (item != null)
				StringValue = item.ToString ();
			SelectionChanged?.Invoke (this, EventArgs.Empty);
		}

		public void DeselectItem (nint index) { if (_selected == index) _selected = -1; }
		public void SelectItem (NSObject item) => SelectItem (IndexOf (item));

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
		public NSMenuItem (string title, string charCode) : this (title) { KeyEquivalent = charCode; }
		public NSMenuItem (string title, string charCode, EventHandler handler) : this (title, handler) { KeyEquivalent = charCode; }
		public NSMenuItem (string title, ObjCRuntime.Selector selectorAction, string charCode) : this (title) { Action = selectorAction; KeyEquivalent = charCode; }

		public static NSMenuItem SeparatorItem => new NSMenuItem ("") { IsSeparatorItem = true };

		public string Title { get; set; } = "";
		public NSAttributedString AttributedTitle { get; set; }
		public bool Hidden { get; set; }
		public bool Enabled { get; set; } = true;
		public NSCellStateValue State { get; set; }
		public nint Tag { get; set; }
		public string KeyEquivalent { get; set; }
		public NSImage Image { get; set; }
		public NSMenu Menu { get; internal set; }
		public NSMenu Submenu { get; set; }
		public NSObject RepresentedObject { get; set; }
		public ObjCRuntime.Selector Action { get; set; }
		public NSObject Target { get; set; }
		public bool IsSeparatorItem { get; private set; }
		public NSView View { get; set; }
		public string ToolTip { get; set; }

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
		public NSMenu (string title) { Title = title; }
		public NSMenu (IntPtr handle) : base (handle) { }
		public NSMenu (NSCoder coder) : base (coder) { }

		internal bool FromNib { get; set; }

		public string Title { get; set; } = "";
		public bool AutoEnablesItems { get; set; } = true;
		public NSMenuItem[] Items { get => _items.ToArray (); set { _items.Clear (); foreach (var i in value) AddItem (i); } }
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
		public nint IndexOfItem (NSMenuItem item) => _items.IndexOf (item);
		public nint IndexOfItem (string title) => IndexOf (title);
		public void AddItem (NSMenuItem item) { _items.Add (item); item.Menu = this; }
		public NSMenuItem AddItem (string title, ObjCRuntime.Selector action, string charCode) { var i = new NSMenuItem (title) { Action = action, KeyEquivalent = charCode }; AddItem (i); return i; }
		public void InsertItem (NSMenuItem item, nint index) { _items.Insert ((int) index, item); item.Menu = this; }
		public void RemoveItem (NSMenuItem item) => _items.Remove (item);
		public void RemoveItemAt (nint index) => _items.RemoveAt ((int) index);
		public void RemoveAllItems () => _items.Clear ();
		public void Update () { }
		public void CancelTracking () { }

		/// <summary>Sends the item's action (its Activated event); an index out of range does nothing.</summary>
		public void PerformActionForItem (nint index) => ItemAt (index)?.OnActivated ();

		public static void PopUpContextMenu (NSMenu menu, NSEvent theEvent, NSView view) { }
		public bool PopUpMenu (NSMenuItem item, CGPoint location, NSView view) => true;
	}

	public class NSPopUpButton : NSButton
	{
		NSMenu _menu = new NSMenu ();
		nint _selected = -1;

		public NSPopUpButton () { }
		public NSPopUpButton (IntPtr handle) : base (handle) { }
		public NSPopUpButton (NSCoder coder) : base (coder) { }
		public NSPopUpButton (CGRect frame, bool pullsDown) : base (frame) { PullsDown = pullsDown; }

		public bool PullsDown { get; set; }
		public bool AutoEnablesItems { get; set; }
		public NSMenu Menu { get => _menu; set => _menu = value ?? new NSMenu (); }
		public NSMenuItem[] Items () => _menu.ItemArray ();
		public nint ItemCount => _menu.Count;
		public string[] ItemTitles () => _menu.ItemArray ().Select (i => i.Title).ToArray ();
		public NSMenuItem ItemAtIndex (nint index) => _menu.ItemAt (index);
		public NSMenuItem ItemWithTitle (string title) => _menu.ItemWithTitle (title);
		public string ItemTitle (nint index) => _menu.ItemAt (index)?.Title;
		public nint IndexOfItem (string title) => _menu.IndexOf (title);
		public nint IndexOfItem (NSMenuItem item) => _menu.IndexOf (item);
		public nint IndexOfItemWithTag (nint tag) => _menu.ItemArray ().ToList ().FindIndex (i => i.Tag == tag);
		/// <summary>As AppKit does: an item of the same title is replaced, and the first item added is selected.</summary>
		public void AddItem (string title) { RemoveItem (title); _menu.AddItem (new NSMenuItem (title)); if (_selected < 0) _selected = 0; }
		public void AddItems (string[] titles) { foreach (var t in titles) AddItem (t); }
		public void InsertItem (string title, nint index) => _menu.InsertItem (new NSMenuItem (title), index);
		public void RemoveItem (string title) { var i = _menu.ItemWithTitle (title); if (i != null) _menu.RemoveItem (i); }
		public void RemoveItem (nint index) => _menu.RemoveItemAt (index);
		public void RemoveAllItems () { _menu.RemoveAllItems (); _selected = -1; }
		public NSMenuItem SelectedItem => _menu.ItemAt (_selected);
		public nint IndexOfSelectedItem => _selected;
		public nint SelectedTag => SelectedItem?.Tag ?? -1;
		public string TitleOfSelectedItem => SelectedItem?.Title;
		public override string Title { get => SelectedItem?.Title ?? base.Title; set => base.Title = value; }
		public void SelectItem (nint index) => _selected = index >= 0 && index < _menu.Count ? index : -1;
		public void SelectItem (string title) => SelectItem (_menu.IndexOf (title));
		public void SelectItem (NSMenuItem item) => SelectItem (_menu.IndexOf (item));
		public bool SelectItemWithTag (nint tag) { SelectItem (IndexOfItemWithTag (tag)); return _selected >= 0; }
		public void SelectItemWithTitle (string title) => SelectItem (title);

		/// <summary>What choosing an item does: it becomes selected, then its action and the button's go.</summary>
		internal void Choose (nint index)
		{
			SelectItem (index);
			SelectedItem?.OnActivated ();
			OnActivated ();
		}
	}
}
