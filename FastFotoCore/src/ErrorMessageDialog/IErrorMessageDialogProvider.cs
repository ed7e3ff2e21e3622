/*
 * Contract for showing an error message with a chosen button set and returning its result.
 */
using FastFotoCore.ErrorMessageDialog.Enum;

namespace FastFotoCore.ErrorMessageDialog {
    public interface IErrorMessageDialogProvider {
        ErrorMessageDialogResult Show ( string message, ErrorMessageButton buttons );
    }
}
