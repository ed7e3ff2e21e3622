/*
 * Lets core code ask whether a given window is currently open.
 */
using FastFotoCore.Ui.UiInterface;

namespace FastFotoCore.Ui.UiInterface {
    public interface IUiWindowFacade {
        bool IsWindowOpen ( IWindow window );
    }
}
