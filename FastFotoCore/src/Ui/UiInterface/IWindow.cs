/*
 * A window that can show itself or a view, hide, and react to closing attempts.
 */
namespace FastFotoCore.Ui.UiInterface {
    public interface IWindow {
        void Show ( params object[] windowParams );
        
        void ShowView ( IView view, params object[] viewParams );

        void Hide ( );

        void OnTryingClose ( );
    }
}
