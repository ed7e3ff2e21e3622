using AppKit;
using FastFotoCore.Config;
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.ErrorMessageDialog.Enum;
using FastFotoCore.Localization;

namespace FastFotoMac
{
	/// <summary>
	/// Shows the message as a modal alert on the main thread, with the localized button, and
	/// returns once it is dismissed. Right-to-left languages get WindowAlertRToLController.
	/// </summary>
	public class ErrorMessageDialogProviderMac : IErrorMessageDialogProvider
	{
		public ErrorMessageDialogResult Show(string message, ErrorMessageButton buttons)
		{
			NSApplication.SharedApplication.InvokeOnMainThread(() =>
			{
				if (ConfigManager.isRtoLLanguage)
				{
					WindowAlertRToLController alert = new WindowAlertRToLController();
					alert.Message = message;
					alert.Button1 = buttons;
					alert.RunModal();
				}
				else
				{
					NSAlert alert = new NSAlert();
					alert.MessageText = message;
					alert.AddButton(("button_" + buttons.ToString().ToLower()).ToLocalize());
					alert.RunModal();
				}
			});
			return ErrorMessageDialogResult.Close;
		}
	}
}
