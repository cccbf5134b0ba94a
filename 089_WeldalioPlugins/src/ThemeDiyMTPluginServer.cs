/*
 * Service facade over the ThemeDiyMT plugin, obtained from the plugin factory when the facade is
 * constructed. Most calls forward to that plugin. GetThemes turns its stored theme cells into
 * DiyTheme objects, SetCurrentTheme applies a colour scheme, and Show hosts the plugin in a new
 * window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Context;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Internals;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 主题自定义插件-提供服务
    /// </summary>
    public sealed class ThemeDiyMTPluginServer : IThemeDiyPluginServer
    {
        public ThemeDiyMTPlugin Plugin { get; private set; }

        public int MaxCount { get; set; } = 4;

        public ThemeDiyMTPluginServer()
        {
            // The "as" cast leaves Plugin null if the factory returns some other type.
            Plugin = PluginInfoFactory.CreatePlugin("ThemeDiyMT") as ThemeDiyMTPlugin;
        }

        public List<ThemeItem> QuerThemes()
        {
            return Plugin.QuerThemes();
        }

        public bool QuerThemeColors(DiyTheme diyTheme)
        {
            return Plugin.QuerThemeDiyColors(diyTheme);
        }

        public List<DiyTheme> GetThemes()
        {
            // Each stored cell becomes one DiyTheme, and a cell that cannot be edited is marked as
            // a system theme.
            return Plugin.MTOptions.GeneralSettings.ListThemeCells.Select(cell =>
            {
                return new DiyTheme()
                {
                    TargetTheme = new ThemeItem
                    {
                        UniqueName = cell.UniqueName,
                        DisplayName = cell.DisplayName,
                        IsSystem = !cell.CanEdit,
                    },
                    ColorData = cell.GetKeyValue(),
                };
            }).ToList();
        }

        public bool CreateTheme(DiyTheme diyTheme)
        {
            return Plugin.ThemeDiyCreate(diyTheme);
        }

        public bool UpdateTheme(DiyTheme diyTheme)
        {
            return Plugin.ThemeDiyUpdate(diyTheme);
        }

        public bool DeleteTheme(DiyTheme diyTheme)
        {
            return Plugin.ThemeDiyDelete(diyTheme);
        }

        public bool ClearTheme()
        {
            return Plugin.ThemeDiyClear();
        }

        public void SetCurrentTheme(string uniqueName)
        {
            // The scheme is cloned by name before the configured theme name changes. The clone is
            // then applied with the current raise/fall colour mode.
            var themeCS = Theme.CloneColorScheme(uniqueName);
            ThemeManager.Current.SetValue(ThemeConfigKeys.ThemeName, uniqueName);
            Theme.UpdateTheme(themeCS, SystemConfig.Instance.BaseSet.RaiseFallMode, true);
        }

        public bool IsOverMaxCount()
        {
            // The check uses >=, so with the default MaxCount of 4, four existing themes already
            // count as full.
            return Plugin.MTOptions.GeneralSettings.ListThemeCells.Count >= MaxCount;
        }

        public void Show()
        {
            var win = new WeldalioWindow();
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.ShowInTaskbar = true;
            win.Owner = Application.Current.MainWindow;
            win.SizeToContent = SizeToContent.WidthAndHeight;
            win.EnableEscapeQuit();
            win.HideMaxAndMinBtn();
            win.SetTitleContent("主题管理");
            // A WPF element can have only one logical parent, so the plugin is removed from a
            // Panel that still holds it before it becomes the window's content. Each call opens a
            // new window.
            if (LogicalTreeHelper.GetParent(Plugin) is System.Windows.Controls.Panel oldPanel)
            {
                oldPanel.Children.Remove(Plugin);
            }
            win.Content = Plugin;
            win.Show();
        }
    }
}
