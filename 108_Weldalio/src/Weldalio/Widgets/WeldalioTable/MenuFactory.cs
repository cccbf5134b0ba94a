/*
 * Hands out a context menu: the stored CacheMenu when it is set, and otherwise a menu built by the
 * injected IMenuFactory on each call, which is not stored here.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Table;

namespace Weldalio.Widgets.WeldalioTable
{
    public class MenuFactory
    {
        private readonly IMenuFactory _menuFactory;
        private ContextMenu CacheMenu;
        public MenuFactory(IMenuFactory menuFactory)
        {
            _menuFactory = menuFactory;
        }

        public ContextMenu GetContextMenu()
        {
            if (CacheMenu is not null)
            {
                return CacheMenu;
            }
            else
            {
                return _menuFactory.CreateContextMenu();
            }
        }
    }
}
