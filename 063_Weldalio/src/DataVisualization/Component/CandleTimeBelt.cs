/*
 * Draws a time belt under a candle chart and lets the user pick a time span on it. It keeps a
 * time-sorted cache of close prices, draws them as a thinned polyline with axis labels on a
 * TimeCanvas, and puts a selection box with two sliders over the span of candles the chart shows.
 * Host events arriving through OnNotifyCustomizedEvent drive it: RECEIVED_PUSH_DATA and
 * CHART_CHANGING start the feed, UPDATE_CACHE merges new candle cache data, and the load-more icon
 * asks for older closes. Redraws run InitBeltParamter, then ReplotBelt, then
 * SetSelectRectByShowCandle. Dragging reports pixel edges as times to the host through
 * LOCATE_CANDLE_TIME.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.UI;
using Weldalio.DataVisualization.Interface;
using Weldalio.BusinessModule;
using Weldalio.Core;
using Jalsavan.Sdk;
using Weldalio.Util;
using Weldalio.Sdk;
using System.Threading.Tasks;
using Flight.Base;
using Weldalio.UI.Controls;
using Flight.Sdk;
using Weldalio.Api.Quotes;
using Weldalio.Resource.Cursors;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// K线的时间轴，实现K线中的选择时间段功能
    /// </summary>
    public class CandleTimeBelt : UserControl, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        #region Variables

        /// <summary>
        /// X轴
        /// </summary>
        private CandleTimeBeltXAxisHandler _beltXAxisHandler;

        /// <summary>
        /// Y轴
        /// </summary>
        private CandleTimeBeltYAxisHandler _beltYAxisHandler;

        /// <summary>
        /// 绘图区域
        /// </summary>
        private Rect _replotArea;

        /// <summary>
        /// 存储收盘价缓存数据的字典
        /// </summary>
        private SortedDictionary<DateTime, Double> _closeCache;

        /// <summary>
        /// 时间轴画布
        /// </summary>
        private TimeCanvas _timeCanvas;

        /// <summary>
        /// 折线绘制工具
        /// </summary>
        private Weldalio.DataVisualization.Interface.IPolyLineVisual _polyLinevisual;

        /// <summary>
        /// 矩形绘制工具
        /// </summary> 
        private IRectVisual _rectVisual;

        /// <summary>
        /// 线条绘制工具
        /// </summary> 
        private IStraightLineVisual _straightLineVisual;

        /// <summary>
        /// 文本绘制工具
        /// </summary>
        private Weldalio.DataVisualization.Interface.IFormattedTextVisual _textVisual;

        /// <summary>
        /// 矩形参数
        /// </summary>
        private RectParameter _rectParameter;

        /// <summary>
        /// 折线参数
        /// </summary>
        private PolylineParameter _polylineParameter;

        /// <summary>
        /// 折线序列
        /// </summary>
        private PolyLineDataSet _polyLineDataSet;

        /// <summary>
        /// 选中框矩形绘制工具
        /// </summary>
        private IRectVisual _selectRectVisual;

        /// <summary>
        /// 选中框矩形参数
        /// </summary>
        private RectParameter _selectParameter;

        /// <summary>
        /// 选中框下方杠绘制工具
        /// </summary>
        private IRectVisual _selectBarVisual;

        /// <summary>
        /// 选中框下方杠矩形参数
        /// </summary>
        private RectParameter _selectBarParameter;

        /// <summary>
        /// 总的容器
        /// </summary>
        private Grid _mainGrid;

        /// <summary>
        /// 放置时间标签的容器
        /// </summary>
        private Grid _timeGrid;

        /// <summary>
        /// 标志是否已到达数据最老点
        /// </summary>
        private bool _isDataToLeftEnd = false;

        /// <summary>
        /// 添加时间轴左右滑块，鼠标移上有文字提示，点击移动鼠标可拖动改变显示
        /// </summary> 
        private Label _leftSlider;
        /// <summary>
        /// Right-hand counterpart of _leftSlider; ReplotSelectRect sets its Margin so it sits on
        /// the box's right edge.
        /// </summary>
        private Label _rightSlider;

        /// <summary>
        /// 加载更多按钮
        /// </summary>
        private WeldalioIcon _leftButton;

        /// <summary>
        /// K线开始时间
        /// </summary>
        private DateTime _startTime = DateTime.MinValue;

        /// <summary>
        /// k线结束时间
        /// </summary>
        private DateTime _endTime = DateTime.MinValue;

        /// <summary>
        /// 选中框的位置
        /// </summary>
        private Rect _selectRect;

        /// <summary>
        /// 请求缓存的数据个数
        /// </summary>
        private const int DEFAULT_REQUEST_COUNT = 2000;

        /// <summary>
        ///  当前拖动状态
        /// </summary>
        private CandleTimeBeltDragStatus _dragStatus;

        /// <summary>
        /// 拖动开始前鼠标的位置
        /// </summary>
        private double _xPointBeforeDrag;

        /// <summary>
        /// 拖动开始前框框的位置
        /// </summary>
        private Rect _selectRectBeforeDrag;
        /// <summary>
        /// Box edges, in canvas pixels, from the last move CandleTimeBelt_MouseMove accepted. New
        /// moves are compared with them to drop shifts under 3 pixels and to drop repeated moves
        /// past an edge that was already clamped.
        /// </summary>
        private double _lastMoveStartX;
        private double _lastMoveEndX;

        /// <summary>
        /// 是否已经通知KCanvas启用过数据接受回调
        /// </summary>
        private bool _haveStartDataFeed = false;

        /// <summary>
        ///  是否请求前复权数据
        /// </summary>
        private bool _isRequestingFront = false;

        /// <summary>
        /// 是否请求K线数据
        /// </summary>
        private bool _isRequestingCandle = false;

        /// <summary>
        /// K线品种
        /// </summary>
        private Security _security;

        #endregion

        #region InitView

        /// <summary>
        /// 初始化时间轴图表
        /// </summary>
        private void InitView()
        {
            Height = 65;

            // With hit testing off, the canvas takes no mouse hits. Mouse positions are still
            // measured against it through Mouse.GetPosition(_timeCanvas), so pixel X values match
            // the drawing coordinates.
            _timeCanvas = new TimeCanvas();
            _timeCanvas.IsHitTestVisible = false;

            //放置时间标签的容器
            _timeGrid = new Grid();
            // The sliders live in _mainGrid, not in this grid. ReplotSelectRect adds this grid's
            // left and top margins back so a slider lines up with canvas X.
            _timeGrid.Margin = new Thickness(20, 5, 20, 7);
            _timeGrid.Children.Add(_timeCanvas);

            // While this icon is visible, InitBeltParamter sets the X axis StartPoint to 20
            // instead of 0.
            _leftButton = new WeldalioIcon("GeometryGroup.LeftPanel");
            _leftButton.VerticalAlignment = VerticalAlignment.Center;
            _leftButton.HorizontalAlignment = HorizontalAlignment.Left;
            _leftButton.Width = 15;
            _leftButton.Height = 15;
            _leftButton.ToolTip = "加载更多";
            _leftButton.Margin = new Thickness(3, 0, 0, 0);
            _timeGrid.Children.Add(_leftButton);

            _mainGrid.Children.Add(_timeGrid);

            _leftSlider.Cursor = CursorManager.Hand;
            _rightSlider.Cursor = CursorManager.Hand;

            SetBtnSkin();

            // The sliders are added after _timeGrid, so they render above the canvas drawing in
            // _mainGrid.
            _mainGrid.Children.Add(_leftSlider);
            _mainGrid.Children.Add(_rightSlider);
            Content = _mainGrid;
        }

        /// <summary>
        /// 初始化各种布局
        /// </summary>
        private void InitVisual()
        {
            _polyLinevisual = new PolyLineVisual();
            _rectVisual = new RectVisual();
            _straightLineVisual = new StraightLineVisual();
            _textVisual = new FormattedTextVisual();
            _selectRectVisual = new RectVisual();
            _selectBarVisual = new RectVisual();

            // Each visual is registered with the canvas only here. Later redraws change their
            // parameter objects and call DoPlot, and never re-add them.
            _timeCanvas.AdjustVisuals(_rectVisual);
            _timeCanvas.AdjustVisuals(_polyLinevisual);
            _timeCanvas.AdjustVisuals(_straightLineVisual);
            _timeCanvas.AdjustVisuals(_textVisual);
            _timeCanvas.AdjustVisuals(_selectRectVisual);
            _timeCanvas.AdjustVisuals(_selectBarVisual);

            //矩形底图参数初始化
            _rectParameter = new RectParameter();
            // The parameter objects are kept in fields and changed in place by InitBeltParamter
            // and ReplotSelectRect, so the registered visuals see new values on the next DoPlot.
            _rectVisual.RectParamter.Add(_rectParameter);

            _polyLineDataSet = new PolyLineDataSet();
            // The polyline is bound to the axis objects from both axis handlers. InitVisual reads
            // _timeCanvas, so InitView must run before it.
            _polylineParameter = new PolylineParameter
            {
                isTrend = true,
                IsTrendLinearBrush = false,
                axis_x = _beltXAxisHandler.GetXAxis(),
                axis_y = _beltYAxisHandler.GetYAxis(), //Y轴刻度轴
                series_data = _polyLineDataSet,
            };
            _polyLinevisual.listParameter.Add(_polylineParameter);

            //选中框的参数
            _selectParameter = new RectParameter();
            _selectRectVisual.RectParamter.Add(_selectParameter);

            _selectBarParameter = new RectParameter();
            _selectBarVisual.RectParamter.Add(_selectBarParameter);
        }

        /// <summary>
        /// 设置主题皮肤
        /// </summary>
        private void SetBtnSkin()
        {
            // Picks the slider image by theme name. THEME_CHANGED calls this method again to swap
            // the image.
            var uri = ResourcesManager.Current.ThemeName == "ThemeLight" ?
                          "res/candle_time_slider_white.png" : "res/candle_time_slider_dark.png";

            var leftImage = Helpers.GetResImage(uri);

            var rightImage = Helpers.GetResImage(uri);

            _leftSlider.Content = leftImage;
            _rightSlider.Content = rightImage;
        }

        #endregion

        #region Timebelt Events

        /// <summary>
        /// 时间轴鼠标左键按下
        /// </summary>
        private void CandleTimeBelt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //只能拖拽选中框，不能点击选中框两侧的时候进行拖拽
            if (_leftSlider.IsMouseOver || _rightSlider.IsMouseOver)
            {
                return;
            }

            // A press outside the box starts no drag. _selectRect is the box last placed by
            // SetSelectRectByShowCandle, not the rectangle drawn during a drag.
            var mousePoint = Mouse.GetPosition(_timeCanvas);
            if (!_selectRect.Contains(mousePoint))
            {
                return;
            }
            // All three press handlers store the same snapshot: mouse X and box at press time.
            // MouseMove computes each edge as the snapshot edge plus the mouse offset from it, so
            // errors do not add up over many moves.
            _dragStatus = CandleTimeBeltDragStatus.DragRect;
            _xPointBeforeDrag = Mouse.GetPosition(_timeCanvas).X;
            _selectRectBeforeDrag = _selectRect;
            _lastMoveStartX = _selectRectBeforeDrag.Left;
            _lastMoveEndX = _selectRectBeforeDrag.Right;
        }

        /// <summary>
        /// 左滑块鼠标左键按下
        /// </summary>
        private void LeftSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In this status MouseMove shifts only the left edge; the right edge stays at its
            // snapshot value.
            _dragStatus = CandleTimeBeltDragStatus.DragLeftSlider;
            _xPointBeforeDrag = Mouse.GetPosition(_timeCanvas).X;
            _selectRectBeforeDrag = _selectRect;
            _lastMoveStartX = _selectRectBeforeDrag.Left;
            _lastMoveEndX = _selectRectBeforeDrag.Right;
        }

        /// <summary>
        /// 右滑块鼠标左键按下
        /// </summary>
        private void RightSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In this status MouseMove shifts only the right edge; the left edge stays at its
            // snapshot value.
            _dragStatus = CandleTimeBeltDragStatus.DragRightSlider;
            _xPointBeforeDrag = Mouse.GetPosition(_timeCanvas).X;
            _selectRectBeforeDrag = _selectRect;
            _lastMoveStartX = _selectRectBeforeDrag.Left;
            _lastMoveEndX = _selectRectBeforeDrag.Right;
        }

        /// <summary>
        /// 时间轴鼠标左键松开
        /// </summary>
        private void CandleTimeBelt_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CompleteDrag();
        }

        /// <summary>
        /// 造成拖动当前框状态结束
        /// </summary>
        /// <returns></returns>
        private void CompleteDrag()
        {
            // With no drag in progress a button-up does nothing, so plain clicks cause no redraw.
            if (_dragStatus == CandleTimeBeltDragStatus.None)
            {
                return;
            }
            _dragStatus = CandleTimeBeltDragStatus.None;

            //防止拖动过程中鼠标移出图表区异常
            InitBeltParamter();
            ReplotBelt();

            // After a drag the box is placed again from the candles the chart shows, not left at
            // the dragged pixel position.
            SetSelectRectByShowCandle();
        }

        /// <summary>
        /// 时间轴鼠标移动
        /// </summary>
        private void CandleTimeBelt_MouseMove(object sender, MouseEventArgs e)
        {
            // A release that arrived without an up event ends the drag on the next move. Unlike
            // CompleteDrag, this path does not redraw the belt.
            if (e.LeftButton == MouseButtonState.Released && _dragStatus != CandleTimeBeltDragStatus.None)
            {
                _dragStatus = CandleTimeBeltDragStatus.None;
                SetSelectRectByShowCandle();
                return;
            }

            //鼠标hover到选中框的时候，状态为手型
            var mousePoint = Mouse.GetPosition(_timeCanvas);
            // During a box drag the live rectangle in _selectParameter is tested, because
            // _selectRect still holds the position from before the drag.
            if ((_dragStatus == CandleTimeBeltDragStatus.None && _selectRect.Contains(mousePoint))
                || (_dragStatus == CandleTimeBeltDragStatus.DragRect && _selectParameter.rect.Contains(mousePoint)))
            {
                Cursor = CursorManager.Hand;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }

            if (_dragStatus == CandleTimeBeltDragStatus.None)
            {
                return;
            }

            // Example: box at 100..200 and press at X=150. With the mouse now at 170, DragRect
            // gives 120..220 and DragLeftSlider gives 120..200.
            var mouseX = mousePoint.X;
            var left = _selectRectBeforeDrag.Left;
            var right = _selectRectBeforeDrag.Right;
            if (_dragStatus == CandleTimeBeltDragStatus.DragRect)
            {
                left = _selectRectBeforeDrag.Left + mouseX - _xPointBeforeDrag;
                right = _selectRectBeforeDrag.Right + mouseX - _xPointBeforeDrag;
            }
            else if (_dragStatus == CandleTimeBeltDragStatus.DragLeftSlider)
            {
                left = _selectRectBeforeDrag.Left + mouseX - _xPointBeforeDrag;
            }
            else if (_dragStatus == CandleTimeBeltDragStatus.DragRightSlider)
            {
                right = _selectRectBeforeDrag.Right + mouseX - _xPointBeforeDrag;
            }

            //拖动过程中已到达左右边界时候处理
            if ((left <= 0 && ((_lastMoveStartX == 0 && _dragStatus == CandleTimeBeltDragStatus.DragRect)
                || (_lastMoveStartX == 0 && _dragStatus == CandleTimeBeltDragStatus.DragLeftSlider))) ||
                (right > _replotArea.Width && ((_lastMoveEndX == _replotArea.Width && _dragStatus == CandleTimeBeltDragStatus.DragRect)
                || (_lastMoveEndX == _replotArea.Width && _dragStatus == CandleTimeBeltDragStatus.DragRightSlider))))
            {
                return;
            }

            //拖动过程中接近左右边界时候处理
            if (((Math.Abs(left - _lastMoveStartX) < 3) && (_dragStatus == CandleTimeBeltDragStatus.DragRect || _dragStatus == CandleTimeBeltDragStatus.DragLeftSlider)) ||
                ((Math.Abs(right - _lastMoveEndX) < 3) && (_dragStatus == CandleTimeBeltDragStatus.DragRect || _dragStatus == CandleTimeBeltDragStatus.DragRightSlider)))
            {
                return;
            }

            //从左拖动过程中左边界异常处理
            if (left <= 0)
            {
                // A whole-box drag keeps its width when clamped. Example: left -15 and right 85
                // becomes 0..100. A slider drag only pins the left edge to 0.
                if (_dragStatus == CandleTimeBeltDragStatus.DragRect)
                {
                    right -= left;
                }
                left = 0;
            }

            //拖动时候出现左边界大于右边界异常情况的处理
            if (left > right - 3)
            {
                // Keeps the box at least 3 pixels wide. Example: the left slider moved to 198 with
                // right at 200 fails, because 198 > 197.
                return;
            }

            //从右拖动过程中出现右边界异常超出图表处理
            if (right > _replotArea.Width)
            {
                if (_dragStatus == CandleTimeBeltDragStatus.DragRect)
                {
                    // Example: width 500 and box at 420..530 becomes 390..500. Math.Max keeps left
                    // at 0 or more when the box is wider than the area.
                    left = Math.Max(0, left - (right - _replotArea.Width));
                }
                right = _replotArea.Width;
            }

            // The accepted edges become the reference for the next move's edge and 3-pixel checks.
            _lastMoveStartX = left;
            _lastMoveEndX = right;

            ReplotSelectRect(left, right);

            //触发选中框转变事件
            var args = new LocateCandleTimeArgs();
            args.StartDateTime = _beltXAxisHandler.GetDatetimeByMouseX(left);
            args.EndDateTime = _beltXAxisHandler.GetDatetimeByMouseX(right);
            args.dragStatus = _dragStatus;
            NotifyHostEvent?.Invoke(EventType.LOCATE_CANDLE_TIME, this, args);
        }

        /// <summary>
        /// 时间轴窗口尺寸改变事件
        /// </summary>
        private void CandleTimeBelt_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The canvas must be at least 2 pixels wide and high, because the plot area is 2
            // pixels smaller in each direction.
            if (Double.IsNaN(_timeCanvas.ActualWidth) || _timeCanvas.ActualWidth - 2 < 0 || Double.IsNaN(_timeCanvas.ActualHeight) ||
                                _timeCanvas.ActualHeight - 2 < 0)
            {
                return;
            }

            // Both axis handlers get the same area, so pixel-to-time conversion and drawing use
            // one width.
            _replotArea = new Rect(0, 0, _timeCanvas.ActualWidth - 2, _timeCanvas.ActualHeight - 2);
            _beltXAxisHandler.PlotAreaData = _replotArea;
            _beltYAxisHandler.PlotAreaData = _replotArea;

            // While hidden, only the new area is stored; the redraw waits for a later event.
            if (IsVisible)
            {
                InitBeltParamter();
                ReplotBelt();
                SetSelectRectByShowCandle();
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// 开始接受数据
        /// </summary>
        private async void StartDataFeed()
        {
            // Because this method is async void, callers do not wait for it. Returning while
            // hidden leaves _haveStartDataFeed false, so CandleCacheTimeChanged keeps ignoring
            // updates.
            if (IsVisible == false)
            {
                return;
            }

            var data = DataProvider.CandleDataCollection.GetAllCandleCacheData();
            // With no cached candles the belt still redraws from whatever _closeCache holds and
            // places the box. _haveStartDataFeed is not set on this path.
            if (data.Count == 0)
            {
                InitBeltParamter();
                ReplotBelt();
                SetSelectRectByShowCandle();
                return;
            }

            //根据K线data数据缓存时间轴的收盘价
            CacheCloseDataFromCandle(data);

            //若在K线的时候，发起请求数据达到最老的位置，时间轴左端一定是收到了数据达到最老的回调，
            //但在K线图表在K线第一次出图后，再请求前复权数据后再次请求前复权数据到达最老位置，时间轴左端还没收到数据到达最老的回调，
            //此处就对这种情况做判断，主动请求后再判断是否将时间轴下一次加载更多的按钮点击置灰
            if (DataProvider.CandleDataCollection.isDataToLeftEnd == false && _isDataToLeftEnd == false && _closeCache.Count < DEFAULT_REQUEST_COUNT)
            {
                // Tops the cache up to DEFAULT_REQUEST_COUNT. Example: with 1200 closes cached it
                // requests 800 older ones.
                int count = DEFAULT_REQUEST_COUNT - _closeCache.Count;
                // RequestFrontCloseData may return null. CacheRequestCloseData then only sets the
                // load-more icon's visibility from _isDataToLeftEnd.
                CacheRequestCloseData(await RequestFrontCloseData(count));
            }

            //判断下一次加载更多按钮是否置灰
            if (DataProvider.CandleDataCollection.isDataToLeftEnd || _isDataToLeftEnd)
            {
                _leftButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                _leftButton.Visibility = Visibility.Visible;
            }
            // Redraws only once a size is known; otherwise CandleCacheTimeChanged_SizeChanged
            // draws later.
            if (_replotArea.Width > 0 && _replotArea.Height > 0)
            {
                InitBeltParamter();
                ReplotBelt();
                SetSelectRectByShowCandle();
            }

            // Set only after the first full fill. From now on UPDATE_CACHE events are merged by
            // CandleCacheTimeChanged.
            _haveStartDataFeed = true;
        }

        /// <summary>
        /// K线收盘价缓存变化
        /// </summary>
        /// <param name="ispush">true-推送更新K线需要判断K线及图表框界面改变；false-忽略判断</param>
        private void CandleCacheTimeChanged(bool ispush)
        {
            if (!IsVisible)
            {
                return;
            }

            // Updates arriving before StartDataFeed has completed once are ignored.
            if (!_haveStartDataFeed)
            {
                return;
            }

            var cache = DataProvider.CandleDataCollection.GetAllCandleCacheData();
            if (cache.Count == 0)
            {
                return;
            }

            //判断是否要在收盘价缓存中缓存新到数据，记录数据最老点的状态值
            CacheCloseDataFromCandle(cache);

            // The icon's visibility and the redraw depend on a laid-out area, so both are skipped
            // until SizeChanged has set _replotArea.
            if (_replotArea.Width > 0 && _replotArea.Height > 0)
            {
                //判断下一次加载更多按钮是否置灰
                if (DataProvider.CandleDataCollection.isDataToLeftEnd || _isDataToLeftEnd)
                {
                    _leftButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _leftButton.Visibility = Visibility.Visible;
                }

                //当达到左边界，右边界的时候，更新Y轴及折线信息，显示为一条水平线！
                if (!_isRequestingCandle && _dragStatus == CandleTimeBeltDragStatus.None)
                {
                    InitBeltParamter();
                    ReplotBelt();
                }
                else
                {
                    // While candles are being requested or a drag is active, only the X axis
                    // scales are refreshed. The polyline and labels keep their last drawing.
                    var dataTimes = _closeCache.Keys.ToList();
                    _beltXAxisHandler.SetScales(dataTimes);
                }
            }

            // For pushed updates, the box is placed again only when the newest cached time equals
            // the chart's last shown candle, meaning the chart is showing the latest data.
            if (ispush)
            {
                //当接受到的最新的数据触发时，取最新的点，判断改点是否等于K线最新点，等于则选中框显示该后面的部分，否则不显示该后面部分。
                if (cache.Last().Key == DataProvider.CandleDataCollection.GetCandleSeriesData().points.Last().date_time)
                {
                    SetSelectRectByShowCandle();
                }
            }
        }

        /// <summary>
        /// 加载更多被点击
        /// </summary>
        private async void LeftButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag blocks further clicks while a request is awaited.
            if (_isRequestingFront)
            {
                return;
            }
            _isRequestingFront = true;

            if (_isDataToLeftEnd)
            {
                return;
            }

            // Requests DEFAULT_REQUEST_COUNT closes older than the oldest cached time, merges
            // them, then does a full redraw.
            CacheRequestCloseData(await RequestFrontCloseData(DEFAULT_REQUEST_COUNT));

            InitBeltParamter();
            ReplotBelt();
            SetSelectRectByShowCandle();

            _isRequestingFront = false;
        }

        /// <summary>
        /// 初始化时间轴的绘图参数
        /// </summary>
        private void InitBeltParamter()
        {
            //宽度为0，就等重新计算之后再赋值渲染
            if (_replotArea.Width == 0)
            {
                return;
            }
            // The background rectangle covers the whole plot area.
            _rectParameter.rect = _replotArea;
            _rectParameter.brush = Theme.Brushes[BrushKeys.Gray2];

            //刷新横坐标轴的数据
            List<DateTime> xData = _closeCache.Keys.ToList();
            // Every cached time is given to the X axis as a scale point, even though the polyline
            // below is thinned.
            _beltXAxisHandler.SetScales(xData);
            // Leaves 20 pixels at the left for the load-more icon while it is shown.
            _beltXAxisHandler.StartPoint = _leftButton.Visibility == Visibility.Visible ? 20 : 0;
            _beltXAxisHandler.period = DataProvider.CandleDataCollection.KlinePeriod;
            Tuple<FormattedTextDataSet, List<LineParameter>> tuple = _beltXAxisHandler.GetAxisPlotParamer();
            _textVisual.DataParameter = tuple.Item1;
            _straightLineVisual.ListLineParameter = tuple.Item2;

            //将缓存数据做抽取处理后渲染到折线图
            int i = (int)_replotArea.Width;
            int drop = _closeCache.Count % i;
            int step = drop == 0 ? _closeCache.Count / i : (_closeCache.Count / i) + 1;
            _polyLineDataSet.points.Clear();

            var tempI = 0;
            foreach (KeyValuePair<DateTime, double> pair in _closeCache)
            {
                if (step == 1 || tempI == 0 || tempI == _closeCache.Count - 1 || (tempI + 1) % step == 0)
                {
                    // Each kept point stores its index in the full cache, not its position in the
                    // thinned list.
                    _polyLineDataSet.points.Add(new PolyLinePoint(pair.Value, pair.Key, tempI));
                }
                tempI++;
            }

            // The Y range comes from the kept points only, so a value dropped by thinning does not
            // widen the range.
            var lowest = _polyLineDataSet.lowest;
            var highest = _polyLineDataSet.highest;
            //自动调整y轴的比例范围，使得折线图在区域图方向上位置不在纵向中心，微微偏下一点
            _beltYAxisHandler.SetYSingleRange(lowest, highest + Math.Abs(highest - lowest) / 3);
            _polylineParameter.series_data = _polyLineDataSet;
            _polylineParameter.plot_area = _replotArea; //绘图区域
            _polylineParameter.trendFillBrush = Theme.Brushes[BrushKeys.Gray3]; //光谱填充强度
            _polylineParameter.series_pen = Theme.Pens.MakePen(BrushKeys.Gray3); //折线颜色画笔

            // The box brushes are set here, so a theme change recolors the box through this
            // method.
            _selectParameter.brush = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Blue6, 0.1);
            _selectBarParameter.brush = Theme.Brushes[BrushKeys.Blue6];
        }

        /// <summary>
        /// 重画时间轴
        /// </summary>
        private void ReplotBelt()
        {
            ((IPaintDrawingVisual)_rectVisual).DoPlot();
            ((IPaintDrawingVisual)_polyLinevisual).DoPlot();
            ((IPaintDrawingVisual)_straightLineVisual).DoPlot();
            ((IPaintDrawingVisual)_textVisual).DoPlot();
        }

        /// <summary>
        /// 重画选中框
        /// </summary>
        private void ReplotSelectRect(double startX, double endX)
        {
            // Reversed edges are ignored and leave the box where it is.
            if (endX < startX)
            {
                return;
            }

            // Slider margin is the grid margin plus the canvas X minus half the slider size, which
            // centers the slider on the box edge at the bottom of the plot area.
            _leftSlider.Margin = new Thickness(_timeGrid.Margin.Left + startX - _leftSlider.Width / 2,
                _timeGrid.Margin.Top + _replotArea.Height - _leftSlider.Height / 2, 0, 0);
            _rightSlider.Margin = new Thickness(_timeGrid.Margin.Left + endX - _leftSlider.Width / 2,
                _timeGrid.Margin.Top + _replotArea.Height - _leftSlider.Height / 2, 0, 0);

            // The box spans the full plot height. The bar below is 3 pixels tall and starts 2
            // pixels above the bottom.
            _selectParameter.rect = new Rect(startX, 0, endX - startX, _replotArea.Height);
            ((IPaintDrawingVisual)_selectRectVisual).DoPlot();
            _selectBarParameter.rect = new Rect(startX, _replotArea.Height - 2, endX - startX, 3);
            ((IPaintDrawingVisual)_selectBarVisual).DoPlot();
        }

        #endregion

        /// <summary>
        /// 根据当前k线数据范围，重设时间轴选中框的位置
        /// </summary>
        private void SetSelectRectByShowCandle()
        {
            // The box is not moved while candles are being requested or during a drag, so it does
            // not jump under the mouse.
            if (_isRequestingCandle || _dragStatus != CandleTimeBeltDragStatus.None)
            {
                return;
            }

            //获取当前K线的开始结束点的时间
            List<CandlePoint> pointList = DataProvider.CandleDataCollection.GetCandleSeriesData().points;
            // With no candles shown, the box becomes zero-width at the right edge.
            if (pointList.Count == 0)
            {
                ReplotSelectRect(_replotArea.Width, _replotArea.Width);
                return;
            }

            _startTime = pointList.First().date_time;
            _endTime = pointList.Last().date_time;

            //根据K线的时间获取与框相应的坐标区域
            var left = _beltXAxisHandler.GetMouseXByDatetime(_startTime);
            // Times map to pixels through the same X axis handler that MouseMove uses in reverse,
            // so a finished drag lands close to where the candles are.
            var right = _beltXAxisHandler.GetMouseXByDatetime(_endTime);
            ReplotSelectRect(left, right);

            // _selectRect is updated only here. Press and hover tests therefore use the box as
            // last placed from the candles.
            _selectRect = _selectParameter.rect;
        }

        /// <summary>
        /// 根据最新的data数据，缓存所有的收盘价，判断数据是否到最左端
        /// </summary>
        /// <param name="cache">K线已缓存的数据(保证时间有序)，用于缓存收盘价</param>
        private void CacheCloseDataFromCandle(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache)
        {
            if (cache.Count == 0)
            {
                return;
            }

            // On first fill, every close in the candle cache is copied.
            if (_closeCache.Count == 0)
            {
                foreach (var pair in cache)
                {
                    _closeCache[pair.Key] = pair.Value[QuoteFields.close].ValueAsDouble();
                }
                return;
            }

            //将data中第一个之前的点添加到收盘价缓存里面
            if (cache.First().Key < _closeCache.First().Key)
            {
                foreach (var pair in cache)
                {
                    if (_closeCache.ContainsKey(pair.Key))
                    {
                        break;
                    }
                    _closeCache[pair.Key] = pair.Value[QuoteFields.close].ValueAsDouble();
                }
            }

            //将最后一个放在最重要，只有当来新的数据时这个点才有效
            var lastData = cache.Last();
            // The newest candle's close is always overwritten, so the line's last point follows
            // pushed updates. Entries in between are not rewritten.
            _closeCache[lastData.Key] = lastData.Value[QuoteFields.close].ValueAsDouble();
        }

        /// <summary>
        /// 清空时间轴数据
        /// </summary>
        private void ClearData()
        {
            _closeCache.Clear();
            _isDataToLeftEnd = false;
            _beltXAxisHandler.ClearAxis();
            _startTime = DateTime.MinValue;
            _endTime = DateTime.MinValue;
            // Resetting this and _haveStartDataFeed makes UPDATE_CACHE ignored until the next
            // StartDataFeed.
            _isRequestingCandle = false;
            _dragStatus = CandleTimeBeltDragStatus.None;
            _haveStartDataFeed = false;
        }

        /// <summary>
        /// 请求比本地缓存更早的close数据
        /// </summary>
        /// <param name="requestCount">请求close数据的个数</param>
        /// <returns></returns>
        private async Task<SortedDictionary<DateTime, Dictionary<Field, FieldValue>>> RequestFrontCloseData(int requestCount)
        {
            var dataCache = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
            // The oldest cached time is the anchor of the request, so nothing can be asked for
            // with an empty cache.
            if (_closeCache.Count == 0)
            {
                return null;
            }

            if (Security.IsNullOrBad(_security))
            {
                return null;
            }

            if (requestCount >= 10000)
            {
                // Requests are capped at 9999 items.
                requestCount = 9999;
            }

            #region 请求数据

            //默认K线的品种时区为品种的源时区，取当前源时区到源时区的转换因子，再次转换得到请求时间。
            var timeStr = TradeDayAndTimeManager.GetInstance().ConvertCandleRequestTime(null,
            _closeCache.First().Key, _security, DataProvider.CandleDataCollection.KlinePeriod);

            // Security and period are captured before the await. A reply is dropped if either
            // changed meanwhile or if it belongs to another security.
            var tempSecurity = _security;
            var tempPeriod = DataProvider.CandleDataCollection.KlinePeriod;
            var result = await DataCenterWrap.RequestCandleV2(_security, tempPeriod, requestCount, timeStr, new List<QuoteField> { QuoteFields.close }, DataProvider.CandleDataCollection.GetRightArgs());
            if (tempSecurity != _security || tempPeriod != DataProvider.CandleDataCollection.KlinePeriod || result.Count() == 0 || result.First().requestSecurity != _security)
            {
                return null;
            }

            // A timed-out reply returns null without changing _isDataToLeftEnd.
            if (result.IsTimeOutResponse() == true)
            {
                return null;
            }

            //缓存数据
            var convertTimeArg = Helpers.GetTimeConvertArg(_security, false, _security);
            var candleData = new CandleReplyDataV2(result, tempPeriod, convertTimeArg);
            // A reply smaller than the count requested is taken as reaching the oldest data, so
            // _isDataToLeftEnd is set. This happens before the empty check, so an empty reply also
            // marks the left end.
            if (candleData.data.Count < requestCount)
            {
                _isDataToLeftEnd = true;
            }

            if (candleData.data == null || candleData.data.Count <= 0)
            {
                return null;
            }

            // CacheCandleData fills dataCache from the reply; its flag and count arguments are
            // passed as they stand.
            DataProvider.CandleDataCollection.CacheCandleData(candleData, _security, dataCache, false, false, false, false, 0);

            #endregion

            return dataCache;
        }

        /// <summary>
        /// 缓存请求的Close值缓存到本地的字典
        /// </summary>
        /// <returns></returns>
        private void CacheRequestCloseData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data)
        {
            // A null result merges nothing; only the icon's visibility is refreshed.
            if (data != null)
            {
                foreach (var pair in data)
                {
                    _closeCache[pair.Key] = pair.Value[QuoteFields.close].ValueAsDouble();
                }
            }
            if (_isDataToLeftEnd)
            {
                // Once the left end is reached the icon is hidden, which also moves the X axis
                // StartPoint to 0 on the next InitBeltParamter.
                _leftButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                _leftButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// K线里时间左侧轴的位置变化通知事件
        /// </summary>
        private void KLineAxisPositionChanged()
        {
            // Called through the config subscription made in RegistComponent when
            // KLinePositionSetting changes.
            SetSelectRectByShowCandle();
        }

        #region IChartFunction implement

        /// <summary>
        /// 用户控件类型
        /// </summary>
        public ComponentType componentType { get; } = ComponentType.Normal;

        /// <summary>
        /// 标识该用户控件类型中的事件是否需要反向通知。
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = false;

        /// <summary>
        /// 数据提供者
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; }

        /// <summary>
        /// 图表容器
        /// </summary>
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// 用户控件需要用到的事件
        /// </summary>
        public List<EventType> NeededEvents { get; set; } =
            new List<EventType>
            {
                EventType.LOCATE_CANDLE_TIME,
            };

        /// <summary>
        /// 通知宿主事件
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 获取用到的行情字段
        /// </summary>
        /// <param name="isOnlySubQuotes">true-获取订阅行情 false-获取需要用到的行情字段</param>
        /// <returns></returns>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // The belt subscribes to no quote fields; it reads closes from the candle cache and
            // from its own requests.
            return new List<QuoteField>();
        }

        /// <summary>
        /// 接收各种事件
        /// </summary>
        /// <param name="type">事件类型</param>
        /// <param name="e">事件参数</param>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            // While hidden, only chart change, security change and theme change are handled; every
            // other event is dropped.
            if (!IsVisible && type != EventType.CHART_CHANGING && type != EventType.SECURITY_CHANGED && type != EventType.THEME_CHANGED)
            {
                return;
            }
            switch (type)
            {
                case EventType.CLEAR_DATA://清空数据
                    ClearData();
                    break;
                case EventType.RECEIVED_PUSH_DATA:
                    // StartDataFeed is async void and is not awaited here, so the switch returns
                    // before any request finishes.
                    StartDataFeed();
                    break;
                case EventType.SECURITY_CHANGED: //品种变更
                    var args = e as SecurityChangedArgs;
                    // The security is stored for later older-data requests and for checking their
                    // replies.
                    _security = args.NewSecurity;
                    break;
                case EventType.CHART_CHANGING: //图表切换
                    // Clearing first makes the feed refill _closeCache from the new chart's candle
                    // cache.
                    ClearData();
                    StartDataFeed();
                    break;
                case EventType.UPDATE_CACHE:
                    //请求更早的数据的到的数据时，进行的推送时间改变
                    var cacheData = e as BoolArgs;
                    var ispush = cacheData.IsTrue;
                    CandleCacheTimeChanged(ispush);
                    break;
                case EventType.POSITION_CHANGED:
                    SetSelectRectByShowCandle();
                    break;
                case EventType.REQUESTING_CANDLE:
                    var reqestingArgs = e as BoolArgs;
                    // While true, this blocks box placement in SetSelectRectByShowCandle and the
                    // full redraw in CandleCacheTimeChanged.
                    _isRequestingCandle = reqestingArgs.IsTrue;
                    break;
                case EventType.THEME_CHANGED:
                    // The redraw picks up the new theme brushes, and SetBtnSkin reloads the slider
                    // images.
                    InitBeltParamter();
                    ReplotBelt();
                    SetSelectRectByShowCandle();
                    SetBtnSkin();
                    break;
                case EventType.MOUSE_RELEASE: //鼠标抬起事件
                case EventType.MOUSE_LEAVE: //鼠标移出了图表事件
                    // A release or leave reported by the host ends any drag and places the box
                    // again from the shown candles.
                    if (_dragStatus != CandleTimeBeltDragStatus.None)
                    {
                        _dragStatus = CandleTimeBeltDragStatus.None;
                        SetSelectRectByShowCandle();
                    }
                    break;
            }
        }

        /// <summary>
        /// 在控件实例化后需要调用
        /// </summary>
        public void RegistComponent()
        {
            // Must be paired with the Unsubscribe in RemoveComponent, which uses the same selector
            // and handler.
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.KLinePositionSetting, KLineAxisPositionChanged);
        }

        /// <summary>
        /// 在控件释放前需要调用
        /// </summary>
        public void RemoveComponent()
        {
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.KLinePositionSetting, KLineAxisPositionChanged);
        }

        #endregion
    }
}
