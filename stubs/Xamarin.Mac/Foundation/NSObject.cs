// Stand-in for Xamarin.Mac's Foundation: NSObject, the binding attributes and NSThread.
// NSObject holds no native object. Main-thread work goes through MainLoop (the queue that
// NSApplication.Main runs).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute () { }
		public RegisterAttribute (string name) { Name = name; }
		public string Name { get; set; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute () { }
		public ExportAttribute (string selector) { Selector = selector; }
		public string Selector { get; set; }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class OutletAttribute : ExportAttribute
	{
		public OutletAttribute () { }
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class ActionAttribute : ExportAttribute
	{
		public ActionAttribute () { }
		public ActionAttribute (string selector) : base (selector) { }
	}

	public class NSCoder : NSObject { }

	public class NSObject : IDisposable, IEquatable<NSObject>
	{
		public NSObject () { }
		public NSObject (IntPtr handle) : this () { }
		public NSObject (NSCoder coder) : this () { }

		public virtual string Description => ToString ();

		public virtual void AwakeFromNib () { }

		public void BeginInvokeOnMainThread (Action action) => MainLoop.Post (action);
		public void InvokeOnMainThread (Action action) => MainLoop.Invoke (action);

		public virtual NSObject MutableCopy () => this;

		public virtual NSObject ValueForKey (NSString key) => null;
		public virtual void SetValueForKey (NSObject value, NSString key) { }

		public bool Equals (NSObject other) => ReferenceEquals (this, other) || (other != null && IsEqualTo (other));
		protected virtual bool IsEqualTo (NSObject other) => false;
		public override bool Equals (object obj) => obj is NSObject o && Equals (o);
		public override int GetHashCode () => base.GetHashCode ();

		public void Dispose () { Dispose (true); GC.SuppressFinalize (this); }
		protected virtual void Dispose (bool disposing) { }

		public static NSObject FromObject (object obj)
		{
			switch (obj) {
			case null: return null;
			case NSObject o: return o;
			case string s: return new NSString (s);
			case bool b: return new NSNumber (b);
			case int i: return new NSNumber (i);
			case long l: return new NSNumber (l);
			case float f: return new NSNumber (f);
			case double d: return new NSNumber (d);
			case DateTime t: return (NSDate) t;
			default: return new NSString (obj.ToString ());
			}
		}
	}

	public class NSThread : NSObject
	{
		readonly Thread _thread;
		NSThread (Thread thread) { _thread = thread; }
		public static NSThread Current => new NSThread (Thread.CurrentThread);
		public bool IsMainThread => _thread == MainLoop.MainThread;
		public static bool IsMain => Thread.CurrentThread == MainLoop.MainThread;
	}

	/// <summary>
	/// The main thread's work queue. The thread that calls NSApplication.Init (or, before that,
	/// the first one to touch it) is the main thread. Run runs queued work until a condition holds;
	/// nested runs serve modal windows, alerts and panels.
	/// </summary>
	public static class MainLoop
	{
		static readonly Queue<Action> _queue = new Queue<Action> ();
		static Thread _mainThread = Thread.CurrentThread;
		static int _depth;
		static bool _idle;

		public static Thread MainThread => _mainThread;
		/// <summary>How many loops are running on the main thread (2 or more while a modal runs).</summary>
		public static int Depth => _depth;
		/// <summary>True while the innermost loop waits for work.</summary>
		public static bool IsIdle { get { lock (_queue) return _idle && _queue.Count == 0; } }

		public static void SetMainThread ()
		{
			_mainThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext (new MainSynchronizationContext ());
		}

		public static void Post (Action action)
		{
			if (action == null)
				return;
			lock (_queue) {
				_queue.Enqueue (action);
				Monitor.PulseAll (_queue);
			}
		}

		/// <summary>Runs the action on the main thread and waits; runs it inline there.</summary>
		public static void Invoke (Action action)
		{
			if (Thread.CurrentThread == _mainThread) {
				action ();
				return;
			}
			using (var done = new ManualResetEventSlim ()) {
				Post (() => {
					try { action (); } finally { done.Set (); }
				});
				done.Wait ();
			}
		}

		/// <summary>Runs queued work on the calling (main) thread until stop returns true.</summary>
		public static void Run (Func<bool> stop)
		{
			_depth++;
			try {
				while (!stop ()) {
					Action next = null;
					lock (_queue) {
						if (_queue.Count == 0) {
							_idle = true;
							Monitor.Wait (_queue, 50);
							_idle = false;
						}
						if (_queue.Count > 0)
							next = _queue.Dequeue ();
					}
					if (next == null)
						continue;
					try {
						next ();
					} catch (Exception e) {
						// As on the Mac, an exception that escapes work on the main loop ends the app.
						Console.Error.WriteLine ("[main-loop] unhandled exception: " + e);
						Environment.Exit (1);
					}
				}
			} finally {
				_depth--;
			}
		}

		/// <summary>Wakes the loops so that they test their stop conditions again.</summary>
		public static void Wake ()
		{
			lock (_queue)
				Monitor.PulseAll (_queue);
		}

		class MainSynchronizationContext : SynchronizationContext
		{
			public override void Post (SendOrPostCallback d, object state) => MainLoop.Post (() => d (state));
			public override void Send (SendOrPostCallback d, object state) => MainLoop.Invoke (() => d (state));
			public override SynchronizationContext CreateCopy () => this;
		}
	}
}
