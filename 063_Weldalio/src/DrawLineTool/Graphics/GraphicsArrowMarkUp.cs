/*
 * Defines a one-point up-arrow mark that carries a text label. The constructor copies its text and
 * brush defaults from the ArrowMarkUp entry of the shared default properties. Drawing and hit
 * testing are handed to the base-class helpers DrawingArrowMark and TextIsContain, each called
 * with the flag set to true. A whole-drawing drag moves the base points and also the inherited
 * rectangle location.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Util;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 趋势上涨箭头画线工具
    /// </summary>
    class GraphicsArrowMarkUp : GraphicsTextBase
    {
        #region 构造函数
        /// <summary>
        /// Chains to the main constructor with empty text and the origin, so the same defaults are
        /// applied either way.
        /// </summary>
        public GraphicsArrowMarkUp()
            : this(String.Empty, new Point())
        {
        }

        /// <summary>
        /// 根据文本、起始点初始化GraphicsArrowMarkUp的新实例(涨跌标记,文字,坐标点)
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="point">起始点</param>
        public GraphicsArrowMarkUp(string text, Point point)
            : base(point)
        {
            this.TextContent = text;
            this.TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontBrushKey;
            this.TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontFamilyName;
            this.TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextBold;
            this.TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextFontSize;
            this.TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.TextUnderline;
            this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;
            this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundOpacity;
            // The line brush key is seeded from the default BackgroundBrushKey, so the line and
            // the background start with the same brush key.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey;           
        }
        #endregion

        #region 画图边界点个数
        /// <summary>
        /// 线的控制点数
        /// 整个线有一个控制切换命中框大小的角点
        /// </summary>
        public override int HandleCount
        {
            get
            {
                // One handle only, matching the single point passed to the base constructor.
                return 1;
            }
        }
        #endregion

        #region 画图ID
        /// <summary>
        /// 获取画图ID
        /// </summary>
        public override int ID { get; } = 21;
        #endregion

        #region 命名
        /// <summary>
        /// 命名
        /// </summary>
        public override string Name { get; } = "上涨箭头";
        #endregion

        #region 操作方法
        /// <summary>
        /// 把涨跌标记绘制此实例关联的图形上下文，包含箭头和文字
        /// </summary>
        /// <param name="drawingContext">用于绘制线段的图形上下文</param>
        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                DrawingArrowMark(drawingContext, true);
            }
            catch (Exception ex)
            {
                // Any drawing exception is logged with the tool name and swallowed, so Draw itself
                // never throws.
                Weldalio.Util.LogHelper.Quote.LogError("上涨箭头画线出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// 判断涨跌标记是否包含给定的点
        /// </summary>
        /// <param name="point">要命中测试的点</param>
        public override bool Contains(Point point)
        {
            return TextIsContain(point, true);
        }

        /// <summary>
        /// 修改整条线的偏移量
        /// </summary>
        /// <param name="deltaX">鼠标相对起始点x的偏移量</param>
        /// <param name="deltaY">鼠标相对起始点y的偏移量</param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // The base call shifts the drawing's points, then _rectangleLocation is shifted by the
            // same delta so the label area moves with the mark. For example, a drag of (5, -3)
            // moves a box at (40, 60) to (45, 57).
            base.DragWholeDrawline(deltaX, deltaY);
            _rectangleLocation.X = _rectangleLocation.X + deltaX;
            _rectangleLocation.Y = _rectangleLocation.Y + deltaY;
        }

        #endregion
    }
}
