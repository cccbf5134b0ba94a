/*
 * Renders one layer of a horizontal price-volume chart onto a DrawingVisual owned by a
 * ChipCanvasV2. Each layer reads the shared price range, total and largest volume and close price
 * from `parent_canvas`. It writes the cumulative-cost percentile prices and, in one case, a
 * recomputed largest volume back into that canvas. A `beginindex` of -1 draws only the toolbar
 * strip and the cross-line readout. Index 0 draws the base layer as one line per price. Higher
 * indexes draw a filled curve, and they draw nothing at all in ChouMa mode. Assigning
 * `series_data` redraws at once, so the canvas fields and `YaHeight`/`MaxHeight` must already be
 * set.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The layer's role is fixed at construction by `beginindex`; `plot` and the `FuncType` setter
    /// both branch on it.
    /// </summary>
    public class ChipSeriesV2 : DrawingVisual, INewThemeColorChangedInterface
    {
        /// <summary>
        /// The price/volume rows for this layer; `plot` walks `datas` in stored order, so that
        /// order decides which prices the percentile costs land on.
        /// </summary>
        ListCLoudData points = new ListCLoudData();
        public int beginindex = 0;
        /// <summary>
        /// Lowest Y, in canvas units, that the chart may reach. Used only when the data spreads
        /// past the canvas price range, to allow bars below `min`.
        /// </summary>
        public double MaxHeight = 0;
        /// <summary>
        /// Pixel height of the price axis area; `plot` draws nothing when this is zero or less.
        /// </summary>
        public double YaHeight = 0;
        public bool isNeedClose = false;
        /// <summary>
        /// Used in ChouMa mode for the row whose price equals the canvas average price.
        /// </summary>
        readonly Pen _whitePen = Theme.Pens.MakePen(BrushKeys.DataUnchanged);
        public ChipCanvasV2 parent_canvas = null;
        /// <summary>
        /// Dash pattern of 5 units on, 6 off for the horizontal cross line.
        /// </summary>
        Pen _crossLinePen = Theme.Pens.MakePen(BrushKeys.Gray7, 1, new DashStyle(new List<double> { 5, 6 }, 0.0));
        public bool ShowCrossLine { get; set; }
        /// <summary>
        /// A negative value makes `plot` follow the mouse Y over the parent canvas instead.
        /// </summary>
        public double CrossLineYValue { get; set; } = -1;
        public Pen CrossLinePen
        {
            // Rebuilds the pen whenever the current theme's Gray7 colour differs from the cached
            // brush, so a theme switch is picked up on the next draw.
            get
            {
                if (_crossLinePen == null || !_crossLinePen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.Gray7]))
                {
                    _crossLinePen = Theme.Pens.MakePen(BrushKeys.Gray7, 1, new DashStyle(new List<double> { 5, 6 }, 0.0));
                }
                return _crossLinePen;
            }
        }
        public ListCLoudData series_data
        {
            get { return points; }
            // Replacing the data triggers a full redraw through `plot`, which dereferences
            // `parent_canvas`, so that must be assigned first.
            set
            {
                points = value;
                this.plot();
            }
        }

        public funcType FuncType
        {
            // Only picks the fill/outline pen for curve layers; nothing is redrawn here, so `plot`
            // must be called afterwards to show the change.
            set
            {
                // ChouMa keeps the current pen, because that mode colours each row in `plot`
                // instead.
                if (value == funcType.ChouMa)
                {
                }
                else if (value == funcType.HuoYanShan)
                {
                    // Layer 0 gets gray and layers 1 to 6 get deeper reds. Any other index keeps
                    // the previous pen.
                    switch (this.beginindex)
                    {
                        case 0: penPolygen = Theme.Pens.MakePen(BrushKeys.Gray6); break;
                        case 1: penPolygen = Theme.Pens.MakePen(BrushKeys.Red4); break;
                        case 2: penPolygen = Theme.Pens.MakePen(BrushKeys.Red6); break;
                        case 3: penPolygen = Theme.Pens.MakePen(BrushKeys.Red7); break;
                        case 4: penPolygen = Theme.Pens.MakePen(BrushKeys.Red8); break;
                        case 5: penPolygen = Theme.Pens.MakePen(BrushKeys.Red9); break;
                        case 6: penPolygen = Theme.Pens.MakePen(BrushKeys.Red10); break;
                    }
                }
                else if (value == funcType.HuoYueDu)
                {
                    // Same layering as the HuoYanShan branch, but in blues.
                    switch (this.beginindex)
                    {
                        case 0: penPolygen = Theme.Pens.MakePen(BrushKeys.Gray6); break;
                        case 1: penPolygen = Theme.Pens.MakePen(BrushKeys.Blue4); break;
                        case 2: penPolygen = Theme.Pens.MakePen(BrushKeys.Blue6); break;
                        case 3: penPolygen = Theme.Pens.MakePen(BrushKeys.Blue7); break;
                        case 4: penPolygen = Theme.Pens.MakePen(BrushKeys.Blue8); break;
                        case 5: penPolygen = Theme.Pens.MakePen(BrushKeys.Blue9); break;
                        case 6: penPolygen = Theme.Pens.MakePen(BrushKeys.Blue10); break;
                    }
                }
            }
        }

        /// <summary>
        /// Its brush fills the curve and its colour is used for non-ChouMa rows. The starting value
        /// matches the layer-1 HuoYanShan colour.
        /// </summary>
        Pen penPolygen = Theme.Pens.MakePen(BrushKeys.Red4);
        Pen penBlack = Theme.Pens.MakePen(BrushKeys.F1);
        /// <summary>
        /// The toolbar rectangles are rewritten on every toolbar plot from the current width.
        /// Callers reading them see the latest layout.
        /// </summary>
        public System.Windows.Rect rectHelp = Rect.Empty;
        public System.Windows.Rect rectChouMa = Rect.Empty;
        public System.Windows.Rect rectHuoYanShan = Rect.Empty;
        public System.Windows.Rect rectHuoYueDu = Rect.Empty;
        public System.Windows.Rect rectSetting = Rect.Empty;
        /// <summary>
        /// Assigned only when the super-user label is drawn; otherwise it keeps its earlier value,
        /// initially `Rect.Empty`.
        /// </summary>
        public System.Windows.Rect rectIntenal = Rect.Empty;
        /// <summary>
        /// NaN means no largest-volume override has been computed yet; once set, every later plot
        /// pushes it into the canvas.
        /// </summary>
        public double _MaxJeton = double.NaN;
        /// <summary>
        /// Reused for every plot; `Open` replaces its previous figure.
        /// </summary>
        StreamGeometry streamPolygon = new StreamGeometry();
        
        public ChipSeriesV2(int beginindex)
        {
            this.beginindex = beginindex;
        }

        /// <summary>
        /// True when the value lies outside the inclusive range [min, max]. In log and percentage
        /// modes the caller passes already-converted values.
        /// </summary>
        bool IsOutRange(double price, double max, double min)
        {
            return price > max || price < min;
        }

        /// <summary>
        /// Records the first price at which the cumulative volume share passes 5%, 15%, 50%, 85%
        /// and 95%. Each canvas field is written only while it is still NaN, so the canvas must
        /// reset them to NaN before a redraw. Example: total 100 and volumes 3, 4, 10 give shares
        /// 0.03, 0.07 and 0.17, so `cost_5_price` takes the second price and `cost_15_price` the
        /// third.
        /// </summary>
        void set_cost(double price, double pecent)
        {
            if (double.IsNaN(parent_canvas.cost_5_price) && pecent > 0.05)
            {
                parent_canvas.cost_5_price = price;
            }
            if (double.IsNaN(parent_canvas.cost_15_price) && pecent > 0.15)
            {
                parent_canvas.cost_15_price = price;
            }
            // The 50% crossing is stored as the average price, which later picks the white pen and
            // forces its row to be drawn.
            if (double.IsNaN(parent_canvas.averige_price) && pecent > 0.5)
            {
                parent_canvas.averige_price = price;
            }
            if (double.IsNaN(parent_canvas.cost_85_price) && pecent > 0.85)
            {
                parent_canvas.cost_85_price = price;
            }
            if (double.IsNaN(parent_canvas.cost_95_price) && pecent > 0.95)
            {
                parent_canvas.cost_95_price = price;
            }
        }
        DrawingImage imgHelp;
        DrawingImage imgChouMa;
        DrawingImage imgHuoYanShan;
        DrawingImage imgHuoYueDu;
        DrawingImage imgSetting;
        DrawingImage imgChouMaSelect;
        DrawingImage imgHuoYanShanSelect;
        DrawingImage imgHuoYueDuSelect;
        /// <summary>
        /// Set once the toolbar drawings have been fetched lazily in `plot`;
        /// `HandleThemeColorChanged` refreshes them without clearing it.
        /// </summary>
        bool DrawImageLoaded = false;

        #region 换肤
        /// <summary>
        /// Fetches the same eight toolbar drawings as the lazy load in `plot`, so the toolbar
        /// redraw picks up the new theme.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            imgHelp = Theme.Drawings["DrawingGroup.ChipBlueAsk"];
            imgChouMa = Theme.Drawings["DrawingGroup.ChipChouMa"];
            imgHuoYanShan = Theme.Drawings["DrawingGroup.HuoYueDu"];
            imgHuoYueDu = Theme.Drawings["DrawingGroup.HuoYueDu"];
            imgSetting = Theme.Drawings["DrawingGroup.ChipSettings"];
            imgChouMaSelect = Theme.Drawings["DrawingGroup.ChipChouMaSelect"];
            imgHuoYanShanSelect = Theme.Drawings["DrawingGroup.HuoYanShanSelect"];
            imgHuoYueDuSelect = Theme.Drawings["DrawingGroup.HuoYueDuSelect"];
        }
        #endregion

        /// <summary>
        /// 绘图
        /// </summary>
        public void plot()
        {
            // Curve layers above 0 are hidden in ChouMa mode. Opening and closing the context
            // empties the visual so an earlier curve does not stay on screen.
            if (beginindex > 0 && ChipsParamManger.GetInstance().FuncType == funcType.ChouMa)
            {
                using (DrawingContext dc = RenderOpen())
                {
                    dc.Close();
                }
                return;
            }

            double max = parent_canvas.max;
            double min = parent_canvas.min;
            double max_jeton = parent_canvas.max_jeton;
            double total_jeton = parent_canvas.total_jeton;
            double close = parent_canvas.close;

            double width = parent_canvas.ActualWidth;
            // Top offset of the price area; every computed Y is shifted down by this amount.
            double TopYValue = ChartHelpers.TitleBarHeight + ChartHelpers.MasterTopInterval;
            // Stays 0, so the final fallback branch compares bar length against 30 directly.
            double oldmin = 0.0;
            // Zero means no row has been drawn yet. Later rows are thinned by how far their Y is
            // from this value.
            double lastY = 0.0;
            double sum_jeton = 0;
            using (var dc = this.RenderOpen())
            {
                // Toolbar layer: draws the header strip and the cross-line readout, then returns
                // without touching price data.
                if (beginindex == -1)
                {
                    if (!this.DrawImageLoaded)
                    {
                        imgHelp = Theme.Drawings["DrawingGroup.ChipBlueAsk"];
                        imgChouMa = Theme.Drawings["DrawingGroup.ChipChouMa"];
                        imgHuoYanShan = Theme.Drawings["DrawingGroup.HuoYueDu"];
                        imgHuoYueDu = Theme.Drawings["DrawingGroup.HuoYueDu"];
                        imgSetting = Theme.Drawings["DrawingGroup.ChipSettings"];
                        imgChouMaSelect = Theme.Drawings["DrawingGroup.ChipChouMaSelect"];
                        imgHuoYanShanSelect = Theme.Drawings["DrawingGroup.HuoYanShanSelect"];
                        imgHuoYueDuSelect = Theme.Drawings["DrawingGroup.HuoYueDuSelect"];
                        this.DrawImageLoaded = true;
                    }
                    // Background band 20 units high across the full width; the help icon rect then
                    // overwrites `rectHelp`, so only the icon area is kept.
                    rectHelp = new Rect(new Point(0, 1), new Size(width, 20));
                    dc.DrawRectangle(Theme.Brushes[BrushKeys.F2], null, rectHelp);

                    rectHelp = new Rect(new Point(5, 4), new Size(14, 14));
                    dc.DrawImage(imgHelp, rectHelp);

                    // The internal-data label and its rect exist only for super users.
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        Point pt2 = new Point(15, 4);
                        rectIntenal = new Rect(new Point(15, 4), new Size(70, 30));
                        var formattedText = ChartHelpers.GetFormattedText("内部数据查看", Theme.Brushes[BrushKeys.DataUnchanged], Theme.Fonts.Smaller);
                        dc.DrawText(formattedText, pt2);
                    }

                    // The icons sit at fixed offsets from the right edge: x = width-80, width-60,
                    // width-40 and width-21, each 16×16. The mode icon matching the current
                    // `FuncType` uses its selected drawing.
                    rectChouMa = new Rect(new Point(width - 72 - 8, 3), new Size(16, 16));
                    if (ChipsParamManger.GetInstance().FuncType == funcType.ChouMa)
                    {
                        dc.DrawImage(imgChouMaSelect, rectChouMa);
                    }
                    else
                    {
                        dc.DrawImage(imgChouMa, rectChouMa);
                    }
                    rectHuoYanShan = new Rect(new Point(width - 54 - 3 - 3, 3), new Size(16, 16));
                    if (ChipsParamManger.GetInstance().FuncType == funcType.HuoYanShan)
                    {
                        dc.DrawImage(imgHuoYanShanSelect, rectHuoYanShan);
                    }
                    else
                    {
                        dc.DrawImage(imgHuoYanShan, rectHuoYanShan);
                    }

                    rectHuoYueDu = new Rect(new Point(width - 36 - 4, 3), new Size(16, 16));
                    if (ChipsParamManger.GetInstance().FuncType == funcType.HuoYueDu)
                    {
                        dc.DrawImage(imgHuoYueDuSelect, rectHuoYueDu);
                    }
                    else
                    {
                        dc.DrawImage(imgHuoYueDu, rectHuoYueDu);
                    }

                    rectSetting = new Rect(new Point(width - 18 - 3, 3), new Size(16, 16));
                    dc.DrawImage(imgSetting, rectSetting);

                    // Example: with `CrossLineYValue` at -1, the mouse Y over the parent canvas is
                    // used, so the readout follows the pointer.
                    double y_value = CrossLineYValue;
                    if (y_value < 0)
                    {
                        Point p = Mouse.GetPosition(parent_canvas);
                        y_value = p.Y;
                    }

                    // The line shows only within the price band of the canvas's main series, from
                    // 20 up to its `YaHeight` + 20.
                    if (this.ShowCrossLine && y_value >= 20 && y_value < parent_canvas._series.YaHeight + 20)
                    {
                        // `dWinner` is the profit share, in (0, 1]. Example: 0.3 prints 70.00% for
                        // 套牢 above the line and 30.00% for 盈利 below it.
                        if (!double.IsNaN(parent_canvas.dWinner) && parent_canvas.dWinner > 0 && parent_canvas.dWinner <= 1)
                        {
                            double dValue1 = 1 - parent_canvas.dWinner;

                            FormattedText txt = ChartHelpers.GetFormattedText("套牢", Theme.Brushes[BrushKeys.DataUnchanged], Theme.Fonts.Smaller);
                            // Labels sit 90 units from the right edge, clamped at 0 for narrow
                            // canvases. The percentages are right-aligned 5 units from the edge,
                            // 20 units above or 2 below the line.
                            dc.DrawText(txt, new Point(((parent_canvas.ActualWidth - 90) > 0 ? (parent_canvas.ActualWidth - 90) : 0), (int)y_value + 0.5 - 20));
                            // 上边
                            txt = ChartHelpers.GetFormattedText(dValue1.ToString("P2").PadLeft(5, ' '), Theme.Brushes[BrushKeys.DataUnchanged], Theme.Fonts.Smaller);
                            txt.TextAlignment = TextAlignment.Right;
                            dc.DrawText(txt, new Point(parent_canvas.ActualWidth > 5 ? parent_canvas.ActualWidth - 5 : 0, (int)y_value + 0.5 - 20));
                            //下边
                            txt = ChartHelpers.GetFormattedText("盈利", Theme.Brushes[BrushKeys.DataUnchanged], Theme.Fonts.Smaller);
                            dc.DrawText(txt, new Point(((parent_canvas.ActualWidth - 90) > 0 ? (parent_canvas.ActualWidth - 90) : 0), (int)y_value + 0.5 + 2));
                            // 下边
                            txt = ChartHelpers.GetFormattedText(parent_canvas.dWinner.ToString("P2").PadLeft(5, ' '), Theme.Brushes[BrushKeys.DataUnchanged], Theme.Fonts.Smaller);
                            txt.TextAlignment = TextAlignment.Right;
                            dc.DrawText(txt, new Point(parent_canvas.ActualWidth > 5 ? parent_canvas.ActualWidth - 5 : 0, (int)y_value + 0.5 + 2));

                            // Y is truncated and then shifted by 0.5 so a 1-unit line lands on a
                            // pixel centre. If the width is 90 or less, the line collapses to zero
                            // length.
                            dc.DrawLine(CrossLinePen, new Point(0, (int)y_value + 0.5), new Point(((parent_canvas.ActualWidth - 90) > 0 ? parent_canvas.ActualWidth : 0), (int)y_value + 0.5));
                        }
                    }
                    dc.Close();
                    return;
                }
                // With no rows, an unknown range or no height, the visual is emptied instead of
                // keeping old content.
                if (series_data == null || series_data.datas.Count <= 0 || double.IsNaN(max) || double.IsNaN(min) || YaHeight <= 0)
                {
                    dc.Close();
                    return;
                }
                int index = 0;
                List<Point> ptlist = new List<Point>();
                double offset = 0;
                double yminvalue = min;
                double ymaxvalue = max;
                // The axis mode from the candle data decides how prices map to Y: linear, log10,
                // or percent change from the first open.
                YAxisValueType axisType = ((IBaseOuterDataProvider)parent_canvas.candleDataCollection).GetYAxis().axisYType;

                switch (axisType)
                {                    
                    case YAxisValueType.Percentage:
                        if (!double.IsNaN(parent_canvas.percent_first_open))
                        {
                            // Converts percent bounds back to prices. Example: min 0.1 with first
                            // open 10 gives 0.1×10+10 = 11.
                            yminvalue = min * parent_canvas.percent_first_open + parent_canvas.percent_first_open;
                            ymaxvalue = max * parent_canvas.percent_first_open + parent_canvas.percent_first_open;
                        }
                        break;
                    case YAxisValueType.Logarithm:
                        // In log mode min and max are base-10 exponents, so 10^min turns them back
                        // into prices.
                        yminvalue = Math.Pow(10, min);
                        ymaxvalue = Math.Pow(10, max);
                        break;
                    default:
                        break;
                }                

                // A largest volume found on an earlier plot overrides the canvas value, so the bar
                // scale stays the same between redraws.
                if (!double.IsNaN(this._MaxJeton))
                {
                    parent_canvas.max_jeton = this._MaxJeton;
                    max_jeton = this._MaxJeton;
                }
                if (!double.IsNaN(this.series_data.min))
                {
                    // Only when this layer's prices exceed the canvas range is the extra space
                    // down to `MaxHeight` used. `offset` is units per price step. Example:
                    // YaHeight 200 over range 10–20 gives 20 per unit.
                    if (series_data.min < min || series_data.max > max)
                    {
                        offset = YaHeight / (max - min);
                        // Price that would sit at `MaxHeight`, the lowest price that can still be
                        // drawn in the extended area.
                        yminvalue = max - ((MaxHeight - TopYValue) / offset);

                        // Only the base layer rescales. It takes the largest volume among rows
                        // inside the visible price window and caches it, so bars are sized to what
                        // can be seen.
                        if (this.beginindex == 0 && ((this.series_data.min < yminvalue) || (this.series_data.max > ymaxvalue)))
                        {
                            double maxjetom = 0;
                            foreach (CCloudData c in series_data.datas)
                            {
                                if (!double.IsNaN(c.m_fJeton))
                                {
                                    if (c.m_fPrice >= yminvalue && c.m_fPrice <= ymaxvalue && c.m_fJeton > maxjetom)
                                    {
                                        maxjetom = c.m_fJeton;
                                    }
                                }
                            }
                            parent_canvas.max_jeton = maxjetom;
                            max_jeton = parent_canvas.max_jeton;
                            _MaxJeton = maxjetom;
                        }
                    }
                }


                // Rows with NaN volume are skipped entirely and add nothing to the cumulative
                // share.
                foreach (CCloudData c in this.series_data.datas)
                {
                    if (!double.IsNaN(c.m_fJeton))
                    {
                        double price = c.m_fPrice;
                        sum_jeton += c.m_fJeton;
                        // The share is recorded before the range checks, so rows outside the
                        // visible range still place the percentile prices.
                        set_cost(price, sum_jeton / total_jeton);
                        double value1;                        
                        switch (axisType)
                        {
                            case YAxisValueType.Logarithm:
                                // Rows outside the exponent range are skipped but still count
                                // towards the cumulative share.
                                if (IsOutRange(Math.Log10(price), max, min)) continue;
                                value1 = YaHeight * (1 - (Math.Log10(price) - min) / (max - min)) + TopYValue;
                                break;
                            case YAxisValueType.Percentage:
                                if (!double.IsNaN(parent_canvas.percent_first_open))
                                {
                                    // Percent change from the first open. Example: price 11 with
                                    // open 10 gives 0.1, compared against the percent bounds.
                                    double priceTmp = (price - parent_canvas.percent_first_open) / parent_canvas.percent_first_open;
                                    if (IsOutRange(priceTmp, max, min)) continue;
                                    value1 = YaHeight * (1 - (priceTmp - min) / (max - min)) + TopYValue;
                                }
                                else
                                {
                                    if (IsOutRange(price, max, min)) continue;
                                    value1 = YaHeight * (1 - (price - min) / (max - min)) + TopYValue;
                                }                                
                                break;
                            default:
                                // Below the range, linear mode can still draw into the extra space
                                // using `offset`. Example: offset 20, max 20, price 9 gives
                                // TopYValue + 220. Rows are dropped when `offset` is 0 or the
                                // result passes `MaxHeight`.
                                if (price < min)
                                {
                                    if (offset == 0) continue;
                                    value1 = TopYValue + offset * (max - price);
                                    if (value1 > MaxHeight) continue;
                                    break;
                                }
                                if (price > max) continue;
                                // Linear mapping, top = max. Example: min 10, max 20, YaHeight
                                // 200, price 15 gives 100 + TopYValue.
                                value1 = YaHeight * (1 - (price - min) / (max - min)) + TopYValue;
                                break;
                        }
                        // Bar length is the row's volume relative to the largest volume, scaled to
                        // the canvas width. Example: 50 of 200 at width 120 gives 30.
                        double ypos = c.m_fJeton / max_jeton * width;
                        // 计算每个筹码的平均成本价并存储 基于总筹码有上限计算
                        double pricePercent = sum_jeton / total_jeton;
                        set_cost(price, pricePercent);

                        {
                            // ChouMa colours rows by price. The average row gets the white pen,
                            // rows above close get the fall pen, and all others get the rise pen.
                            // Other modes use the layer pen, and layer 0 uses gray.
                            Pen p = CandleConfig.NormalCandleLineBorderRisePen;
                            if (ChipsParamManger.GetInstance().FuncType != funcType.ChouMa)
                            {
                                p = penPolygen;
                            }
                            else
                            {
                                if (!double.IsNaN(parent_canvas.averige_price) && (price.Equals(parent_canvas.averige_price)))
                                {
                                    p = _whitePen;
                                }
                                else if (!double.IsNaN(close) && price > close)
                                {
                                    p = CandleConfig.NormalCandleLineBorderFallPen;
                                }
                            }
                            if (beginindex == 0 && ChipsParamManger.GetInstance().FuncType != funcType.ChouMa)
                            {
                                p = Theme.Pens.MakePen(BrushKeys.Gray7);
                            }

                            // The first drawn row is always kept. Later rows are kept if they hold
                            // the average price, are at the last index, or are more than 1 unit
                            // away from the last kept Y. Other rows are kept only if their bar
                            // reaches 30, and those do not move `lastY`.
                            if (lastY == 0)
                            {
                                // ChouMa mode and the base layer stroke lines straight away. Curve
                                // layers collect points for the filled shape drawn after the loop.
                                if (ChipsParamManger.GetInstance().FuncType == funcType.ChouMa || beginindex == 0)
                                {
                                    dc.DrawLine(p, new Point(0, (int)value1 + 0.5), new Point(Math.Ceiling(ypos) + 0.5, (int)value1 + 0.5));
                                }
                                else
                                {
                                    ptlist.Add(new Point(Math.Ceiling(ypos) + 0.5, (int)value1 + 0.5));
                                }
                                lastY = value1;
                            }
                            else
                            {
                                if (!double.IsNaN(parent_canvas.averige_price) && price.Equals(parent_canvas.averige_price))
                                {
                                    if (ChipsParamManger.GetInstance().FuncType == funcType.ChouMa || beginindex == 0)
                                    {
                                        // 平均值一条从左边开始向右绘制的白色前景线
                                        dc.DrawLine(p, new Point(0, (int)value1 + 0.5), new Point(Math.Ceiling(ypos) + 0.5, (int)value1 + 0.5));
                                    }
                                    else
                                    {
                                        ptlist.Add(new Point(Math.Ceiling(ypos) + 0.5, (int)value1 + 0.5));
                                    }
                                    lastY = value1;
                                }
                                else if (index == this.series_data.datas.Count - 1)
                                {
                                    if (ChipsParamManger.GetInstance().FuncType == funcType.ChouMa || beginindex == 0)
                                    {
                                        dc.DrawLine(p, new Point(0, (int)value1 + 0.5), new Point(Math.Ceiling(ypos), (int)value1 + 0.5));
                                    }
                                    else
                                    {
                                        ptlist.Add(new Point(Math.Ceiling(ypos) + 0.5, value1));
                                    }
                                    lastY = value1;
                                }
                                else if (Math.Abs(value1 - lastY) > 1)
                                {
                                    if (ChipsParamManger.GetInstance().FuncType == funcType.ChouMa || beginindex == 0)
                                    {
                                        dc.DrawLine(p, new Point(0, (int)value1 + 0.5), new Point(Math.Ceiling(ypos) + 0.5, (int)value1 + 0.5));
                                    }
                                    else
                                    {
                                        ptlist.Add(new Point(Math.Ceiling(ypos) + 0.5, (int)value1 + 0.5));
                                    }
                                    lastY = value1;
                                }
                                else if (ypos >= oldmin + 30)
                                {
                                    // This fallback strokes a line even for curve layers, so long
                                    // bars stay visible in rows that were thinned out.
                                    dc.DrawLine(p, new Point(0, (int)value1 + 0.5), new Point(Math.Ceiling(ypos) + 0.5, (int)value1 + 0.5));

                                }
                            }
                            // Counts only rows that reached drawing; skipped rows do not advance
                            // it.
                            index++;
                        }
                    }
                }
                // Builds one closed, filled figure starting at the left edge at the first point's
                // height, passing through every collected point and returning to the left edge.
                if (ptlist.Count > 0)
                {
                    using (StreamGeometryContext ctx = streamPolygon.Open())
                    {
                        int _index = 0;
                        Point OldPoint = new Point();
                        foreach (Point p in ptlist)
                        {
                            if (_index == 0)
                            {
                                ctx.BeginFigure(new Point(0, p.Y), true, true);
                                OldPoint = new Point(0, p.Y);
                            }
                            // The control point sits one third of the way across and one fifth of
                            // the way down from the previous point. Example: from (0,100) to
                            // (30,110) it is (10,102).
                            var newPoint = new Point(OldPoint.X + (p.X - OldPoint.X) / 3, OldPoint.Y + (p.Y - OldPoint.Y) / 5);
                            ctx.QuadraticBezierTo(newPoint, p, true, false);
                            OldPoint = p;
                            if (_index == ptlist.Count - 1)
                            {
                                ctx.LineTo(new Point(0, p.Y), true, false);
                            }
                            _index++;
                        }
                        ctx.Close();
                    }
                    // Filled with the layer pen's brush and outlined with `penBlack`.
                    dc.DrawGeometry(penPolygen.Brush, penBlack, streamPolygon);
                }


                // Closing the context commits the drawing to the visual.
                dc.Close();
            }
        }
    }
}
