/*
 * The only result an error message dialog reports is Close.
 */
namespace FastFotoCore.ErrorMessageDialog.Enum
{
    public enum ErrorMessageDialogResult
    {
        Close
    }
}
