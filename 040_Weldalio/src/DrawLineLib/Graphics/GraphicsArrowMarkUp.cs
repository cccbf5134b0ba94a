/*
 * Draws a fixed-size upward arrow whose tip is the single anchor point, with an optional caption
 * box centred under the shaft, and hit-tests both. Draw builds the outline from GetPathGeometry
 * and measures the caption into FormattedText. It then derives _rectangleLocation and
 * TextTargetRectangle from the text width. Contains reuses the same outline but reads
 * TextTargetRectangle as the last Draw left it, so hit testing of the caption follows rendering.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DrawLineLib.Interfaces;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /*-----------------------------------------------
     * 3.	箭头类编辑画线工具，实现：普通箭头和趋势箭头的绘制，箭头框跟随系统状态颜色，
     *     箭头上方可以编辑备注文字，工具间切换状态缓存；
     *-----------------------------------------------*/
    /// <summary>
    /// 上升箭头类。
    /// </summary> 
    public class GraphicsArrowMarkUp : OnePointGraphicsBase, IGraphicsTextBase
    {
        #region Static

        /// <summary>
        /// 控制点个数。
        /// </summary> 
        public override int HandleCount { get { return 1; } }

        #region 新增属性

        public override int ID { get; } = 21;

        public override string Name { get; } = "上涨箭头";

        #endregion
        #endregion

        #region Initialization

        /// <summary>
        /// Starts with an empty caption at (0,0); Contains treats an anchor at (0,0) as not yet
        /// placed, so this instance is never hit until it is moved.
        /// </summary>
        public GraphicsArrowMarkUp()
            : this(string.Empty, new Point())
        { }

        /// <summary>
        /// Caption style and arrow fill are copied from the shared ArrowMarkUp defaults, so each
        /// new arrow starts with the same look.
        /// </summary>
        public GraphicsArrowMarkUp(string text, Point point)
            : base(point)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundOpacity;
            // LineBrushKey is given the default background key, not a separate line default.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
        }

        #endregion
        #region Render Methods
        /// <summary>
        /// 画出箭头和箭头文字。
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                var rect = ChartFunction.GetPlotArea();
                // Nothing is drawn when the anchor is at least 100 above the plot top, at or below
                // its bottom, or at least 400 beyond either side; TextTargetRectangle then keeps
                // whatever the last drawn frame set.
                if (_lineStart.Y + 100 <= rect.Top || _lineStart.Y >= rect.Bottom || (_lineStart.X + 400 <= rect.Left || _lineStart.X - 400 >= rect.Right))
                    return;

                DrawArrow(drawingContext);
                // With no caption, a selected arrow shows a double-click prompt; an unselected one
                // clears TextTargetRectangle so Contains only hits the outline.
                if (string.IsNullOrEmpty(TextContent))
                {
                    if (this.IsSelected)
                        CreateFormattedText("双击输入文字", _rectangleLocation);
                    else
                    {
                        Shareable = true;
                        TextTargetRectangle = Rect.Empty;
                        base.Draw(drawingContext);
                        return;
                    }
                }
                else
                    CreateFormattedText(TextContent, _rectangleLocation);

                // The text must be measured first because its width centres the box: text 40 wide
                // at anchor x 100 gives box X 100-20-8 = 72 and width 56, spanning 72..128; Y+25
                // is the bottom of the shaft.
                _rectangleLocation = new Point(_lineStart.X - FormattedText.Width / 2 - 8, _lineStart.Y + 25);
                TextTargetRectangle = new Rect(_rectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));

                VertifyShareable(TextTargetRectangle);
                // Text is inset 8 from the left and 5 from the top, matching the 16 and 11 of
                // padding added to the box size.
                TextLocation = new Point(_rectangleLocation.X + 8, _rectangleLocation.Y + 5);
                drawingContext.DrawText(FormattedText, TextLocation);

                // The key point label sits 20 above the tip.
                if (this.SettingKeyPoints)
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y - 20), GetBrush());
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                ToolSet.Current.Logger?.Error("上涨箭头画线出错：" + ex.ToString());
            }
        }
        #endregion

        #region Hit Testing Methods (命中测试)
        /// <summary>
        /// 命中测试，测试点映射逻辑坐标下的点是否被选中。
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;
            var rect = ChartFunction.GetPlotArea();
            if (_lineStart.Y + 100 <= rect.Top || _lineStart.Y >= rect.Bottom || (_lineStart.X + 400 <= rect.Left || _lineStart.X - 400 >= rect.Right))
                return false;
            // The outline is tested first, with LineHitTestWidth as an absolute tolerance; the
            // caption rectangle counts only once Draw has set it.
            if (GetPathGeometry().FillContains(point, LineHitTestWidth, ToleranceType.Absolute))
                return true;
            return TextTargetRectangle.Contains(point);
        }

        #endregion

        #region Drag Methods
        /// <summary>
        /// Moves the cached caption origin with the anchor; the next Draw recomputes it from the
        /// anchor and text width anyway.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            _rectangleLocation.X += deltaX;
            _rectangleLocation.Y += deltaY;
        }
        #endregion
        #region New Methods
        private Point _rectangleLocation;

        private void DrawArrow(DrawingContext drawingContext)
        {
            Pen pen = Pens.MakePen(this.BackgroundBrushKey, 1, BackgroundOpacity);
            PathGeometry pathGeometry = GetPathGeometry();
            drawingContext.DrawGeometry(pen.Brush, pen, pathGeometry);
        }

        /// <summary>
        /// The outline is a closed figure in screen units with its tip at the anchor: head corners
        /// 9 either side at 11 below, shaft 8 wide from 11 to 25 below. Since WPF Y grows downward,
        /// the arrow points up, and its size never changes.
        /// </summary>
        private PathGeometry GetPathGeometry()
        {
            PathFigure path = new PathFigure();
            path.StartPoint = _lineStart;
            path.Segments.Add(new LineSegment(new Point(_lineStart.X + 9, _lineStart.Y + 11), true));
            path.Segments.Add(new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y + 11), true));
            path.Segments.Add(new LineSegment(new Point(_lineStart.X + 4, _lineStart.Y + 25), true));
            path.Segments.Add(new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y + 25), true));
            path.Segments.Add(new LineSegment(new Point(_lineStart.X - 4, _lineStart.Y + 11), true));
            path.Segments.Add(new LineSegment(new Point(_lineStart.X - 9, _lineStart.Y + 11), true));
            path.Segments.Add(new LineSegment(_lineStart, true));

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(path);
            return pathGeometry;
        }

        #endregion
    }
}
