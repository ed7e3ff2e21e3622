/*
 * The buttons an error message dialog can offer: Ok, Continue or Cancel.
 */
namespace FastFotoCore.ErrorMessageDialog.Enum
{
    public enum ErrorMessageButton
    {
        Ok, Continue, Cancel
    }
}
