/*
 * A view that also accepts integer progress updates.
 */
using FastFotoCore.Ui.UiInterface;

namespace FastFotoCore.Ui.UiInterface {
    public interface IProgressable : IView {
        void UpdateProgress ( int progress );
    }
}
