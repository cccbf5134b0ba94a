/*
 * Builds the nine-turn markers on the main candle chart: signed per-bar counts are computed from
 * closing prices, drawn as numbers above highs or below lows, and bars that reach a count of 9 get
 * a clickable badge. CalcPlotData removes the old badges and rebuilds kdj_dic from cached bars,
 * including extra bars before the visible range. InitVisualParameter then rebuilds text and badges
 * from kdj_dic and hooks mouse handlers on the chart mask. InitVisual has to run first, because
 * the drawing and event steps use MasterChart. Hovering a badge draws a highlight copy; clicking
 * one can open a menu that jumps to a stock-screen page.
 */
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Point = System.Windows.Point;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.DataVisualization.DataHandler
{
    /// <summary>
    /// 九转数据处理
    /// 注意：昨天可能没做九转，不代表今天不会形成九转（因为今天可能对开盘价改变了）
    /// 比如说前面有一个正九转，到了第二天“加二因子”可能不满足条件就不做九转了，但是到了第三天“加二因子”又满足了的时候九转继续
    /// </summary>
    public class Candle9ZhuanHandler : CandleIndicatorsBaseDataHandler
    {
        #region 运行数据及对象
        /// <summary>
        /// Created lazily on the first badge click and then reused.
        /// </summary>
        ContextMenu contextMenu;
        /// <summary>
        /// Chart container set by InitVisual; used for mouse coordinates and to add or remove badge
        /// visuals.
        /// </summary>
        private IGetContainer MasterChart;
        private IFormattedTextVisual textVisual = new FormattedTextVisual();
        private FormattedTextDataSet textDataSet = new FormattedTextDataSet();
        PolygonDataSet polygonDataSet = new PolygonDataSet() { Brush = Theme.Brushes[BrushKeys.Transparent] };
        /// <summary>
        /// One FillVisual per ±9 badge currently on the chart; used for hover and click hit tests
        /// and removed from the chart on every recalculation or clear.
        /// </summary>
        List<DrawingVisual> polygonVisuals = new List<DrawingVisual>();

        /// <summary>
        /// Hover highlight layer; its dataset holds at most one polygon because each hover clears
        /// it before adding.
        /// </summary>
        private FillVisual fillVisual = new FillVisual();
        /// <summary>
        /// Backing data for fillVisual; assigned to it in InitVisualParameter.
        /// </summary>
        PolygonDataSet fillgonDataSet = new PolygonDataSet();

        //九转的数据
        private Dictionary<DateTime, index_item_data> kdj_dic = new Dictionary<DateTime, index_item_data>();
        #endregion

        #region 构造函数
        /// <summary>
        /// The shared text and highlight visuals go into the base visualList once; badge visuals
        /// are created per bar later.
        /// </summary>
        public Candle9ZhuanHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(textVisual);
            visualList.Add(fillVisual);
        }
        #endregion

        #region 鼠标操作=>选中九转K线
        /// <summary>
        /// Highlights a badge while the mouse is over it. The mouse x is mapped to a bar date; that
        /// date needs a kdj_dic entry. Each badge is then hit-tested, and the first hit redraws the
        /// highlight at the badge position for a +9 or −9 count. Exceptions are caught and ignored.
        /// </summary>
        private void Candle9ZhuanHandler_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                var m_Point = e.GetPosition(MasterChart.GetElementMask().AsCanvas());
                // The date found here picks which kdj_dic entry decides the highlight colour and
                // position.
                var m_date = _candleDataHandler.GetDatetimeByMouseX(m_Point.X);
                if (kdj_dic.Count > 0 && kdj_dic.ContainsKey(m_date))
                {
                    foreach (var drawingVisual in polygonVisuals)
                    {
                        HitTestResult result = VisualTreeHelper.HitTest(drawingVisual, m_Point);
                        if (result == null)
                        {
                            // A missed badge clears any current highlight before trying the next
                            // badge, so the highlight only survives when a later badge is hit.
                            if (fillVisual.DataParameter.Polygons.Count > 0)
                            {
                                fillVisual.DataParameter.Clear();
                                fillVisual.DoPlot();
                            }
                            continue;
                        }
                        else
                        {
                            if (kdj_dic[m_date].value1 == 9.0 && result != null)
                            {
                                // Uses the same position as InitData: with a bar at screen x 100,
                                // xx is 104, and xx − 8 passes 96, which equals InitData's x − 4.
                                // z − 32 matches the +9 text lift above the high.
                                var xx = _candleDataHandler.GetMouseXByDatetime(m_date, false) + 4;

                                double z;
                                _candleDataHandler.GetMouseYbyYValue(kdj_dic[m_date].value2, out z);
                                fillgonDataSet.Polygons.Clear();
                                fillgonDataSet.Polygons.Add(CreatePolygonPara(xx - 8, z - 32, Theme.Pens.MakePen(BrushKeys.Green6), 9));
                                fillVisual.DoPlot();
                                break;
                            }
                            else if (kdj_dic[m_date].value1 == -9.0 && result != null)
                            {
                                // The −9 highlight is anchored 4 px left of the bar and 11 px
                                // below the low price's screen y.
                                var x = System.Convert.ToDouble(_candleDataHandler.GetMouseXByDatetime(m_date, false));

                                double y;
                                _candleDataHandler.GetMouseYbyYValue(kdj_dic[m_date].value2, out y);
                                fillgonDataSet.Polygons.Clear();
                                fillgonDataSet.Polygons.Add(CreatePolygonPara(x - 4, y + 11, Theme.Pens.MakePen(BrushKeys.DataRise), -9));
                                fillVisual.DoPlot();
                                break;
                            }
                        }
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// A left click on any badge opens the stock-screen menu when the special nine-turn setting
        /// allows it. The event is marked handled even when the menu is disabled, so the chart does
        /// not also treat the click as its own.
        /// </summary>
        private void Candle9ZhuanHandler_MouseDown(object sender, MouseEventArgs e)
        {
            var m_Point = e.GetPosition(MasterChart.GetElementMask().AsCanvas());
            foreach (var drawingVisual in polygonVisuals)
            {
                HitTestResult result = VisualTreeHelper.HitTest(drawingVisual, m_Point);
                if (result != null)
                {
                    //系统配置-特殊功能配置中，取消九转图标显示则点击图标不跳转
                    bool specialconfig = Helpers.GetSpecialConfig(Functions.NineTurn, true);
                    // GetSpecialConfig falls back to true when no setting is found, so the menu
                    // opens by default.
                    if (specialconfig)
                    {
                        if (contextMenu == null)
                        {
                            contextMenu = this.MakeContextMenu();
                        }
                        contextMenu.IsOpen = true;
                    }
                    e.Handled = true;
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// 计算数据
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Clears the previous text and polygon data and detaches every old badge from the
            // chart before recomputing, so badges never pile up across recalculations.
            textDataSet.points.Clear();
            polygonDataSet.Polygons.Clear();
            polygonVisuals.ForEach(it =>
            {
                MasterChart.AdjustVisuals(it as IPaintDrawingVisual, VisualType.MainVisual, CurdType.Remove);
            });
            polygonVisuals.Clear();

            // Nothing is computed without visible candles; kdj_dic then keeps its old contents
            // until InitPreData next runs.
            var list = _candleDataHandler.GetCandleSeriesData();
            if (list == null || list.points == null || list.points.Count == 0)
            {
                return;
            }
            // The isPush flag and calSecurity are not used; every call rebuilds all counts.
            InitPreData();
        }

        /// <summary>
        /// Fills kdj_dic with one entry per bar from the first visible candle onward. value1 is the
        /// signed count (positive rise, negative fall, 0 none) and value2 is the price the marker
        /// is anchored to. Example: a rise count of 9 gives value1 = 9 and value2 = that bar's
        /// high; a fall count of 5 gives value1 = −5 and value2 = the low.
        /// </summary>
        private void InitPreData()
        {
            // Cleared before the empty-series check, so an empty chart leaves no stale counts.
            kdj_dic.Clear();
            var list = _candleDataHandler.GetCandleSeriesData();
            if (list == null || list.points == null || list.points.Count == 0)
            {
                return;
            }
            // Bars earlier than this come only from the extra look-back data; they feed the count
            // but get no entry.
            DateTime insertDatetime = list.points[0].date_time; //计算九转起始时间

            //多取部分数据
            Dictionary<DateTime, Dictionary<Field, FieldValue>> dataList = _candleDataHandler.GetPartialCacheData(additionCount);
            // The three lists stay index-aligned with dataList's enumeration order, which the
            // second loop relies on through i.
            List<double> closeList = new List<double>();
            List<double> highList = new List<double>();
            List<double> lowList = new List<double>();
            //转换为公式算法数据格式
            foreach (var item in dataList)
            {
                var close = item.Value[QuoteFields.close].ValueAsDouble();

                var high = item.Value[QuoteFields.high].ValueAsDouble();
                var low = item.Value[QuoteFields.low].ValueAsDouble();
                // A missing high or low falls back to the close, so marker anchors never become
                // NaN.
                high = double.IsNaN(high) ? close : high;
                low = double.IsNaN(low) ? close : low;

                closeList.Add(close);
                highList.Add(high);
                lowList.Add(low);
            }
            // Only closing prices feed the nine-turn count; highs and lows are used only for where
            // markers sit.
            var data = closeList.ToArray();

            // Both output arrays are sized to the full input, including look-back bars, so index i
            // from the second loop is always in range.
            int[] intValue_up = new int[closeList.Count];
            formulas.get_9zhuan_rise_data(data, intValue_up, false);
            int[] intValue_down = new int[closeList.Count];
            formulas.get_9zhuan_fall_data(data, intValue_down, false);

            //循环
            int i = 0;//索引，因为intValue_up,intValue_down从多取的相应数据的0开始,所以需要记录索引
            // Enumerates dataList in the same order as the first loop, so i picks up the matching
            // count and price.
            foreach (var item in dataList)
            {
                DateTime tmpDt = item.Key;
                // Skipped look-back bars still advance i to keep it aligned.
                if (tmpDt < insertDatetime)//补足之前的毋需操作
                {
                    i++;
                    continue;

                }
                var turnCount = 0;
                double turnPrice = 0.0;
                // A rise count wins when both arrays are positive for the same bar.
                if (intValue_up[i] > 0)
                {
                    turnCount = intValue_up[i];
                    turnPrice = highList[i];
                }
                else if (intValue_down[i] > 0)
                {
                    // Fall counts are stored negative so one field can carry the direction.
                    turnCount = -intValue_down[i];
                    turnPrice = lowList[i];
                }
                index_item_data model = new index_item_data();
                model.value1 = turnCount;
                model.value2 = turnPrice;
                // Indexer assignment overwrites rather than throws if a date repeats.
                kdj_dic[tmpDt] = model;
                i++;

            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // Rebuilds the text and badges for visible bars from kdj_dic; it needs CalcPlotData to
            // have filled kdj_dic and InitVisual to have set MasterChart.
            textDataSet.points.Clear();
            polygonDataSet.Clear();
            // A hidden indicator or an empty count table leaves the datasets just cleared, which
            // hides everything.
            if (kdj_dic.Count <= 0 || !IsVisible)
                return;

            var list = _candleDataHandler.GetCandleSeriesData();
            _candleDataHandler.GetYAxis();

            // Only bars in the visible series are drawn, even though kdj_dic can hold more
            // entries.
            foreach (var item in list.points)
            {
                var datetime = item.date_time;

                if (kdj_dic.ContainsKey(datetime))
                {
                    // Zero-count bars draw nothing.
                    if (kdj_dic[datetime].value1 > 0 || kdj_dic[datetime].value1 < 0)
                    {
                        // Shifts the marker 4 px left of the bar's x so the number sits roughly
                        // centred on the candle.
                        var x = _candleDataHandler.GetMouseXByDatetime(datetime, false) - 4;

                        double y;
                        _candleDataHandler.GetMouseYbyYValue(kdj_dic[datetime].value2, out y);

                        // Positive counts sit 32 px above the high, negative counts 12 px below
                        // the low.
                        if (kdj_dic[datetime].value1 > 0)
                            y -= 32;
                        else if (kdj_dic[datetime].value1 < 0)
                            y += 12;

                        Brush brush = Theme.Brushes[BrushKeys.Pink6];
                        var textPoint = new Point(x, y);
                        double fonts = Theme.Fonts.Smallest - 1;

                        // A count of exactly 9 or −9 gets a badge, its own colour and a font two
                        // steps larger than other counts; all other counts use pink at Smallest −
                        // 1.
                        if (kdj_dic[datetime].value1 == 9.0)
                        {
                            //绘制多边形
                            MasterChart.AdjustVisuals(CreatePolygonVisual(x, y, Theme.Pens.MakePen(BrushKeys.Green6), 9), VisualType.MainVisual, CurdType.Add);
                            brush = Theme.Brushes[BrushKeys.Green6];
                            fonts = Theme.Fonts.Smallest + 1;
                        }
                        else if (kdj_dic[datetime].value1 == -9.0)
                        {
                            MasterChart.AdjustVisuals(CreatePolygonVisual(x, y, Theme.Pens.MakePen(BrushKeys.DataRise), -9), VisualType.MainVisual, CurdType.Add);
                            brush = Theme.Brushes[BrushKeys.DataRise];
                            fonts = Theme.Fonts.Smallest + 1;
                        }

                        FormattedText formattedText = null;
                        // Both branches print the absolute value, so the direction shows only
                        // through position and colour.
                        if (kdj_dic[datetime].value1 > 0)
                        {
                            formattedText = ChartHelpers.GetFormattedText(Math.Abs(kdj_dic[datetime].value1).ToString(), brush, fonts);
                        }
                        else
                        {
                            formattedText = ChartHelpers.GetFormattedText(Math.Abs(kdj_dic[datetime].value1).ToString(), brush, fonts);

                        }
                        // Each formatted number is anchored at the shifted point worked out above.
                        var ftPoint = new FormattedTextPoint(textPoint, formattedText);
                        textDataSet.points.Add(ftPoint);
                    }
                }
            }
        }

        #region 创建九转的三角形
        /// <summary>
        /// Creates one filled, closed badge visual, registers it in polygonVisuals for later hit
        /// tests and removal, and renders it. The caller adds the returned visual to the chart.
        /// </summary>
        private IPaintDrawingVisual CreatePolygonVisual(double X, double Y, Pen pen, double value)
        {
            //绘制多边形
            PolygonDataSet polygonDataSet = new PolygonDataSet() { Brush = Theme.Brushes[BrushKeys.Transparent] };
            FillVisual polygonVisual = new FillVisual();
            // Badges are placed on the IndicatorLine layer, below the text and highlight layers,
            // which InitVisual sets to Max − 1.
            CanvasLayered.SetZIndex(polygonVisual.AsDrawingVisual(), TrendCandleZIndexValue.IndicatorLine);
            polygonDataSet.IsFill = true;
            polygonDataSet.IsClosed = true;
            polygonDataSet.Polygons.Add(CreatePolygonPara(X, Y, pen, value));
            // Registration here is what lets CalcPlotData and ClearData detach the badge later.
            polygonVisuals.Add(polygonVisual);
            polygonVisual.DataParameter = polygonDataSet;
            polygonVisual.DoPlot();
            // Runs a geometry hit test on the new visual's own path; HitCallBack stops at the
            // first result.
            polygonVisual.HitTest(null, new HitTestResultCallback(this.HitCallBack), new GeometryHitTestParameters(polygonVisual.GetPathGeometry()));
            return polygonVisual;
        }

        /// <summary>
        /// Stops hit testing after the first result.
        /// </summary>
        private HitTestResultBehavior HitCallBack(HitTestResult result)
        {
            return HitTestResultBehavior.Stop;
        }

        /// <summary>
        /// 九转的多边形
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="pen"></param>
        /// <returns></returns>
        private PolygonParameter CreatePolygonPara(double X, double Y, Pen pen, double value)
        {
            // Builds the five-point badge outline with its top-left corner at (X − 2, Y + 2). It
            // also appends the shape to the handler's shared polygonDataSet, including shapes
            // built for the hover highlight.
            PolygonParameter parameter = new PolygonParameter();
            Point point = default;
            // −9 gives a 12 × 12 box with a point 4 px above its top middle. Example: X = 96, Y =
            // 68 starts at (94, 70), peaks at (100, 66) and ends at the bottom corners (106, 82)
            // and (94, 82).
            if (value == -9)
            {
                ///绘制数字9的红色倒三角
                ///注：X,Y为鼠标下方的坐标
                point = new Point(X - 2, Y + 2);
                // The outline runs clockwise from the top-left corner through the peak.
                parameter.points.Add(point);
                parameter.points.Add(new Point(point.X + 6, point.Y - 4));
                parameter.points.Add(new Point(point.X + 12, point.Y));
                parameter.points.Add(new Point(point.X + 12, point.Y + 12));
                parameter.points.Add(new Point(point.X, point.Y + 12));

            }
            else if (value == 9)
            {
                ///绘制数字9的绿色倒三角
                ///注：X,Y为鼠标下方的坐标
                point = new Point(X - 2, Y + 2);
                // +9 gives a 12 × 12 box with a point 4 px below its bottom middle, at (point.X +
                // 6, point.Y + 16).
                parameter.points.Add(point);
                parameter.points.Add(new Point(point.X + 12, point.Y));
                parameter.points.Add(new Point(point.X + 12, point.Y + 12));
                parameter.points.Add(new Point(point.X + 6, point.Y + 16));

                parameter.points.Add(new Point(point.X, point.Y + 12));
            }

            // Any value other than ±9 leaves the outline empty and StartPoint at (0, 0).
            parameter.pen = pen;
            parameter.StartPoint = point;

            // The shared dataset grows with every call until CalcPlotData or InitData clears it.
            polygonDataSet.Polygons.Add(parameter);
            return parameter;
        }
        #endregion

        #region 菜单
        /// <summary>
        /// 卡片页面的菜单
        /// </summary>
        /// <returns></returns>
        private ContextMenu MakeContextMenu()
        {
            // Also stores the menu in the field, so the caller's assignment and the lazy check
            // both see the same instance.
            contextMenu = new ContextMenu();
            // Keeps the menu open until the user acts on it or clicks elsewhere.
            contextMenu.StaysOpen = true;

            // The menu has a single item that leads to the stock-screen page.
            MenuItem stockScreenItem = new MenuItem();
            stockScreenItem.Header = "九转选股";
            contextMenu.Items.Add(stockScreenItem);
            stockScreenItem.Click += StockScreenItem_Click;
            return contextMenu;
        }

        /// <summary>
        /// Switches the main widget to the favourites page with a fixed special-market security.
        /// </summary>
        private void StockScreenItem_Click(object sender, RoutedEventArgs e)
        {
            KeyboardElfResultCastArgs param = new KeyboardElfResultCastArgs();
            // Markets.Special with code "102" is passed as the security the target page should
            // show.
            param.new_security = new Security(Markets.Special, "102");
            // Reports a goto_page mouse-click operation before the page switch.
            BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.MouseClick, BratenorUserInput.None);
            //通知卡片界面切换证券代码
            ModuleHost.Product.MainWidget.GotoPage(PageNames.FavouritesPage, param);
        }
        #endregion

        #region ClearData
        /// <summary>
        /// 清空数据
        /// </summary>
        public override void ClearData()
        {
            // Empties both shared layers; the datasets stay attached and are refilled by InitData.
            textVisual.DataParameter.Clear();
            fillVisual.DataParameter.Clear();
            // Without a chart, no badges or handlers can be attached, so only the shared layers
            // are cleared.
            if (MasterChart != null)
            {
                polygonVisuals.ForEach(it =>
                {
                    MasterChart?.AdjustVisuals(it as IPaintDrawingVisual, VisualType.MainVisual, CurdType.Remove);
                });
                polygonVisuals.Clear();
                // Unsubscribing here lets InitVisualParameter subscribe again without doubling the
                // handlers.
                MasterChart.GetElementMask().AsCanvas().MouseMove -= Candle9ZhuanHandler_MouseMove;
                MasterChart.GetElementMask().AsCanvas().MouseLeftButtonDown -= Candle9ZhuanHandler_MouseDown;
            }
        }
        #endregion

        /// <summary>
        /// 获得往左右移动一根K线棒后对应的价格点数据
        /// </summary>
        /// <param name="offest"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // No point is produced for keyboard stepping; null is returned for every offset and
            // date.
            return null;
        }

        /// <summary>
        /// 获取标题文字内容
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // Returns the same single gray title whatever the date.
            List<MainTitleArgs> m_MainTitles = new List<MainTitleArgs> {
                   new MainTitleArgs("神奇九转", BrushKeys.Gray8)
                   };
            return m_MainTitles;
        }

        #region 初始化视图参数
        /// <summary>
        /// 初始化视图
        /// </summary>
        /// <param name="chart"></param>
        public override void InitVisual(IGetContainer chart)
        {
            // Text and highlight sit at Max − 1, above the badges, so numbers stay readable over
            // them.
            CanvasLayered.SetZIndex(textVisual.AsDrawingVisual(), TrendCandleZIndexValue.Max - 1);
            CanvasLayered.SetZIndex(fillVisual.AsDrawingVisual(), TrendCandleZIndexValue.Max - 1);
            chart.AdjustVisuals(textVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(fillVisual, VisualType.MainVisual, CurdType.Add);
            // The chart must be stored before CalcPlotData or InitVisualParameter run, since both
            // use it.
            MasterChart = chart;
        }

        /// <summary>
        /// 初始化视图参数
        /// </summary>
        public override void InitVisualParameter()
        {
            // ClearData runs first to remove old badges and handlers before new ones are added.
            ClearData();

            // Mouse handlers are attached only when a chart is present; without one, badges cannot
            // be hovered or clicked.
            if (MasterChart != null)
            {
                MasterChart.GetElementMask().AsCanvas().MouseMove += Candle9ZhuanHandler_MouseMove;
                MasterChart.GetElementMask().AsCanvas().MouseLeftButtonDown += Candle9ZhuanHandler_MouseDown;
            }
            // Builds text and badges from the current kdj_dic; the datasets are then reassigned so
            // the layers draw the fresh data.
            InitData();
            // Reassigning the same dataset objects reconnects the layers that ClearData emptied.
            textVisual.DataParameter = textDataSet;
            fillVisual.DataParameter = fillgonDataSet;
        }
        #endregion

    }
}
