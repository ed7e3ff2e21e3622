using System;
using AppKit;
using Foundation;

namespace FastFotoMac.View
{
	/// <summary>
	/// Button whose border turns thick on hover and whose background, border and title colours can
	/// be set; the colour setters switch the view to layer backing.
	/// </summary>
	[Register("ImageButton")]
	public class ImageButton : NSButton
	{
		#region Constructors

		// Called when created from unmanaged code
		public ImageButton (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImageButton (NSCoder coder) : base (coder)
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
				// Null when the view has no layer yet, so reading before any colour is set gives
				// null.
				var returnColor = this.Layer?.BorderColor;
				return returnColor != null ? NSColor.FromCGColor (returnColor) : null;
			}
			set {
				// Layer backing must be on before Layer is touched below; a null colour leaves the
				// current border unchanged.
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
				// Same as BorderColor: a null value turns layer backing on but keeps the old
				// background.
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
				// Reads the foreground colour at the first character; an empty title has none.
				var retunColor = range.Length > 0 ? AttributedTitle.GetAttribute (NSStringAttributeKey.ForegroundColor, 0, out range) : null;

				return (NSColor)retunColor;
			}

			set {
				if (value != null) {
					
					// A borderless button is needed for the custom title colour to be drawn
					// instead of the system bezel style.
					Bordered = false;
				}

				// The attributed title is copied, recoloured across its full length and assigned
				// back, since editing it in place does not update the button.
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
				// Setting a plain title resets the attributed title, so the colour is saved first
				// and reapplied after, when the title had one.
				var color = TitleColor;
				base.Title = value;

				if (color != null)
					TitleColor = color;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Set up after the nib loads so Bounds has its final size; the tracking area does not
			// follow later resizes.
			SetupTrackingArea ();
			BorderColor = NSColor.FromRgb (0.23607844f, 0.5952941f, 0.987451f);
		}

		#region events
		public override void MouseEntered (NSEvent theEvent)
		{
			base.MouseEntered (theEvent);
			// Hover highlight is shown only on enabled buttons and only once the border colour has
			// made the view layer-backed.
			if (Layer != null && Enabled) {
				Layer.BorderWidth = 3.0f;
			}
		
		}

		public override void MouseMoved (NSEvent theEvent)
		{
			base.MouseMoved (theEvent);

		}

		public override void MouseExited (NSEvent theEvent)
		{
			base.MouseExited (theEvent);
			if (Layer != null) {
				Layer.BorderWidth = 0.0f;
			}


		}

		public override bool Enabled {
			get {
				return base.Enabled;
			}
			set {
				base.Enabled = value;
				// Disabling while the pointer is inside drops the highlight, because MouseExited
				// may not come until the pointer leaves.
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
