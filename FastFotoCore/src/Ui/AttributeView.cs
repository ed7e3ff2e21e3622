/*
 * Two class-level attributes that give a class a view name or a window name. UiFactory scans the
 * entry assembly for them and registers one instance of each marked class under that name.
 */
using System;

namespace FastFotoCore.Ui
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AttView : Attribute
    {
        public string viewName;

        public AttView(string viewName)
        {
            this.viewName = viewName;
        }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class AttWindow : Attribute
    {
        public string windowName;

        public AttWindow(string windowName)
        {
            this.windowName = windowName;
        }
    }
}
