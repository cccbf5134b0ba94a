namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Widgets made for a given layout window.
    /// </summary>
    public static partial class ModuleHost
    {
        public static Widget CreateWidget(string widget_key, LayoutWindow owner_window)
        {
            return FindByWidgetKey(widget_key)?.CreateWidget(owner_window);
        }

        public static object CreateObject(string widget_key, LayoutWindow owner_window)
        {
            var module = FindByWidgetKey(widget_key);
            return owner_window == null ? module?.CreateObject() : module?.CreateWidget(owner_window);
        }
    }

    public abstract partial class ViewableModule
    {
        /// <summary>
        /// Builds a widget that will be shown in the given layout window.
        /// </summary>
        public virtual Widget CreateWidget(LayoutWindow ownerWindow)
        {
            return CreateWidget();
        }
    }
}
