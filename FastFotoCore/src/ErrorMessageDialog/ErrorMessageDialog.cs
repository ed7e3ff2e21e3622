/*
 * Static front for error dialogs that forwards to a provider set by Init; calling Show before Init
 * dereferences a null provider.
 */
using FastFotoCore.ErrorMessageDialog.Enum;

namespace FastFotoCore.ErrorMessageDialog {
	public static class ErrorMessageDialog {
		/// <summary>
		/// Exception HResult codes that DropboxManager compares against to show a not-enough-space
		/// message and stop copying.
		/// </summary>
		public static readonly int[] notEnoughSpaceExceptionHResults = { -2147024784, -2147024857 };

		private static IErrorMessageDialogProvider _errorMessageDialogProvider;

		public static void Init (IErrorMessageDialogProvider dialogProvider) {
			_errorMessageDialogProvider = dialogProvider;
		}

		public static ErrorMessageDialogResult Show (string message) {
			return Show (message, ErrorMessageButton.Ok);
		}

		public static ErrorMessageDialogResult Show (string message, ErrorMessageButton buttons) {
			return _errorMessageDialogProvider.Show (message, buttons);
		}
	}
}
