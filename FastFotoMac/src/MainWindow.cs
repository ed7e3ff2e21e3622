using System;

using AppKit;

using FastFotoCore.Ui;

namespace FastFotoMac {
	public partial class MainWindow : AppKit.NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public MainWindow (IntPtr handle) : base (handle)
		{
			
		}
		#endregion
	}
}
