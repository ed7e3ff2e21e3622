/*
 * A view shown with a variable list of untyped parameters.
 */
namespace FastFotoCore.Ui.UiInterface {
    public interface IView {
        void Show ( params object[] parameters );
    }
}
