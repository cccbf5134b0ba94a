using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The order-trace (成交跟踪) window's content (shown by Level2Bidding's
    /// OrderPanel, TradeDetails/TraceWindow, ArcPanel): the four tracking rows (total, filled,
    /// queued, cancelled), the order and cancel rows, the active/passive split, the pie of the
    /// order's shares and the table of the order's ticks.
    /// </summary>
    public class TracWindowPanel : UserControl
    {
        public WrapPanel TrackWrapPanle = new WrapPanel { Orientation = Orientation.Vertical, Margin = new Thickness(10, 5, 10, 5) };
        public Level2_show level2_show = new Level2_show("委托");
        public Level3_show level3_show = new Level3_show();
        public Level2_show last_show = new Level2_show("撤单");
        public ArcPanel arc_panel = new ArcPanel();
        public TickTablePanel table_show = new TickTablePanel();

        public TracWindowPanel()
        {
            // One row per entry the callers hand in: total, filled, queued, cancelled.
            foreach (string name in new[] { "总委托", "成交", "排队", "撤单" })
            {
                TrackWrapPanle.Children.Add(new TrackPanle(name));
            }
            var top = new DockPanel();
            top.AddChild(arc_panel, Dock.Right);
            top.AddChild(TrackWrapPanle, Dock.Left);
            var main = new DockPanel { Width = 350 };
            main.AddChild(top, Dock.Top);
            main.AddChild(level2_show, Dock.Top);
            main.AddChild(level3_show, Dock.Top);
            main.AddChild(last_show, Dock.Top);
            main.AddChild(table_show, Dock.Top);
            SetResourceReference(BackgroundProperty, BrushKeys.F3);
            Content = main;
        }

        /// <summary>A failed request: every part shows its placeholders and the tick table empties.</summary>
        public void CatchReqException()
        {
            level2_show.CatchReqException();
            level3_show.CatchReqException();
            last_show.CatchReqException();
            table_show.Clear();
        }

        /// <summary>Back to the empty state before the next order is shown.</summary>
        public void InitLayout()
        {
            foreach (TrackPanle track in TrackWrapPanle.Children)
            {
                track.ClearData();
            }
            CatchReqException();
        }
    }

    /// <summary>
    /// The order's ticks in the trace window: time, price (coloured against the previous close) and
    /// volume in lots, buy ticks in the rise colour and sell ticks in the fall colour.
    /// </summary>
    public class TickTablePanel : UserControl
    {
        private readonly StackPanel _rows = new StackPanel();

        public TickTablePanel()
        {
            Margin = new Thickness(10, 5, 10, 5);
            Content = new ScrollViewer { Content = _rows, MaxHeight = 220, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        public void UpdateDataTableUI(int shareCountPerUnit, bool isBuy, List<DetailStruct> ticks, double preClose)
        {
            _rows.Children.Clear();
            if (ticks == null) return;
            string sideKey = isBuy ? BrushKeys.DataRise : BrushKeys.DataFall;
            foreach (DetailStruct tick in ticks)
            {
                var row = new UniformGrid { Columns = 3 };
                row.Children.Add(Cell(tick.Time.ToString("HH:mm:ss"), BrushKeys.C2));
                row.Children.Add(Cell(tick.Price.ToString("F2"), BidData.GetBrushKey(tick.Price, preClose)));
                row.Children.Add(Cell(BidData.StringNumber(tick.Volume * 1.0 / Math.Max(1, shareCountPerUnit), 2), sideKey));
                _rows.Children.Add(row);
            }
        }

        public void Clear()
        {
            _rows.Children.Clear();
        }

        private static TextBlock Cell(string text, string brushKey)
        {
            var cell = new TextBlock { Text = text, TextAlignment = TextAlignment.Center };
            cell.SetForegroundKey(brushKey);
            cell.SetFontSizeKey(FontKeys.Smaller);
            return cell;
        }
    }
}
