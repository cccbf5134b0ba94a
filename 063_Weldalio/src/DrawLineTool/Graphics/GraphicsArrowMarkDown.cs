/*
 * A text mark with one handle. Its constructor sets the text and takes its font, background and
 * line styling from the shared ArrowMarkDown defaults. Drawing and hit testing both go to
 * base-class helpers called with the flag false, so the drawn shape and the clickable area come
 * from the same setting.
 */
using System;
using System.Windows;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using System.Windows.Media;
namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 下跌箭头
    /// </summary>
    [Serializable]
    class GraphicsArrowMarkDown : GraphicsTextBase
    {
        #region public methods
        public override int HandleCount
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// 图形唯一标识
        /// </summary>
        public override int ID { get; } = 40;
        /// <summary>
        /// 图形显示名称
        /// </summary>
        public override string Name { get; } = "下跌箭头";
        #endregion

        #region public methods
        /// <summary>
        /// The parameterless form starts with empty text at the origin point.
        /// </summary>
        public GraphicsArrowMarkDown() : this(string.Empty, new System.Windows.Point()) { }
        public GraphicsArrowMarkDown(string text, Point point)
            : base(point)
        {
            this.TextContent = text;

            this.TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontBrushKey;
            this.TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontFamilyName;
            this.TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextBold;
            this.TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextFontSize;
            this.TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.TextUnderline;
            this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
            this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundOpacity;
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey;
        }

        /// <summary>
        /// Any exception from drawing is logged and swallowed, so a failing mark is left undrawn
        /// instead of ending the caller's render.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                this.DrawingArrowMark(drawingContext, false);
            }
            catch (Exception ex)
            {
                Weldalio.Util.LogHelper.Quote.LogError("下跌箭头画线出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Passes false, as Draw does, so the hit area matches the drawn mark.
        /// </summary>
        public override bool Contains(Point point)
        {

            return this.TextIsContain(point, false);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            // After the base move, _rectangleLocation is shifted by the same delta so it stays
            // aligned with the dragged shape.
            _rectangleLocation.X += deltaX;
            _rectangleLocation.Y += deltaY;
        }

        #endregion
    }
}
