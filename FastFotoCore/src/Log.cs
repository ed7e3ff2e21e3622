/*
 * Wraps NLog with static methods that send each message to a logger named after a stream,
 * optionally appending a trimmed stack trace. Every method goes through LogInternal, which builds
 * the final text and hands it to a callback that picks the NLog level. The static constructor
 * hooks unhandled exceptions in the app domain, so those are logged as fatal once any Log member
 * is first used.
 */
using System;
using System.Diagnostics;
using NLog;

namespace FastFotoCore {
	public static class Log {
		/// <summary>
		/// Stream names shared by several callers.
		/// </summary>
		public static class Service {
			public const string ui = "ui";
			public const string scanning = "scanning";
			public const string localization = "localization";
			public const string twain_window_suppressor = "twain_window_suppressor";
		}

		static Log () {
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.UnhandledException += ExceptionHandler;
		}

		/// <summary>
		/// Failures go to the "assert" stream at Error level with a stack trace appended.
		/// </summary>
		public static void Assert (bool condition, string message, params object[] formatArgs) {
			if (!condition) {
				LogInternal ((logger, format) => { logger.Error (format, formatArgs); },
					"assert", message, true);
			}
		}

		public static void Trace (string stream, string message, params object[] formatArgs) {
			LogInternal ((logger, format) => { logger.Trace (format, formatArgs); },
				stream, message);
		}

		public static void Debug (string stream, string message, params object[] formatArgs) {
			LogInternal ((logger, format) => { logger.Debug (format, formatArgs); },
				stream, message);
		}

		public static void Info (string stream, string message, params object[] formatArgs) {
			LogInternal ((logger, format) => { logger.Info (format, formatArgs); },
				stream, message);
		}

		public static void Warn (string stream, string message, params object[] formatArgs) {
			LogInternal ((logger, format) => { logger.Warn (format, formatArgs); },
				stream, message);
		}

		public static void Error (string stream, string message, params object[] formatArgs) {
			LogInternal ((logger, format) => { logger.Error (format, formatArgs); },
				stream, message);
		}

		/// <summary>
		/// Exception overloads always use the "exception" stream and do not append a stack trace.
		/// </summary>
		public static void Error (Exception exception, string message, params object[] formatArgs) {
			LogInternal ((logger, format) => { logger.Error (exception, format, formatArgs); },
				"exception", message);
		}

		public static void Fatal (string stream, string message, params object[] formatArgs) {
			LogInternal ((logger, format) => { logger.Fatal (format, formatArgs); },
				stream, message, true);
		}

		public static void Fatal (Exception exception, string message, params object[] formatArgs) {
			LogInternal ((logger, format) => { logger.Fatal (exception, format, formatArgs); },
				"exception", message);
		}
		/// <summary>
		/// The message becomes the NLog format string, so braces in it are read as placeholders for
		/// formatArgs.
		/// </summary>
		private static void LogInternal (Action<Logger, string> callback, string stream, string message, bool printFullStack = false) {
			Logger logger = NLog.LogManager.GetLogger (stream);
			string stackInfo = string.Empty;
			if (printFullStack) {
				StackTrace stackTrace = new StackTrace (true);
				stackInfo = stackTrace.ToString ();

				// Drops the first two lines of the trace, which are the LogInternal frame and the
				// method that called it; text after the second newline is kept, and a trace with
				// fewer than two newlines is kept whole.
				int newlineCount = 0;

				for (int i = 0; i < stackInfo.Length; i++) {
					newlineCount = stackInfo[i] == '\n' ? newlineCount + 1 : newlineCount;

					if (newlineCount == 2) {
						stackInfo = stackInfo.Substring (i + 1);
						break;
					}
				}
			}
			string modifiedMessage = (message + "\n" + stackInfo);
			callback (logger, modifiedMessage);
		}

		private static void ExceptionHandler (object sender, UnhandledExceptionEventArgs args) {
			Exception exception = (Exception) args.ExceptionObject;
			
			LogInternal ((logger, format) => { logger.Fatal (exception, format); },
				"exception", "Unhandled Exception", true);
		}
	}
}
