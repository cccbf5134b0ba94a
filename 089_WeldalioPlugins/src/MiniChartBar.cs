/*
 * Toolbar variant that puts the period, indicator and zoom-lock labels into the title bar with no
 * plugin menu, then makes the title bar its Child.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.UI;
using System.Windows;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 迷你K线图工具条
    /// </summary>
    public class MiniChartBar : ChartBarBase
    {

        public override ChartBarBase CreateMiniBar(PluginTitleBar pluginTitleBar)
        {
            pluginTitleBar.PluginMenu = null;
            // The labels are appended in this order: period, indicator, lock.
            pluginTitleBar.AddTailElements(this.periodsLabel, this.indexLabel, this.LockZoomBtn);
            Child = pluginTitleBar;
            return this;
        }
    }
}
