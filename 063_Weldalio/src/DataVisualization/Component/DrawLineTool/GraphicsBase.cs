/*
 * Stores an interactive chart drawing in two forms: pixel positions in KeyPoints for drawing and
 * editing, and chart-independent KeyPointData in XmlPointData (time, price, bar distance, open
 * price) for saving. XmlPointToKeyPoint turns the stored data into pixels for the chart now shown,
 * by one of three paths: candle, cross-period candle, or trend. It then asks the subclass to
 * rebuild its derived points through ReSetKeyPoints. KeyPointToXmlPoint and
 * KeyPointToXmlPointCrossPeriod go the other way after the user edits pixels. Subclasses supply
 * the geometry (Contains, GetHandle, moving), while the base adds hit testing, handle drawing,
 * move limits, pens, text-box layout and band fills. Nearly every method calls ChartFunction, so
 * it must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.Core.DataModel;
using Weldalio.Core;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Interface.UI;
using Weldalio.Util;
using Weldalio.Interface;
using System.Globalization;
using Weldalio.Sdk;
using Flight;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// Handles are numbered from 1 to HandleCount inclusive; both MakeHitTest and DrawTracker loop
    /// over that range and call GetHandle with each number, so subclasses must answer for every
    /// number in it.
    /// </summary>
    public abstract class GraphicsBase
    {
        /// <summary>
        /// 关键点、顶点数据
        /// </summary>
        public List<KeyPointData> XmlPointData = new List<KeyPointData>();
        /// <summary>
        /// 鼠标绘制点集合
        /// </summary>
        public List<Point> KeyPoints = new List<Point>();
        /// <summary>
        /// 云端标识id
        /// </summary>
        public long CloudID { set; get; } = -1;
        /// <summary>
        /// 云端的周期ID
        /// </summary>
        public string PeriodID { get; set; } = string.Empty;

        public abstract int ID { get; }

        /// <summary>
        /// 画线名称，程序读取级别，不能修改
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// 句柄数量
        /// </summary>
        public abstract int HandleCount { get; }

        /// <summary>
        /// Added to LineThickness by LineHitTestWidth, so the clickable band around a line is
        /// always 10 pixels wider than the stroke.
        /// </summary>
        protected const double HITTESTWIDTH = 10.0;
        protected const double HANDLESIZE = 6.0;

        /// <summary>
        /// Pixel X of the anchor bar during CandleXmlPointToKeyPoint. It is reset to NaN at the
        /// start of every conversion, and NaN means no anchor pixel is known yet, so points that
        /// can only be placed by Distance are dropped.
        /// </summary>
        private double _basePointX;

        /// <summary>
        /// 用于判断指定点是否包含在画线形状内
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public abstract bool Contains(Point point);

        /// <summary>
        /// 返回指定句柄的位置
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public abstract AnchorPointModel GetHandle(int handleNumber);

        /// <summary>
        /// 整体移动画线
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public abstract void DragWholeDrawline(double deltaX, double deltaY);
        /// <summary>
        /// 单个句柄的移动
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public abstract void MoveHandleTo(Point point, int handleNumber);

        /// <summary>
        /// 光标位于句柄上时，光标的样式
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public abstract Cursor GetHandleCursor(int handleNumber);

        /// <summary>
        /// 当oldKeyPoints变化时，重设newKeyPoints中的点
        /// </summary>
        public abstract bool ReSetKeyPoints();

        /// <summary>
        /// 重新加载关键点
        /// </summary>
        public abstract void ReloadKeyPointsList();

        /// <summary>
        /// 是否跨周期画线
        /// </summary>
        public bool IsCrossPeriodLine { set; get; }

        /// <summary>
        /// 画线功能类，主要是提供pixel pointer的转换；主图与副图共用
        /// </summary>
        public DrawLineChartFunction ChartFunction { set; get; }

        /// <summary>
        /// 用于存储为基准坐标点的实际点信息
        /// </summary>
        public KeyPointData XmlBasePoint { set; get; }

        public AnchorPointModel AnchorPoint { get; set; } = new AnchorPointModel();

        /// <summary>
        /// Also sizes the handle squares (6 + 2 × thickness) and, truncated to an int, the outline
        /// pen of the handles in DrawTracker.
        /// </summary>
        public double LineThickness { get; set; } = DrawlineConfigSetting.DefaultLineThickness;

        /// <summary>
        /// Backing field for LineBrushKey; GetBrush uses it only while UsingObjectColor is false.
        /// </summary>
        private string _lineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;

        public double LineOpacity { get; set; } = DrawlineConfigSetting.DefaultLineOpacity;

        public bool BackgroundVisible { get; set; } = DrawlineConfigSetting.DefaultBackgroundVisible;

        public string BackgroundBrushKey { get; set; } = DrawlineConfigSetting.DefaultBackgroundBrushKey;

        public double BackgroundOpacity { get; set; } = DrawlineConfigSetting.DefaultBackgroundOpacity;

        public int DashLineType { get; set; } = DrawlineConfigSetting.DefaultDashLineType;

        /// <summary>
        /// The same literal is what CreateFormattedText substitutes when it is given empty text.
        /// </summary>
        public string BackgroundText { get; set; } = "请输入文字";

        private bool selected = false;
        /// <summary>
        /// 在画线工具栏的已选择画线对象属性栏中，表示该画线被选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.selected;
            }
            // Setting false on an already unselected drawing returns at once. Any other false
            // clears SelectedHandleNumber to -1, so the tracker stops marking a handle. Setting
            // true keeps the current handle number.
            set
            {
                if (!this.selected && !value)
                {
                    return;
                }
                else
                {
                    if (!value)
                    {
                        this.SelectedHandleNumber = -1;
                    }
                    this.selected = value;
                    return;
                }
            }
        }

        public bool Modified
        {
            get;
            set;
        }

        /// <summary>
        /// -1 means no handle is selected; DrawTracker compares it with 1-based handle numbers, so
        /// -1 never matches.
        /// </summary>
        private int _selectedHandleNumber = -1;

        public int SelectedHandleNumber
        {
            get
            {
                return _selectedHandleNumber;
            }
            set
            {
                _selectedHandleNumber = value;
            }
        }

        /// <summary>
        /// 选择画线属性时，当从模板选择颜色时，该字段为flase，反之为ture
        /// </summary>
        public bool UsingObjectColor { get; protected set; }

        /// <summary>
        /// Read by GetBrush and CreateFormattedText only while UsingObjectColor is true.
        /// </summary>
        private Color graphicsObjectColor;

        /// <summary>
        /// 选择画线属性时，设置的画线颜色
        /// </summary>
        public Color ObjectColor
        {
            get
            {
                return graphicsObjectColor;
            }
            // Assigning a color switches to explicit-color mode; whichever of ObjectColor,
            // LineBrushKey or TextFontBrushKey was assigned last decides the mode.
            set
            {
                this.UsingObjectColor = true;
                this.graphicsObjectColor = value;
            }
        }

        public string LineBrushKey
        {
            get
            {
                return this._lineBrushKey;
            }
            // Clears UsingObjectColor so the theme brush key is used again; the stored color stays
            // in the field but is ignored until ObjectColor is assigned again.
            set
            {
                this._lineBrushKey = value;
                Color temp = this.graphicsObjectColor;
                this.UsingObjectColor = false;
            }
        }

        /// <summary>
        /// For example, a thickness of 2 gives a hit-test width of 12.
        /// </summary>
        protected double LineHitTestWidth
        {
            get
            {
                return HITTESTWIDTH + LineThickness;
            }
        }

        public bool Locked { get; set; }

        private bool _isVisible = true;

        /// <summary>
        /// 是否画线可见,可以用于显示隐藏图元功能
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            // The selection flag is cleared through its backing field rather than IsSelected, so
            // SelectedHandleNumber keeps its old value. This happens on any real change of
            // visibility, whether hiding or showing.
            set
            {
                if (_isVisible == value)
                {//如果设置的可见性与现在的可视性相同，则直接退出
                    return;
                }
                _isVisible = value;
                //如果图元是不可见的设置为非选择
                this.selected = false;
            }
        }

        /// <summary>
        /// 是否可以绘制画线，当能显示画线时为ture，反之为false
        /// 如果不能绘制画线，则该画线不调用Draw方法
        /// </summary>
        public bool CanDraw { get; set; } = true;

        /// <summary>
        /// 是否显示画线数值标记的相关参数；默认显示
        /// 数值标记为当前图元虚线位置百分比或水平线对应的价格；以及数值标记下方的关键点index
        /// 该参数优先级高于SettingKeyPoints生成关键点参数，为ture时主动显示，为false时主动不显示，当为null时，自动跟随SettingKeyPoints结果显示
        /// 当为ture时，优先级最高
        /// </summary>
        public bool? IsShowTextMark { get; set; }

        private int _extendLine;
        /// <summary>
        /// 是否延伸线的位置：1,向下延伸；2,向上延伸；4，向右延伸；8，向左延伸；16,直线两端延伸
        /// 例如：3=1+2，则表示向下和向上延伸
        /// 延伸用于显示隐藏线条与背景
        /// </summary>
        public int ExtendLine
        {
            // All five flags are reset first, so the new value fully replaces the old state. Each
            // flag is then set from its bit, and bits above 16 are ignored. For example, 5 = 1 + 4
            // gives downward and rightward extension only.
            set 
            {
                _extendLine = value;
                this.IsExtendDownLine = false;
                this.IsExtendUpLine = false;
                this.IsExtendRightLine = false;
                this.IsExtendLeftLine = false;
                this.IsExtendLine = false;
                if ((_extendLine & 1) == 1)
                {
                    this.IsExtendDownLine = true;
                }
                if ((_extendLine & 2) == 2)
                {
                    this.IsExtendUpLine = true;
                }
                if ((_extendLine & 4) == 4)
                {
                    this.IsExtendRightLine = true;
                }
                if ((_extendLine & 8) == 8)
                {
                    this.IsExtendLeftLine = true;
                }
                if ((_extendLine & 16) == 16)
                {
                    this.IsExtendLine = true;
                }
            }
            // The value is rebuilt from the five flags on every read, so flags set directly are
            // reflected. For example, IsExtendUpLine together with IsExtendLine reads back as 2 |
            // 16 = 18.
            get
            {
                _extendLine = 0;
                if (this.IsExtendDownLine)
                {
                    _extendLine = _extendLine | 1;
                }
                if (this.IsExtendUpLine)
                {
                    _extendLine = _extendLine | 2;
                }
                if (this.IsExtendRightLine)
                {
                    _extendLine = _extendLine | 4;
                }
                if (this.IsExtendLeftLine)
                {
                    _extendLine = _extendLine | 8;
                }
                if (this.IsExtendLine)
                {
                    _extendLine = _extendLine | 16;
                }
                return _extendLine;
            }
        }

        public bool IsExtendLine { get; set; }

        /// <summary>
        /// The left and right flags are the ones read by GetHorizontalExtendPoint when it widens a
        /// segment to the plot edges.
        /// </summary>
        public bool IsExtendLeftLine { get; set; }

        public bool IsExtendRightLine { get; set; }

        public bool IsExtendUpLine { get; set; }

        public bool IsExtendDownLine { get; set; }

        /// <summary>
        /// 设置关键点
        /// </summary>
        public bool SettingKeyPoints { set; get; }

        /// <summary>
        /// 是否开始绘制文字
        /// </summary>
        public bool IsEdittingText { set; get; }

        /// <summary>
        /// 文本框控件的矩形范围
        /// </summary>
        public Rect TextTargetRectangle { get; set; }

        /// <summary>
        /// 编辑文本框的文字
        /// </summary>
        public string TextContent { get; set; }

        
        public string TextFontFamilyName { get; set; }

        /// <summary>
        /// Derived only in the TextBold setter and used for the typeface built in
        /// CreateFormattedText.
        /// </summary>
        private FontWeight _textFontWeight = FontWeights.Normal;
        private bool _textBold = DrawlineConfigSetting.DefaultTextBold;
        public bool TextBold
        {
            get { return _textBold; }
            set
            {
                _textBold = value;
                if (value)
                    this._textFontWeight = FontWeights.Bold;
                else
                    this._textFontWeight = FontWeights.Normal;
            }
        }

        private string _textFontBrushKey = DrawlineConfigSetting.DefaultTextFontBrushKey;
        public string TextFontBrushKey
        {
            get { return this._textFontBrushKey; }
            // Like LineBrushKey, choosing a theme key for the text turns off the explicit
            // ObjectColor mode for every brush lookup.
            set
            {
                this._textFontBrushKey = value;
                this.UsingObjectColor = false;
            }
        }

        public double TextFontSize { get; set; }

        public bool TextUnderline { get; set; }

        /// <summary>
        /// 背景框边框是否可见
        /// </summary>
        public bool BorderVisible { get; set; }
        
        /// <summary>
        /// 文字展示最大长度，如果是-1则表示多行文本是自然展示行的
        /// </summary>
        public int TextMaxLength { set; get; } = -1;

        /// <summary>
        /// 文字所在矩形框的宽度，
        /// 如果是-1则表示背景的宽度按照之前大小，
        /// 若>0，则背景大小按照这个值铺满；
        /// 拆分TextMaxLength后换行的文本如果长度大于TextRectPixLength则宽度即为长度
        /// </summary>
        public double TextRectPixLength { set; get; } = -1;

        /// <summary>
        /// 填充背景色时，背景颜色集合
        /// </summary>
        public List<LinePropertyConfig> LineConfigs = new List<LinePropertyConfig>();

        /// <summary>
        /// 额外的属性，在加载画时需要使用该属性
        /// 目的是为了对自定义的属性进行命名和保存
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// 绘制句柄
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public virtual int MakeHitTest(Point point)
        {
            // Returns -1 for a miss, a handle number from 1 to HandleCount when a selected
            // drawing's handle square contains the point, and 0 when the shape body contains it.
            // Handles are tested before the body, so a handle lying on the line wins.
            if (!IsVisible)//图元不可见时退出
                return -1;
            // Points outside the plot area never hit, even if a handle square pokes past the plot
            // edge.
            if (!this.CanDraw || ! InPlotArea(point))
                return -1;
            if (IsSelected)
            {
                // When handle squares overlap, the lowest-numbered handle that contains the point
                // is returned.
                for (int i = 1; i <= HandleCount; i++)
                {
                    AnchorPointModel handle = GetHandle(i);
                    Rect handleRectangle = GetHandleRectangle(handle.Point);
                    if (handleRectangle.Contains(point))
                        return i;
                }
            }
            if (Contains(point))
                return 0;
            return -1;
        }

        /// <summary>
        /// Builds the anchor record saved as XmlBasePoint: distance 0, the given time, price -1 and
        /// the given open price. Extra properties of the previous base point are carried over when
        /// it has any, so re-saving keeps them.
        /// </summary>
        private KeyPointData GetBasePoint(DateTime dt, double baseOpenPrice)
        {
            KeyPointData basePoint = new KeyPointData(0, dt, -1, baseOpenPrice);
            if (XmlBasePoint != null && XmlBasePoint.ExtraProperty.Count > 0)
            {
                var exList = XmlBasePoint.ExtraProperty;
                basePoint.ExtraProperty = exList;
            }
            return basePoint;
        }

        /// <summary>
        /// Collects references to each point's ExtraProperty in list order. Callers take this
        /// snapshot before clearing XmlPointData so they can reattach the dictionaries by position
        /// afterwards.
        /// </summary>
        private List<Dictionary<string, string>> GetExtraProperties()
        {
            List<Dictionary<string, string>> vList = new List<Dictionary<string, string>>();
            foreach (var pointData in this.XmlPointData)
            {
                vList.Add(pointData.ExtraProperty);
            }
            return vList;
        }

        /// <summary>
        /// Distance is the pixel offset from baseX in whole bars, rounded. For example, pt.X = 130,
        /// baseX = 100 and kLineSpace = 10 give 3. The time lookup treats baseX as the bar at index
        /// Count - 2, which is where KeyPointToXmlPoint puts the base when more than one bar is
        /// loaded.
        /// </summary>
        private KeyPointData GetKeyPointData(Point pt, double baseX, double kLineSpace, List<System.DateTime> allDateTimes)
        {
            int interval = (int)Math.Round((pt.X - baseX) / kLineSpace, 0);
            var realPrice = ChartFunction.GetYValueByMouseY(pt.Y);
            var realTime = new DateTime(1);
            // Only an index within 0 to Count - 1 yields a real bar time. A point beyond the
            // loaded bars keeps a year-1 time, and CandleXmlPointToKeyPoint later reads that as
            // "place by Distance".
            if ((allDateTimes.Count > (allDateTimes.Count + interval - 2)) && ((allDateTimes.Count + interval - 2) >= 0))
            {
                realTime = allDateTimes[allDateTimes.Count + interval - 2];
            }
            double openPrice = ChartFunction.getYOpenPriceFromPoint(realTime);
            return new KeyPointData(interval, realTime, realPrice, openPrice);
        }

        /// <summary>
        /// Cross-period points are saved by absolute time with distance 0. The time comes straight
        /// from the chart's X mapping unless that fails or the point is right of lastPtMouseX by
        /// more than one bar.
        /// </summary>
        private KeyPointData GetCrossPeriodKeyPointData(Point pt, double lastPtMouseX, double kLineSpace,
            DateTime firstTime, double firstPtX, List<System.DateTime> allDateTimes)
        {
            var realPrice = ChartFunction.GetYValueByMouseY(pt.Y);
            DateTime realTime = ChartFunction.GetDatetimeByMouseX(pt.X);
            if (realTime.Year == 1 || (pt.X - lastPtMouseX) > kLineSpace)
            {
                // BinarySearch relies on allDateTimes being sorted ascending; the found index is
                // the position of firstTime, and bars are counted from it.
                var lastIndex = allDateTimes.BinarySearch(firstTime);
                // The division truncates toward zero. It is positive for points left of firstPtX
                // and negative for points to the right. For example, firstPtX = 200, pt.X = 150
                // and kLineSpace = 10 give 5, so the bar 5 before firstTime is used.
                var interval = (int)((firstPtX - pt.X) / kLineSpace);
                // Returns null when the counted bar falls outside the loaded data; both callers
                // then clear XmlPointData and stop.
                if (lastIndex - interval < 0 || lastIndex - interval > (allDateTimes.Count - 1))
                {
                    return null;
                }
                realTime = allDateTimes[lastIndex - interval];
            }
            double openPrice = ChartFunction.getYOpenPriceFromPoint(realTime);
            return new KeyPointData(0, realTime, realPrice, openPrice);
        }

        /// <summary>
        /// A square centered on the handle with side 6 + 2 × LineThickness. For example, thickness
        /// 2 gives a 10-pixel square from X - 5 to X + 5.
        /// </summary>
        private Rect GetHandleRectangle(Point point)
        {
            double num = 6.0 + 2.0 * LineThickness;
            return new Rect(point.X - num / 2.0, point.Y - num / 2.0, num, num);
        }

        /// <summary>
        /// Handles whose point is (-1, -1) are skipped. Key-point handles are drawn as circles and
        /// others as squares, filled with the theme's Gray1 brush and outlined with the line brush
        /// key, or Gray9 when the key is empty.
        /// </summary>
        private void DrawTracker(DrawingContext drawingContext)
        {
            for (int i = 1; i <= HandleCount; i++)
            {
                AnchorPointModel handle = GetHandle(i);
                if (handle.Point.X == -1 && handle.Point.Y == -1)//如果坐标为-1时，则不需要绘制
                    continue;
                Rect handleRectangle = GetHandleRectangle(handle.Point);

                System.Windows.Point p = new System.Windows.Point();
                p.X = (handleRectangle.Left + handleRectangle.Right) / 2.0;
                p.Y = (handleRectangle.Top + handleRectangle.Bottom) / 2.0;
                double rX = (handleRectangle.Right - handleRectangle.Left) / 2.0;
                double rY = (handleRectangle.Bottom - handleRectangle.Top) / 2.0;
                // Truncation means a thickness of 1.5 draws a 1-pixel outline.
                int thickness = (int)LineThickness;
                string brushName = LineBrushKey;
                if (string.IsNullOrEmpty(LineBrushKey))
                    brushName = Weldalio.UI.BrushKeys.Gray9;

                if (handle.IsKeyPoint)
                {
                    drawingContext.DrawEllipse(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Gray1], Weldalio.UI.Theme.Pens.MakePen(brushName, (double)thickness
                              , null), p, rX, rY);
                }
                else
                {
                    drawingContext.DrawRectangle(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Gray1], Weldalio.UI.Theme.Pens.MakePen(brushName, (double)thickness
                        , null), handleRectangle);
                }
                
                //绘制小圆
                if (ChartFunction.IsDeputyChart == false)
                {
                    if (i == this.SelectedHandleNumber)
                    {
                       drawingContext.DrawEllipse(Weldalio.UI.Theme.Brushes[brushName], Weldalio.UI.Theme.Pens.MakePen(brushName, (double)thickness
                             , null), p, rX / 3, rY / 3);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the loaded candle range into pixel limits, counting bars from the first
        /// on-screen bar. For example, first screen X = 50 at index 20 with spacing 8 gives a left
        /// limit of 50 - 160 = -110. With 100 loaded bars the right limit is 50 + 79 × 8 = 682.
        /// allPoints must not be empty, since Min and Max throw on an empty list.
        /// </summary>
        private bool CandlePointCanMove(List<double> allPoints, double deltaX)
        {
            var singleSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            double firstScreenPointMouseX;
            DateTime firstScreenPointDate;
            int firstScreenPointInAllDataIndex;
            var allDateTimes = ChartFunction.GetAllCandleDateTimes(out firstScreenPointMouseX, out firstScreenPointDate, out firstScreenPointInAllDataIndex);
            double minXLimit = firstScreenPointMouseX - firstScreenPointInAllDataIndex * singleSpace;
            double maxXLimit = firstScreenPointMouseX + (allDateTimes.Count - 1 - firstScreenPointInAllDataIndex) * singleSpace;

            double minX = allPoints.Min();
            double maxX = allPoints.Max();
            if (minX + deltaX < minXLimit || maxX + deltaX > maxXLimit)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Places saved candle points relative to an anchor: XmlBasePoint when present, otherwise
        /// the first saved point. Every price is multiplied by the anchor's open-price ratio from
        /// GetFuQuanScale. Any failure returns false, and the caller then marks the drawing as not
        /// drawable.
        /// </summary>
        private bool CandleXmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX,
            DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            var i = 0;//默认为0
            _basePointX = double.NaN;
            var singleSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
            // Holds the anchor's price ratio; every point's Y uses Price × openPrice.
            double openPrice = 1;
            if (XmlBasePoint != null)
            {
                var basePointRealTime = XmlBasePoint.RealTime;
                double baseMouseX = ChartFunction.GetMouseXByDatetime(basePointRealTime);
                // An X of 0 or less is treated as "not on the current screen", so the pixel is
                // derived from the bar's index relative to the first on-screen bar.
                if (baseMouseX <= 0)
                {
                    var resultIndex = allDateTimes.BinarySearch(XmlBasePoint.RealTime);
                    // A negative result means the time is not in the loaded data, and the load
                    // fails.
                    if (resultIndex >= 0)
                    {
                        if (firstScreenPointDate > XmlBasePoint.RealTime)
                        {
                            // Both branches give firstScreenPointMouseX + (resultIndex -
                            // firstScreenPointInAllDataIndex) × singleSpace. For example, first
                            // screen X = 50 at index 20, target index 15 and spacing 8 give 10.
                            baseMouseX = firstScreenPointMouseX - (firstScreenPointInAllDataIndex - resultIndex) * singleSpace;
                        }
                        else
                        {
                            baseMouseX = firstScreenPointMouseX + (resultIndex - firstScreenPointInAllDataIndex) * singleSpace;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                // The ratio of the current open to the saved open; -1 means the current open could
                // not be read, and the whole load fails.
                openPrice = GetFuQuanScale(XmlBasePoint.RealTime, XmlBasePoint.OpenPrice, XmlBasePoint.FuquanState, false);
                if (openPrice == -1)
                {
                    return false;
                }
                _basePointX = baseMouseX;
            }
            foreach (var pointData in XmlPointData)
            {
                // Without a saved base point, the first point becomes the anchor: its pixel X sets
                // _basePointX and its ratio scales all later prices.
                if (XmlBasePoint == null && i == 0)
                {
                    //第一个点转化为基准点，则其他点都是以基准点相对计算
                    DateTime realTime = pointData.RealTime;
                    double pixelX = ChartFunction.GetMouseXByDatetime(realTime);
                    if (pixelX <= 0)
                    {
                        var resultIndex = allDateTimes.BinarySearch(pointData.RealTime);
                        if (resultIndex >= 0)
                        {
                            if (firstScreenPointDate > pointData.RealTime)
                            {
                                pixelX = firstScreenPointMouseX - (firstScreenPointInAllDataIndex - resultIndex) * singleSpace;
                            }
                            else
                            {
                                pixelX = firstScreenPointMouseX + (resultIndex - firstScreenPointInAllDataIndex) * singleSpace;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    openPrice = GetFuQuanScale(pointData.RealTime, pointData.OpenPrice, pointData.FuquanState, false);
                    if (openPrice == -1)
                    {
                        return false;
                    }
                    _basePointX = pixelX;
                    double pixelY;
                    // The Y conversion can fail, for example when the value cannot be mapped; one
                    // failed point aborts the whole conversion.
                    if (!ChartFunction.GetMouseYbyYValue(pointData.Price * openPrice, out pixelY))
                    {
                        return false;
                    }
                    Point pixelPoint = new Point(pixelX, pixelY);
                    this.KeyPoints.Add(pixelPoint);
                }
                else
                {
                    double pixelX = 0;
                    var curTime = pointData.RealTime;
                    // A year-1 time marks a point saved beyond the loaded bars. It is placed
                    // Distance bars from the anchor, but only when the anchor pixel is known.
                    if (curTime.Year == 1 && !double.IsNaN(_basePointX))
                    {
                        pixelX = _basePointX + pointData.Distance * singleSpace;
                    }
                    else
                    {
                        pixelX = ChartFunction.GetMouseXByDatetime(curTime);
                        // A point whose time is off screen falls back to its Distance. When no
                        // anchor pixel exists it is skipped rather than failing, so KeyPoints can
                        // end up shorter than XmlPointData.
                        if (pixelX <= 0)
                        {
                            if (double.IsNaN(_basePointX))
                            {
                                continue;
                            }
                            else
                            {
                                pixelX = _basePointX + pointData.Distance * singleSpace;
                            }
                        }
                    }
                    double pixelY;
                    if (!ChartFunction.GetMouseYbyYValue(pointData.Price * openPrice, out pixelY))
                    {
                        return false;
                    }
                    this.KeyPoints.Add(new Point(pixelX, pixelY));
                }
                i++;
            }
            return true;
        }

        /// <summary>
        /// 跨周期画线绘制到主图k线上
        /// </summary>
        /// <param name="allDateTimes"></param>
        /// <param name="firstScreenPointMouseX"></param>
        /// <param name="firstScreenPointDate"></param>
        /// <param name="firstScreenPointInAllDataIndex"></param>
        /// <returns></returns>
        private bool CandleXmlPointToKeyPointCrossPeriod(List<DateTime> allDateTimes, double firstScreenPointMouseX,
            DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // Snaps each saved point to the candle that contains its time and places it by that
            // candle's index. Exceptions are logged and turn into false.
            try
            {
                var singleSpace = ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
                // Starts at 1 and is only replaced for points with a positive saved open, so a
                // point without one reuses the ratio of the previous point.
                double openPrice = 1;
                foreach (var pointData in XmlPointData)
                {
                    var pointDateTime = pointData.RealTime;
                    // A time at exactly midnight on a period whose IsOverDay is false is moved
                    // into the session. The earliest saved point goes to the open time, and every
                    // other such point goes to the close time of its own date.
                    if (pointDateTime.TimeOfDay == new TimeSpan(0) && !ChartFunction.GetPeriod().IsOverDay)
                    {
                        // Without known open and close times the shift cannot be made, so the load
                        // fails.
                        if (ChartFunction.OpenTime.Year == 1 || ChartFunction.CloseTime.Year == 1)
                        {
                            return false;
                        }
                        // Any point whose time equals the earliest saved time takes the open-time
                        // branch, so ties are all treated as the first point.
                        if (pointDateTime == XmlPointData.Min(x => x.RealTime))
                        {
                            var beforeDate = pointDateTime;
                            // When the session's open time of day is later than its close (for
                            // example open 21:00, close 15:00), the open belongs to the previous
                            // trading date. The loop keeps the last loaded bar whose date is
                            // before the point's date; if none exists, the point's own date is
                            // used.
                            if (ChartFunction.OpenTime.TimeOfDay > ChartFunction.CloseTime.TimeOfDay)
                            {
                                for (int i = 0; i < allDateTimes.Count - 1; i++)
                                {
                                    if (allDateTimes[i].Date >= pointDateTime.Date)
                                    {
                                        break;
                                    }
                                    beforeDate = allDateTimes[i];
                                }
                            }
                            pointDateTime = new DateTime(beforeDate.Date.Year,
                                beforeDate.Date.Month,
                                beforeDate.Date.Day,
                                ChartFunction.OpenTime.Hour,
                                ChartFunction.OpenTime.Minute, 0);
                        }
                        else
                        {
                            pointDateTime = new DateTime(pointDateTime.Date.Year,
                                pointDateTime.Date.Month,
                                pointDateTime.Date.Day,
                                ChartFunction.CloseTime.Hour,
                                ChartFunction.CloseTime.Minute, 0);
                        }
                    }
                    int indexOfAllKData = ChartFunction.GetCandleContainedIndex(allDateTimes, pointDateTime);
                    if (indexOfAllKData == -1 && this.IsCrossPeriodLine == true)
                    {
                        return false;
                    }
                    // Records the bar time the point actually snapped to in this period, alongside
                    // its saved RealTime.
                    pointData.CurrentDisplayTime = allDateTimes[indexOfAllKData];
                    var pixelX = -1.0;
                    // Both branches give firstScreenPointMouseX + (indexOfAllKData -
                    // firstScreenPointInAllDataIndex) × singleSpace; the comparison only chooses
                    // the form of the sum.
                    if (firstScreenPointDate > pointData.RealTime)
                    {
                        pixelX = firstScreenPointMouseX - (firstScreenPointInAllDataIndex - indexOfAllKData) * singleSpace;
                    }
                    else
                    {
                        pixelX = firstScreenPointMouseX + (indexOfAllKData - firstScreenPointInAllDataIndex) * singleSpace;
                    }
                    if (pointData.OpenPrice > 0)
                    {
                        openPrice = GetFuQuanScale(pointData.RealTime, pointData.OpenPrice, pointData.FuquanState, true);
                        if (openPrice == -1)
                        {
                            return false;
                        }
                    }
                    double pixelY;
                    if (!ChartFunction.GetMouseYbyYValue(pointData.Price * openPrice, out pixelY))
                    {
                        return false;
                    }
                    Point pixelPoint = new Point(pixelX, pixelY);
                    this.KeyPoints.Add(pixelPoint);
                }

                return true;
            }
            catch(Exception ex)
            {
                LogHelper.Quote.LogError("跨周期xml转化为keypoint出错：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Trend-chart conversion with no price ratio. Without cross-period, points go to base
        /// index + Distance, or to their own time's index when there is no base. Cross-period
        /// points use the index of the data that contains their time. Any negative index or failed
        /// Y conversion returns false.
        /// </summary>
        private bool TrendXmlPointToKeyPoint()
        {
            var i = 0;
            if (XmlBasePoint != null)
            {
                var basePointRealTime = XmlBasePoint.RealTime;
                i = ChartFunction.GetIndexByDatetime(basePointRealTime);
                // The base index is checked only without cross-period, since only that path uses
                // it.
                if (this.IsCrossPeriodLine == false)
                {
                    if (i < 0)
                    {
                        return false;
                    }
                }
            }
            foreach (var pointData in XmlPointData)
            {
                DateTime realTime = pointData.RealTime;
                int resultIndex = -1;
                if (IsCrossPeriodLine)
                {
                    resultIndex = ChartFunction.GetTrendIndexOfContainedDatetime(pointData, realTime, XmlPointData);
                }
                else
                {
                    if (XmlBasePoint != null)
                    {
                        resultIndex = i + pointData.Distance;
                    }
                    else
                    {
                        resultIndex = ChartFunction.GetIndexByDatetime(realTime);
                    }
                }
                if (resultIndex < 0)
                {
                    return false;
                }
                var pixelX = ChartFunction.GetMouseXByIndex(resultIndex);
                double pixelY;
                if (!ChartFunction.GetMouseYbyYValue(pointData.Price, out pixelY))
                {
                    return false;
                }
                this.KeyPoints.Add(new Point(pixelX, pixelY));
            }
            return true;
        }

        /// <summary>
        /// 根据复权方式，获取系数
        /// </summary>
        /// <param name="realTime"></param>
        /// <param name="ptOpenPrice"></param>
        /// <param name="fuquanState"></param>
        /// <param name="isCrossPeriod"></param>
        /// <returns>-1表示没有取到数据，取到数据后，就可以更准确计算了</returns>
        private double GetFuQuanScale(DateTime realTime, double ptOpenPrice, string fuquanState, bool isCrossPeriod)
        {
            // An exact type check, so horizontal lines always keep their saved price unscaled; a
            // subclass of GraphicsHorizonLine would not match.
            if (this.GetType() == typeof(GraphicsHorizonLine))
            {
                return 1;
            }
            // Only Shanghai/Shenzhen A-share and B-share securities get a ratio; every other
            // market, or a missing ChartFunction or security, gives 1.
            if (ChartFunction != null && ChartFunction.CurrentSecurity != null 
                && (ChartFunction.CurrentSecurity.Market.IsOneOfShanghaiShenzhenStockA()
                || ChartFunction.CurrentSecurity.Market.IsOneOfStockB()))
            {
                if (!isCrossPeriod)
                {
                    // A missing current open gives -1.
                    var nowOpenPrice = ChartFunction.getYOpenPriceFromPoint(realTime);
                    if (nowOpenPrice == -1)
                    {
                        return -1;
                    }
                    // Scales saved prices to the current price basis. For example, a saved open of
                    // 10 and a current open of 5 give 0.5, so a saved price of 12 is drawn at 6.
                    return (nowOpenPrice / ptOpenPrice);
                }
                else
                {
                    // The saved FuquanState is compared with the protocol string of the current
                    // adjustment status. An empty string and "Q" are treated as the same state,
                    // and a matching state needs no rescaling.
                    var compareStatus = RightConverter.ToProtocolString(this.ChartFunction.DataProvider.candleDataCollection.GetRightArgs().Status);
                    if ((compareStatus == fuquanState) || ((compareStatus == "Q") && (fuquanState == "")) || ((compareStatus == "") && (fuquanState == "Q")))
                    {
                        return 1;
                    }
                    var nowOpenPrice = ChartFunction.getYOpenPriceFromPoint(realTime);
                    if (nowOpenPrice == -1)
                    {
                        return -1;
                    }
                    return (nowOpenPrice / ptOpenPrice);
                }
            }
            else
            {
                return 1;
            }
        }
        
        /// <summary>
        /// The base only draws the handle tracker, and only while the drawing is selected.
        /// </summary>
        public virtual void Draw(DrawingContext drawingContext)
        {
            if (this.IsSelected)
            {
                this.DrawTracker(drawingContext);
            }
        }

        /// <summary>
        /// Both ends are first passed through ChartHelpers.FixStraightLinePoints with
        /// LineThickness, and the returned pair is drawn.
        /// </summary>
        public void DrawTwoPointLine(DrawingContext drawingContext, Pen pen, Point start, Point end)
        {
            Point[] fixedPoints = ChartHelpers.FixStraightLinePoints(start, end, LineThickness);
            drawingContext.DrawLine(pen, fixedPoints[0], fixedPoints[1]);
        }

        /// <summary>
        /// Orders the two X values, then widens them to the plot edges as the flags ask. For
        /// example, start 300, end 100, left extension and plot 0–500 give leftX = 0 and rightX =
        /// 300; with both flags the result is 0 to 500.
        /// </summary>
        public void GetHorizontalExtendPoint(Point lineStart, Point lineEnd, Rect plotArea, out double leftX, out double rightX)
        {
            leftX = lineStart.X;
            rightX = lineEnd.X;
            if (lineEnd.X < lineStart.X)
            {
                rightX = lineStart.X;
                leftX = lineEnd.X;
            }
            if (IsExtendLeftLine)
            {
                leftX = plotArea.Left;
                rightX = rightX > plotArea.Right ? plotArea.Right : rightX;
            }
            if (IsExtendRightLine)
            {
                rightX = plotArea.Right;
                leftX = leftX < plotArea.Left ? plotArea.Left : leftX;
            }
        }

        /// <summary>
        /// Edges count as inside, since only strictly smaller or larger coordinates are rejected.
        /// </summary>
        public bool InPlotArea(Point point)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (point.X < plotArea.Left || point.X > plotArea.Right || point.Y < plotArea.Top || point.Y > plotArea.Bottom)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 给定的点能否移动
        /// </summary>
        /// <param name="allPoints"></param>
        /// <param name="deltaX"></param>
        /// <param name="canMoveToFuture">能否移动到未来区域</param>
        public bool CanMove(List<double> allPoints, double deltaX, bool canMoveToFuture = true)
        {
            // Candle charts are unlimited unless the line is cross-period or must stay out of the
            // future, in which case it must stay within the loaded candles. Trend charts must stay
            // inside the plot rectangle and, under the same two conditions, not pass the last
            // cached trend point.
            Rect rect = ChartFunction.PlotAreaData().GetPlotArea();
            if (ChartFunction.IsCandle())
            {
                //画线不是跨周期，且能移动到未来区域时，不做限制
                if (!this.IsCrossPeriodLine && canMoveToFuture)
                {
                    return true;
                }
                else
                {
                    return CandlePointCanMove(allPoints, deltaX);
                }
            }
            else
            {
                var minX = allPoints.Min();
                var maxX = allPoints.Max();
                if (minX + deltaX < rect.Left || maxX + deltaX > rect.Right)
                {
                    return false;
                }
                if (this.IsCrossPeriodLine || canMoveToFuture == false)
                {
                    var lastIndex = ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData().data.Count - 1;
                    var lastPixelX = ChartFunction.DataProvider.trendDataCollection.GetMouseXByIndex(lastIndex);
                    if (maxX + deltaX > lastPixelX)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// 画线数据点转成关键点，转化为当前周期这个图元上
        /// </summary>
        /// <param name="allDateTimes"></param>
        /// <param name="firstScreenPointMouseX"></param>
        /// <param name="firstScreenPointDate"></param>
        /// <param name="firstScreenPointInAllDataIndex"></param>
        /// <returns></returns>
        public virtual bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX,
            DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // Top-level load of saved points into pixels for the current chart. An empty X axis,
            // no saved points, a failed conversion, no resulting points or an exception all set
            // CanDraw to false. Otherwise the subclass's ReSetKeyPoints decides CanDraw and the
            // return value.
            try
            {
                if (ChartFunction.GetXAxisCount() == 0 || XmlPointData.Count == 0)
                {
                    this.CanDraw = false;
                    return false;
                }
                // Cleared first because each conversion path only appends. After a failure,
                // partial points may remain, but CanDraw is false so they are not drawn.
                this.KeyPoints.Clear();
                bool result;
                if (ChartFunction.IsCandle())
                {
                    if (IsCrossPeriodLine)
                    {
                        result = CandleXmlPointToKeyPointCrossPeriod(allDateTimes, firstScreenPointMouseX,
                            firstScreenPointDate, firstScreenPointInAllDataIndex);
                    }
                    else
                    {
                        result = CandleXmlPointToKeyPoint(allDateTimes, firstScreenPointMouseX,
                           firstScreenPointDate, firstScreenPointInAllDataIndex);
                    }
                }
                else
                {
                    result = TrendXmlPointToKeyPoint();
                }
                if (!result)
                {
                    this.CanDraw = false;
                    return false;
                }
                if (KeyPoints.Count == 0)
                {
                    this.CanDraw = false;
                    return false;
                }
                this.CanDraw = this.ReSetKeyPoints();
                return this.CanDraw;
            }
            catch
            {
                this.CanDraw = false;
                return false;
            }
        }

        /// <summary>
        /// An explicit color gives a frozen solid brush and ignores LineOpacity. Otherwise the
        /// theme key is combined with LineOpacity.
        /// </summary>
        public Brush GetBrush()
        {
            if (this.UsingObjectColor)
            {
                return Theme.SolidColorBrushes.CreateFrozenSolidColorBrush(this.ObjectColor);
            }
            else
            {
                return Theme.SolidColorBrushes.MakeOpacityBrush(this.LineBrushKey, this.LineOpacity);
            }
        }

        public Pen GetPen()
        {
            Brush brush = this.GetBrush();
            // The dash style is looked up from DashLineType through ChartConfigManager.
            return Weldalio.UI.Theme.Pens.CreateFrozenPen(brush, this.LineThickness, ChartConfigManager.GetDashStyle(this.DashLineType));
        }

        /// <summary>
        /// 当鼠标在小句柄上移动时，计算鼠标位置是否是正确的
        /// </summary>
        /// <param name="point"></param>
        /// <param name="canMoveToFuture"></param>
        /// <returns></returns>
        public Point FixMousePoint(Point point, bool canMoveToFuture = true)
        {
            Point newPoint = point;
            // X is first adjusted by ChartFunction.FixPointX; the later steps only clamp or
            // replace the result.
            newPoint.X = ChartFunction.FixPointX(point.X);
            if (ChartFunction.IsCandle())
            {
                // In the Cixi state on the main chart, the whole point is recomputed by
                // GetCixiPoint from the raw input point, replacing the X adjustment made above.
                if (DrawlineManager.GetInstance().IsCixiState && !ChartFunction.IsDeputyChart)
                {
                    newPoint = ChartFunction.GetCixiPoint(point);
                }
                //画线的类型是跨周期，或者不能画在未来区域
                if (this.IsCrossPeriodLine || !canMoveToFuture)
                {
                    // Cross-period lines, and lines barred from the future, are clamped to the
                    // pixel of the last bar on the X axis.
                    var lastX = ChartFunction.GetMouseXByIndex((ChartFunction.GetXAxisCount() - 1));
                    if (newPoint.X > lastX)
                    {
                        newPoint.X = lastX;
                    }
                }
            }
            else
            {
                if (IsCrossPeriodLine || !canMoveToFuture)
                {
                    var trendCachedData = ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                    // The plot width is the limit when no trend data is cached; otherwise it is
                    // the pixel of the last cached trend point.
                    var lastbasePixelX = ChartFunction.PlotAreaData().PlotAreaWidth;
                    if (trendCachedData != null)
                    {
                        var lastBaseIndex = trendCachedData.data.Count - 1;
                        lastbasePixelX = ChartFunction.DataProvider.trendDataCollection.GetMouseXByIndex(lastBaseIndex);
                    }
                    if (newPoint.X > lastbasePixelX)
                    {
                        newPoint.X = lastbasePixelX;
                    }
                }
            }
            return newPoint;
        }

        /// <summary>
        /// 画线关键点转换成xml格式
        /// </summary>
        /// <param name="keyPointIndex">索引值；如果为-1时，则代表画线面板状态则代表最后一个画线，否则keyPointIndex值为画线句柄索引值</param>
        public void KeyPointToXmlPoint(int keyPointIndex)
        {
            // Saves pixels back as KeyPointData. A keyPointIndex of -1 rebuilds every entry; any
            // other index replaces or appends only that entry. Candle charts save bar distances
            // from a base bar, and trend charts save index differences from the last cached trend
            // time. Exceptions are logged and leave XmlPointData as it was at that moment.
            try
            {
                if (this.KeyPoints.Count == 0)
                {
                    return;
                }
                if (ChartFunction.IsCandle())
                {
                    double kLineSpace = GetSingleKLineSpace();
                    double baseMouseX = double.NaN;
                    DateTime firstPointDate;
                    int firstPointIndex = 0;
                    var allDateTimes = ChartFunction.GetAllCandleDateTimes(out baseMouseX, out firstPointDate, out firstPointIndex);
                    if (allDateTimes.Count == 0)
                    {
                        return;
                    }
                    // The base is the second-to-last loaded bar, or the only bar. For example, 100
                    // bars, first screen bar index 20 at X = 50 and spacing 8 give base index 98
                    // and baseX = 50 + 78 × 8 = 674.
                    var curPointIndex = allDateTimes.Count - 1;
                    if (allDateTimes.Count > 1)
                    {
                        curPointIndex = allDateTimes.Count - 2;
                    }
                    int gapIndex = curPointIndex - firstPointIndex;
                    double baseX = baseMouseX + kLineSpace * (gapIndex);
                    double basePrice = ChartFunction.getYOpenPriceFromPoint(allDateTimes[curPointIndex]);
                    // The base point is rewritten on every save, even a single-handle one, so
                    // saved distances always refer to the latest base.
                    XmlBasePoint = GetBasePoint(allDateTimes[curPointIndex], basePrice);

                    //allpoint处理方式
                    if (keyPointIndex == -1)
                    {
                        // Extra properties are matched to points by order. Empty dictionaries keep
                        // their place when collected.
                        var exList = GetExtraProperties();
                        XmlPointData.Clear();
                        int i = 0;
                        foreach (var pt in this.KeyPoints)
                        {
                            KeyPointData pointData = GetKeyPointData(pt, baseX, kLineSpace, allDateTimes);
                            if (exList.Count > i)
                            {
                                pointData.ExtraProperty = exList[i];
                            }
                            i++;
                            XmlPointData.Add(pointData);
                        }
                        return;
                    }//单个处理方式
                    if (KeyPoints.Count > keyPointIndex)
                    {
                        var pt = this.KeyPoints[keyPointIndex];
                        KeyPointData pointData = GetKeyPointData(pt, baseX, kLineSpace, allDateTimes);
                        // The single-entry path builds a fresh KeyPointData and does not carry
                        // over the old entry's ExtraProperty, unlike the full rebuild above.
                        if (XmlPointData.Count > keyPointIndex)
                        {
                            XmlPointData[keyPointIndex] = pointData;
                        }
                        else
                        {
                            XmlPointData.Add(pointData);
                        }
                    }
                }
                else
                {
                    var trendCachedData = ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                    DateTime baseTime = new DateTime();
                    if (trendCachedData != null && trendCachedData.data.Count > 0)
                    {
                        baseTime = trendCachedData.data.Last().date_time;
                    }
                    // A trend base has no open price, and the trend path saves each point's open
                    // price as 0.
                    XmlBasePoint = GetBasePoint(baseTime, -1);//-1代表无开盘价
                    if (keyPointIndex == -1)
                    {
                        var exList = GetExtraProperties();
                        XmlPointData.Clear();
                        int i = 0;
                        foreach (var pt in this.KeyPoints)
                        {
                            var price = ChartFunction.GetYValueByMouseY(pt.Y);
                            int basePointIndex = ChartFunction.GetIndexByDatetime(baseTime);
                            int currentPointIndex = ChartFunction.GetIndexByMouseX(pt.X);
                            DateTime realTime = ChartFunction.GetDateTimeByIndex(currentPointIndex);
                            // Distance is the index difference from the base. For example, base
                            // index 240 and point index 235 give -5.
                            KeyPointData pointData = new KeyPointData(currentPointIndex - basePointIndex, realTime, price, 0);
                            if (exList.Count > i)
                            {
                                pointData.ExtraProperty = exList[i];
                            }
                            i++;
                            XmlPointData.Add(pointData);
                        }
                        return;
                    }
                    if (KeyPoints.Count > keyPointIndex)
                    {
                        var pt = KeyPoints[keyPointIndex];
                        var price = ChartFunction.GetYValueByMouseY(pt.Y);
                        int basePointIndex = ChartFunction.GetIndexByDatetime(baseTime);
                        int currentPointIndex = ChartFunction.GetIndexByMouseX(pt.X);
                        DateTime realTime = ChartFunction.GetDateTimeByIndex(currentPointIndex);
                        KeyPointData pointData = new KeyPointData(currentPointIndex - basePointIndex, realTime, price, 0);
                        if (XmlPointData.Count > keyPointIndex)
                        {
                            XmlPointData[keyPointIndex] = pointData;
                        }
                        else
                        {
                            XmlPointData.Add(pointData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("画线关键点转成xml保存出错，" + ex.ToString());
            }
        }

        /// <summary>
        /// Cross-period saving stores absolute times with distance 0. On candle charts each point
        /// also gets the current adjustment status as FuquanState, so GetFuQuanScale can skip
        /// rescaling while the status is unchanged. On trend charts the time comes straight from
        /// the X mapping.
        /// </summary>
        public void KeyPointToXmlPointCrossPeriod(int keyPointIndex)
        {
            try
            {
                if (this.KeyPoints.Count == 0)
                {
                    return;
                }
                if (ChartFunction.IsCandle())
                {
                    var protocalStatus = RightConverter.ToProtocolString(ChartFunction.DataProvider.candleDataCollection.GetRightArgs().Status);
                    double baseMouseX;
                    DateTime baseTime;
                    int firstPointIndex;
                    var allDateTimes = ChartFunction.GetAllCandleDateTimes(out baseMouseX, out baseTime, out firstPointIndex);
                    // baseX is the last bar's pixel and becomes lastPtMouseX, while the first
                    // on-screen bar's date and pixel are used to count bars for points further
                    // right.
                    var curPointIndex = ChartFunction.GetXAxisCount() - 1;
                    var baseX = ChartFunction.GetMouseXByIndex(curPointIndex);
                    double kLineSpace = GetSingleKLineSpace();
                    if (keyPointIndex == -1)
                    {
                        var exList = GetExtraProperties();
                        XmlPointData.Clear();
                        int i = 0;
                        foreach (var pt in this.KeyPoints)
                        {
                            var pointData = GetCrossPeriodKeyPointData(pt, baseX, kLineSpace,
                                baseTime, baseMouseX,allDateTimes);
                            // One unplaceable point empties XmlPointData entirely instead of
                            // saving a partial line.
                            if (pointData == null)
                            {
                                XmlPointData.Clear();
                                return;
                            }
                            if (exList.Count > i)
                            {
                                pointData.ExtraProperty = exList[i];
                            }
                            i++;
                            pointData.FuquanState = protocalStatus;
                            XmlPointData.Add(pointData);
                        }
                        return;
                    }
                    if (KeyPoints.Count > keyPointIndex)
                    {
                        var pt = this.KeyPoints[keyPointIndex];
                        KeyPointData pointData = GetCrossPeriodKeyPointData(pt, baseX, kLineSpace,
                            baseTime, baseMouseX, allDateTimes);
                        if (pointData == null)
                        {
                            XmlPointData.Clear();
                            return;
                        }
                        pointData.FuquanState = protocalStatus;
                        if (XmlPointData.Count > keyPointIndex)
                        {
                            XmlPointData[keyPointIndex] = pointData;
                        }
                        else
                        {
                            XmlPointData.Add(pointData);
                        }
                    }
                }
                else
                {
                    //全部处理方式
                    if (keyPointIndex == -1)
                    {
                        var exList = GetExtraProperties();
                        var i = 0;
                        XmlPointData.Clear();
                        foreach (var pt in this.KeyPoints)
                        {
                            var price = ChartFunction.GetYValueByMouseY(pt.Y);
                            DateTime realTime = ChartFunction.GetDatetimeByMouseX(pt.X);
                            KeyPointData pointData = new KeyPointData(0, realTime, price, 0);
                            if (exList.Count > i)
                            {
                                pointData.ExtraProperty = exList[i];
                            }
                            i++;
                            XmlPointData.Add(pointData);
                        }
                        return;
                    }
                    if (KeyPoints.Count > keyPointIndex)
                    {
                        var pt = KeyPoints[keyPointIndex];
                        var price = ChartFunction.GetYValueByMouseY(pt.Y);
                        DateTime realTime = ChartFunction.GetDatetimeByMouseX(pt.X);
                        KeyPointData pointData = new KeyPointData(0, realTime, price, 0);
                        if (XmlPointData.Count > keyPointIndex)
                        {
                            XmlPointData[keyPointIndex] = pointData;
                        }
                        else
                        {
                            XmlPointData.Add(pointData);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.Quote.LogError("跨周期中关键点像素转化成XmlPointData出错，错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// The pitch of one candle, the gap plus the body width. For example, interval 2 and width
        /// 6 give 8 pixels.
        /// </summary>
        public double GetSingleKLineSpace()
        {
            return ChartFunction.GetStickInterval() + ChartFunction.GetStickWidth();
        }

        /// <summary>
        /// 已完成绘制画线，后移动一个点，该画线是否会超出绘制区域
        /// </summary>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <returns></returns>
        public bool HalfGraphicsIsOutArea(Point lineStart, Point lineEnd)
        {
            // True when the start point already lies at or beyond the plot edge in the direction
            // the line heads, on either axis. A line with equal X or Y values is treated as
            // heading left or up.
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (lineStart.X < lineEnd.X)
            {
                if (lineStart.X >= plotArea.Right) return true;
            }
            else
            {
                if (lineStart.X <= plotArea.Left) return true;
            }
            if (lineStart.Y < lineEnd.Y)
            {
                if (lineStart.Y >= plotArea.Bottom) return true;
            }
            else
            {
                if (lineStart.Y <= plotArea.Top) return true;
            }
            return false;
        }

        /// <summary>
        /// 已完成的画线，是否被移出k线绘制区域
        /// </summary>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <returns></returns>
        public bool FixedGraphicsIsOutArea(Point lineStart, Point lineEnd)
        {
            // Only X is checked: true when the whole horizontal span lies left or right of the
            // plot; vertical position is ignored.
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (lineStart.X > lineEnd.X)
            {
                if (lineEnd.X > plotArea.Right || lineStart.X < plotArea.Left) return true;
            }
            else
            {
                if (lineEnd.X < plotArea.Left || lineStart.X > plotArea.Right) return true;
            }

            return false;
        }

        public void DrawKeyPointIndex(DrawingContext drawingContext, int i, Point pt, Brush brush)
        {
            // Draws a "#" followed by the number, with its top-left corner at pt, in the theme's
            // normal font.
            var ftIndex = ChartHelpers.GetFormattedText(string.Format("#{0}", i), brush, Theme.Fonts[FontKeys.Normal]);
            drawingContext.DrawText(ftIndex, pt);
        }

        public KeyPointData GetOnlyPriceKeyPointData(KeyPointData pointData)
        {
            // Keeps only price and open price; the time is reset to that of chart index 0 and the
            // distance to 0.
            KeyPointData xmlPoint = new KeyPointData();
            xmlPoint.RealTime = ChartFunction.GetDateTimeByIndex(0);
            xmlPoint.Price = pointData.Price;
            xmlPoint.OpenPrice = pointData.OpenPrice;
            xmlPoint.Distance = 0;
            return xmlPoint;
        }

        public void CreateFormattedText(string text, Point RectangleLocation)
        {
            // Fills defaults before layout: the theme font family, the placeholder text and a
            // 14-point size. The font family and size are written back to the properties.
            if (string.IsNullOrEmpty(this.TextFontFamilyName))
            {
                TextFontFamilyName = Theme.DefaultFontFamily.ToString();
            }
            if (string.IsNullOrEmpty(text))
            {
                text = "请输入文字";
            }
            if (this.TextFontSize <= 0)
            {
                TextFontSize = 14;
            }
            var typeface = new Typeface(new FontFamily(this.TextFontFamilyName), FontStyles.Normal, this._textFontWeight, FontStretches.Normal);
            Brush foreground;
            // The text brush follows the same mode switch as GetBrush, but uses TextFontBrushKey
            // and no opacity.
            if (this.UsingObjectColor)
            {
                foreground = Theme.SolidColorBrushes.CreateFrozenSolidColorBrush(this.ObjectColor);
            }
            else
            {
                foreground = Theme.Brushes[this.TextFontBrushKey];
            }

            //文字实际呈现长度大于总长度，则换行，根据总长度增加行数
            double tW;
            // With a TextMaxLength, lines are wrapped. They wrap by pixel width when
            // TextRectPixLength is positive, growing TextMaxLength to the longest chunk. Otherwise
            // they wrap by character count, and TextRectPixLength is set from the widest full
            // chunk. Without a TextMaxLength, the text is laid out as is.
            if (this.TextMaxLength != -1)
            {
                StringBuilder sbStr = new StringBuilder();
                // Remainders of wrapped lines are inserted right after the current entry, and the
                // loop re-reads Count, so each remainder is wrapped again on the next pass.
                List<string> lineTextList = text.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                //最终铺开的长度可能是大于等于TextRectPixLength的，是根据最长的文本单位    
                double maxWidth = 0;
                for (int i = 0; i < lineTextList.Count; i++)
                {
                    string curLine = lineTextList[i];
                    if (this.TextRectPixLength > 0)
                    {
                        //因为很多文本大小框大小有变动，所以TextMaxLength不再是固定的长
                        FormattedText formattedText = new FormattedText(curLine, CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight, typeface,
                        this.TextFontSize, foreground);
                        if (formattedText.Width > this.TextRectPixLength)
                        {
                            // Estimates the fit from the average character width. For example, a
                            // 120-pixel line of 10 characters gives 12 pixels each, so a 50-pixel
                            // box fits 4.
                            double singlewidth = formattedText.Width / lineTextList[i].Length;
                            int displayMaxtextLength = (int)(this.TextRectPixLength / singlewidth);
                            if (displayMaxtextLength == 0)//至少显示一个字
                            {
                                displayMaxtextLength = 1;
                            }
                            string displayMaxText = curLine.Substring(0, displayMaxtextLength);
                            FormattedText templine = new FormattedText(displayMaxText, CultureInfo.InvariantCulture,
                            FlowDirection.LeftToRight, typeface,
                            this.TextFontSize, foreground);
                            


                            // When the estimate fits, it is kept. Otherwise one character is
                            // dropped, and more are dropped while still too wide.
                            if (templine.Width <= this.TextRectPixLength)
                            {
                                sbStr.Append(displayMaxText);
                                sbStr.Append("\r\n");
                                //我们不用展示的部分放到下个列表中进行处理
                                string leftText= curLine.Substring(displayMaxtextLength,
                                        curLine.Length - displayMaxtextLength);
                                lineTextList.Insert(i + 1, leftText);
                            }
                            else
                            {
                                if (displayMaxtextLength > 1)
                                {
                                    displayMaxtextLength--;
                                }
                                else
                                {
                                    // When even one character is too wide, the box is widened to
                                    // that character so the loop below ends.
                                    this.TextRectPixLength = templine.Width;
                                }
                                displayMaxText = curLine.Substring(0, displayMaxtextLength);
                                templine = new FormattedText(displayMaxText, CultureInfo.InvariantCulture,
                                    FlowDirection.LeftToRight, typeface,
                                    this.TextFontSize, foreground);
                                if (templine.Width > this.TextRectPixLength)
                                {
                                    // Each step removes one character and measures again. Reaching
                                    // zero characters forces one character and widens the box to
                                    // the last measured width.
                                    while (templine.Width > this.TextRectPixLength)
                                    {
                                        displayMaxtextLength--;
                                        if (displayMaxtextLength > 0)
                                        {
                                            displayMaxText = curLine.Substring(0, displayMaxtextLength);
                                            templine = new FormattedText(displayMaxText, CultureInfo.InvariantCulture,
                                                FlowDirection.LeftToRight, typeface,
                                                this.TextFontSize, foreground);
                                        }
                                        else
                                        {
                                            displayMaxtextLength = 1;
                                            this.TextRectPixLength = templine.Width;
                                            break;
                                        }
                                    }
                                }
                                sbStr.Append(displayMaxText);
                                sbStr.Append("\r\n");
                                string leftText = curLine.Substring(displayMaxtextLength,
                                    curLine.Length - displayMaxtextLength);
                                lineTextList.Insert(i + 1, leftText);
                            }
                            // TextMaxLength only grows here, to the longest chunk produced so far.
                            if (displayMaxtextLength > this.TextMaxLength)
                            {
                                this.TextMaxLength = displayMaxtextLength;
                            }
                        }
                        else
                        {
                            sbStr.Append(curLine);
                            sbStr.Append("\r\n");
                            if (curLine.Length > this.TextMaxLength)
                            {
                                this.TextMaxLength = curLine.Length;
                            }
                        }
                    }
                    else
                    {
                        // Lines longer than TextMaxLength are cut at exactly that many characters
                        // and the rest is queued. For example, 4 turns "abcdefghij" into "abcd",
                        // "efgh" and "ij". Only full-length chunks are measured for maxWidth.
                        bool isset = false;
                        string curText = string.Empty;
                        
                        if (curLine.Length > this.TextMaxLength)
                        {
                            isset = true;
                            curText = curLine.Substring(0, TextMaxLength);
                            sbStr.Append(curText);
                            sbStr.Append("\r\n");
                            string leftText = curLine.Substring(TextMaxLength,
                                        curLine.Length - TextMaxLength);
                            lineTextList.Insert(i + 1, leftText);
                        }
                        else if (curLine.Length == this.TextMaxLength)
                        {
                            isset = true;
                            curText = curLine;
                            sbStr.Append(curLine);
                            sbStr.Append("\r\n");
                        }
                        else
                        {
                            sbStr.Append(curLine);
                            sbStr.Append("\r\n");
                        }
                        if (isset)
                        {
                            // The public FormattedText field is used here as a measuring scratch;
                            // it is replaced by the final layout below.
                            FormattedText = new FormattedText(curText, CultureInfo.InvariantCulture,
                            FlowDirection.LeftToRight, typeface,
                            this.TextFontSize, foreground);
                            if (FormattedText.Width > maxWidth)
                            {
                                maxWidth = FormattedText.Width;
                            }
                        }
                    }
                    
                }
                // In character-count mode the widest full chunk sets the box width; pixel mode
                // leaves maxWidth at 0 and keeps its width.
                if (maxWidth > 0)
                {
                    this.TextRectPixLength = maxWidth;
                }
                //符号换行可能超出单行，获取单个汉字的宽度
                if (this.TextRectPixLength < 0)
                {
                    FormattedText tempText = new FormattedText("涨", CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight, typeface,
                    this.TextFontSize, foreground);
                    var w = tempText.Width;
                    // For example, a 14-pixel character and TextMaxLength 10 give a 140-pixel box.
                    this.TextRectPixLength = w * TextMaxLength;
                }
                // 16 pixels of padding, 8 on each side, matching the 8-pixel X inset of
                // TextLocation.
                tW = TextRectPixLength + 16;
                // Every chunk was followed by a line break, and empty text was replaced earlier,
                // so this drops only the break after the last chunk.
                sbStr.Remove(sbStr.Length - 2, 2);
                FormattedText = new FormattedText(sbStr.ToString(), CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight, typeface,
                this.TextFontSize, foreground);
            }
            else
            {
                FormattedText = new FormattedText(text, CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight, typeface,
                        this.TextFontSize, foreground);
                tW = FormattedText.Width + 16;
            }

            if (TextUnderline)
            {
                FormattedText.SetTextDecorations(TextDecorations.Underline);
            }

            // The box is the text size plus 16 wide and 11 high; the text sits 8 right and 5 down
            // inside it.
            this.TextTargetRectangle = new Rect(RectangleLocation, new Size(tW, FormattedText.Height + 11));
            this.TextLocation = new Point(RectangleLocation.X + 8, RectangleLocation.Y + 5);
        }

        /// <summary>
        /// The last layout built by CreateFormattedText and the point to draw it at; both are only
        /// set once that method has run.
        /// </summary>
        public FormattedText FormattedText;
        public Point TextLocation;

        /// <summary>
        /// Rebuilds LineConfigs from the given configs while keeping non-empty ExtraProperty
        /// dictionaries of existing configs, matched by Index. With duplicate indexes the last
        /// existing config wins.
        /// </summary>
        public void SetDefaultValue(List<LinePropertyConfig> linePropertyConfigs, MultiScaleLineBase multiScaleLine)
        {
            Dictionary<int, Dictionary<string, string>> exDict = new Dictionary<int, Dictionary<string, string>>();
            foreach (var config in this.LineConfigs)
            {
                if (config.ExtraProperty.Count > 0)
                {
                    exDict[config.Index] = config.ExtraProperty;
                }
            }
            this.LineConfigs.Clear();
            foreach (var config in linePropertyConfigs)
            {
                Dictionary<string, string> extraProperty = new Dictionary<string, string>();
                if (exDict.ContainsKey(config.Index))
                {
                    extraProperty = exDict[config.Index];
                }
                this.SetPropertyDefaultValue(config.Index, config.Scale, config.IsChecked, config.Brushkey, config.Opacity, config.Content, extraProperty);
            }
            //当只有更改画线预测默认配置，
            if (multiScaleLine!=null && linePropertyConfigs.Count == 10)
            {
                multiScaleLine.InitLinePropertyConfigs();
                foreach (var config in multiScaleLine.LinePropertyConfigs)
                {
                    if (config.Index > 10)
                    {
                        this.SetPropertyDefaultValue(config.Index, config.Scale, config.IsChecked, 
                            config.Brushkey, config.Opacity, config.Content, new Dictionary<string, string>());
                    }
                }
            }
        }

        public void SetPropertyDefaultValue(int i, double scale, bool isChecked,
            string brushKey, double opacity, string content, 
            Dictionary<string, string> extraProperty)
        {
            // Appends without checking for an existing Index, so GetLineConfig returns only the
            // first config with that Index.
            this.LineConfigs.Add(new LinePropertyConfig()
            {
                Index = i,
                Scale = scale,
                Brushkey = brushKey,
                IsChecked = isChecked,
                Opacity = opacity,
                Content = content,
                ExtraProperty = extraProperty
            });
        }

        public LinePropertyConfig GetLineConfig(int i)
        {
            // Returns null when no config has the given Index.
            return this.LineConfigs.Find(x => x.Index == i);
        }

        /// <summary>
        /// 绘制与句柄对应的百分比
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="i"></param>
        /// <param name="brush"></param>
        /// <param name="digit"></param>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        public void DrawTextMark(DrawingContext drawingContext, int i, Brush brush, string digit, Point firstPoint, Point secondPoint)
        {
            //绘制提示文本区域，包含关键点位置和数值
            string indexDesc = string.Empty;
            // Label choice: with IsShowTextMark true and SettingKeyPoints, "#i：value"; with it
            // null or false and SettingKeyPoints, "#i"; with it true and no SettingKeyPoints, the
            // value alone. Every other case draws an empty string. The value is firstPoint's Y
            // converted back to a chart value and formatted with digit, such as "F2".
            if (this.IsShowTextMark != null && this.IsShowTextMark.Value && this.SettingKeyPoints)
            {
                indexDesc = ChartFunction.GetYValueByMouseY(firstPoint.Y).ToString(digit);
                indexDesc = string.Format("#{0}：{1}", i, indexDesc);
            }
            else
            {
                if ((this.IsShowTextMark == null || (this.IsShowTextMark != null && !this.IsShowTextMark.Value)) && this.SettingKeyPoints)
                {
                    indexDesc = string.Format("#{0}", i);
                }
                else
                {
                    if (this.IsShowTextMark != null && this.IsShowTextMark.Value && !this.SettingKeyPoints)
                    {
                        indexDesc = ChartFunction.GetYValueByMouseY(firstPoint.Y).ToString(digit);
                    }
                }
            }
            var ftIndex = ChartHelpers.GetFormattedText(indexDesc, brush, Theme.Fonts[FontKeys.Smaller]); //小字体
            // The label is centered on firstPoint: 5 pixels below it when secondPoint is higher on
            // screen, otherwise 5 pixels above.
            if (secondPoint.Y < firstPoint.Y)
            {
                var idxPoint = new Point(firstPoint.X - ftIndex.Width / 2.0, firstPoint.Y + 5);
                drawingContext.DrawText(ftIndex, idxPoint);
            }
            else
            {
                var idxPoint = new Point(firstPoint.X - ftIndex.Width / 2.0, firstPoint.Y - ftIndex.Height - 5);
                drawingContext.DrawText(ftIndex, idxPoint);
            }
        }

        /// <summary>
        /// 绘制背景填充
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="extrendLinePoints">填充点集合</param>
        /// <param name="useIndexBrush">是否使用索引对应颜色</param>
        public void DrawExtrendBackground(DrawingContext drawingContext, Point start, Point end,
            List<LinePropertyConfig> extrendLinePoints, bool useIndexBrush)
        {
            // Fills the band between each pair of neighboring config lines, each stored as a
            // FirstPoint–SecondPoint segment. Pairs whose Scale differs by less than 0.01 are
            // treated as the same line and skipped. The polygon runs along one line, then around
            // plot corners to the other line and back, so bands clipped by the plot edges still
            // close along the border.
            Rect rect = ChartFunction.PlotAreaData().GetPlotArea();
            for (var i =1;i< extrendLinePoints.Count;i++)
            {
                if (Math.Abs(extrendLinePoints[i - 1].Scale - extrendLinePoints[i].Scale) < 0.01)
                {
                    continue;
                }
                StreamGeometry streamGeometry = new StreamGeometry();
                using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
                {
                    // The figure starts at the previous line's first end, filled and closed, so
                    // the path needs no explicit segment back to its start.
                    streamGeometryContext.BeginFigure(extrendLinePoints[i - 1].FirstPoint, true, true);
                    streamGeometryContext.LineTo(extrendLinePoints[i - 1].SecondPoint, true, false);
                    // A vertical base line joins the two right ends directly. A base of zero
                    // length stops the whole loop, so no further bands are filled.
                    if (start.X == end.X)
                    {
                        if (start.Y == end.Y)
                        {
                            //如果周四，周五在同一个x点上，方法无效
                            break;
                        }
                        streamGeometryContext.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                    }
                    else if ((extrendLinePoints[i - 1].SecondPoint.Y) <= end.Y)
                    {
                        // When the previous right end is on the top edge and the current one is
                        // not, the path goes through TopRight, and also BottomRight unless the
                        // current end is on the right edge. This keeps the polygon on the border.
                        if (extrendLinePoints[i - 1].SecondPoint.Y == rect.Top)
                        {
                            //向上一直到上部,
                            if (extrendLinePoints[i].SecondPoint.Y == rect.Top)
                            {
                                streamGeometryContext.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                            }
                            else
                            {
                                if (extrendLinePoints[i].SecondPoint.X == rect.Right)
                                {
                                    streamGeometryContext.LineTo(rect.TopRight, true, false);
                                }
                                else
                                {
                                    streamGeometryContext.LineTo(rect.TopRight, true, false);
                                    streamGeometryContext.LineTo(rect.BottomRight, true, false);
                                }
                                streamGeometryContext.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                            }
                        }
                        else
                        {
                            //第四点大于第五个点
                            if (extrendLinePoints[i].SecondPoint.Y == rect.Bottom)
                            {
                                streamGeometryContext.LineTo(rect.BottomRight, true, false);
                            }
                            else if (extrendLinePoints[i].SecondPoint.Y == rect.Top)
                            {
                                streamGeometryContext.LineTo(rect.TopRight, true, false);
                            }
                            streamGeometryContext.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                        }
                    }
                    else
                    {
                        //小于等于底线
                        if (extrendLinePoints[i - 1].SecondPoint.Y == rect.Bottom)
                        {
                            if (extrendLinePoints[i].SecondPoint.Y == rect.Bottom)
                            {
                                streamGeometryContext.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                            }
                            else
                            {
                                if (extrendLinePoints[i].SecondPoint.X == rect.Right)
                                {
                                    streamGeometryContext.LineTo(rect.BottomRight, true, false);
                                }
                                else
                                {
                                    streamGeometryContext.LineTo(rect.BottomRight, true, false);
                                    streamGeometryContext.LineTo(rect.TopRight, true, false);
                                }
                                streamGeometryContext.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                            }
                        }
                        else
                        {
                            if (extrendLinePoints[i].SecondPoint.Y == rect.Top)
                            {
                                streamGeometryContext.LineTo(rect.TopRight, true, false);
                            }
                            else if (extrendLinePoints[i].SecondPoint.Y == rect.Bottom)
                            {
                                streamGeometryContext.LineTo(rect.BottomRight, true, false);
                            }
                            streamGeometryContext.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                        }
                    }
                    // The left side walks back from the current line's first end to the previous
                    // one, adding TopLeft and BottomLeft where the two ends lie on different
                    // edges.
                    streamGeometryContext.LineTo(extrendLinePoints[i].FirstPoint, true, false);
                    if (extrendLinePoints[i].FirstPoint.Y == rect.Top)
                    {
                        if (extrendLinePoints[i - 1].FirstPoint.X == rect.Left)
                        {
                            streamGeometryContext.LineTo(rect.TopLeft, true, false);
                            streamGeometryContext.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                        }
                        else if (extrendLinePoints[i - 1].FirstPoint.Y == rect.Bottom)
                        {
                            streamGeometryContext.LineTo(rect.TopLeft, true, false);
                            streamGeometryContext.LineTo(rect.BottomLeft, true, false);
                        }
                        streamGeometryContext.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                    }
                    else if (extrendLinePoints[i].FirstPoint.Y == rect.Bottom)
                    {
                        if (extrendLinePoints[i - 1].FirstPoint.Y == rect.Bottom)
                        {
                            streamGeometryContext.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                        }
                        else
                        {
                            if (extrendLinePoints[i - 1].FirstPoint.X == rect.Left)
                            {
                                streamGeometryContext.LineTo(rect.BottomLeft, true, false);
                            }
                            else
                            {
                                streamGeometryContext.LineTo(rect.BottomLeft, true, false);
                                streamGeometryContext.LineTo(rect.TopLeft, true, false);
                            }
                            streamGeometryContext.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                        }
                    }
                    else
                    {
                        if (extrendLinePoints[i - 1].FirstPoint.Y == rect.Bottom)
                        {
                            streamGeometryContext.LineTo(rect.BottomLeft, true, false);
                        }
                        if (extrendLinePoints[i - 1].FirstPoint.Y == rect.Top)
                        {
                            streamGeometryContext.LineTo(rect.TopLeft, true, false);
                        }
                        streamGeometryContext.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                    }
                    streamGeometryContext.Close();
                }
                string curBrushKey;
                double curOpacity;
                // The band takes the upper config's brush when useIndexBrush is set and that
                // config's Index is not 0; otherwise it takes the lower config's brush and
                // opacity.
                if (useIndexBrush && extrendLinePoints[i].Index != 0)
                {
                    curBrushKey = extrendLinePoints[i].Brushkey;
                    curOpacity = extrendLinePoints[i].Opacity;
                }
                else
                {
                    curBrushKey = extrendLinePoints[i - 1].Brushkey;
                    curOpacity = extrendLinePoints[i - 1].Opacity;
                }
                Brush brush = Theme.SolidColorBrushes.MakeOpacityBrush(curBrushKey, curOpacity);
                drawingContext.DrawGeometry(brush, null, streamGeometry);
            }
        }
    }
}
