// Stand-in for Xamarin.Mac's CoreFoundation: CFString and CFAllocator, whose handles are only
// passed on to the app's own native calls.
using System;
using System.Runtime.InteropServices;

namespace CoreFoundation
{
	public class CFString : IDisposable
	{
		readonly string _value;
		public CFString (string value) { _value = value; Handle = Marshal.StringToHGlobalAnsi (value ?? ""); }
		public IntPtr Handle { get; private set; }
		public override string ToString () => _value;
		public void Dispose () { if (Handle != IntPtr.Zero) Marshal.FreeHGlobal (Handle); Handle = IntPtr.Zero; }
	}

	public class CFAllocator
	{
		public static CFAllocator Default { get; } = new CFAllocator ();
		public IntPtr Handle => IntPtr.Zero;
	}
}
