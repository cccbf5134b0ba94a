/*
 * Toolbar variant that shows only the period selector: CreateMiniBar clears the title bar's menu,
 * appends periodsLabel and installs the title bar as this widget's Child.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.UI;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 迷你K线图工具条
    /// </summary>
    public class GlobalIndexChartBar : ChartBarBase
    {
        /// <summary>
        /// Returns this so the call can be chained after InitView.
        /// </summary>
        public override ChartBarBase CreateMiniBar(PluginTitleBar pluginTitleBar)
        {
            pluginTitleBar.PluginMenu = null;
            pluginTitleBar.AddTailElements(this.periodsLabel);
            Child = pluginTitleBar;
            return this;
        }

    }
}
