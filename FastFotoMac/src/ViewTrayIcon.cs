/*
 * Puts the app icon in the system status bar and opens or closes a popover menu when the icon is
 * clicked with either mouse button. Show creates the status item around an ImageView that forwards
 * clicks back to ToggleTrayWindow. A timer starts at construction and restarts each time the menu
 * opens. When it fires after 1.5 seconds, OnTimerRecreationElapsed may remove and recreate the
 * status item, subject to its version check.
 */
using System;
using System.Timers;

using AppKit;
using CoreGraphics;
using Foundation;

using FastFotoCore;

namespace FastFotoMac
{
	[Register("ViewTrayIcon")]
	public class ViewTrayIcon : NSView
	{
		#region ImageView

		private class ImageView : NSImageView
		{
			#region Constructor

			public ImageView(CGRect frameRect, ViewTrayIcon view) : base(frameRect)
			{
				_view = view;
			}

			#endregion

			#region Override Methods

			/// <summary>
			/// The base handler runs first and the popover is toggled afterwards; a right click
			/// does the same.
			/// </summary>
			public override void MouseDown(NSEvent theEvent)
			{
                Log.Debug("tray", "Tray icon left clicked");
				base.MouseDown(theEvent);
				
                _view.ToggleTrayWindow();
			}

			public override void RightMouseDown(NSEvent theEvent)
			{
                Log.Debug("tray", "Tray icon right clicked");
				base.RightMouseDown(theEvent);

				_view.ToggleTrayWindow();
			}

			#endregion

			private readonly ViewTrayIcon _view;
		}

		#endregion

		#region Constructors

		#region With NSCoder

		[Export("initWithCoder:")]
		public ViewTrayIcon(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		#endregion

		#region With IntPtr

		public ViewTrayIcon(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		#endregion

		#endregion

		#region Private

		private NSPopover _popover;
		private NSStatusItem _statusItem;
		private ImageView _imageView;
		private readonly NSImage _icon = NSImage.ImageNamed("TrayIcon");

		private Timer _timerStatusItemRecreation;
		private const double _delayTimerStatusItemRecreation = 1500;

		#endregion

		#region Infrastructure

		private void Initialize()
		{
			_timerStatusItemRecreation = new Timer(_delayTimerStatusItemRecreation);
			_timerStatusItemRecreation.Elapsed += OnTimerRecreationElapsed;
			_timerStatusItemRecreation.Start();
		}

		/// <summary>
		/// Each read builds a new popover and menu controller and replaces _popover, so reading it
		/// twice discards the first popover.
		/// </summary>
		private ViewTrayMenu viewTrayMenu
		{
			get
			{
				_popover = new NSPopover();
				_popover.ContentViewController = new ViewTrayMenuController();
				_popover.Animates = true;
				return ((ViewTrayMenuController) _popover.ContentViewController).View;
			}
		}

		#endregion

		#region Public

		public void Show()
		{
			_imageView = new ImageView(new CGRect(0, 0, 30, 20), this) {Image = _icon};

			_statusItem = NSStatusBar.SystemStatusBar.CreateStatusItem(-2);
			_statusItem.View = _imageView;

			// Reading viewTrayMenu here also creates _popover, which ToggleTrayWindow reads on the
			// first click.
			viewTrayMenu.Show();
		}

		public void ToggleTrayWindow()
		{
			if (_popover.Shown)
			{
				_popover.PerformClose(this);
			}
			else
			{
			    // Stopping and then starting restarts the countdown, so any recreation is pushed
			    // back a full 1.5 seconds from the moment the menu opens.
			    _timerStatusItemRecreation.Stop();
			    _timerStatusItemRecreation.Start();

				viewTrayMenu.Show();
				_popover.Show(Bounds, _imageView, NSRectEdge.MinYEdge);
			}
		}

		#endregion

		#region Events

		void OnTimerRecreationElapsed(object sender, ElapsedEventArgs e)
		{
			// Stopping here makes the timer fire once per start. After construction, only
			// ToggleTrayWindow starts it again.
			_timerStatusItemRecreation.Stop();

			// System.Timers.Timer raises Elapsed on a worker thread, so the status bar work is
			// moved onto the main thread.
			BeginInvokeOnMainThread(() => 
			{
				// Recreation only happens before macOS 10.10, and never while the popover is open,
				// so a visible menu is not detached from its icon.
				if (NSProcessInfo.ProcessInfo.OperatingSystemVersion.Major == 10 && NSProcessInfo.ProcessInfo.OperatingSystemVersion.Minor < 10
				    && 
					!_popover.Shown)
				{
                    Log.Debug("tray", "Recreating tray icon");
					NSStatusBar.SystemStatusBar.RemoveStatusItem(_statusItem);
					Show();
				}
			});
		}

		#endregion
	}
}
