/*
 * Base class for chart line-drawing tools. It holds a drawing's style, its state and two parallel
 * lists of points: persisted data points in XmlPointData, anchored by XmlBasePoint, and on-screen
 * pixel points in KeyPoints. XmlPointToKeyPoint rebuilds KeyPoints from the stored data for candle
 * or trend charts, then lets the subclass decide CanDraw through ReSetKeyPoints.
 * KeyPointToXmlPoint and KeyPointToXmlPointCrossPeriod write edited screen points back into stored
 * data. Hit testing, handle drawing, move limits, plot-area checks, text layout and multi-level
 * band filling all read the chart through ChartFunction, which most methods use without a null
 * check, so it must be set before they run.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// Subclasses supply the tool kind (ID), handle count and positions, the body containment test,
    /// dragging and cursors. The base class calls GetHandle and Contains from MakeHitTest and
    /// DrawTracker. It calls ReSetKeyPoints after every successful data-to-screen conversion.
    /// </summary>
    public abstract class GraphicsBase
    {
        #region 画线所需参数

        /// <summary>
        /// 画线的外部保存属性
        /// </summary>
        public long CloudID { get; set; } = -1;
        /// <summary>
        /// Stored form of the drawing's points: date, price, candle offset and open price. The save
        /// methods rebuild it from KeyPoints, and XmlPointToKeyPoint reads it back. The ExtendLine
        /// getter also compares the offsets of its first two entries when there are exactly two.
        /// </summary>
        public List<KeyPointData> XmlPointData = new List<KeyPointData>();

        /// <summary>
        /// 云端画线内部属性
        /// </summary>
        public string SourcePeriodID { get; set; } = string.Empty;

        /// <summary>
        /// Pixel positions of the drawing's points on the current chart. XmlPointToKeyPoint clears
        /// and refills it on every call. The save methods map all entries when given -1, or only
        /// the entry at the given index.
        /// </summary>
        public List<System.Windows.Point> KeyPoints = new List<System.Windows.Point>();
        /// <summary>
        /// -1 means no handle is selected. Clearing IsSelected resets it to -1, and DrawTracker
        /// adds an inner dot to the handle whose 1-based number matches.
        /// </summary>
        private int _selectedHandleNumber = -1;

        /// <summary>
        /// 画线的锚点的信息
        /// </summary>
        public AnchorPointModel AnchorPoint { get; set; } = new AnchorPointModel();
        /// <summary>
        /// 线条的宽度
        /// </summary>
        public double LineThickness { get; set; } = DrawlineConfigSetting.DefaultLineThickness;
        /// <summary>
        /// 构成线条的颜色所对应的字符串
        /// </summary>
        private string _lineBrushKey = DrawlineConfigSetting.DefaultLineBrushKey;
        /// <summary>
        /// 线条的透明度
        /// </summary>
        public double LineOpacity { get; set; } = DrawlineConfigSetting.DefaultLineOpacity;

        /// <summary>
        /// 是否显示背景色，目前只用于画线工具里的矩形和平行四边形，neo画线上半部分
        /// </summary>
        public bool BackgroundVisible { get; set; } = DrawlineConfigSetting.DefaultBackgroundVisible;
        /// <summary>
        /// 背景色对应的字符串，目前只用于画线工具里的矩形和平行四边形，neo画线上半部分
        /// </summary>
        public string BackgroundBrushKey { get; set; } = DrawlineConfigSetting.DefaultBackgroundBrushKey;
        /// <summary>
        /// 背景色的透明度，目前只用于画线工具里的矩形和平行四边形，neo画线上半部分
        /// </summary>
        public double BackgroundOpacity { get; set; } = DrawlineConfigSetting.DefaultBackgroundOpacity;

        /// <summary>
        /// 实线，虚线，点划线
        /// </summary>
        public int DashLineType { get; set; } = DrawlineConfigSetting.DefaultDashLineType;

        public string PeriodID { get; set; }

        /// <summary>
        /// 是否是跨周期的线
        /// </summary>
        public bool IsCrossPeriodLine { get; set; } = false;
        public bool DoWithoutCixi { get; set; } = false;


        /// <summary>
        /// 图表功能相关的参数，目前有APP目前应用的缩放等参数取得或者转化，
        /// 0.0.0.1目前APP需求中才有
        /// </summary>
        public DrawLineChartFunction ChartFunction { get; set; }
        /// <summary>
        /// Reference point for candle offsets. On candle charts KeyPointToXmlPoint sets it to the
        /// second-to-last date, or to the only date when there is one. On trend charts it is the
        /// last cached sample. Its price is -1 in both cases, and on reload the points' offsets are
        /// measured from its screen X.
        /// </summary>
        public KeyPointData XmlBasePoint { get; set; }

        public string FuquanState { get; set; } = string.Empty;

        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Screen X of the reference found during a candle reload. NaN means none was found yet; in
        /// that case points whose date cannot be placed on screen are skipped instead of being
        /// placed by offset.
        /// </summary>
        private double _basePointX;

        #endregion

        #region 画线状态

        /// <summary>
        /// 画线是否可以画（画线需要的条件是否满足）
        /// </summary>
        public bool CanDraw { get; set; } = true;
        /// <summary>
        /// 设置是否画线是否可见
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// 画线的访问状态，他可以设置已经显示状态（隐藏状态的画线不能设置）
        /// </summary>
        public bool IsSelected
        {
            get { return selected; }
            set
            {
                // Clearing a selection that is already clear does nothing, so SelectedHandleNumber
                // keeps its current value.
                if (!selected && !value)
                {
                    return;
                }

                // Deselecting drops the selected handle, so no handle stays marked when the
                // drawing is selected again.
                if (!value)
                {
                    SelectedHandleNumber = -1;
                }

                selected = value;
            }
        }

        public bool Modified { get; set; }

        public int SelectedHandleNumber
        {
            get { return _selectedHandleNumber; }
            set { _selectedHandleNumber = value; }
        }

        /// <summary>
        /// 是否使用颜色（区分左侧是否选择此画线）
        /// </summary>
        public bool UsingObjectColor { get; protected set; }

        /// <summary>
        /// 画线的颜色
        /// </summary>
        public Color ObjectColor
        {
            get { return graphicsObjectColor; }
            set
            {
                // Assigning an explicit color switches the drawing to UsingObjectColor. Assigning
                // LineBrushKey or TextFontBrushKey switches it back off.
                UsingObjectColor = true;
                graphicsObjectColor = value;
            }
        }

        /// <summary>
        /// 画线线条的颜色
        /// </summary>
        public string LineBrushKey
        {
            get { return _lineBrushKey; }
            set
            {
                // Null or empty keys are ignored, leaving both the previous brush key and
                // UsingObjectColor unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    _lineBrushKey = value;
                    UsingObjectColor = false;
                }
            }
        }
        /// <summary>
        /// 画线的碰撞检测宽度
        /// </summary>
        protected double LineHitTestWidth
        {
            get
            {
                // The hit-test band grows with the stroke. For example, a 2-pixel line gives 10 +
                // 2 = 12 pixels.
                return HITTESTWIDTH + this.LineThickness;
            }
        }

        /// <summary>
        /// 是否已经锁定
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// 是否可见（注：针对画线的删除或者隐藏）
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Only a real change clears the selection. It writes the selected field directly
                // instead of going through IsSelected, so SelectedHandleNumber is left untouched.
                if (_isVisible == value)
                {
                    return;
                }
                _isVisible = value;
                selected = false;
            }
        }

        /// <summary>
        /// Null means not set; DrawTextMark treats null the same as false.
        /// </summary>
        public bool? IsShowTextMark { get; set; }
        #endregion

        #region 线条形状

        /// <summary>
        /// 画线的延伸线条
        /// the left is 8,right is 4,both left and right is 12;this is used by neo version
        /// 延伸线条：
        /// 向下：1
        /// 向上：2
        /// 向下向上：3
        /// 8是向左，4是向右
        /// 8|4是左右都延伸
        /// </summary>
        private int _extendLine;
        /// <summary>
        /// Besides the codes in the summary, 16 sets IsExtendLine and 32 means no extension. The
        /// codes 64, 128 and 256 set IsExtendEnd, IsExtendStart or both.
        /// </summary>
        public int ExtendLine
        {
            get
            {
                // The getter rebuilds the code from the flags on every read and overwrites the
                // stored value. Because of this, 64, 128 and 256 are never returned: start and end
                // flags become 4, 8 or 12 for two-point tools of the four special kinds, and
                // become 32 otherwise.
                _extendLine = GetExtendLineValue();
                return _extendLine;
            }
            set
            {
                // Every flag is cleared before SetExtendLineValue sets the flags for the new code.
                // A code it does not handle, such as 5, therefore leaves the line with no
                // extension at all.
                this._extendLine = value;
                IsExtendDownLine = false;
                IsExtendUpLine = false;
                IsExtendRightLine = false;
                IsExtendLeftLine = false;
                IsExtendLine = false;
                IsExtendStart = false;
                IsExtendEnd = false;
                SetExtendLineValue(value);
            }
        }
        /// <summary>
        /// 上下
        /// </summary>
        public bool IsExtendLine { get; set; } = false;
        /// <summary>
        /// 左
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;
        /// <summary>
        /// 右
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;
        /// <summary>
        /// 上
        /// </summary>
        public bool IsExtendUpLine { get; set; } = false;
        /// <summary>
        /// 下
        /// </summary>
        public bool IsExtendDownLine { get; set; } = false;
        /// <summary>
        /// 起点
        /// </summary>
        public bool IsExtendStart { get; set; } = false;
        /// <summary>
        /// 终点
        /// </summary>
        public bool IsExtendEnd { get; set; } = false;

        /// <summary>
        /// 画线箭头的位置参数
        /// </summary>
        private int _arrowType;
        public int ArrowType
        {
            get
            {
                // The getter is derived from the flags, as with ExtendLine. Tools outside the
                // golden-section, band-ruler, parallel-line and speed-line kinds always read 0,
                // whatever their flags. Those four kinds read 4 when no arrow is set.
                _arrowType = GetArrowTypeValue();
                return _arrowType;
            }
            set
            {
                this._arrowType = value;
                // 1 puts an arrow at the start, 2 at the end and 3 at both ends. Any other value,
                // including 0 and 4, removes both arrows.
                if (value == 1)
                {
                    IsArrowStart = true;
                    IsArrowEnd = false;
                }
                else if (value == 2)
                {
                    IsArrowEnd = true;
                    IsArrowStart = false;
                }
                else if (value == 3)
                {
                    IsArrowEnd = true;
                    IsArrowStart = true;
                }
                else
                {
                    IsArrowEnd = false;
                    IsArrowStart = false;
                }
            }
        }
        /// <summary>
        /// 箭头在起点处
        /// </summary>
        public bool IsArrowStart { get; set; } = false;
        /// <summary>
        /// 箭头在终点处
        /// </summary>
        public bool IsArrowEnd { get; set; } = false;
        #endregion

        #region  其他设置

        /// <summary>
        /// 是否正在画
        /// </summary>
        public bool SettingKeyPoints { get; set; }
        /// <summary>
        /// 是否共享
        /// </summary>
        public bool Shareable { get; set; }
        /// <summary>
        /// 设置多倍率的具体值
        /// </summary>
        public List<LinePropertyConfig> LineConfigs = new List<LinePropertyConfig>();

        /// <summary>
        /// 是否同步到云端
        /// </summary>
        public bool IsSyncCloudEnabled
        {
            get
            {
                // Text and stylized-text tools are never synced. Every other tool follows the
                // SetDrawLinesIndependentSwitch special config, read with true as the second
                // argument.
                if (ID == (int)Weldalio.DataVisualization.Drawline.Config.ToolbarType.TextString||ID == (int)Weldalio.DataVisualization.Drawline.Config.ToolbarType.StylizedTextString)
                {
                    return false;
                }
                if (!Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.SetDrawLinesIndependentSwitch, true))
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region abstract

        /// <summary>
        /// 画线的ID（代表画线的类型）
        /// </summary>
        public abstract int ID { get; }
        /// <summary>
        /// 画线的显示名称
        /// </summary>
        public abstract string Name { get; }
        /// <summary>
        /// 画线锚点的个数
        /// </summary>
        public abstract int HandleCount { get; }
        /// <summary>
        /// 检查画线是否包括指定坐标
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public abstract bool Contains(System.Windows.Point point);
        /// <summary>
        /// 获取画线锚点的坐标值
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public abstract AnchorPointModel GetHandle(int handleNumber);
        /// <summary>
        /// 此方法用于拖动画线到一个新的坐标点
        /// 例如横线，可向上或下移动
        /// 又例如十字线，可左右移动
        /// </summary>
        /// <param name="deltaX">鼠标移动坐标点</param>
        /// <param name="deltaY"></param>
        public abstract void DragWholeDrawline(double deltaX, double deltaY);

        /// <summary>
        /// 移动选中的画线到指定坐标点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public abstract void MoveHandleTo(System.Windows.Point point, int handleNumber);
        /// <summary>
        /// 画线中不同的位置，会有不同的鼠标样式，此方为用此功能
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public abstract System.Windows.Input.Cursor GetHandleCursor(int handleNumber);
        /// <summary>
        /// 确定画线使用不同的画线方法
        /// </summary>
        /// <returns></returns>
        public abstract bool ReSetKeyPoints();

        public abstract void ReloadKeyPointsList();


        #endregion

        #region public function

        /// <summary>
        /// Returns -1 for a miss, a handle number from 1 to HandleCount when the point lies in that
        /// handle's square, or 0 when it is on the drawing's body. Handles are tested first and
        /// only while the drawing is selected, so a selected drawing's handle wins over its line.
        /// Hidden or undrawable drawings, and points outside the plot area, always miss.
        /// </summary>
        public virtual int MakeHitTest(Point point)
        {
            if (!this.IsVisible || !this.CanDraw)
                return -1;
            if (!this.InPlotArea(point))
                return -1;
            if (this.IsSelected)
            {
                for (int handleNumber = 1; handleNumber <= this.HandleCount; handleNumber++)
                {
                    // Each handle's square comes from GetHandleRectangle, so thicker lines get
                    // larger grab areas.
                    AnchorPointModel anchorPoint = this.GetHandle(handleNumber);
                    if (this.GetHandleRectangle(anchorPoint.Point).Contains(point))
                    {
                        return handleNumber;
                    }
                }
            }
            if (this.Contains(point))
                return 0;
            return -1;
        }
        private int GetExtendLineValue()
        {
            int extendValue;
            // Up/down flags take priority over left/right, and left/right take priority over
            // IsExtendLine. With no flag set the result is 32.
            if (this.IsExtendUpLine && this.IsExtendDownLine)
            {
                extendValue = 3;
            }
            else if (this.IsExtendDownLine)
            {
                extendValue = 1;
            }
            else if (this.IsExtendUpLine)
            {
                extendValue = 2;
            }
            else if (this.IsExtendLeftLine && this.IsExtendRightLine)
            {
                extendValue = 12;
            }
            else if (this.IsExtendRightLine)
            {
                extendValue = 4;
            }
            else if (this.IsExtendLeftLine)
            {
                extendValue = 8;
            }
            else if (this.IsExtendLine)
            {
                extendValue = 16;
            }
            else
            {
                extendValue = 32;
            }
            // Golden-section, band-ruler, parallel and speed lines keep their extension as
            // start/end flags. For a two-point drawing these flags are translated into a
            // left/right code from the stored offsets, overriding the value chosen above.
            if (ID == (int)ToolbarType.GoldenSection || ID == (int)ToolbarType.BandRuler || ID == (int)ToolbarType.ParallelLine || ID == (int)ToolbarType.SpeedLine)
            {
                if (XmlPointData.Count == 2)
                {
                    if (this.IsExtendStart && this.IsExtendEnd)
                    {
                        extendValue = 12;
                    }
                    else if (this.IsExtendStart)
                    {
                        // The point with the smaller Distance is the left one. With offsets 0 and
                        // 5 and IsExtendStart set, the result is 8 (left); with offsets 5 and 0 it
                        // is 4 (right). Equal offsets fall back to 8 for the start and 4 for the
                        // end.
                        if (this.XmlPointData[0].Distance < this.XmlPointData[1].Distance)
                        {
                            extendValue = 8;
                        }
                        else if (this.XmlPointData[0].Distance > this.XmlPointData[1].Distance)
                        {
                            extendValue = 4;
                        }
                        else
                        {
                            extendValue = 8;
                        }
                    }
                    else if (this.IsExtendEnd)
                    {
                        if (this.XmlPointData[0].Distance < this.XmlPointData[1].Distance)
                        {
                            extendValue = 4;
                        }
                        else if (this.XmlPointData[0].Distance > this.XmlPointData[1].Distance)
                        {
                            extendValue = 8;
                        }
                        else
                        {
                            extendValue = 4;
                        }
                    }
                    else
                    {
                        // With neither end flag set the result is no extension, even if up/down or
                        // left/right flags were set.
                        extendValue = 32;
                    }
                }
            }
            return extendValue;
        }
        private void SetExtendLineValue(int value)
        {
            // Only sets flags, so callers must clear them first, as the ExtendLine setter does.
            // The value 32, and any value not listed, matches no case and sets nothing.
            switch (value)
            {
                case 1:
                    IsExtendDownLine = true;
                    break;
                case 2:
                    IsExtendUpLine = true;
                    break;
                case 3:
                    IsExtendUpLine = true;
                    IsExtendDownLine = true;
                    break;
                case 4:
                    IsExtendRightLine = true;
                    break;
                case 8:
                    IsExtendLeftLine = true;
                    break;
                case 12:
                    IsExtendLeftLine = true;
                    IsExtendRightLine = true;
                    break;
                case 16:
                    IsExtendLine = true;
                    break;
                // 32表示无延伸线
                case 64:
                    IsExtendEnd = true;
                    break;
                case 128:
                    IsExtendStart = true;
                    break;
                case 256:
                    IsExtendStart = true;
                    IsExtendEnd = true;
                    break;
            }
        }
        private int GetArrowTypeValue()
        {
            int arrowType = 0;
            if (ID == (int)ToolbarType.GoldenSection || ID == (int)ToolbarType.BandRuler || ID == (int)ToolbarType.ParallelLine || ID == (int)ToolbarType.SpeedLine)
            {
                if (IsArrowStart && IsArrowEnd)
                {
                    arrowType = 3;
                }
                else if (IsArrowEnd)
                {
                    arrowType = 2;
                }
                else if (IsArrowStart)
                {
                    arrowType = 1;
                }
                else if (!IsArrowStart && !IsArrowEnd)
                {
                    // Reached only when neither flag is set, so these four kinds report 4, not 0,
                    // for a line without arrows.
                    arrowType = 4;
                }
            }
            return arrowType;
        }

        private KeyPointData GetKeyPointData(Point pt, double baseX, double kLineSpace, List<DateTime> allDateTimes)
        {
            // Converts a screen point into stored data relative to baseX, the X of the date at
            // index Count − 2 (see KeyPointToXmlPoint). The offset is rounded to whole candles.
            // For example, baseX 500, spacing 8 and pt.X 476 give -3, so with 100 dates the date
            // is read from index 95.
            int diffKLineNum = (int)Math.Round((pt.X - baseX) / kLineSpace, 0);
            double aYValue = this.ChartFunction.GetYValueByMouseY(pt.Y);

            // A date of one tick (year 1) is kept when the index falls outside the list, for
            // example two or more candles to the right of the base. On reload, that year-1 date
            // makes CandleXmlPointToKeyPoint place the point by its offset instead of by its date.
            DateTime aDatetime = new DateTime(1);
            //触发了数组的越界，dateTimes.Count + diffKLineNum - 2小于0（可能发生）；加上个条件处理一下
            if (allDateTimes.Count > allDateTimes.Count + diffKLineNum - 2 && allDateTimes.Count + diffKLineNum - 2 >= 0)
            {
                aDatetime = allDateTimes[allDateTimes.Count + diffKLineNum - 2];
            }

            // The open price at that date is saved with the point, so a later reload can rescale
            // the price when the current price adjustment differs (see GetFuQuanScale).
            double ptOpenPrice = this.ChartFunction.getYOpenPriceFromPoint(aDatetime);
            var kpd = new KeyPointData(diffKLineNum, aDatetime, aYValue, ptOpenPrice);
            return kpd;
        }

        /// <summary>
        /// 寻找锚点，也就是跨周期的日期和Price值
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="leftMinPtMouseX"></param>
        /// <param name="rightMaxPtMouseX"></param>
        /// <param name="kLineSpace"></param>
        /// <param name="firstTime"></param>
        /// <param name="firstPtX"></param>
        /// <param name="allDateTimes"></param>
        /// <returns></returns>
        private KeyPointData GetCrossPeriodKeyPointData(Point pt, double leftMinPtMouseX, double rightMaxPtMouseX, double kLineSpace,
            DateTime firstTime, double firstPtX, List<DateTime> allDateTimes)
        {

            // Cross-period points store an offset of 0 and carry their own date. The price always
            // comes from the pointer's Y.
            double price = this.ChartFunction.GetYValueByMouseY(pt.Y);

            DateTime dt = this.ChartFunction.GetDatetimeByMouseX(pt.X);
            // A year-1 date means the chart found no date under the pointer. A pointer more than
            // one candle spacing beyond the leftmost or rightmost axis X is handled the same way.
            // In both cases the date is counted in whole candles from the first on-screen candle
            // instead.
            if (dt.Year == 1
                || pt.X - rightMaxPtMouseX > kLineSpace
                || leftMinPtMouseX - pt.X > kLineSpace)
            {
                int baseIndex = allDateTimes.BinarySearch(firstTime);
                // The offset is truncated toward zero. For example, firstPtX 200, pt.X 150 and
                // spacing 10 give 5, so the date is five entries before firstTime. A pointer to
                // the right of firstPtX gives a negative offset and a later date.
                int diffKLineNum = (int)((firstPtX - pt.X) / kLineSpace);
                // An index outside the date list returns null. The save method then clears all
                // stored points for the drawing.
                if (baseIndex - diffKLineNum < 0 || baseIndex - diffKLineNum > allDateTimes.Count - 1)
                {
                    return null;
                }
                dt = allDateTimes[baseIndex - diffKLineNum];
            }

            var ptOpenPrice = this.ChartFunction.getYOpenPriceFromPoint(dt);
            var kpd = new KeyPointData(0, dt, price, ptOpenPrice);
            return kpd;
        }
        #endregion

        #region protect function

        /// <summary>
        /// 允许画线十个像素宽度（线条宽度越大，碰撞检测越宽，方便选中画线）
        /// </summary>
        protected const double HITTESTWIDTH = 10.0;
        /// <summary>
        /// 锚点的大小
        /// </summary>
        protected const double HANDLESIZE = 6.0;

        /// <summary>
        /// 画线像素对齐
        /// 毫无疑问，这样会导致有几个像素的视觉偏差
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        protected static double PixelAligned(double number)
        {
            double pixelAlignedNumber = Math.Round(number);
            // For example, 3.2 rounds to 3 and becomes 3.5, 3.7 rounds to 4 and becomes 3.5, and
            // 3.0 becomes 3.5. Every result ends in .5, so one-pixel strokes fall on pixel
            // centres.
            pixelAlignedNumber = pixelAlignedNumber > number ? pixelAlignedNumber - 0.5 : pixelAlignedNumber + 0.5;
            return pixelAlignedNumber;
        }
        protected static Rect PixelAligned(Rect rect)
        {
            // Only the origin is aligned and the size is kept, so the far edges land on .5 only
            // when width and height are whole numbers.
            return new Rect(PixelAligned(rect.X), PixelAligned(rect.Y), rect.Width, rect.Height);
        }

        /// <summary>
        /// 画线锚点的矩形区域
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        protected Rect GetHandleRectangle(Point point)
        {
            // Handle squares grow with the stroke: thickness 1 gives 6 + 2 = 8 pixels, centred on
            // the handle point. MakeHitTest and DrawTracker share this rectangle, so what is drawn
            // matches what can be grabbed.
            double realLineSize = HANDLESIZE + 2 * this.LineThickness;
            return new Rect(point.X - realLineSize / 2, point.Y - realLineSize / 2, realLineSize, realLineSize);
        }
        #endregion

        #region private function

        /// <summary>
        /// Backing field of IsSelected. The IsVisible setter also clears it directly.
        /// </summary>
        private bool selected = false;
        private Color graphicsObjectColor;

        /// <summary>
        /// 画线的画法,所有画法都包含这个方法
        /// </summary>
        /// <param name="drawingContext"></param>
        public virtual void Draw(DrawingContext drawingContext)
        {
            // The base drawing adds only the selection handles. Overrides that call this method
            // after drawing their shape get the handles drawn on top.
            if (this.IsSelected)
            {
                this.DrawTracker(drawingContext);
            }
        }

        public void DrawTwoPointLine(DrawingContext drawingContext, Pen pen, Point start, Point end)
        {
            // The stroke runs between the two points that ChartHelpers.FixStraightLinePoints
            // returns for this thickness, not between the raw ends.
            Point[] linePoints = ChartHelpers.FixStraightLinePoints(start, end, this.LineThickness);
            drawingContext.DrawLine(pen, linePoints[0], linePoints[1]);
        }

        public void GetHorizontalExtendPoint(Point lineStart, Point lineEnd, Rect plotArea, out double leftX, out double rightX)
        {
            // Orders the ends so leftX ≤ rightX, then widens them to the plot edges as the flags
            // require. For example, with a plot from 0 to 800, a line from 500 to 300 with left
            // extension gives 0 and 500; with both flags it gives 0 and 800.
            leftX = lineStart.X;
            rightX = lineEnd.X;

            if (lineEnd.X < lineStart.X)
            {
                rightX = lineStart.X;
                leftX = lineEnd.X;
            }
            if (this.IsExtendLeftLine)
            {
                leftX = plotArea.Left;
                // When extending left, the other end is also clamped to the plot's right edge, and
                // the same applies in reverse for a right extension.
                rightX = rightX > plotArea.Right ? plotArea.Right : rightX;
            }
            if (this.IsExtendRightLine)
            {
                rightX = plotArea.Right;
                leftX = leftX < plotArea.Left ? plotArea.Left : leftX;
            }
        }

        /// <summary>
        /// 判断画线显示区域
        /// </summary>
        public bool InPlotArea(Point point)
        {
            //显示区域矩形的获取
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            // Points exactly on an edge count as inside.
            if (point.X < plotArea.Left || point.X > plotArea.Right || point.Y < plotArea.Top || point.Y > plotArea.Bottom)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 重要方法，判断画线是否可以移动（注：移动的本质是对画线坐标进行改变）
        /// </summary>
        /// <param name="allPoints"></param>
        /// <param name="deltaX"></param>
        /// <param name="canMoveToFuture"></param>
        /// <returns></returns>
        public bool CanMove(List<double> allPoints, double deltaX, bool canMoveToFuture = true)
        {
            //显示区域矩形的获取
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            //判断是否K线工具
            if (this.ChartFunction.IsCandle())
            {
                // Candle charts skip the plot-area test. A line that is not cross-period and may
                // move into the future can always move. Otherwise every point, shifted by deltaX,
                // must stay between the first and last candle of all data (CandlePointCanMove).
                return !IsCrossPeriodLine && canMoveToFuture != false || CandlePointCanMove(allPoints, deltaX);
            }

            double minX = (double)allPoints.Min();
            double maxX = (double)allPoints.Max();
            // On trend charts the shifted extremes must stay within the plot. For example, points
            // at 100 and 300 with delta -120 and plot left 0 give 100 − 120 < 0, so the move is
            // refused.
            if ((minX + deltaX) < plotArea.Left || (maxX + deltaX) > plotArea.Right)
            {
                return false;
            }
            // Cross-period lines, and lines barred from the future, are also capped at the last
            // trend sample's X plus the auction width. This is the same limit FixMousePoint
            // applies while drawing.
            if (this.IsCrossPeriodLine || canMoveToFuture == false)
            {
                //画线放入到显示区域中
                //画线的锚点不能在走势图最后一根K线中时间的右边
                int lastIndex = this.ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData().data.Count - 1;
                double lastXAxis = this.ChartFunction.DataProvider.trendDataCollection.GetMouseXByIndex(lastIndex) + this.ChartFunction.DataProvider.trendDataCollection.AuctionWidth;
                if (maxX + deltaX > lastXAxis)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 判断是否K线画线
        /// </summary>
        /// <param name="allPoints"></param>
        /// <param name="deltaX"></param>
        /// <returns></returns>
        private bool CandlePointCanMove(List<double> allPoints, double deltaX)
        {
            //获取相隔距离
            var allKLineSpace = this.ChartFunction.GetStickInterval() + this.ChartFunction.GetStickWidth();
            var allDateTimes = this.ChartFunction.GetAllCandleDateTimes(out var firstScreenPointMouseX
                , out var firstScreenPointDate,
                out var firstScreenPointInAllDataIndex);

            // The X of the first and last candles in all data is extrapolated from the first
            // on-screen candle. For example, first on-screen X 100 at data index 40, spacing 5 and
            // 200 dates put the first candle at 100 − 40 × 5 = −100 and the last at 100 + 159 × 5
            // = 895.
            var firstKLineX = firstScreenPointMouseX - firstScreenPointInAllDataIndex * allKLineSpace;
            var lastKLineX = firstScreenPointMouseX + (allDateTimes.Count - 1 - firstScreenPointInAllDataIndex) * allKLineSpace;
            var minX = (double)allPoints.Min();
            var maxX = (double)allPoints.Max();
            if (minX + deltaX < firstKLineX || maxX + deltaX > lastKLineX)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Xml key point 转化为画线工具类keypoint数据
        /// </summary>
        /// <param name="allDateTimes"></param>
        /// <param name="firstScreenPointMouseX">鼠标X轴</param>
        /// <param name="firstScreenPointDate">当前日期时间</param>
        /// <param name="firstScreenPointInAllDataIndex">当前日期所在下标</param>
        /// <returns></returns>
        private bool CandleXmlPointToKeyPoint(List<DateTime> allDateTimes,
            double firstScreenPointMouseX,
            DateTime firstScreenPointDate,
            int firstScreenPointInAllDataIndex)
        {
            // kLineIndex counts points placed so far. Only the first point can serve as the
            // reference when no XmlBasePoint exists.
            int kLineIndex = 0;
            // Reset to NaN on each run, so a reference X from an earlier chart layout is never
            // reused.
            _basePointX = double.NaN;
            var allKLineSpace = this.ChartFunction.GetStickInterval() + this.ChartFunction.GetStickWidth();
            // scale converts stored prices to the current price adjustment. It is computed once,
            // from the reference point or from the first data point, and then applied to every
            // point.
            double scale = 1;
            if (this.XmlBasePoint != null)
            {
                DateTime baseDateTime = this.XmlBasePoint.RealTime;

                //检查生成画线表示的第一个点（KeyPoint1）的X轴有没有超出图表区域,没有超出,则还是取原始值
                double baseX = this.ChartFunction.GetMouseXByDatetime(baseDateTime);
                // An X of zero or less means the reference date is not on screen. Its position is
                // then extrapolated from the first on-screen candle, using the date's index among
                // all dates.
                if (baseX <= 0)
                {
                    int basePointIndex = allDateTimes.BinarySearch(this.XmlBasePoint.RealTime);
                    // The binary search must return a positive index. Otherwise the whole
                    // conversion fails, and XmlPointToKeyPoint marks the drawing undrawable.
                    if (basePointIndex > 0)
                    {
                        // Both branches compute firstScreenPointMouseX + (basePointIndex −
                        // firstScreenPointInAllDataIndex) × spacing. For example, index 30, first
                        // on-screen index 40, first X 100 and spacing 5 give 50.
                        if (firstScreenPointDate > this.XmlBasePoint.RealTime)
                        {
                            baseX = firstScreenPointMouseX - ((firstScreenPointInAllDataIndex - basePointIndex)) * allKLineSpace;
                        }
                        else
                        {
                            baseX = firstScreenPointMouseX + ((basePointIndex - firstScreenPointInAllDataIndex)) * allKLineSpace;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                // GetFuQuanScale returns -1 when the open price needed for rescaling is missing.
                // In that case the drawing cannot be placed, and the method fails.
                scale = this.GetFuQuanScale(baseDateTime, this.XmlBasePoint.OpenPrice, this.XmlBasePoint.FuquanState, false);
                if (scale == -1)
                {
                    return false;
                }

                _basePointX = baseX;
            }

            foreach (KeyPointData keyPoint in this.XmlPointData)
            {
                // Without a reference point the first data point plays that role: its X becomes
                // _basePointX, and its scale applies to all later points.
                if (this.XmlBasePoint == null && kLineIndex == 0)
                {
                    //检查生成画线表示的第一个点（KeyPoint1）的X轴有没有超出图表区域,没有超出,则还是取原始值
                    var keyPointDateTime = keyPoint.RealTime;
                    var firstScreenX = this.ChartFunction.GetMouseXByDatetime(keyPointDateTime);
                    if (firstScreenX <= 0)
                    {
                        int basePointIndex = allDateTimes.BinarySearch(keyPoint.RealTime);
                        if (basePointIndex > 0)
                        {
                            if (firstScreenPointDate > keyPoint.RealTime)
                            {
                                firstScreenX = firstScreenPointMouseX - ((firstScreenPointInAllDataIndex - basePointIndex)) * allKLineSpace;
                            }
                            else
                            {
                                firstScreenX = firstScreenPointMouseX + ((basePointIndex - firstScreenPointInAllDataIndex)) * allKLineSpace;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    scale = this.GetFuQuanScale(keyPoint.RealTime, keyPoint.OpenPrice, keyPoint.FuquanState, false);
                    if (scale == -1)
                    {
                        return false;
                    }

                    _basePointX = firstScreenX;
                    // The first point's Y comes from its stored price times the scale, converted
                    // through the chart's price axis.
                    var firstScreenY = this.ChartFunction.GetMouseYbyYValue(keyPoint.Price * scale);
                    Point pt = new Point(firstScreenX, firstScreenY);
                    KeyPoints.Add(pt);
                }
                else
                {
                    var screenX = 0.0;
                    var dt = keyPoint.RealTime;
                    // A year-1 date marks a point saved beyond the last candle, so it is placed by
                    // its candle offset from the reference X. For example, reference X 400, offset
                    // 3 and spacing 8 give 424.
                    if (dt.Year == 1 && !double.IsNaN(_basePointX))
                    {
                        screenX = _basePointX + keyPoint.Distance * allKLineSpace;
                    }
                    else
                    {
                        screenX = this.ChartFunction.GetMouseXByDatetime(dt);
                        // Dates that are not on screen fall back to the offset as well, but only
                        // when a reference X exists. Otherwise the point is skipped, and the
                        // drawing loses that point.
                        if (screenX <= 0)
                        {
                            if (!double.IsNaN(_basePointX))
                            {
                                screenX = _basePointX + keyPoint.Distance * allKLineSpace;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    // Every point's price is multiplied by the same scale before being converted
                    // to Y.
                    var screenY = this.ChartFunction.GetMouseYbyYValue(keyPoint.Price * scale);
                    this.KeyPoints.Add(new Point(screenX, screenY));
                }
                kLineIndex++;
            }
            return true;
        }




        /// <summary>
        /// Cross-period counterpart of the candle conversion. Each stored date is matched to the
        /// candle that contains it on the current period, and the matched date is recorded in
        /// CurrentDisplayTime. Any failure returns false, and exceptions are reported and logged
        /// instead of being thrown.
        /// </summary>
        private bool CandleXmlPointToKeyPointCrossPeriod(List<DateTime> allDateTimes,
            double firstScreenPointMouseX,
            DateTime firstScreenPointDate,
            int firstScreenPointInAllDataIndex)
        {
            try
            {
                //获取相隔距离
                var allKLineSpace = this.ChartFunction.GetStickInterval() + this.ChartFunction.GetStickWidth();
                double scale = 1;
                foreach (KeyPointData keyPoint in this.XmlPointData)
                {
                    var dt = keyPoint.RealTime;
                    // A midnight time on a period that does not span days is ambiguous, so it is
                    // moved to the session close. The chart's open and close times must both be
                    // known for this.
                    if (dt.TimeOfDay == new TimeSpan(0) && !this.ChartFunction.GetPeriod().IsOverDay)
                    {
                        if (this.ChartFunction.OpenTime.Year == 1
                            || this.ChartFunction.CloseTime.Year == 1)
                        {
                            return false;
                        }
                        //如果是第一条数据，那么时分是需要复原到这一天的开收才跟上一根数据12点区分开的
                        if (dt == (from x in this.XmlPointData select x.RealTime).Min())
                        {
                            DateTime lastTradingDate = dt;
                            // For the earliest stored point, when the session crosses midnight
                            // (open time of day later than close), the close is taken on the last
                            // listed date before dt's date. Otherwise the close is taken on dt's
                            // own date. For example, with open 21:00 and close 15:00, a midnight
                            // date becomes 15:00 on the previous listed date.
                            if (this.ChartFunction.OpenTime.TimeOfDay > this.ChartFunction.CloseTime.TimeOfDay)
                            {
                                for (int i = 0; i < allDateTimes.Count - 1; i++)
                                {
                                    if (allDateTimes[i].Date >= dt.Date)
                                    {
                                        break;
                                    }
                                    lastTradingDate = allDateTimes[i];
                                }
                            }
                            dt = new DateTime(lastTradingDate.Date.Year, lastTradingDate.Date.Month, lastTradingDate.Date.Day, this.ChartFunction.CloseTime.Hour, this.ChartFunction.CloseTime.Minute, 0);
                        }
                        else
                        {
                            dt = new DateTime(dt.Date.Year, dt.Date.Month, dt.Date.Day, this.ChartFunction.CloseTime.Hour, this.ChartFunction.CloseTime.Minute, 0);
                        }
                    }
                    // GetCandleContainedIndex finds the candle that contains the adjusted date. A
                    // result of -1 ends the conversion for cross-period lines.
                    var idx = this.ChartFunction.GetCandleContainedIndex(allDateTimes, dt);
                    if (idx == -1 && IsCrossPeriodLine)
                    {
                        return false;
                    }

                    keyPoint.CurrentDisplayTime = allDateTimes[idx];

                    var screenX = -1.0;
                    // Both branches give firstScreenPointMouseX + (idx −
                    // firstScreenPointInAllDataIndex) × spacing, so X follows purely from the
                    // candle index.
                    if (firstScreenPointDate > keyPoint.RealTime)
                    {
                        screenX = firstScreenPointMouseX - ((firstScreenPointInAllDataIndex - idx)) * allKLineSpace;
                    }
                    else
                    {
                        screenX = firstScreenPointMouseX + ((idx - firstScreenPointInAllDataIndex)) * allKLineSpace;
                    }
                    // Only points with a positive open price recompute the scale. The others reuse
                    // the previous point's factor, which starts at 1.
                    if (keyPoint.OpenPrice > 0)
                    {
                        scale = this.GetFuQuanScale(keyPoint.RealTime, keyPoint.OpenPrice, keyPoint.FuquanState, true);
                        if (scale == -1)
                        {
                            return false;
                        }
                    }
                    double screenY = this.ChartFunction.GetMouseYbyYValue(keyPoint.Price * scale);
                    Point pt = new Point(screenX, screenY);
                    this.KeyPoints.Add(pt);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Reports the exception to APM under this class and method name, then logs it.
                // Returning false makes XmlPointToKeyPoint mark the drawing undrawable.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(GraphicsBase),
                    Business = nameof(CandleXmlPointToKeyPointCrossPeriod)
                }, ex);
                Logger.Error("跨周期xml转化为keypoint出错：" + ex.ToString(), true);
                return false;
            }
        }

        /// <summary>
        /// Xml key point 转化为画线工具类keypoint数据
        /// </summary>
        /// <returns></returns>
        private bool TrendXmlPointToKeyPoint()
        {
            // Trend charts place points by sample index, not by date arithmetic against a candle
            // spacing.
            if (this.ChartFunction == null)
            {
                return false;
            }

            // Stays 0 when there is no reference point, and is only read when one exists.
            int basePointIndex = 0;
            if (this.XmlBasePoint != null)
            {
                //检查生成画线表示的第一个点（KeyPoint1）的X轴有没有超出图表区域,没有超出,则还是取原始值
                var baseDateTime = this.XmlBasePoint.RealTime;
                basePointIndex = this.ChartFunction.GetIndexByDatetime(baseDateTime);
                // A reference date missing from the trend data fails the conversion unless the
                // line is cross-period.
                if (!this.IsCrossPeriodLine && basePointIndex < 0)
                {
                    return false;
                }
            }

            foreach (KeyPointData pointData in this.XmlPointData)
            {
                // Entries flagged IsBasePoint are references, not points to draw.
                if (pointData.IsBasePoint)
                continue;

                //检查生成画线表示的第一个点（KeyPoint1）的X轴有没有超出图表区域,没有超出,则还是取原始值
                var keyPointDateTime = pointData.RealTime;

                int tklIndex = -1;
                if (this.IsCrossPeriodLine)
                {
                    // Cross-period lines ask the chart for the sample containing the stored date,
                    // passing the full stored list along with it.
                    tklIndex =  this.ChartFunction.GetTrendIndexOfContainedDatetime(pointData, keyPointDateTime, this.XmlPointData);
                }
                else if (this.XmlBasePoint != null)
                {
                    // For example, a reference at index 200 and an offset of -15 give index 185. A
                    // future point (positive offset, year-1 date) at or beyond the number of
                    // cached samples gets -1.
                    tklIndex = basePointIndex + pointData.Distance;
                    if (pointData.Distance > 0 && keyPointDateTime.Year == 1)
                    {
                        var allTime = this.ChartFunction.DataProvider.trendDataCollection.GetAllTrendCacheData();
                        if (allTime != null && tklIndex >= allTime.Count)
                        {
                            tklIndex = -1;
                        }
                    }
                }
                else
                {
                    tklIndex = this.ChartFunction.GetIndexByDatetime(keyPointDateTime);
                }

                // Any point that cannot be placed fails the whole conversion. The partly filled
                // KeyPoints are cleared at the next XmlPointToKeyPoint call.
                if (tklIndex < 0)
                {

                    return false;
                }

                // X comes from the sample index and Y from the stored price, with no rescaling on
                // trend charts.
                double interval = this.ChartFunction.GetMouseXByIndex(tklIndex);
                var firstScreenY = this.ChartFunction.GetMouseYbyYValue(pointData.Price);
                this.KeyPoints.Add(new Point(interval, firstScreenY));
            }
            // True only when at least one point was added, so a list holding only reference
            // entries fails.
            return this.KeyPoints.Count != 0;
        }
        #endregion

        #region 前复权操作,画线存储的时候，需要知道存储的拿到的值是不是复权值
        /// <summary>
        /// 开价格格式化
        /// </summary>
        /// <param name="ptOpenPrice"></param>
        /// <returns></returns>
        private bool IsOpenPriceValid(double ptOpenPrice)
        {
            // -1, and values within ChartHelpers.CompareOffset of zero, are rejected so they are
            // never used as divisors.
            if (ptOpenPrice == -1 || Math.Abs(ptOpenPrice) < ChartHelpers.CompareOffset)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取画线是否复权
        /// </summary>
        /// <param name="realTime"></param>
        /// <param name="ptOpenPrice"></param>
        /// <param name="fuquanState"></param>
        /// <param name="isCrossPeriod"></param>
        /// <returns></returns>
        private double GetFuQuanScale(DateTime realTime, double ptOpenPrice, string fuquanState, bool isCrossPeriod)
        {
            // Horizontal lines are never rescaled.
            if (this.GetType() == typeof(GraphicsHorizonLine))
            {
                return 1;
            }
            if (this.ChartFunction != null && this.ChartFunction.CurrentSecurity != null)
            {
                // Only these markets are rescaled. Any other security, or a missing chart or
                // security, gets 1.
                if (this.ChartFunction.CurrentSecurity.Market.IsOneOfShanghaiShenzhenStockA()
                    || this.ChartFunction.CurrentSecurity.Market.IsOneOfStockB())
                {
                    double scale = 1;
                    // For same-period points the factor is current open / stored open. For
                    // example, a stored open of 10 and a current open of 5 give 0.5, so a stored
                    // price of 12 is drawn at 6. An invalid stored open leaves the factor at 1.
                    if (!isCrossPeriod)
                    {
                        double openPrice = this.ChartFunction.getYOpenPriceFromPoint(realTime);
                        if (IsOpenPriceValid(ptOpenPrice))
                        {
                            scale = openPrice / ptOpenPrice;
                        }
                    }
                    else
                    {
                        // Cross-period points carry the adjustment state they were saved with.
                        // Equal states need no rescaling, and neither does "Q" compared with an
                        // empty string, in either direction.
                        string curRightStr = this.ChartFunction.DataProvider.candleDataCollection.GetRightArgs().Status.ToProtocolString();
                        if (curRightStr == fuquanState || (curRightStr == "Q" && fuquanState == "") || (curRightStr == "" && fuquanState == "Q"))
                        {
                            return 1;
                        }
                        double openPrice = this.ChartFunction.getYOpenPriceFromPoint(realTime);
                        // A missing current open price returns -1, which callers treat as failure.
                        // The same-period branch does not make this check.
                        if (openPrice == -1)
                        {
                            return -1;
                        }
                        if (IsOpenPriceValid(ptOpenPrice))
                        {
                            scale = openPrice / ptOpenPrice;
                        }
                    }
                    return scale;
                }
            }
            return 1;
        }

        #endregion

        #region neo画线处理

        /// <summary>
        /// 绘制锚点的线条
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawTracker(DrawingContext drawingContext)
        {
            // Handles are numbered from 1 to HandleCount, the same numbering MakeHitTest returns.
            for (int i = 1; i <= this.HandleCount; i++)
            {
                var anchorPoint = this.GetHandle(i);
                // A handle reported at (-1,-1) is skipped.
                if (anchorPoint.Point.X == (double)-1 && anchorPoint.Point.Y == (double)-1)
                {
                    continue;
                }
                var arectangle = this.GetHandleRectangle(anchorPoint.Point);
                var centerPoint = new Point((arectangle.Left + arectangle.Right) / 2, (arectangle.Top + arectangle.Bottom) / 2);
                var radiusX = (arectangle.Right - arectangle.Left) / 2;
                var radiusY = (arectangle.Bottom - arectangle.Top) / 2;
                // Pen thickness is truncated to a whole number, so a 1.5 line gets a 1-pixel
                // handle outline.
                var lineThickness = (int)this.LineThickness;
                var lineKey = this.LineBrushKey;
                if (string.IsNullOrEmpty(this.LineBrushKey))
                {
                    lineKey = BrushKeys.Gray9;
                }
                // Key-point handles are drawn as circles and other handles as pixel-aligned
                // squares. Both are filled with Gray1 and outlined in the line's color.
                if (anchorPoint.IsKeyPoint) //斜线
                {
                    drawingContext.DrawEllipse(Theme.Brushes[BrushKeys.Gray1],
                        Theme.Pens.MakePen(lineKey, lineThickness), centerPoint, radiusX, radiusY);
                }
                else  //矩形
                {
                    drawingContext.DrawRectangle(Theme.Brushes[BrushKeys.Gray1],
                        Theme.Pens.MakePen(lineKey, lineThickness), PixelAligned(arectangle));
                }

                //浓缩图画中的拖动期权线的锚点选中效果
                if (!this.ChartFunction.IsDeputyChart && i == this.SelectedHandleNumber)
                {
                    // The selected handle gets a filled inner dot one third of the handle's
                    // radius, except on the deputy chart.
                    drawingContext.DrawEllipse(Theme.Brushes[lineKey],
                        Theme.Pens.MakePen(lineKey, lineThickness), centerPoint, radiusX / 3, radiusY / 3);
                }
            }
        }

        /// <summary>
        /// 在K线图表中处理XmlPoint 转化成 画线工具类
        /// </summary>
        /// <param name="allDateTimes"></param>
        /// <param name="firstScreenPointMouseX"></param>
        /// <param name="firstScreenPointDate"></param>
        /// <param name="firstScreenPointInAllDataIndex"></param>
        /// <returns></returns>
        public virtual bool XmlPointToKeyPoint(List<DateTime> allDateTimes, double firstScreenPointMouseX, DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // Entry point for showing a stored drawing. It clears KeyPoints, picks the same-period
            // candle, cross-period candle or trend conversion, and then lets the subclass's
            // ReSetKeyPoints decide CanDraw. Every failure path, including exceptions, leaves
            // CanDraw false and returns false.
            try
            {
                // An empty X axis or no stored points leaves nothing to place.
                if (this.ChartFunction.GetXAxisCount() == 0 || this.XmlPointData.Count == 0)
                {
                    this.CanDraw = false;
                    return false;
                }
                // KeyPoints is cleared here, before conversion, so a failed earlier attempt leaves
                // no stale points behind.
                this.KeyPoints.Clear();
                var result = false;
                if (this.ChartFunction.IsCandle())
                {
                    if (IsCrossPeriodLine)
                    {
                        result = this.CandleXmlPointToKeyPointCrossPeriod(allDateTimes,
                            firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
                    }
                    else
                    {
                        result = this.CandleXmlPointToKeyPoint(allDateTimes,
                            firstScreenPointMouseX, firstScreenPointDate, firstScreenPointInAllDataIndex);
                    }
                }
                else
                {
                    result = this.TrendXmlPointToKeyPoint();
                }

                // A conversion that reports success but places no points still counts as a
                // failure.
                if (!result || this.KeyPoints.Count == 0)
                {
                    this.CanDraw = false;
                    return false;
                }

                // Successful conversion is not enough: the subclass's ReSetKeyPoints has the final
                // say on whether the drawing is shown.
                this.CanDraw = this.ReSetKeyPoints();
                return this.CanDraw;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and switch the drawing off instead of reaching the caller.
                Logger.Error("xml转化为keypoint出错：" + ex.ToString(), true);
                this.CanDraw = false;
                return false;
            }
        }

        /// <summary>
        /// 获取画线的碰撞检测画刷
        /// </summary>
        /// <returns></returns>
        public Brush GetBrush()
        {
            return Theme.SolidColorBrushes.MakeOpacityBrush(this.LineBrushKey, this.LineOpacity);
        }

        /// <summary>
        /// 获取画线碰撞检测Pen
        /// </summary>
        /// <returns></returns>
        public Pen GetPen()
        {
            // The pen combines the brush key, thickness and opacity with the dash style mapped
            // from DashLineType.
            return Theme.Pens.MakePen(this.LineBrushKey, this.LineThickness, this.LineOpacity,ChartConfigManager.GetDashStyle(DashLineType));
        }

        /// <summary>
        /// 获取画线的Pen
        /// </summary>
        /// <param name="BrushKey"></param>
        /// <param name="Thickness"></param>
        /// <param name="dashStyle"></param>
        /// <param name="Opacity"></param>
        /// <returns></returns>
        public static Pen GetPen(string BrushKey, double Thickness, DashStyle dashStyle, double Opacity = 1)
        {
            return Theme.Pens.MakePen(BrushKey, Thickness, Opacity, dashStyle);
        }

        /// <summary>
        /// 处理K点的坐标值
        /// </summary>
        /// <param name="point"></param>
        /// <param name="canMoveToFuture"></param>
        /// <returns></returns>
        public Point FixMousePoint(Point point,bool canMoveToFuture=true)
        {
            // X is snapped through ChartFunction.FixPointX, and the input Y is kept.
            Point fixPoint = point;
            fixPoint.X = this.ChartFunction.FixPointX(point.X);
            if (this.ChartFunction.IsCandle())
            {
                // In the Cixi state on the main chart, the whole point is replaced by the result
                // of GetCixiPoint.
                if (DrawlineManager.GetInstance().IsCixiState && !ChartFunction.IsDeputyChart)
                {
                    fixPoint = this.ChartFunction.GetCixiPoint(point);
                }

                // Points that may not reach the future are pulled back to the last X-axis
                // position. For example, with the last candle at 780, a pointer at 820 becomes
                // 780.
                if (this.IsCrossPeriodLine || canMoveToFuture == false)
                {
                    //画线放入到显示区域中
                    //画线的锚点不能在走势图最后一根K线时间的右边
                    var lastIndex = this.ChartFunction.GetXAxisCount() - 1;
                    var lastXAxis = this.ChartFunction.GetMouseXByIndex(lastIndex);
                    if (fixPoint.X > lastXAxis)
                    {
                        fixPoint.X = lastXAxis;
                    }
                }
            }
            else
            {
                // On trend charts the limit is the last cached sample's X plus the auction width,
                // the same bound CanMove uses.
                if (this.IsCrossPeriodLine || canMoveToFuture == false)
                {
                    //画线放入到显示区域中
                    //画线的锚点不能在走势图最后一根K线时间的右边
                    int lastIndex = this.ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData().data.Count - 1;
                    double lastXAxis = this.ChartFunction.DataProvider.trendDataCollection.GetMouseXByIndex(lastIndex) + this.ChartFunction.DataProvider.trendDataCollection.AuctionWidth;
                    if (fixPoint.X > lastXAxis)
                    {
                        fixPoint.X = lastXAxis;
                    }
                }
            }
            return fixPoint;
        }

        /// <summary>
        /// 图表画线的数据转化成xml（主要存储渐近线的锚点数据）
        /// </summary>
        /// <param name="keyPointIndex">-1 表示转换全部关键点，否则只转换指定下标的关键点</param>
        public void KeyPointToXmlPoint(int keyPointIndex)
        {
            // Saves screen points as candle offsets from a freshly chosen reference point.
            // Exceptions are reported and swallowed, leaving XmlPointData as far as it got.
            try
            {
                if (this.KeyPoints.Count == 0)
                {
                    return;
                }
                if (this.ChartFunction.IsCandle())
                {
                    // One candle's width in pixels, the same spacing the reload uses, so saving
                    // and loading round-trip.
                    double oneKLineSpace = this.GetSingleKLineSpace();
                    var allDateTimes = this.ChartFunction.GetAllCandleDateTimes(out var firstScreenPointMouseX, out var firstScreenPointDate, out var firstScreenPointInAllDataIndex);
                    if (allDateTimes.Count == 0)
                    {
                        return;
                    }
                    //当前显示的日期总数从下标0开始，但是需要从第二条K线时间开始走，不然的话会出现X轴在第一根K线的时候画线会把X轴处理成负值
                    int currentDateTimeIndex = allDateTimes.Count - 1;
                    // For example, 100 dates give reference index 98. With first on-screen index
                    // 40, first X 100 and spacing 8, the reference X is 100 + 58 × 8 = 564.
                    if (allDateTimes.Count > 1)
                    {
                        currentDateTimeIndex = allDateTimes.Count - 2;
                    }
                    var diffKLineNum = currentDateTimeIndex - firstScreenPointInAllDataIndex;
                    var basePointX = firstScreenPointMouseX + oneKLineSpace * diffKLineNum;
                    var basePointYOpenPrice = this.ChartFunction.getYOpenPriceFromPoint(allDateTimes[currentDateTimeIndex]);
                    // The reference stores price -1 together with the open price at its date.
                    KeyPointData pointData = new KeyPointData(0, allDateTimes[currentDateTimeIndex], -1, basePointYOpenPrice);
                    this.XmlBasePoint = pointData;
                    // -1 rewrites the whole list. Any other index updates one entry, or appends it
                    // when XmlPointData is shorter. Nothing happens when KeyPoints has no entry at
                    // that index.
                    if (keyPointIndex == -1)
                    {
                        this.XmlPointData.Clear();
                        foreach (Point pt in this.KeyPoints)
                        {
                            KeyPointData aPointData = this.GetKeyPointData(pt, basePointX, oneKLineSpace, allDateTimes);
                            this.XmlPointData.Add(aPointData);
                        }
                    }
                    else
                    {
                        if (this.KeyPoints.Count > keyPointIndex)
                        {
                            var pt = this.KeyPoints[keyPointIndex];
                            KeyPointData aPointData = this.GetKeyPointData(pt, basePointX, oneKLineSpace, allDateTimes);
                            if (this.XmlPointData.Count > keyPointIndex)
                            {
                                this.XmlPointData[keyPointIndex] = aPointData;
                            }
                            else
                            {
                                this.XmlPointData.Add(aPointData);
                            }
                        }
                    }
                }
                else
                {
                    // Trend charts use the last cached sample's time as the reference, or a
                    // default DateTime when the cache is empty. Points are stored with an open
                    // price of 0.
                    var xmlPoint = this.ChartFunction.DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                    DateTime basedDatetime = new DateTime();
                    if (xmlPoint.data.Count > 0)
                    {
                        basedDatetime = xmlPoint.data.Last().date_time;
                    }
                    KeyPointData pointData = new KeyPointData(0, basedDatetime, -1, -1);
                    this.XmlBasePoint = pointData;
                    if (keyPointIndex == -1)
                    {
                        this.XmlPointData.Clear();
                        foreach (Point pt in this.KeyPoints)
                        {
                            var aYValue = this.ChartFunction.GetYValueByMouseY(pt.Y);
                            var basedTklIndex = this.ChartFunction.GetIndexByDatetime(basedDatetime);
                            var aTklIndex = this.ChartFunction.GetIndexByMouseX(pt.X);
                            var aDatetime = this.ChartFunction.GetDateTimeByIndex(aTklIndex);
                            // The offset is the sample index under the point minus the reference's
                            // index. For example, 230 − 240 gives −10.
                            this.XmlPointData.Add(new KeyPointData(aTklIndex - basedTklIndex, aDatetime, aYValue, 0));
                        }
                    }
                    else
                    {
                        if (this.KeyPoints.Count > keyPointIndex)
                        {
                            Point pt = this.KeyPoints[keyPointIndex];
                            var aYValue = this.ChartFunction.GetYValueByMouseY(pt.Y);
                            var basedTklIndex = this.ChartFunction.GetIndexByDatetime(basedDatetime);
                            var aTklIndex = this.ChartFunction.GetIndexByMouseX(pt.X);
                            var aDatetime = this.ChartFunction.GetDateTimeByIndex(aTklIndex);
                            var kpd = new KeyPointData(aTklIndex - basedTklIndex, aDatetime, aYValue, 0);
                            if (this.XmlPointData.Count > keyPointIndex)
                            {
                                this.XmlPointData[keyPointIndex] = kpd;
                            }
                            else
                            {
                                this.XmlPointData.Add(kpd);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(GraphicsBase),
                    Business = nameof(KeyPointToXmlPoint)
                }, ex);
                Logger.Error("画线关键点转成xml保存出错，" + ex.ToString(), true);
            }
        }
        /// <summary>
        /// 跨周期画线关键点转换成XmlPointData
        /// </summary>
        /// <param name="keyPointIndex">-1 表示转换全部关键点，否则只转换指定下标的关键点</param>
        public void KeyPointToXmlPointCrossPeriod(int keyPointIndex)
        {
            // Cross-period save. Points keep their own dates with offset 0, and candle points are
            // tagged with the current adjustment state so a reload can compare it.
            try
            {
                if (this.KeyPoints.Count == 0)
                {
                    return;
                }
                if (this.ChartFunction.IsCandle())
                {
                    // The current adjustment state string, stamped on every saved candle point.
                    var fuquanState = this.ChartFunction.DataProvider.candleDataCollection.GetRightArgs().Status.ToProtocolString();
                    var allDateTimes = this.ChartFunction.GetAllCandleDateTimes(
                        out var firstScreenPointMouseX, out var firstScreenPointDate, out var firstScreenPointInAllDataIndex);

                    // firstIndex is the last X-axis index. Its X is the right bound, and index 0's
                    // X the left bound, passed to GetCrossPeriodKeyPointData.
                    int firstIndex = this.ChartFunction.GetXAxisCount() - 1;
                    double lastXAxis = this.ChartFunction.GetMouseXByIndex(firstIndex);
                    double firstXAxis = this.ChartFunction.GetMouseXByIndex(0);
                    double kLineSpace = this.GetSingleKLineSpace();
                    if (keyPointIndex == -1)
                    {
                        this.XmlPointData.Clear();
                        foreach (Point pt in this.KeyPoints)
                        {
                            KeyPointData aPointData = this.GetCrossPeriodKeyPointData(
                                pt, firstXAxis, lastXAxis, kLineSpace,
                                firstScreenPointDate, firstScreenPointMouseX, allDateTimes);
                            // If one point cannot be dated, all stored data is emptied rather than
                            // saving a partial drawing.
                            if (aPointData == null)
                            {
                                this.XmlPointData.Clear();
                                return;
                            }
                            aPointData.FuquanState = fuquanState;
                            this.XmlPointData.Add(aPointData);
                        }
                    }
                    else
                    {
                        if (this.KeyPoints.Count > keyPointIndex)
                        {
                            var pt = this.KeyPoints[keyPointIndex];
                            KeyPointData aPointData = this.GetCrossPeriodKeyPointData(
                                pt, firstXAxis, lastXAxis, kLineSpace,
                                firstScreenPointDate, firstScreenPointMouseX, allDateTimes);
                            if (aPointData == null)
                            {
                                this.XmlPointData.Clear();
                                return;
                            }
                            aPointData.FuquanState = fuquanState;
                            if (this.XmlPointData.Count > keyPointIndex)
                            {
                                this.XmlPointData[keyPointIndex] = aPointData;
                            }
                            else
                            {
                                this.XmlPointData.Add(aPointData);
                            }
                        }
                    }
                }
                else
                {
                    if (keyPointIndex == -1)
                    {
                        this.XmlPointData.Clear();
                        foreach (Point pt in this.KeyPoints)
                        {
                            // Trend points take the date under the pointer directly, with offset 0
                            // and open price 0.
                            var aYValue = this.ChartFunction.GetYValueByMouseY(pt.Y);
                            var aDatetime = this.ChartFunction.GetDatetimeByMouseX(pt.X);
                            this.XmlPointData.Add(new KeyPointData(0, aDatetime, aYValue, 0));
                        }
                    }
                    else
                    {
                        if (this.KeyPoints.Count > keyPointIndex)
                        {
                            Point pt = this.KeyPoints[keyPointIndex];
                            var aYValue = this.ChartFunction.GetYValueByMouseY(pt.Y);
                            var aDatetime = this.ChartFunction.GetDatetimeByMouseX(pt.X);

                            KeyPointData aPointData = new KeyPointData(0, aDatetime, aYValue, 0);
                            if (this.XmlPointData.Count > keyPointIndex)
                            {
                                this.XmlPointData[keyPointIndex] = aPointData;
                            }
                            else
                            {
                                this.XmlPointData.Add(aPointData);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(GraphicsBase),
                    Business = nameof(KeyPointToXmlPointCrossPeriod)
                }, ex);
                Logger.Error("跨周期中关键点像素转化成XmlPointData出错，错误：" + ex.ToString(), true);
            }
        }
        /// <summary>
        /// 获取一根K线宽度
        /// </summary>
        /// <returns></returns>
        public double GetSingleKLineSpace()
        {
            // For example, an interval of 2 and a stick width of 6 give 8 pixels per candle.
            return this.ChartFunction.GetStickInterval() + this.ChartFunction.GetStickWidth();
        }

        /// <summary>
        /// 检查半根画线是否划出图表区域
        /// </summary>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <returns></returns>
        public bool HalfGraphicsIsOutArea(Point lineStart, Point lineEnd)
        {
            //显示区域矩形的获取
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            //首先检查水平方向
            if (lineStart.X < lineEnd.X)
            {
                // Only lineStart is checked, against the edge the line heads toward. A line
                // heading right whose start is at or past the right edge is out, and so is one
                // heading up whose start is at or above the top. The same holds for the other two
                // directions.
                if (lineStart.X >= plotArea.Right)
                {
                    return true;
                }
            }
            else
            {
                if (lineStart.X <= plotArea.Left)
                {
                    return true;
                }
            }
            //再检查垂直方向
            if (lineStart.Y < lineEnd.Y)
            {
                if (lineStart.Y >= plotArea.Bottom)
                {
                    return true;
                }
            }
            else
            {
                if (lineStart.Y <= plotArea.Top)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检查固定点数的画线是否划出图表区域
        /// </summary>
        /// <param name="lineStart"></param>
        /// <param name="lineEnd"></param>
        /// <returns></returns>
        public bool FixedGraphicsIsOutArea(Point lineStart, Point lineEnd)
        {
            //显示区域矩形的获取
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            //检查水平方向
            if (lineStart.X > lineEnd.X)
            {
                // The segment is out only when it lies wholly left or wholly right of the plot.
                // For example, with a plot from 0 to 800, ends at 900 and 850 give 850 > 800, so
                // the result is true.
                if (lineEnd.X > plotArea.Right || lineStart.X < plotArea.Left)
                {
                    return true;
                }
            }
            else
            {
                if (lineEnd.X < plotArea.Left || lineStart.X > plotArea.Right)
                {
                    return true;
                }
            }
            //检查垂直方向不需要，画线本质是水平画线
            return false;
        }

        /// <summary>
        /// 检查线条是否在区域内
        /// </summary>
        /// <param name="ptLeft"></param>
        /// <param name="ptRight"></param>
        /// <param name="isVertical"></param>
        protected void VertifyShareable(Point ptLeft, Point ptRight, bool isVertical = false)
        {
            // Shareable only ever changes from false to true here. Once set, later checks are
            // skipped.
            if (this.Shareable)
            {
                return;
            }
            if (isVertical)
            {
                this.Shareable = this.IsVerticalLineCrossPlotArea(ptLeft, ptRight);
            }
            else
            {
                this.Shareable = this.IsHorizontalLineCrossPlotArea(ptLeft, ptRight);
            }
        }

        /// <summary>
        /// 矩形是否在图表区域内
        /// </summary>
        /// <param name="rect"></param>
        protected void VertifyShareable(Rect rect)
        {
            if (this.Shareable)
            {
                return;
            }

            this.Shareable = this.IsIntersectPlotArea(rect);
        }

        /// <summary>
        /// 指定水平线的两端起始点是否有任意一个在主图的可显示区域
        /// </summary>
        /// <param name="ptLeft"></param>
        /// <param name="ptRight"></param>
        public bool IsHorizontalLineCrossPlotArea(Point ptLeft, Point ptRight)
        {
            //显示区域矩形的获取
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            //首先检查水平方向
            if (ptLeft.X < ptRight.X)
            {
                // Both axes use strict overlap, so a line that only touches an edge counts as
                // outside. For example, with a plot from 0 to 800, X from -50 to 0 gives right end
                // ≤ left edge, so the result is false.
                if (ptRight.X <= plotArea.Left || ptLeft.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else
            {
                if (ptLeft.X <= plotArea.Left || ptRight.X >= plotArea.Right)
                {
                    return false;
                }
            }
            //再检查垂直方向
            if (ptLeft.Y < ptRight.Y)
            {
                if (ptRight.Y <= plotArea.Top || ptLeft.Y >= plotArea.Bottom)
                {
                    return false;
                }
            }
            else
            {
                if (ptLeft.Y <= plotArea.Top || ptRight.Y >= plotArea.Bottom)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 垂直线是否在图表区域内
        /// </summary>
        /// <param name="ptLeft"></param>
        /// <param name="ptRight"></param>
        /// <returns></returns>
        public bool IsVerticalLineCrossPlotArea(Point ptLeft, Point ptRight)
        {
            //显示区域矩形的获取
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            //检查垂直方向
            if (ptLeft.Y < ptRight.Y)
            {
                // Only Y is tested; X is ignored.
                if (ptRight.Y <= plotArea.Top || ptLeft.Y >= plotArea.Bottom)
                {
                    return false;
                }
            }
            else
            {
                if (ptLeft.Y <= plotArea.Top || ptRight.Y >= plotArea.Bottom)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// 矩形是否在图表显示区域内
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public bool IsIntersectPlotArea(Rect rect)
        {
            // Unlike the line checks above, rectangles use Rect.IntersectsWith against the plot
            // rectangle.
            return this.ChartFunction.PlotAreaData().GetPlotArea().IntersectsWith(rect);
        }


        public static void DrawKeyPointIndex(DrawingContext drawingContext, int i, Point pt, Brush brush)
        {
            // Draws "#i" with its top-left corner at pt, in the normal theme font.
            var ft = ChartHelpers.GetFormattedText(string.Format("#{0}", i), brush, Theme.Fonts[FontKeys.Normal]);
            drawingContext.DrawText(ft, pt);
        }


        /// <summary>
        /// 生成只保留价格信息的关键点
        /// </summary>
        /// <param name="pointData"></param>
        /// <returns></returns>
        public KeyPointData GetOnlyPriceKeyPointData(KeyPointData pointData)
        {
            // Keeps the price and open price but pins the date to index 0 with offset 0, so only
            // the price position carries meaning.
            return new KeyPointData()
                {
                    RealTime = this.ChartFunction.GetDateTimeByIndex(0),
                    Price = pointData.Price,
                    OpenPrice = pointData.OpenPrice,
                    Distance = 0
                };
        }

        #endregion

        #region 文本


        /// <summary>
        /// Builds FormattedText and its box from the text. With TextMaxLength -1 the text is used
        /// as is. Otherwise lines are wrapped by pixel width when TextRectPixLength is positive, or
        /// by character count, updating TextMaxLength and TextRectPixLength as it goes. The box
        /// adds 8 pixels on each side, 5 above and 6 below the text.
        /// </summary>
        [Obsolete("user the FormattedText")]
        public void CreateFormattedText(string text, Point RectangleLocation)
        {
            // A missing font family and a non-positive size are written back into the properties,
            // so the defaults persist after the call.
            if (string.IsNullOrEmpty(TextFontFamilyName))
            {
                TextFontFamilyName = Theme.Fonts.DefaultFontFamily.ToString();
            }

            if (string.IsNullOrEmpty(text))
            {
                text = "请输入文字";
            }

            if (TextFontSize <= 0)
            {
                TextFontSize = 14;
            }

            Typeface typeface = new Typeface(new FontFamily(TextFontFamilyName), FontStyles.Normal, _textFontWeight,
                FontStretches.Normal);
            Brush brush = Theme.Brushes[TextFontBrushKey];
            FormattedText = new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight, typeface, TextFontSize, brush);

            if (TextMaxLength != -1)
            {
                StringBuilder sb = new StringBuilder();

                // Lines are split on CRLF. Wrapped remainders are inserted right after the current
                // line, so later iterations wrap them again.
                List<string> strs = text.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();

                double maxLineWidth = 0;

                for (int i = 0; i < strs.Count; i++)
                {
                    string str = strs[i];
                    string strMaxLength = string.Empty;
                    if (TextRectPixLength > 0)
                    {
                        var ft = new FormattedText(str, System.Globalization.CultureInfo.InvariantCulture,
                            FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                        if (ft.Width > TextRectPixLength)
                        {
                            // Estimates how many characters fit from the average character width.
                            // For example, a width limit of 100 and a 10-character line measuring
                            // 250 give 25 per character and 4 characters. At least one character
                            // is always taken.
                            double avarageDigitWidth = ft.Width / strs[i].Length;
                            int digit = (int)(TextRectPixLength / avarageDigitWidth);
                            if (digit == 0)
                            {
                                digit = 1;
                            }
                            string partOfString = str.Substring(0, digit);

                            FormattedText ft2 = new FormattedText(partOfString, System.Globalization.CultureInfo.InvariantCulture,
                                FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                            // If the estimate fits, it is emitted as a line, and in that example
                            // the remaining 6 characters become the next line.
                            if (ft2.Width <= TextRectPixLength)
                            {
                                sb.Append(partOfString);
                                sb.Append("\r\n");
                                string remainingString = str.Substring(digit, str.Length - digit);
                                strs.Insert(i + 1, remainingString);
                            }
                            else
                            {
                                // Otherwise one character fewer is tried. With a single character,
                                // the width limit is raised to that character's width so the line
                                // can still break.
                                if (digit > 1)
                                {
                                    digit--;
                                }
                                else
                                {
                                    TextRectPixLength = ft2.Width;
                                }
                                partOfString = str.Substring(0, digit);
                                ft2 = new FormattedText(partOfString, System.Globalization.CultureInfo.InvariantCulture,
                                FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                                // Keeps dropping characters until the prefix fits. If none remain,
                                // one character is used and the limit is widened to fit it.
                                if (ft2.Width > TextRectPixLength)
                                {
                                    //更精确的换行
                                    while (ft2.Width > TextRectPixLength)
                                    {
                                        digit--;
                                        if (digit > 0)
                                        {
                                            partOfString = str.Substring(0, digit);
                                            ft2 = new FormattedText(partOfString, System.Globalization.CultureInfo.InvariantCulture,
                                              FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                                        }
                                        else
                                        {
                                            digit = 1;
                                            TextRectPixLength = ft2.Width;
                                            break;
                                        }
                                    }
                                }
                                sb.Append(partOfString);
                                sb.Append("\r\n");
                                string remainingString = str.Substring(digit, str.Length - digit);
                                strs.Insert(i + 1, remainingString);
                            }
                            // TextMaxLength grows to the longest wrapped piece, counted in
                            // characters.
                            if (digit > TextMaxLength)
                            {
                                TextMaxLength = digit;
                            }
                            continue;
                        }
                        else
                        {
                            sb.Append(str);
                            sb.Append("\r\n");
                            if (str.Length > TextMaxLength)
                            {
                                TextMaxLength = str.Length;
                            }
                        }

                    }
                    else
                    {
                        // Character-count wrapping. Lines longer than TextMaxLength are split at
                        // that length, and each full-length piece is measured to find the widest.
                        bool hasMax = false;
                        if (str.Length > TextMaxLength)
                        {
                            hasMax = true;
                            strMaxLength = str.Substring(0, TextMaxLength);
                            sb.Append(strMaxLength);
                            sb.Append("\r\n");
                            string remainingString = str.Substring(TextMaxLength, str.Length - TextMaxLength);
                            strs.Insert(i + 1, remainingString);
                        }
                        else if (str.Length == TextMaxLength)
                        {
                            hasMax = true;
                            strMaxLength = str;
                            sb.Append(str);
                            sb.Append("\r\n");
                        }
                        else
                        {
                            sb.Append(str);
                            sb.Append("\r\n");
                        }
                        if (hasMax)
                        {
                            FormattedText = new FormattedText(strMaxLength, System.Globalization.CultureInfo.InvariantCulture,
                                 FlowDirection.LeftToRight, typeface, TextFontSize, brush);
                            if (FormattedText.Width > maxLineWidth)
                            {
                                maxLineWidth = FormattedText.Width;
                            }
                        }
                    }
                }

                // The widest measured line becomes the box width. If none was measured and no
                // width was set, the width of one sample glyph times TextMaxLength is used.
                if (maxLineWidth > 0)
                {
                    TextRectPixLength = maxLineWidth;
                }
                if (TextRectPixLength < 0)
                {
                    var ft = new FormattedText("涨", System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    typeface, TextFontSize, brush);
                    TextRectPixLength = ft.Width * TextMaxLength;
                }
                // Drops the CRLF appended after the last line.
                sb.Remove(sb.Length - 2, 2);
                FormattedText = new FormattedText(sb.ToString(), System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight, typeface, TextFontSize, brush);

            }
            else
            {
                FormattedText = new FormattedText(text, System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight, typeface, TextFontSize, brush);
            }

            if (TextUnderline)
            {
                FormattedText.SetTextDecorations(TextDecorations.Underline);
            }
            TextTargetRectangle = new Rect(RectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));
            TextLocation = new Point(RectangleLocation.X + 8, RectangleLocation.Y + 5);
        }

        #endregion
        #region 文本编辑处理
        /// <summary>
        /// Placeholder text; CreateFormattedText substitutes the same text when given an empty
        /// string.
        /// </summary>
        public string BackgroundText { get; set; } = "请输入文字";

        /// <summary>
        /// 处于编辑内容的状态
        /// </summary>
        public bool IsEdittingText { get; set; }

        /// <summary>
        /// 显示的矩形区域
        /// </summary>
        public Rect TextTargetRectangle { get; set; }

        /// <summary>
        /// 最大编辑字符数
        /// </summary>
        public int TextMaxLength { get; set; } = -1;

        /// <summary>
        /// -1 means no pixel limit. CreateFormattedText then wraps by character count and fills
        /// this value in from the widest line.
        /// </summary>
        public double TextRectPixLength { get; set; } = -1;

        /// <summary>
        /// 显示的文本
        /// </summary>
        public string TextContent { get; set; }

        /// <summary>
        /// 字体类型
        /// </summary>
        public string TextFontFamilyName { get; set; }

        /// <summary>
        /// Kept in step with TextBold and used when building the typeface.
        /// </summary>
        private FontWeight _textFontWeight = FontWeights.Normal;

        /// <summary>
        /// 加粗处理
        /// </summary>
        private bool _textBold = DrawlineConfigSetting.DefaultTextBold;
        public bool TextBold
        {
            get { return _textBold; }
            set
            {
                _textBold = value;
                if (value)
                {
                    _textFontWeight = FontWeights.Bold;
                }
                else
                {
                    this._textFontWeight = FontWeights.Normal;
                }
            }
        }

        private string _textFontBrushKey = DrawlineConfigSetting.DefaultTextFontBrushKey;
        /// <summary>
        /// 字体颜色
        /// </summary>
        public string TextFontBrushKey
        {
            get { return _textFontBrushKey; }
            set
            {
                // Like LineBrushKey, setting this turns UsingObjectColor off, but here empty
                // values are accepted.
                this._textFontBrushKey = value;
                this.UsingObjectColor = false;
            }
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        public double TextFontSize { get; set; }

        /// <summary>
        /// 是否带有下划线
        /// </summary>
        public bool TextUnderline { get; set; }

        /// <summary>
        /// 文字FormattedText
        /// </summary>
        public FormattedText FormattedText;
        /// <summary>
        /// 文本绘制点
        /// </summary>
        public Point TextLocation;
        /// <summary>
        /// 是否显示文本区域边框
        /// </summary>
        public bool BorderVisible { get; set; }

        public bool IsPercentageMode { get; set; }
        #endregion

        #region 设置多倍线参数

        /// <summary>
        /// 设置参数初始值
        /// </summary>
        /// <param name="linePropertyConfigs"></param>
        /// <param name="multiScaleLine"></param>
        public void SetDefaultValue(List<LinePropertyConfig> linePropertyConfigs,MultiScaleLineBase multiScaleLine)
        {
            // Replaces all configs with the given ones, in order.
            this.LineConfigs.Clear();
            foreach (LinePropertyConfig config in linePropertyConfigs)
            {
                SetPropertyDefaultValue(config.Index, config.Scale, config.IsChecked, config.Brushkey, config.Opacity, config.Content);
            }
            // Only when exactly ten configs are passed are the multi-scale line's own configs
            // added. InitLinePropertyConfigs runs first, and only entries with an index above 10
            // are appended.
            if (multiScaleLine != null && linePropertyConfigs.Count == 10)
            {
                multiScaleLine.InitLinePropertyConfigs();
                foreach (LinePropertyConfig config in multiScaleLine.LinePropertyConfigs)//高卖低买主配置
                {
                    if (config.Index > 10)
                    {
                        SetPropertyDefaultValue(config.Index, config.Scale, config.IsChecked, config.Brushkey, config.Opacity, config.Content);
                    }
                }
            }
        }

        /// <summary>
        /// 设置初始化值
        /// </summary>
        public void SetPropertyDefaultValue(int i, double scale, bool isChecked, string brushKey, double opacity, string content)
        {
            LineConfigs.Add(new LinePropertyConfig
            {
                Index = i,
                Scale = scale,
                Brushkey = brushKey,
                IsChecked = isChecked,
                Opacity = opacity,
                Content = content
            });
        }

        /// <summary>
        /// 获取多倍率的数据
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public LinePropertyConfig GetLineConfig(int i)
        {
            // Returns the first config with that index. List.Find returns the type's default value
            // when none matches.
            return LineConfigs.Find(x => x.Index == i);
        }

        /// <summary>
        /// 画线对应的多倍线
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="i"></param>
        /// <param name="brush"></param>
        /// <param name="digit"></param>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        public void DrawTextMark(DrawingContext drawingContext, int i, Brush brush, String digit, Point firstPoint, Point secondPoint)
        {
            string strTextMark = string.Empty;

            // The label is "#i: value" while setting points with marks shown, and "#i" while
            // setting points without marks. Once placed, it is just the value when marks are
            // shown, and empty otherwise. The value is the price at firstPoint's Y, formatted with
            // digit.
            if (this.IsShowTextMark.HasValue && this.IsShowTextMark.Value && this.SettingKeyPoints)
            {
                strTextMark = this.ChartFunction.GetYValueByMouseY(firstPoint.Y).ToString(digit);
                strTextMark = String.Format("#{0}：{1}", i, strTextMark);
            }
            else if ((!this.IsShowTextMark.HasValue || !this.IsShowTextMark.Value) && this.SettingKeyPoints)
            {
                strTextMark = String.Format("#{0}", i);
            }
            else if (this.IsShowTextMark.HasValue && this.IsShowTextMark.Value && !this.SettingKeyPoints)
            {
                strTextMark = this.ChartFunction.GetYValueByMouseY(firstPoint.Y).ToString(digit);
            }

            var ft = ChartHelpers.GetFormattedText(strTextMark, brush, Theme.Fonts[FontKeys.Smaller]);

            // Text is centred on firstPoint's X. It sits 5 pixels below the point when secondPoint
            // is higher on screen and above it otherwise, so it lands on the side away from the
            // other point.
            if (secondPoint.Y < firstPoint.Y)
            {
                Point ptText = new Point(firstPoint.X - ft.Width / 2, firstPoint.Y + 5);
                drawingContext.DrawText(ft, ptText);
            }
            else
            {
                Point ptText = new Point(firstPoint.X - ft.Width / 2, firstPoint.Y - ft.Height - 5);
                drawingContext.DrawText(ft, ptText);
            }
        }

        /// <summary>
        /// 绘制多倍率的背景内容
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="extrendLinePoints"></param>
        /// <param name="useIndexBrush"></param>
        public void DrawExtrendBackground(DrawingContext drawingContext, Point start, Point end,
                              List<LinePropertyConfig> extrendLinePoints, bool useIndexBrush)
        {
            // Fills the band between each consecutive pair of level lines. Each outline passes
            // through plot corners when the two lines end on different edges, so the fill follows
            // the border.
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            for (int i = 1; i < extrendLinePoints.Count; i++)
            {
                // Levels whose scales differ by less than 0.01 have no band between them.
                if (Math.Abs(extrendLinePoints[i - 1].Scale - extrendLinePoints[i].Scale) < 0.01)
                {
                    continue;
                }

                StreamGeometry sg = new StreamGeometry();
                using (StreamGeometryContext ctx = sg.Open())
                {
                    // The outline runs along the previous line from its first to its second point,
                    // over to the current line's second point, back along the current line to its
                    // first point, and then returns to the start.
                    ctx.BeginFigure(extrendLinePoints[i - 1].FirstPoint, true, true);
                    ctx.LineTo(extrendLinePoints[i - 1].SecondPoint, true, false);
                    if (start.X == end.X)//垂直
                    {
                        if (start.Y == end.Y)//特殊情况
                        {
                            // A start equal to end gives no direction. The break stops the whole
                            // loop, so no band is filled for this pair or any later one.
                            break;
                        }
                        ctx.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                    }
                    else if (extrendLinePoints[i - 1].SecondPoint.Y <= end.Y)//向下延伸
                    {
                        // If the previous line ends on the top edge and the next also ends there,
                        // the two join directly. Otherwise the path turns at TopRight, and also at
                        // BottomRight unless the next line ends on the right edge.
                        if (extrendLinePoints[i - 1].SecondPoint.Y == plotArea.Top)
                        {
                            if (extrendLinePoints[i].SecondPoint.Y == plotArea.Top)//在同一条边上
                            {
                                ctx.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                            }
                            else
                            {
                                if (extrendLinePoints[i].SecondPoint.X == plotArea.Right)//右侧直边
                                {
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                }
                                else
                                {
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                }
                                ctx.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                            }
                        }
                        else
                        {
                            if (extrendLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                            {
                                ctx.LineTo(plotArea.BottomRight, true, false);
                            }
                            else if (extrendLinePoints[i].SecondPoint.Y == plotArea.Top)
                            {
                                ctx.LineTo(plotArea.TopRight, true, false);
                            }

                            ctx.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                        }
                    }
                    else //向上
                    {
                        // Mirror image of the downward case: the bottom edge and BottomRight take
                        // the roles of the top edge and TopRight.
                        if (extrendLinePoints[i - 1].SecondPoint.Y == plotArea.Bottom)
                        {
                            if (extrendLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                            {
                                ctx.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                            }
                            else
                            {
                                if (extrendLinePoints[i].SecondPoint.X == plotArea.Right)//右侧直边
                                {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                }
                                else
                                {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                }
                                ctx.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                            }
                        }
                        else
                        {
                            if (extrendLinePoints[i].SecondPoint.Y == plotArea.Top)
                            {
                                ctx.LineTo(plotArea.TopRight, true, false);
                            }
                            else if (extrendLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                            {
                                ctx.LineTo(plotArea.BottomRight, true, false);
                            }

                            ctx.LineTo(extrendLinePoints[i].SecondPoint, true, false);
                        }
                    }
                    ctx.LineTo(extrendLinePoints[i].FirstPoint, true, false);
                    // First ends are joined the same way on the left side, passing through TopLeft
                    // and BottomLeft as needed.
                    if (extrendLinePoints[i].FirstPoint.Y == plotArea.Top)//起始点
                    {
                        if (extrendLinePoints[i - 1].FirstPoint.X == plotArea.Left)
                        {
                            ctx.LineTo(plotArea.TopLeft, true, false);
                            ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                        }
                        else if (extrendLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                        {
                            ctx.LineTo(plotArea.TopLeft, true, false);
                            ctx.LineTo(plotArea.BottomLeft, true, false);
                        }
                        ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                    }
                    else if (extrendLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                    {
                        if (extrendLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                        {
                            ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                        }
                        else
                        {
                            if (extrendLinePoints[i - 1].FirstPoint.X == plotArea.Left)
                            {
                                ctx.LineTo(plotArea.BottomLeft, true, false);
                            }
                            else
                            {
                                ctx.LineTo(plotArea.BottomLeft, true, false);
                                ctx.LineTo(plotArea.TopLeft, true, false);
                            }
                            ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                        }
                    }
                    else
                    {
                        if (extrendLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                        {
                            ctx.LineTo(plotArea.BottomLeft, true, false);
                        }

                        if (extrendLinePoints[i - 1].FirstPoint.Y == plotArea.Top)
                        {
                            ctx.LineTo(plotArea.TopLeft, true, false);
                        }
                        ctx.LineTo(extrendLinePoints[i - 1].FirstPoint, true, false);
                    }
                    ctx.Close();
                }

                string brushKey;
                double opacity;
                // With useIndexBrush, each band takes the current level's brush and opacity unless
                // that level's Index is 0. Otherwise it takes the previous level's.
                if (useIndexBrush && extrendLinePoints[i].Index != 0)
                {
                    brushKey = extrendLinePoints[i].Brushkey;
                    opacity = extrendLinePoints[i].Opacity;
                }
                else
                {
                    brushKey = extrendLinePoints[i - 1].Brushkey;
                    opacity = extrendLinePoints[i - 1].Opacity;
                }

                var brush = Theme.SolidColorBrushes.MakeOpacityBrush(brushKey, opacity);
                // No pen is passed, so bands have no outline.
                drawingContext.DrawGeometry(brush, null, sg);
            }
        }
        #endregion
    }
}
