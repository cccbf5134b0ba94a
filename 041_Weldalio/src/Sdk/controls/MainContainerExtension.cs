using System.Linq;
using System.Windows;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The main window's page container as <see cref="Level2DownShiftNotifyBox"/> asks it for its pages:
    /// <see cref="Current"/> is the container of the application's main window (none before it is
    /// made), and <see cref="GetPage{T}"/> gives the first page of that kind in it (the pages of a
    /// tab control count while not shown), else null.
    /// </summary>
    public class MainContainerExtension
    {
        private readonly Window _window;

        private MainContainerExtension(Window window)
        {
            _window = window;
        }

        public static MainContainerExtension Current
        {
            get
            {
                var window = Application.Current?.MainWindow;
                return window == null ? null : new MainContainerExtension(window);
            }
        }

        public T GetPage<T>() where T : class
        {
            return LogicTreeHelpers.FindLogicChildren<T>(_window).FirstOrDefault();
        }
    }
}
