using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The news-event window's constructor (chart_func_canvas
    /// makes it for a clicked K-line news label): the list of the chart's news on the left, the page (or,
    /// without a link, the title and summary) of the selected one on the right.
    /// </summary>
    public partial class ChooseWeb
    {
        /// <summary>
        /// Lists the news of every candle time of the chart that has any, newest first, and selects the
        /// clicked one (CreateItem).
        /// </summary>
        public ChooseWeb(kxyd_series_point point, List<DateTime> k_times, ConcurrentDictionary<DateTime, kxyd_time_info> data)
        {
            default_item_margin = new Thickness(0, 0, 0, 1);
            default_border_thickness = new Thickness(1);
            list_box = new ListBox() { Width = 253 };
            ScrollViewer.SetHorizontalScrollBarVisibility(list_box, ScrollBarVisibility.Disabled);
            list_box.SelectionChanged += selection_changed;
            Summary_info = new SummaryInfoShowCtrl() { Visibility = Visibility.Hidden };
            modifySchemeCefWinform = new CefWinformBrowser(new DispatchType[] { DispatchType.WeldalioCef, DispatchType.Util });

            var viewer = new Grid();
            viewer.Children.Add(modifySchemeCefWinform);
            viewer.Children.Add(Summary_info);
            var root = new DockPanel() { LastChildFill = true };
            DockPanel.SetDock(list_box, Dock.Left);
            root.Children.Add(list_box);
            root.Children.Add(viewer);
            Content = root;

            IEnumerable<DateTime> times = (k_times ?? new List<DateTime>()).Distinct().OrderByDescending(time => time);
            foreach (DateTime time in times)
            {
                if (data != null && data.TryGetValue(time, out kxyd_time_info info) && info != null)
                    CreateItem(point, info);
            }
        }
    }
}
