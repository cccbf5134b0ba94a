/*
 * Builds a horizontal row of three bordered panes, a chart group widget set to one security, a
 * watch-assist widget and a scrolled breaking-stocks list, and makes the chart follow keyboard-elf
 * security results. The result handler captures the chart widget and is tied to the control's load
 * and unload.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using Weldalio.Core;

namespace Module.Charting
{
    public class WatchTools : UserControl
    {
        public WatchTools()
        {
            var WatchAssist = ModuleHost.GetViewableModule(InternalKeys.WatchAssist).CreateWidget();
            Widget chart_widget = null;
            StackPanel stackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            // The loop index picks the pane: 0 the chart, 1 the watch assist, 2 the breaking
            // stocks; each border joins the panel before its child is set.
            for (int i = 0; i < 3; ++i)
            {
                var border = new Border();
                stackPanel.Children.Add(border);
                border.BorderBrush = QuickBrushes.ModuleBorder;
                border.BorderThickness = new System.Windows.Thickness(1);
                if (i == 0)
                {
                    // The widget is cast to several interfaces with no null checks, so the chart
                    // group module's widget must implement all of them or a NullReferenceException
                    // follows.
                    chart_widget = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
                    border.Width = 300;
                    border.Child = chart_widget;
                    ((System.Windows.Controls.Control)chart_widget).BorderThickness = new System.Windows.Thickness(0);
                    (chart_widget as IChartGroupConfigurable).show_tag = false;
                    (chart_widget as IChartFamilySettable).family = global::Weldalio.Sdk.chart_family.main_board;
                    (chart_widget as ISecuritySettable).security = new global::Weldalio.Sdk.Security(new global::Weldalio.Sdk.Market("USHA"), new global::Weldalio.Sdk.Code("600000"));
                }

                else if (i == 1)
                {

                    WatchAssist.Width = 250; WatchAssist.Height = 350;
                    border.Child = WatchAssist;


                }
                else
                {
                    // A NaN height lets the list size to its content, so the fixed 350-high viewer
                    // can scroll it.
                    var b = new BreakingStocks() { Width = 300, Height = double.NaN };
                    var viewer = new ScrollViewer() { Height = 350, Content = b };
                    viewer.ScrollToEnd();
                    border.Child = viewer;
                }




            }
            this.Content = stackPanel;

            // Each keyboard-elf result switches the chart's security. Results marked IsBad are
            // ignored. The handler is removed when the control unloads and attached again when it
            // loads.
            System.Windows.Input.ExecutedRoutedEventHandler on_elf_result = (sender, e) =>
            {
                // e.Parameter has to be a KeyboardElfResultCastArgs; any other parameter makes the
                // cast null and this access throws.
                var s = ((e.Parameter as KeyboardElfResultCastArgs).new_security);
                if (!s.IsBad)
                {
                    ((chart_widget as ISecuritySettable).security) = s;
                }
            };
            // Attached at once in the constructor; the Loaded handler removes before adding, so
            // the first load does not register the handler a second time.
            ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += on_elf_result;
            this.Loaded += (sender, e) =>
            {
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed -= on_elf_result;
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += on_elf_result;
            };
            this.Unloaded += (sender, e) =>
            {
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed -= on_elf_result;
            };
        }



    }
}
