using System;
using System.Windows;

namespace Weldalio.LayoutManager.Themes
{
    /// <summary>
    /// A look of the docking views, given as the address of its resource dictionary
    /// (DictionaryTheme gives the dictionary itself and no address).
    /// </summary>
    public abstract class Theme : DependencyObject
    {
        public abstract Uri GetResourceUri();
    }
}
