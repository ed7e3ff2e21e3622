// Stand-in for Xamarin.Mac's AppKit dialogs and system services: NSAlert and NSOpenPanel/
// NSSavePanel (printed as "[alert]" / "[open-panel]", answered from the console while a nested
// loop waits) and NSWorkspace (what it opens is printed as "[open]").
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
	public enum NSAlertStyle : ulong { Warning = 0 }
	public enum NSAlertButtonReturn : long { First = 1000 }

	public class NSAlert : NSObject
	{
		readonly List<NSButton> _buttons = new List<NSButton> ();
		nint? _answer;

		/// <summary>The alert that waits for the console's "answer n", innermost first.</summary>
		internal static readonly Stack<NSAlert> Waiting = new Stack<NSAlert> ();

		public string MessageText { get; set; } = "";
		public string InformativeText { get; set; } = "";
		public NSAlertStyle AlertStyle { get; set; }
		/// <summary>The buttons as the console shows them: "1) OK  2) Cancel".</summary>
		internal string ButtonList => string.Join ("  ", _buttons.Select ((b, i) => $"{i + 1}) {b.Title}"));

		public NSButton AddButton (string title)
		{
			var b = new NSButton { Title = title ?? "", Tag = 1000 + _buttons.Count };
			_buttons.Add (b);
			return b;
		}

		/// <summary>Prints the alert and waits for "answer n"; returns 1000 + n - 1.</summary>
		public nint RunModal ()
		{
			if (_buttons.Count == 0)
				AddButton ("OK");
			Console.WriteLine ($"[alert] {AlertStyle}: {MessageText}" + (string.IsNullOrEmpty (InformativeText) ? "" : " | " + InformativeText) + " | buttons: " + ButtonList);
			NSApplication.SharedApplication.RunNested (Waiting, this, () => _answer.HasValue);
			return _answer ?? (nint) (long) NSAlertButtonReturn.First;
		}

		/// <summary>Answers with button n (1-based).</summary>
		internal bool Answer (int n)
		{
			if (n < 1 || n > _buttons.Count)
				return false;
			_answer = 1000 + n - 1;
			MainLoop.Wake ();
			return true;
		}
	}

	public class NSSavePanel : NSWindow
	{
		nint? _result;

		/// <summary>The panel that waits for the console's "choose" or "cancel", innermost first.</summary>
		internal static readonly Stack<NSSavePanel> Waiting = new Stack<NSSavePanel> ();

		public NSSavePanel () { StandInName = "panel"; }

		public string Message { get; set; }
		public bool CanCreateDirectories { get; set; }
		public NSUrl DirectoryUrl { get; set; }
		public NSUrl Url { get; protected set; }
		/// <summary>The chosen path once the panel answered OK (else the start directory).</summary>
		public string Directory => Url?.Path ?? DirectoryUrl?.Path;

		protected virtual string Kind => "save-panel";
		protected virtual string What => "save a file";

		/// <summary>Prints the panel and waits for "choose PATH" (returns 1) or "cancel" (returns 0).</summary>
		public virtual nint RunModal ()
		{
			_result = null;
			Console.WriteLine ($"[{Kind}] " + (!string.IsNullOrEmpty (Message) ? Message : !string.IsNullOrEmpty (Title) ? Title : What) + (DirectoryUrl != null ? " start: " + DirectoryUrl.Path : "") + " | answer with: choose <path> | cancel");
			NSApplication.SharedApplication.RunNested (Waiting, this, () => _result.HasValue);
			return _result ?? 0;
		}

		internal virtual void Choose (string path)
		{
			Url = NSUrl.FromFilename (path);
			_result = 1;
			MainLoop.Wake ();
		}

		internal void Cancel ()
		{
			_result = 0;
			MainLoop.Wake ();
		}
	}

	public class NSOpenPanel : NSSavePanel
	{
		public NSOpenPanel () { StandInName = "open-panel"; }

		public bool CanChooseDirectories { get; set; }
		public bool CanChooseFiles { get; set; } = true;

		protected override string Kind => "open-panel";
		protected override string What => CanChooseDirectories ? (CanChooseFiles ? "choose a file or folder" : "choose a folder") : "choose a file";
	}

	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace ();

		public bool OpenUrl (NSUrl url) { Console.WriteLine ("[open] " + url); return true; }
	}
}
