// Stand-in for Xamarin.Mac's ObjCRuntime: Selector (a name) and Runtime.GetNSObject, which knows
// no native handles and gives null.
using System;
using Foundation;

namespace ObjCRuntime
{
	public class Selector
	{
		public Selector (string name) { Name = name; }
		public string Name { get; }
		public override string ToString () => Name;
	}

	public static class Runtime
	{
		public static T GetNSObject<T> (IntPtr handle) where T : NSObject => null;
	}
}
