/*
 * Single entry point for showing and hiding windows and views by name. Init has to be called
 * first, since instance is null until then. Windows are fetched from the factory on first use and
 * kept, and the manager records for each window the view it last showed; GetIsViewShownOnWindow
 * compares against that record and HideWindow clears it. Views come from the factory's shared
 * instances, so showing a view by name reuses the same object each time.
 */
using FastFotoCore.Ui.UiInterface;
using System.Collections.Generic;

namespace FastFotoCore.Ui
{
    public class UiManager
    {
        private UiFactory _uiFactory;
        private IUiWindowFacade _uiWindowFacade;

        private static UiManager _instance;

        public UiManager(UiFactory uiFactory, IUiWindowFacade windowFacade)
        {
            _uiFactory = uiFactory;
            _uiWindowFacade = windowFacade;
        }
        public static void Init(UiFactory uiFactory, IUiWindowFacade windowFacade)
        {
            _instance = new UiManager(uiFactory, windowFacade);
        }

        public static UiManager instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Holds only windows requested through GetWindow. GetIsWindowOpen treats this as the set
        /// of windows that can be open.
        /// </summary>
        private Dictionary<string, IWindow> _dictWindows = new Dictionary<string, IWindow>();
        /// <summary>
        /// Window name to the last view shown on it. Showing another view on the same window
        /// replaces the entry.
        /// </summary>
        private Dictionary<string, IView> _dictDisplayingViews = new Dictionary<string, IView>();

        public void ShowWindow(string windowName, params object[] windowParams)
        {
            // Joins the parameters for the log line, e.g. (CancelEnhancement, 3) becomes
            // "CancelEnhancement; 3".
            string wpStr = windowParams.Length > 0 ? windowParams[0].ToString() : "no params";
            for (int i = 1; i < windowParams.Length; ++i)
            {
                wpStr = wpStr + "; " + windowParams[i];
            }

            Log.Debug(Log.Service.ui, "Calling ShowWindow: windowName '{0}', windowParams: {1}.", windowName, wpStr);

            IWindow window = GetWindow(windowName);
            window.Show(windowParams);
        }

        public void HideWindow(string windowName)
        {
            Log.Debug(Log.Service.ui, "Calling HideWindow: windowName '{0}'", windowName);

            IWindow window = GetWindow(windowName);
            window.Hide();
            // Clearing the entry makes GetIsViewShownOnWindow false for this window until a view
            // is shown on it again.
            if(_dictDisplayingViews.ContainsKey(windowName))
            {
                _dictDisplayingViews.Remove(windowName);
            }
        }

        public IWindow GetWindow(string windowName)
        {
            if (!_dictWindows.ContainsKey(windowName))
            {
                _dictWindows.Add(windowName, _uiFactory.GetWindow(windowName));
            }

            return _dictWindows[windowName];
        }

        /// <summary>
        /// Records the given instance as is. GetIsViewShownOnWindow compares what is recorded with
        /// the factory's instance for a name.
        /// </summary>
        public void ShowView(IView view, string windowName, params object[] viewParams)
        {
            IWindow window = GetWindow(windowName);
            _dictDisplayingViews[windowName] = view;
            window.ShowView(view, viewParams);
        }

        public void ShowView(string viewName, string windowName, params object[] viewParams)
        {
            string vpStr = viewParams.Length > 0 ? viewParams[0].ToString() : "no params";
            for (int i = 1; i < viewParams.Length; ++i)
            {
                vpStr = vpStr + "; " + viewParams[i];
            }

            Log.Debug(Log.Service.ui, "Calling ShowWindow: viewName '{0}', windowName '{1}', windowParams: {2}.", viewName, windowName, vpStr);

            IWindow window = GetWindow(windowName);
            IView view = _uiFactory.GetView(viewName);
            _dictDisplayingViews[windowName] = view;
            window.ShowView(view, viewParams);
        }

        public IView GetView(string viewName)
        {
            return _uiFactory.GetView(viewName);
        }

        public bool GetIsViewShownOnWindow(string viewName, string windowName)
        {
            IView view = _uiFactory.GetView(viewName);
            // A window that has shown nothing returns false. Otherwise the recorded view is
            // compared with the factory's instance.
            return _dictDisplayingViews.ContainsKey(windowName) && _dictDisplayingViews[windowName].Equals(view);
        }

        public bool GetIsWindowOpen(string windowName)
        {
            bool isWindowOpen = false;

            // A window never fetched through GetWindow reports closed and is not created by this
            // check. Every window reports closed when no facade was given.
            if (_uiWindowFacade != null && _dictWindows.ContainsKey(windowName))
            {
                isWindowOpen = _uiWindowFacade.IsWindowOpen(GetWindow(windowName));
            }

            return isWindowOpen;
        }
    }
}
