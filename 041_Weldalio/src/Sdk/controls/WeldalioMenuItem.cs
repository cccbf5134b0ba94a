using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The menu item of the program's own context menus (the star-sky dots' menu, the older chart
    /// group's menu). As the other menu items of the project, it takes the theme's plain MenuItem
    /// style rather than looking for a style keyed to this subclass, which no theme holds.
    /// </summary>
    public class WeldalioMenuItem : MenuItem
    {
        public WeldalioMenuItem()
        {
            SetResourceReference(StyleProperty, typeof(MenuItem));
        }
    }
}
