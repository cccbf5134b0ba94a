/*
 * Draws a measurement line made of a two-point segment plus a text label listing name/value pairs.
 * Each Draw rebuilds the label from MeasureDistanceDrawTexts, paints a semi-opaque box at
 * DrawTextPoint sized to the text, writes the text over it, then lets the base class draw the
 * segment. Dragging a handle moves the start or end point, clamps it against the right edge of the
 * time axis, rebuilds key points and asks the chart to redraw. Font style, weight, stretch and
 * colour are fixed at construction; family and size come from the theme and a constant.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsDistanceLine : GraphicsLine
    {
        /// <summary>
        /// 量度距离画线文字字体大小
        /// </summary>
        private readonly double _textFontSize = 14d;
        /// <summary>
        /// 量度距离画线文字字体名
        /// </summary>
        private string _textFontFamilyName = Weldalio.UI.Theme.Fonts.DefaultFontFamily.ToString();
        /// <summary>
        /// 量度距离画线文字字体样式
        /// </summary>
        private FontStyle _textFontStyle;
        /// <summary>
        /// 量度距离画线文字字体粗细
        /// </summary>
        private FontWeight _textFontWeight;
        /// <summary>
        /// 量度距离画文字字体伸缩
        /// </summary>
        private FontStretch _textFontStretch;
        /// <summary>
        /// 文本对象实例
        /// </summary>
        private FormattedText _formattedText;

        /// <summary>
        /// 起始点
        /// </summary>
        public Point StartPoint
        {
            get => _lineStart;
            set => _lineStart = value;
        }
        /// <summary>
        /// 结束点
        /// </summary>
        public Point EndPoint
        {
            get => _lineEnd;
            set => _lineEnd = value;
        }
        /// <summary>
        /// 量度距离数据显示列表
        /// </summary>
        public List<MeasureDistanceDrawText> MeasureDistanceDrawTexts { get; set; } = new List<MeasureDistanceDrawText>();

        /// <summary>
        /// 带参构造函数
        /// </summary>
        public GraphicsDistanceLine(FontStyle textFontStyle, FontWeight textFontWeight, FontStretch textFontStretch, Color objectColor)
        {
            _textFontWeight = textFontWeight;
            _textFontStretch = textFontStretch;
            _textFontStyle = textFontStyle;
            ObjectColor = objectColor;
            // With this flag set, MoveHandleTo skips FixMousePoint and keeps the raw mouse
            // position.
            DoWithoutCixi = true;
        }

        /// <summary>
        /// 文本对象左下角坐标点
        /// </summary>
        public Point DrawTextPoint { get; set; }

        /// <summary>
        /// 文本对象的高度
        /// </summary>
        public double GetDrawTextHeight
        {
            get
            {
                if (_formattedText != null)
                {
                    return _formattedText.Height;
                }
                return 0d;
            }
        }
        /// <summary>
        /// 文本对象的长度
        /// </summary>
        public double GetDrawTextWidth
        {
            get
            {
                if (_formattedText != null)
                {
                    return _formattedText.Width;
                }
                return 0d;
            }
        }

        /// <summary>
        /// 绘制函数
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            // Selection is forced on at every draw, so the base drawing always treats this line as
            // selected.
            IsSelected = true;
            // Must run before the width and height getters below, since they measure the text
            // built here.
            CreateFormattedText();

            var borderBrush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, 0.8);
            ChartHelpers.DrawRectangleAndFixPoints(new Rect(DrawTextPoint.X, DrawTextPoint.Y, GetDrawTextWidth, GetDrawTextHeight), drawingContext, borderBrush, new Pen(borderBrush, 1));
            drawingContext.DrawText(_formattedText, DrawTextPoint);
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 得到量度距离绘画文本对象
        /// </summary>
        private void CreateFormattedText()
        {
            try
            {
                if (string.IsNullOrEmpty(_textFontFamilyName))
                {
                    _textFontFamilyName = Weldalio.UI.Theme.Fonts.DefaultFontFamily.ToString();
                }

                // Falls back to the theme font if the family name has been emptied, so Typeface
                // never gets an empty family name.
                var tf = new Typeface(new FontFamily(_textFontFamilyName), _textFontStyle, _textFontWeight, _textFontStretch);
                StringBuilder text = new StringBuilder();
                // Each entry becomes "Name : Value" followed by three spaces; for entries A=1 and
                // B=2 the label is "A : 1   B : 2   ". An empty list yields an empty label and a
                // zero-width box.
                foreach (var textModel in MeasureDistanceDrawTexts)
                {
                    text.Append(textModel.Name);
                    text.Append(' ');
                    text.Append(':');
                    text.Append(' ');
                    text.Append(textModel.Value);
                    text.Append(' ');
                    text.Append(' ');
                    text.Append(' ');
                }
                _formattedText = new FormattedText(
                   text.ToString(),
                    CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    tf,
                    _textFontSize,
                    Factory.CreateFrozenSolidColorBrush(ObjectColor)
                    );
            }
            catch
            {

            }
        }

        #region 需要继承重写的方法

        /// <summary>
        /// 移动句柄
        /// </summary>
        /// <param name="point">移动到的坐标点</param>
        /// <param name="handleNumber">句柄点</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The mouse X of the last x-axis index is the right limit; if that is 800 and the
            // start handle is dragged to 850, it stops at 800.
            double maxMouseX = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);
            if (!DoWithoutCixi)
            {
                point = FixMousePoint(point, false);
            }
            //固定分时净值：起点、终点可以改变，但不能超出右时间轴；周期斜线：起点可以改变，但不能超出右时间轴
            if (IsCrossPeriodLine || handleNumber == 1)
            {
                if (point.X > maxMouseX)
                {
                    point.X = maxMouseX;
                }
            }

            // Handle 1 is the start; every other handle number moves the end point.
            if (handleNumber == 1)
            {
                _lineStart = point;
            }
            else
            {
                _lineEnd = point;
            }

            ReloadKeyPointsList();
            ChartFunction.RefreshDrawing();
        }

        /// <summary>
        /// 判断点是否开始结束点是否处于同一屏下
        /// </summary>
        /// <returns>true:数据量正确；false：数据条数不正确</returns>
        public override bool XmlPointToKeyPoint(List<System.DateTime> allDateTimes, double firstScreenPointMouseX, System.DateTime firstScreenPointDate, int firstScreenPointInAllDataIndex)
        {
            // Ignores its arguments and accepts the stored points as they are.
            return true;
        }
        #endregion
    }

    /// <summary>
    /// 量度距离绘画文本数据模型
    /// </summary>
    public struct MeasureDistanceDrawText
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
