using System;
using AppKit;
using Foundation;

namespace FastFotoMac.View
{
	/// <summary>
	/// Button with a thin black outline that turns blue while the pointer is over it; the colour
	/// properties work as in ImageButton.
	/// </summary>
	[Register("PhotoTypeButton")]
	public class PhotoTypeButton : NSButton
	{
		#region Constructors

		// Called when created from unmanaged code
		public PhotoTypeButton (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PhotoTypeButton (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		public NSColor BorderColor { 
			get {
				var returnColor = this.Layer?.BorderColor;
				return returnColor != null ? NSColor.FromCGColor (returnColor) : null;
			}
			set {
				WantsLayer = true;
				var color = value?.CGColor;
				if (color != null) {
					Layer.BorderColor = color;
				}
			}
		}

		[Export ("backgroundColor")]
		public NSColor BackgroundColor { 
			get {
				var returnColor = this.Layer?.BackgroundColor;
				return returnColor != null ? NSColor.FromCGColor (returnColor) : null;
			}
			set {
				WantsLayer = true;
				var color = value?.CGColor;
				if (color != null) {
					Layer.BackgroundColor = color;
				}
			}
		}

		[Export ("titleColor")]
		public NSColor TitleColor { 
			get {
				
				var range = new NSRange ();
				range.Location = 0;
				range.Length = AttributedTitle.Length;
				// The colour of the first character; an empty title has none.
				var retunColor = range.Length > 0 ? AttributedTitle.GetAttribute (NSStringAttributeKey.ForegroundColor, 0, out range) : null;

				return (NSColor)retunColor;
			}

			set {
				if (value != null) {

					Bordered = false;
				}

				var attributedString = (NSMutableAttributedString)AttributedTitle.MutableCopy ();
				var range = new NSRange ();
				range.Location = 0;
				range.Length = attributedString.Length;

				attributedString.AddAttribute (NSStringAttributeKey.ForegroundColor, value, range);

				AttributedTitle = attributedString;
			}
		}

		public override string Title { 
			set { 
				// The plain title setter drops the colour, so it is kept and put back after, when
				// the title had one.
				var color = TitleColor;
				base.Title = value; 

				if (color != null)
					TitleColor = color;
			} 
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			SetupTrackingArea ();
			// Setting BorderColor first makes the view layer-backed, so Layer is normally non-null
			// in the check below.
			BorderColor = NSColor.FromRgb (0f, 0f, 0f);

			// A button disabled in the nib gets no outline.
			if (Layer != null && Enabled) {
				Layer.BorderWidth = 1.0f;
			}
		}

		#region events

		public override void MouseEntered (NSEvent theEvent)
		{
			base.MouseEntered (theEvent);

			// Only the colour changes on hover; width stays 1, so a disabled button, with width 0,
			// shows nothing.
			BorderColor = NSColor.FromRgb (0.23607844f, 0.5952941f, 0.987451f);


		}

		public override void MouseMoved (NSEvent theEvent)
		{
			base.MouseMoved (theEvent);

		}

		public override void MouseExited (NSEvent theEvent)
		{
			base.MouseExited (theEvent);
			BorderColor = NSColor.FromRgb (0f, 0f, 0f);
		}

		public override bool Enabled {
			get {
				return base.Enabled;
			}
			set {
				base.Enabled = value;
				// Re-enabling does not restore the 1-point outline; only AwakeFromNib sets it.
				if (!value) {
					if (Layer != null) {
						Layer.BorderWidth = 0.0f;
					}

				}

			}
		}

		#endregion

		#region private

		void SetupTrackingArea ()
		{
			var trackingArea = new NSTrackingArea (Bounds, 
				NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.MouseEnteredAndExited, this, null);
			AddTrackingArea (trackingArea);
		}

		#endregion
	}
}
