/*
 * Lays out the chart with a header. The header holds a legend for each bar group and a row with
 * rise-limit and fall-limit counts. RiseTopCount and FallTopCount are public so the chart's replot
 * step can write into them. A clickable label on the right of that row opens a web dialog whose
 * URL depends on the current theme. The whole layout is wrapped in a ModuleBlock whose own header
 * is hidden.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using Weldalio.CompositeControl.NewsWindow;
using Weldalio.Widgets.Templates;
using Rectangle = System.Windows.Shapes.Rectangle;
using Path = System.Windows.Shapes.Path;
using SeriesDataLabel = Weldalio.Widgets.Templates.SeriesDataLabel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 主力涨跌统计模版
    /// </summary>
    internal class FuturesMainInvestTemplate : DefaultChartTemplate
    {
        private ModuleBlock _moduleBlock;
        public override string TemplateName => "同花顺商品资金模板";
        private Grid _gridDrawing = new Grid();
        /// <summary>
        /// Text is written from FuturesMainInvestChart through Dispatcher. Foreground is read from
        /// the theme once, when the field is created.
        /// </summary>
        public TextBlock RiseTopCount = new TextBlock
        {
            Foreground = Theme.Brushes[BrushKeys.Red7],
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 0, 7, 0),
        };

        public TextBlock FallTopCount = new TextBlock
        {
            Foreground = Theme.Brushes[BrushKeys.Green7],
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 0, 12, 0),
        };
        private NewsWindowClass _newsWindowClass = new NewsWindowClass();

        /// <summary>
        /// Adds a pipeline step that splits the Y axis into 6 parts. It is registered on the chart
        /// while the chart's constructor is still running.
        /// </summary>
        public FuturesMainInvestTemplate(ChartWidget chart) : base(chart, false)
        {
            chart.AddResponsePipline(new YAxisBySplitNum()
            {
                SplitNum = 6
            });
        }

        public override FrameworkElement CreateLayout()
        {
            var root = new Grid();
            var dock = new DockPanel();

            var labels = new List<Label>();
            // Without a header template, only the chart is laid out: no legend, limit counts or
            // link label.
            if (HeaderTemplate != null)
            {
                // Legend entries are built from the series already added to the chart, so series
                // must be added before the layout is created.
                foreach (SeriesVisual item in Chart._chartAssembly.SeriesCollection)
                {
                    AddSeriesLabel(item);
                }

                dock.AddChild(HeaderTemplate, Dock.Top);
                if (HeaderTemplate is DefaultDataHeaderTemplate headerTemplate)
                {
                    var tbRise = new TextBlock
                    {
                        Text = "涨停",
                        Foreground = Theme.Brushes[BrushKeys.Red7],
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin = new Thickness(3, 0, 0, 0),
                    };

                    var tbRiseMao = new TextBlock
                    {
                        Text = ":",
                        Foreground = Theme.Brushes[BrushKeys.C2],
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(0, 0, 3, 0),
                    };

                    var tbFall = new TextBlock
                    {
                        Text = "跌停",
                        Foreground = Theme.Brushes[BrushKeys.Green7],
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Right,
                    };

                    var tbFallMao = new TextBlock
                    {
                        Text = ":",
                        Foreground = Theme.Brushes[BrushKeys.C2],
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(0, 0, 3, 0),
                    };

                    // The DockPanel attached values are set on each element, but BottomPanel's
                    // layout decides whether they apply. The items are added in reading order:
                    // label, colon, count.
                    DockPanel.SetDock(tbRise, Dock.Left);
                    DockPanel.SetDock(tbFall, Dock.Left);
                    DockPanel.SetDock(tbFallMao, Dock.Left);
                    DockPanel.SetDock(tbRiseMao, Dock.Left);
                    DockPanel.SetDock(RiseTopCount, Dock.Left);
                    DockPanel.SetDock(FallTopCount, Dock.Left);
                    headerTemplate.BottomPanel.Children.Add(tbRise);
                    headerTemplate.BottomPanel.Children.Add(tbRiseMao);
                    headerTemplate.BottomPanel.Children.Add(RiseTopCount);
                    headerTemplate.BottomPanel.Children.Add(tbFall);
                    headerTemplate.BottomPanel.Children.Add(tbFallMao);
                    headerTemplate.BottomPanel.Children.Add(FallTopCount);

                    // A Label wraps a DockPanel holding an icon and text, giving one clickable
                    // area.
                    var rankMainPosition = new Label();
                    var label = new DockPanel();
                    rankMainPosition.Content = label;
                    var tbNews = new TextBlock
                    {
                        Text = "主力持仓多空比",
                        Margin = new Thickness(5, 0, 0, 0)
                    };

                    var quoteDiffRate = new WeldalioIcon("GeometryGroup.BigTradeRight")
                    {
                        Width = 10,
                        Height = 10,
                        Margin = new Thickness(5, 0, 5, 0),
                    };
                    // Both children dock right, so the icon added first ends up rightmost and the
                    // text sits to its left.
                    DockPanel.SetDock(tbNews, Dock.Right);
                    DockPanel.SetDock(quoteDiffRate, Dock.Right);
                    label.Children.Add(quoteDiffRate);
                    label.Children.Add(tbNews);
                    DockPanel.SetDock(rankMainPosition, Dock.Right);
                    headerTemplate.BottomPanel.Children.Add(rankMainPosition);
                    // PreviewMouseDown opens the dialog on any mouse button. MouseEnter only
                    // switches the cursor to a hand.
                    rankMainPosition.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(LabelKind_PreviewMouseDown);
                    rankMainPosition.MouseEnter += new System.Windows.Input.MouseEventHandler(LabelKind_MouseEnter);
                }
            }

            // The chart fills the space below the header in the same dock.
            dock.AddChild(Chart, Dock.Top);
            _gridDrawing.Children.Add(dock);
            _moduleBlock = new ModuleBlock(Chart.Name, _gridDrawing,
                labels.ToArray(), Dock.Right);
            // The block's own header is collapsed because the header template already shows the
            // title area.
            _moduleBlock.dock_header.Visibility = Visibility.Collapsed;
            root.Children.Add(_moduleBlock);
            return root;
        }

        private void LabelKind_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Label label)
            {
                label.Cursor = System.Windows.Input.Cursors.Hand;
            }
        }

        private void AddSeriesLabel(SeriesVisual item)
        {
            // Only groups stored under the empty-string key are listed, and only bar series
            // produce labels.
            if (item != null && item.TryGetGroups("", out var groups))
            {
                if (item is BarSeriesVisual linesVisual)
                {
                    foreach (var group in groups)
                    {
                        // Calls the series' Fill delegate with the same one-entry dictionary shape
                        // FillGroupCondition reads, so each swatch gets its group's bar brush.
                        var fill = linesVisual.Fill(new Dictionary<string, DataGroup>() { { "", group } });
                        var dataLabel = new SeriesDataLabel(group.Name, fill, new Rectangle
                        {
                            Width = 10,
                            Height = 10,
                            RadiusX = 2,
                            RadiusY = 2,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center
                        }, true, null);
                        // Entries are keyed by group name, one per group.
                        this.HeaderTemplate.AddTopHeader(group.Name, dataLabel);
                    }
                }
            }
        }

        /// <summary>
        ///打开同花顺持仓多空比跳转链接
        /// </summary>
        private void ShowWebDialogue()
        {
            // The "dark" argument is passed into the URL format for any theme other than
            // ThemeLight, so the page follows the app theme.
            var url = string.Format(HttpManager.GetReplaceUrl(UrlType.LargeTradesOnCSHoldPosition),
                ResourcesManager.Current.ThemeName.Equals("ThemeLight") ? "" : "dark");
            this._newsWindowClass.ShowWebDialogue(url, Window.GetWindow(this) as WeldalioWindow, true);
        }

        private void LabelKind_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowWebDialogue();
        }
    }
}
