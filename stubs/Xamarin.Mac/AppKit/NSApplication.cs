// Stand-in for Xamarin.Mac's AppKit.NSApplication and NSApplicationDelegate. Main creates the
// entry assembly's NSApplicationDelegate subclass, starts the text console (StandInConsole), calls
// WillFinishLaunching and DidFinishLaunching and runs the main loop on the calling thread until
// Terminate. Modal sessions are nested loops.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;

namespace AppKit
{
	public enum NSApplicationTerminateReply : ulong { Cancel = 0, Now = 1 }

	public enum NSModalResponse : long { Stop = -1000 }

	public class NSApplicationDelegate : NSObject
	{
		public NSApplicationDelegate () { }
		public virtual void WillFinishLaunching (NSNotification notification) { }
		public virtual void DidFinishLaunching (NSNotification notification) { }
		public virtual void WillTerminate (NSNotification notification) { }
		public virtual NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender) => NSApplicationTerminateReply.Now;
	}

	public class NSApplication : NSResponder
	{
		class ModalSession
		{
			public NSWindow Window;
			public bool Stopped;
			public nint Code = (nint) (long) NSModalResponse.Stop;
		}

		static NSApplication _shared;
		static readonly object _lock = new object ();
		readonly List<NSWindow> _windows = new List<NSWindow> ();
		readonly Stack<ModalSession> _modal = new Stack<ModalSession> ();
		bool _terminated;

		public static NSApplication SharedApplication {
			get {
				lock (_lock)
					return _shared ?? (_shared = new NSApplication ());
			}
		}

		/// <summary>Makes the calling thread the main thread.</summary>
		public static void Init () => MainLoop.SetMainThread ();

		public static void Main (string[] args)
		{
			// The console is the screen: it shows and reads every script, whatever locales the machine has.
			Console.InputEncoding = Console.OutputEncoding = new System.Text.UTF8Encoding (false);
			var app = SharedApplication;
			var entry = Assembly.GetEntryAssembly ();
			var type = entry?.GetTypes ().FirstOrDefault (t => typeof (NSApplicationDelegate).IsAssignableFrom (t) && !t.IsAbstract);
			if (app.Delegate == null && type != null)
				app.Delegate = (NSApplicationDelegate) Activator.CreateInstance (type, true);
			StandInConsole.Start ();
			app.Delegate?.WillFinishLaunching (new NSNotification ("NSApplicationWillFinishLaunchingNotification", app));
			app.Delegate?.DidFinishLaunching (new NSNotification ("NSApplicationDidFinishLaunchingNotification", app));
			app.Run ();
		}

		public NSApplicationDelegate Delegate { get; set; }
		public bool Active { get; private set; } = true;
		public NSWindow KeyWindow { get; internal set; }
		public NSWindow[] Windows { get { lock (_windows) return _windows.ToArray (); } }
		public NSWindow ModalWindow { get { lock (_modal) return _modal.Count > 0 ? _modal.Peek ().Window : null; } }

		internal void AddWindow (NSWindow w) { lock (_windows) _windows.Add (w); }

		public void Run () => MainLoop.Run (() => _terminated);

		/// <summary>Calls the delegate's WillTerminate, then ends the process.</summary>
		public void Terminate (NSObject sender)
		{
			if (!NSThread.IsMain) {
				MainLoop.Post (() => Terminate (sender));
				return;
			}
			if (Delegate != null && Delegate.ApplicationShouldTerminate (this) == NSApplicationTerminateReply.Cancel)
				return;
			Delegate?.WillTerminate (new NSNotification ("NSApplicationWillTerminateNotification", this));
			_terminated = true;
			Console.WriteLine ("[app] terminated");
			Console.Out.Flush ();
			Environment.Exit (0);
		}

		/// <summary>Shows the window and serves the main queue until StopModal(WithCode) or until the window closes.</summary>
		public nint RunModalForWindow (NSWindow window)
		{
			var session = new ModalSession { Window = window };
			lock (_modal)
				_modal.Push (session);
			window.MakeKeyAndOrderFront (this);
			try {
				MainLoop.Run (() => session.Stopped || !window.IsVisible || _terminated);
			} finally {
				lock (_modal) {
					if (_modal.Count > 0 && _modal.Peek () == session)
						_modal.Pop ();
				}
			}
			return session.Code;
		}

		public void StopModal () => StopModalWithCode ((nint) (long) NSModalResponse.Stop);

		public void StopModalWithCode (nint code)
		{
			lock (_modal) {
				if (_modal.Count == 0)
					return;
				var s = _modal.Peek ();
				s.Stopped = true;
				s.Code = code;
			}
			MainLoop.Wake ();
		}

		/// <summary>Runs nested main loops until the condition holds (alerts, panels).</summary>
		internal void RunNested (Func<bool> done) => MainLoop.Run (() => done () || _terminated);

		/// <summary>Runs nested loops until answered, with item on top of the stack that the console answers.</summary>
		internal void RunNested<T> (Stack<T> waiting, T item, Func<bool> answered) where T : class
		{
			lock (waiting)
				waiting.Push (item);
			try {
				RunNested (answered);
			} finally {
				lock (waiting)
					if (waiting.Count > 0 && waiting.Peek () == item)
						waiting.Pop ();
			}
		}

		/// <summary>The innermost alert or panel that waits on this stack, or null.</summary>
		internal static T Waiting<T> (Stack<T> waiting) where T : class
		{
			lock (waiting)
				return waiting.Count > 0 ? waiting.Peek () : null;
		}

		public void ActivateIgnoringOtherApps (bool flag) => Active = true;
		public void Deactivate () => Active = false;

		/// <summary>How a window is named on the console: title, controller class and UiManager name.</summary>
		internal static string Describe (NSWindow w)
		{
			var parts = new List<string> ();
			parts.Add ("\"" + (string.IsNullOrEmpty (w.Title) ? (w.StandInName ?? "") : w.Title) + "\"");
			var c = w.WindowController;
			if (c != null)
				parts.Add (c.GetType ().Name);
			else if (w.GetType () != typeof (NSWindow))
				parts.Add (w.GetType ().Name);
			var name = WindowName (w);
			if (name != null)
				parts.Add (name);
			return string.Join (" ", parts);
		}

		/// <summary>The UiManager name from the controller's [AttWindow("...")] attribute, if any.</summary>
		internal static string WindowName (NSWindow w)
		{
			var c = w.WindowController;
			if (c == null)
				return w.StandInName;
			foreach (var a in c.GetType ().GetCustomAttributes (true)) {
				var f = a.GetType ().GetField ("windowName");
				if (f != null)
					return f.GetValue (a) as string;
			}
			return null;
		}
	}
}
