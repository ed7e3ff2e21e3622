/*
 * Builds one instance of every window class and view class in the given assembly at construction,
 * keyed by the name on its AttWindow or AttView attribute. Windows are made by the subclass's
 * DoCreateWindow, and views by their parameterless constructor. Lookups then return the same
 * instance every time, which UiManager relies on when it compares views.
 */
using FastFotoCore.Ui.UiInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FastFotoCore.Ui
{
    public abstract class UiFactory
    {
        protected Dictionary<string, IWindow> _dictWindows = new Dictionary<string, IWindow>();
        protected Dictionary<string, IView> _dictViews = new Dictionary<string, IView>();

        protected UiFactory(Assembly entryAssembly)
        {
            Type[] types = entryAssembly.GetTypes();

            foreach (Type type in types)
            {
                // A class may carry both attributes and is then registered as both a window and a
                // view. A name used by two classes makes Add throw ArgumentException.
                object[] attributes = type.GetCustomAttributes(typeof(AttWindow), true);
                if (attributes.Length > 0)
                {
                    var windowAttribute = attributes.First() as AttWindow;
                    _dictWindows.Add(windowAttribute.windowName, CreateWindow(type));
                }

                attributes = type.GetCustomAttributes(typeof(AttView), true);
                if (attributes.Length > 0)
                {
                    var viewAttribute = attributes.First() as AttView;
                    _dictViews.Add(viewAttribute.viewName, CreateView(type));
                }
            }
        }

        public IView GetView(string viewName)
        {
            // For an unknown name, the indexer below throws KeyNotFoundException once execution
            // reaches it.
            Log.Assert(_dictViews.ContainsKey(viewName), "There is no view for view name '{0}'.", viewName);
            return _dictViews[viewName];
        }

        public IWindow GetWindow(string windowName)
        {
            Log.Assert(_dictWindows.ContainsKey(windowName), "There is no window for window name '{0}'", windowName);
            return _dictWindows[windowName];
        }

        private IWindow CreateWindow(Type windowType)
        {
            Log.Debug(Log.Service.ui, "Creating window of type {0}", windowType.Name);
            return DoCreateWindow(windowType);
        }

        protected abstract IWindow DoCreateWindow(Type windowType);


        private IView CreateView(Type viewType)
        {
            Log.Debug(Log.Service.ui, "Creating view of type {0}", viewType.Name);
            // A type that does not implement IView is stored as null.
            return Activator.CreateInstance(viewType) as IView;
        }
    }
}
