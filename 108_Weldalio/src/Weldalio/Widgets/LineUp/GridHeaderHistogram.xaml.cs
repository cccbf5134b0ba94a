/*
 * Draws a small bar chart in a grid header with one bar per market, sized by amounts counted from
 * the manager's source securities, and lets the user click bars to switch market filters on and
 * off. CharData holds one entry per market with its amount and selection state, and every entry
 * starts selected with a zero amount. A redraw resets and refills the amounts, then rebuilds the
 * canvas on the dispatcher, or shows a centred hint when IsHqInst is false. Each bar's tag carries
 * its market name so the mouse handlers can parse it back to find the entry. The control also asks
 * the grid to widen its column when it is narrower than the bars need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// GridHeaderHistogram.xaml 的交互逻辑
    /// </summary>
    public partial class GridHeaderHistogram : UserControl, IGridHeaderReplot
    {

        /// <summary>
        /// Bar width and gap in pixels: the first bar starts 8 pixels in and each later one steps
        /// by 19.
        /// </summary>
        public const int HistogramWidth = 11;
        public const int HistogramSpace = 8;
        private IGridSummaryRowData _gridSummaryRowData;
        private IGridHeaderFilterManager _gridHeaderFilterManager;
        private ISetGridColumnWidth _setGridColumnWidth;
        /// <summary>
        /// Maps each market to the UI text key used for the label under its bar.
        /// </summary>
        private Dictionary<FilterMarketType, string> _marketsToContentKeys { get; set; } = new Dictionary<FilterMarketType, string>()
        {
            { FilterMarketType.MarketSH, "GridHeader.MarketSH"},
            { FilterMarketType.MarketSZ, "GridHeader.MarketSZ"},
            { FilterMarketType.MarketCYB, "GridHeader.MarketCYB"},
            { FilterMarketType.MarketKCB, "GridHeader.MarketKCB"},
            { FilterMarketType.MarketBJ, "GridHeader.MarketBJ"}
        };

        /// <summary>
        /// Selection state kept here outlives redraws, so a bar toggled off is drawn unselected
        /// again after its amounts are refilled.
        /// </summary>
        public Dictionary<FilterMarketType, BarChartBase> CharData = new Dictionary<FilterMarketType, BarChartBase>()
        {
            { FilterMarketType.MarketSH, new BarChartMarketSH(){ Amount=0,IsSelected = true} },
            { FilterMarketType.MarketSZ, new BarChartMarketSZ(){ Amount=0,IsSelected = true}},
            { FilterMarketType.MarketCYB, new BarChartMarketCYB(){ Amount=0,IsSelected = true}},
            { FilterMarketType.MarketKCB, new BarChartMarketKCB(){ Amount=0,IsSelected = true}},
            { FilterMarketType.MarketBJ, new BarChartMarketBJ(){ Amount=0,IsSelected = true}}
        };

        public GridHeaderHistogram(IGridSummaryRowData gridSummaryRowData, IGridHeaderFilterManager gridHeaderFilterManager,ISetGridColumnWidth setGridColumnWidth)
        {
            InitializeComponent();
            _setGridColumnWidth = setGridColumnWidth;
            _gridHeaderFilterManager = gridHeaderFilterManager;
            _gridSummaryRowData = gridSummaryRowData;
            this.IsVisibleChanged += GridHeaderHistogram_IsVisibleChanged;
            this.SizeChanged += GridHeaderGraph_SizeChanged;
        }
        private void GridHeaderGraph_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Five markets need (11 + 8) * 5 + 8 = 103 pixels. A narrower header asks the grid to
            // widen the column to that width, and a wider one is left as it is.
            var presetWidth = (HistogramWidth + HistogramSpace) * CharData.Count + HistogramSpace;
            if(this.ActualWidth< presetWidth)
                _setGridColumnWidth.SetGridColumnWidthByField(this.Tag as Field, presetWidth);
        }
        private void GridHeaderHistogram_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Redrawing on every show makes the bars follow the manager's current securities
            // whenever the header appears.
            if (IsVisible)
                RedrawHitogram();
        }

        private void Bar_MouseLeave(object sender, MouseEventArgs e)
        {
            var rect = sender as Rectangle;
            // The tag holds the market name written in DrawHistogram, so parsing it recovers the
            // key. Leaving replaces the hover colour with the selected or unselected fill, or with
            // Blue5 for a market not in CharData.
            FilterMarketType marketAmount = (FilterMarketType)Enum.Parse(typeof(FilterMarketType), rect.Tag.ToString());
            if (CharData.TryGetValue(marketAmount, out var chardata) == true)
            {
                if (chardata.IsSelected)
                {
                    rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.Blue4);
                }
                else
                {
                    rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.Blue3);
                }
            }
            else
                rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.Blue5);
        }

        private void Bar_MouseEnter(object sender, MouseEventArgs e)
        {
            var rect = sender as Rectangle;
            rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.Blue6);
        }

        private void Bar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rect = sender as Rectangle;
            FilterMarketType marketAmount = (FilterMarketType)Enum.Parse(typeof(FilterMarketType), rect.Tag.ToString());
            if (CharData.TryGetValue(marketAmount, out var chardata) == true)
            {
                // A click flips the selection. Selecting adds the market filter through the
                // manager and deselecting removes it, and the fill is switched to match.
                chardata.IsSelected = !(chardata.IsSelected);
                if (chardata.IsSelected == true)
                {
                    _gridHeaderFilterManager.AddMarketFilter(marketAmount, true);
                    rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.Blue5);
                }
                else
                {
                    _gridHeaderFilterManager.RemoveMarketFilter(marketAmount);
                    rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.Blue3);
                }
            }
        }

        public void Replot()
        {
            RedrawHitogram();
        }
        public void RedrawHitogram()
        {
            if (!_gridSummaryRowData.IsHqInst)
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    ChartCanvas.Children.Clear();
                    var hint = new TextBlock()
                    {
                        FontSize = Theme.Fonts.Normal
                    };
                    hint.set_ui_text("GridHeader.HqInst");
                    var text = Theme.Fonts.MakeFormattedText(hint.Text, System.Windows.Media.Brushes.White, hint.FontSize);
                    // The hint is centred by measuring its text: on a 100x60 canvas, a 70x16 text
                    // sits 15 from the left and 22 from the bottom.
                    double hintLeft = (ChartCanvas.Width - text.Width) / 2.0;
                    double hintBottom = (ChartCanvas.Height - text.Height) / 2.0;
                    Canvas.SetLeft(hint, hintLeft);
                    Canvas.SetBottom(hint, hintBottom);
                    ChartCanvas.Children.Add(hint);
                });
            }
            else
            {
                SetBarChartData();
                DrawHistogram();
            }
        }
        private void DrawHistogram()
        {
            var max = CharData.Max(item => item.Value.Amount);
            // Bars scale so the largest amount fills the canvas above the label strip, less 1
            // pixel. With a height of 80 and a maximum of 40, scale is (80 - 20 - 1) / 40 = 1.475,
            // so an amount of 10 draws 14.75 high. When every amount is 0 the scale is 0.
            double scale = max <= 0 ? 0 : (ChartCanvas.Height - GridHeaderGraph.GraphBottomHeight-1) / max;
            double left = 8;
            // Scale and the starting offset are taken now, while the canvas is rebuilt later on
            // the dispatcher. Clearing the children first stops old bars and their handlers from
            // piling up.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                ChartCanvas.Children.Clear();
                //draw base
                var basePolyLine = new Rectangle() { Width = (double)CharData.Count * (HistogramWidth + HistogramSpace), Height = 1 };
                basePolyLine.SetResourceReference(Rectangle.FillProperty, BrushKeys.Gray3);
                Canvas.SetLeft(basePolyLine, HistogramSpace - 2);
                Canvas.SetBottom(basePolyLine, GridHeaderGraph.GraphBottomHeight-5);
                ChartCanvas.Children.Add(basePolyLine);
                //draw bar
                foreach (var item in CharData)
                {
                    var chardata = item.Value;
                    // Bars are at least 2 pixels tall so a zero amount stays visible and
                    // clickable. Each sits 17 pixels above the bottom, just over the base line,
                    // with its market label at the very bottom.
                    double height = Math.Max(chardata.Amount * scale, 2);
                    Rectangle bar = new Rectangle()
                    {
                        Tag = chardata.MarketType.ToString(),
                        Width = HistogramWidth,
                        Height = height,
                    };
                    bar.SetResourceReference(Rectangle.FillProperty, chardata.IsSelected?BrushKeys.Blue4:BrushKeys.Blue3);
                    Canvas.SetLeft(bar, left);
                    Canvas.SetBottom(bar, GridHeaderGraph.GraphBottomHeight - 3);
                    bar.ToolTip = chardata.ToolTipText;
                    TextBlock label = new TextBlock()
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        FontSize = Theme.Fonts.Smallest
                    };
                    _marketsToContentKeys.TryGetValue(chardata.MarketType, out var content);
                    label.set_ui_text(content);
                    Canvas.SetLeft(label, left);
                    Canvas.SetBottom(label, 0);
                    bar.MouseLeftButtonDown += Bar_MouseLeftButtonDown;
                    bar.MouseEnter += Bar_MouseEnter;
                    bar.MouseLeave += Bar_MouseLeave;
                    ChartCanvas.Children.Add(bar);
                    ChartCanvas.Children.Add(label);
                    left = left + HistogramWidth + HistogramSpace;
                }
            });
        }

        public void SetBarChartData()
        {
            // Amounts are zeroed first so that refilling does not add onto the previous counts; a
            // null security list leaves every bar at zero.
            foreach (var item in CharData)
            {
                item.Value.Amount = 0;
            }
             var data= _gridHeaderFilterManager.GetSourceSecuritys();
            if (data == null)
                return;
            // Every security is passed to every bar's AmountSelfAdd, so five markets mean five
            // calls per security.
            data.ForEach(iter =>
            {
                foreach (var chartBar in CharData)
                    chartBar.Value.AmountSelfAdd(iter);

            });
        }
    }


}
