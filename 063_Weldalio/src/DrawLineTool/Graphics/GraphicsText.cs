/*
 * Draws a text annotation on a chart as a rounded box anchored at one key point, _firstPoint. The
 * constructor copies the default text, background and border settings from NewLinePropertyManger.
 * Draw skips the box when it lies outside the plot area, then draws the fill and border, the text
 * and the key-point index, and finally the base drawing. Handle 1 sits on the anchor and moves it
 * with snapping through FixMousePoint. Handle 2 sits at the middle of the right edge and sets the
 * box width, with a minimum of 20 pixels.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Rect;
using WindowsMedia = System.Drawing.Color;
using Font = System.Windows.Media.FontFamily;
using Weldalio.DrawLineTool.Util;
using System.Windows.Media;
using System.Windows;
using Weldalio.DrawLineTool.Model;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsText : GraphicsTextBase
    {
        /// <summary>
        /// Two handles, matching the cases in GetHandle, GetHandleCursor and MoveHandleTo.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsText() : this(string.Empty, new Point())
        { }
        /// <summary>
        /// 画线工具标识
        /// </summary>
        public override int ID { get; } = 67;
        /// <summary>
        /// 画线工具名称
        /// </summary>
        public override string Name { get; } = "文本";
        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="text"></param>
        /// <param name="point"></param>
        public GraphicsText(string text, Point point) : base(point)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextUnderline;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundBrushKey;
            // A default background of F1 is replaced with Gray1 for new text boxes; every other
            // default is kept as it is.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundBrushKey == BrushKeys.F1)
            {
                BackgroundBrushKey = BrushKeys.Gray1;
            }
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundVisible;

            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderDashType;
            BorderVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderVisible;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderBrushKey;
        }
        /// <summary>
        /// 绘制文字画线
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // Errors are logged and swallowed, so one bad text box does not stop the rest of the
            // chart from drawing.
            try
            {
                //绘制区域
                Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();

                //横轴
                if (_firstPoint.X + TextTargetRectangle.Width > (plotArea.Left) && _firstPoint.X < (plotArea.Right))
                    Shareable = true;
                if (_firstPoint.X > (plotArea.Right) || _firstPoint.X + TextTargetRectangle.Width < (plotArea.Left))
                    return;
                //纵轴
                if (_firstPoint.Y > plotArea.Bottom ||
                    _firstPoint.Y + TextTargetRectangle.Height < plotArea.Top)
                    return;
                //颜色支持透明度，所以图表颜色需要设为null，
                Brush brushtemp = null;
                if (BackgroundVisible)
                {
                    brushtemp = _backgroundBrush;
                }
                // Called before drawing, so the text and its location used below come from the
                // current TextContent and _firstPoint.
                CreateFormattedText(TextContent, _firstPoint);
                // A selected box always shows its border, even when BorderVisible is off, so the
                // selection can be seen.
                if (BorderVisible || IsSelected)
                {
                    //只有选中或者边框可视时才画边框
                    drawingContext.DrawRoundedRectangle(brushtemp, _normalPen, TextTargetRectangle, 4, 4);

                }
                else if (brushtemp != null)
                {
                    drawingContext.DrawRoundedRectangle(brushtemp, null, TextTargetRectangle, 4, 4);
                }
                drawingContext.DrawText(FormattedText, TextLocation);
                //用来添加多关键点的代码
                if (SettingKeyPoints)
                {
                    // The index label is placed 6 pixels left of and 20 pixels above the anchor.
                    DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 6, _firstPoint.Y - 20), _lineBrush);
                }
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("文本画线出错：" + ex.ToString());
            }
        }
        /// <summary>
        /// 检查坐标是否包含矩形内
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // An anchor at (0,0) counts as not yet placed, so hit tests fail until a point is set.
            if (_firstPoint.X == default && _firstPoint.Y == default)
            {
                return false;
            }

            return TextTargetRectangle.Contains(point);
        }
        /// <summary>
        /// 重新设定端点
        /// </summary>
        /// <returns></returns>
        public override bool ReSetKeyPoints()
        {
            // Only the first key point matters, since the box has a single anchor.
            if (KeyPoints.Count > 0)
            {
                _firstPoint = KeyPoints[0];
                return true;
            }
            return false;
        }
        /// <summary>
        /// mouse move, 根据当前选中的端点获取指针样式
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeAll;
                case 2:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }
        /// <summary>
        /// 设置当前关键锚点
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Handle 1 reports the anchor itself as a key point; any other number reports the
            // resize handle, which is not a key point.
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _firstPoint;
                AnchorPoint.IsKeyPoint = true;
            }

            else
            {
                // For example, a box at X=100 with width 80 and height 20, anchored at Y=50, puts
                // this handle at (180, 60).
                AnchorPoint.Point = new Point(TextTargetRectangle.X + TextTargetRectangle.Width, _firstPoint.Y + TextTargetRectangle.Height / 2);
                AnchorPoint.IsKeyPoint = false;
            }

            return AnchorPoint;
        }
        /// <summary>
        /// 移动某个锚点到指定的位置
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (handleNumber == 1)
            {
                //在非设计模式下才进行自动吸附
                bool found;
                // The moved anchor is snapped first, then ReloadKeyPointsList refreshes the key
                // points from it.
                point = FixMousePoint(point, out found, true);
                _firstPoint = point;
                ReloadKeyPointsList();
            }
            else
            {
                //非设计模式下才能更改长度
                if (ChartFunction.CurrentState == DrawLineState.None)
                {
                    // The width is measured from the anchor. For example, an anchor at X=100
                    // dragged to X=110 gives 10, which is clamped up to 20, so the box never falls
                    // below 20 pixels.
                    TextRectPixLength = point.X - _firstPoint.X;
                    if (TextRectPixLength <= 20)
                    {
                        TextRectPixLength = 20;
                    }
                    TextMaxLength = 1;//数据改变后，docs.onpropertychanged，然后changed，会改变最大长度，会有降激活的问题 ，所以这儿给的1
                }
            }

        }
    }
}
