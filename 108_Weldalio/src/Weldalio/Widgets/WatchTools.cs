/*
 * Builds a fixed horizontal strip of three bordered cells. The first holds a chart group 300 wide,
 * set to a fixed chart family and a starting security; the second holds a watch-assist widget of
 * 250 by 350; the third holds a breaking-stocks list in a scroll viewer 350 high. The chart then
 * follows the security chosen through the keyboard elf result cast command. That handler is
 * attached at construction and kept to one subscription across load and unload cycles.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class WatchTools : UserControl
    {
        public WatchTools()
        {
            // The watch-assist widget is created before the loop so the second cell can size and
            // host it.
            var breaking_stock = ModuleHost.CreateWidget(WidgetKeys.WatchAssist);

            Widget m_chart = null;
            var sp = new StackPanel() { Orientation = Orientation.Horizontal };
            for (int i = 0; i < 3; ++i)
            {
                var border = new Border();
                sp.Children.Add(border);
                border.SetBorderBrushKey(UI.BrushKeys.L2);
                border.BorderThickness = new Thickness(1.0);
                if (i == 0)
                {
                    m_chart = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
                    border.Width = 300;
                    border.Child = m_chart;
                    // Before any cast arrives, the chart group's tag is turned off and it is given
                    // a family and a first security through the interfaces it exposes.
                    m_chart.BorderThickness = ThickNessHelper.zero;
                    ((m_chart as IChartGroupConfigurable)).show_tag = false;
                    ((m_chart as IChartFamilySettable)).family = chart_family.SH_Index;
                    ((m_chart as ISecuritySettable)).Security = new Security("USHA", new Code("600000"));
                }
                else if (i == 1)
                {
                    breaking_stock.Width = 250;
                    breaking_stock.Height = 350;
                    border.Child = breaking_stock;
                }
                else if (i == 2)
                {
                    var bs = new BreakingStocks { Width = 300, Height = double.NaN };
                    var sc = new ScrollViewer() { Height = 350, Content = bs };
                    sc.ScrollToEnd();
                    border.Child = sc;
                }
            }

            Content = sp;

            var binding = (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command_binding;
            ExecutedRoutedEventHandler on_cast =
            (sender, e) =>
             {
                 var args = e.Parameter as KeyboardElfResultCastArgs;
                 var security = args.new_security;
                 // A null or bad security is ignored, leaving the chart on its current one.
                 if (!Security.IsNullOrBad(security))
                 {
                     (m_chart as ISecuritySettable).Security = security;
                 }
             };
            binding.Executed += on_cast;
            // Removing then adding keeps exactly one subscription. The first Loaded replaces the
            // constructor's handler; after an Unloaded, the removal does nothing and the add
            // restores the handler.
            Loaded += (s, e) => { binding.Executed -= on_cast; binding.Executed += on_cast; };
            // Detaching on unload means a strip that has been taken out of the tree no longer
            // receives casts.
            Unloaded += (s, e) => binding.Executed -= on_cast;
        }
    }
}
