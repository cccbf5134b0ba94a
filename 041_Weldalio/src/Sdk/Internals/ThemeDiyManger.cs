/*
 * Holds the plugin created under the name ThemeDiyMT and shows it in a window owned by the main
 * window. Init must run before Show, or the window opens with null content.
 */
using Weldalio.Util;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using System.Windows;

namespace Weldalio.Sdk.Internals
{
   public class ThemeDiyManger: Singleton<ThemeDiyManger>
    {
        public Weldalio.Plugin.Interface.IPluginBusiness ThemeDiyMTPlugin { get; private set; }
        private ThemeDiyManger() { }

        public void Init()
        {
            ThemeDiyMTPlugin=Weldalio.Plugin.Interface.PluginInfoFactory.CreatePlugin("ThemeDiyMT");
        }

        public void Show()
        {
            // The window is centred on its owner, sizes to its content, closes on Escape and hides
            // the maximise and minimise buttons. Show is modeless, so each call opens another
            // window.
            WeldalioWindow win = new WeldalioWindow();

            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ShowInTaskbar = true;
            win.Owner = Application.Current.MainWindow;
            win.SizeToContent = SizeToContent.WidthAndHeight;
            win.EnableEscapeQuit();
            win.HideMaxAndMinBtn();
            win.SetTitleContent("主题管理");
            win.Content = ThemeDiyMTPlugin;
            win.Show();
        }
    }
}
