/*
 * Defines drawable trade-detail items (text, line, image and rectangle), each rendering itself
 * into a DrawingContext within its Area. Generic fluent builders configure one item each. The
 * self-referencing type parameter lets shared and item-specific With calls chain in any order.
 * TradeDetailSeries draws a list of items into one DrawingVisual, replacing its previous content
 * on every Plot.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
using Theme = Weldalio.UI.Theme;

namespace Weldalio.Widgets.TradeDetails
{
    public abstract class TradeDetailBaseItem
    {
        /// <summary>
        /// One static pen, created once from the L2 key, shared by every item.
        /// </summary>
        internal static readonly Pen LinePen = Theme.Pens.MakePen(BrushKeys.L2);

        public Func<HoverType, object> HoverHandler { get; set; }

        public Rect Area { get; set; }

        public HoverType HoverIndex { get; set; }

        public int DoubleClickIndex { get; set; }

        public Action<int> DoubleClickHandler { get; set; }

        protected TradeDetailBaseItem()
        {
        }

        public abstract void Render(DrawingContext context);
    }

    public class TradeDetailTextItem : TradeDetailBaseItem
    {
        public string Text { get; set; } = "--";

        public string Foreground { get; set; }

        public string FontKey { get; set; }

        public Func<TradeDetailTextItem, string> Format { get; set; }

        public string ContentKey { get; set; }

        public double Amount { get; set; }

        public double Volume { get; set; }

        public bool IsHeader { get; set; }

        public override void Render(DrawingContext context)
        {
            // 文本格式化
            var props = Format?.Invoke(this);
            // The text comes from Format when it returns non-null. Otherwise it is
            // Theme.Strings[ContentKey] when a key is set, else Text, which defaults to "--".
            props = props ?? (string.IsNullOrEmpty(ContentKey) ? Text : Theme.Strings[ContentKey]);
            //容器：formattedText有很多属性可以设置，比如背景色
            var formattedText = Theme.Fonts.MakeFormattedText(props, Theme.Brushes[Foreground], Theme.Fonts[FontKey]);
            // 文字绘制
            context.DrawText(formattedText, new Point(Area.Left + Area.Width - formattedText.Width, Area.Top + Area.Height / 2 - formattedText.Height / 2));
        }
    }

    public class TradeDetailLineItem : TradeDetailBaseItem
    {
        public string LineColor { get; set; }

        public Point StartPoint { get; set; }

        public Point EndPoint { get; set; }

        public double LineWidth { get; set; }

        public override void Render(DrawingContext context)
        {
            // Unlike LinePen, a new pen is made on each render from this item's colour and width.
            context.DrawLine(Theme.Pens.MakePen(LineColor, LineWidth), StartPoint, EndPoint);
        }
    }

    // 增加"方向"图片
    public class TradeDetailImageItem : TradeDetailBaseItem
    {
        public string ImageKey { get; set; }

        public override void Render(DrawingContext context)
        {
            // The themed drawing is stretched to fill Area.
            context.DrawImage(Theme.Drawings[ImageKey], Area);
        }
    }

    public class TradeDetailRectItem : TradeDetailBaseItem
    {
        public string FillColor { get; set; } = BrushKeys.Transparent;

        public double Opacity { get; set; } = 1;

        public Pen BorderPen;

        public override void Render(DrawingContext context)
        {
            // Only an Opacity of exactly 1 uses the theme brush directly; any other value builds
            // an opacity brush from the key. A null BorderPen draws no outline.
            var _fill = Opacity == 1 ? Theme.Brushes[FillColor] : Theme.SolidColorBrushes.MakeOpacityBrush(FillColor, Opacity);
            context.DrawRectangle(_fill, BorderPen, Area);
        }
    }

    public class TradeDetailBaseItemBuilder<TBuilder, TItem>
        where TBuilder : TradeDetailBaseItemBuilder<TBuilder, TItem>
        where TItem : TradeDetailBaseItem, new()
    {
        /// <summary>
        /// Each builder owns a single item, and Build returns that same instance. Further With
        /// calls after Build therefore change the already built item.
        /// </summary>
        protected TItem _tItem = new TItem();

        public TBuilder WithHoverDelegate(Func<HoverType, object> HoverHandler, HoverType hoverIndex)
        {
            _tItem.HoverHandler = HoverHandler;
            _tItem.HoverIndex = hoverIndex;
            // The cast holds because TBuilder must derive from this builder. It lets new
            // TradeDetailTextItemBuilder().WithArea(r).WithText("x") chain without losing the
            // derived type.
            return (TBuilder)this;
        }

        public TBuilder WithArea(Rect Area)
        {
            _tItem.Area = Area;
            return (TBuilder)this;
        }

        public TBuilder WithDoubleClickDelegate(Action<int> doubleClickHandler, int doubleClickIndex)
        {
            _tItem.DoubleClickHandler = doubleClickHandler;
            _tItem.DoubleClickIndex = doubleClickIndex;
            return (TBuilder)this;
        }

        public TItem Build() => _tItem;
    }

    public class TradeDetailRectItemBuilder : TradeDetailBaseItemBuilder<TradeDetailRectItemBuilder, TradeDetailRectItem>
    {
        public TradeDetailRectItemBuilder WithFillColor(string fillColor)
        {
            _tItem.FillColor = fillColor;
            return this;
        }

        public TradeDetailRectItemBuilder WithOpacity(double opacity)
        {
            _tItem.Opacity = opacity;
            return this;
        }

        public TradeDetailRectItemBuilder WithBorderPen(Pen borderPen)
        {
            _tItem.BorderPen = borderPen;
            return this;
        }
    }

    public class TradeDetailTextItemBuilder : TradeDetailBaseItemBuilder<TradeDetailTextItemBuilder, TradeDetailTextItem>
    {
        public TradeDetailTextItemBuilder WithText(string text)
        {
            _tItem.Text = text;
            return this;
        }

        public TradeDetailTextItemBuilder WithForeground(string foreground)
        {
            _tItem.Foreground = foreground;
            return this;
        }

        public TradeDetailTextItemBuilder WithFontKey(string fontKey)
        {
            _tItem.FontKey = fontKey;
            return this;
        }

        public TradeDetailTextItemBuilder WithFormat(Func<TradeDetailTextItem, string> format)
        {
            _tItem.Format = format;
            return this;
        }

        public TradeDetailTextItemBuilder WithContentKey(string contentKey)
        {
            _tItem.ContentKey = contentKey;
            return this;
        }

        public TradeDetailTextItemBuilder WithAmount(double amount)
        {
            _tItem.Amount = amount;
            return this;
        }

        public TradeDetailTextItemBuilder WithVolume(double volume)
        {
            _tItem.Volume = volume;
            return this;
        }

        public TradeDetailTextItemBuilder WithIsHeader(bool isHeader)
        {
            _tItem.IsHeader = isHeader;
            return this;
        }
    }

    public class TradeDetailLineItemBuilder : TradeDetailBaseItemBuilder<TradeDetailLineItemBuilder, TradeDetailLineItem>
    {
        public TradeDetailLineItemBuilder WithLineColor(string lineColor)
        {
            _tItem.LineColor = lineColor;
            return this;
        }

        public TradeDetailLineItemBuilder WithStartPoint(Point startPoint)
        {
            _tItem.StartPoint = startPoint;
            return this;
        }

        public TradeDetailLineItemBuilder WithEndPoint(Point EndPoint)
        {
            _tItem.EndPoint = EndPoint;
            return this;
        }

        public TradeDetailLineItemBuilder WithLineWidth(double lineWidth)
        {
            _tItem.LineWidth = lineWidth;
            return this;
        }
    }

    // 增加图片Item
    public class TradeDetailImageItemBuilder : TradeDetailBaseItemBuilder<TradeDetailImageItemBuilder, TradeDetailImageItem>
    {
        public TradeDetailImageItemBuilder WithImageKey(string imageKey)
        {
            _tItem.ImageKey = imageKey;
            return this;
        }
    }

    public class TradeDetailSeries : DrawingVisual
    {
        #region Plot
        /// <summary>
        /// 根据items数据重新绘制成交明细
        /// </summary>
        /// <param name="items"></param>
        public void Plot(List<TradeDetailBaseItem> items)
        {
            // For a null or empty list, opening and closing the context clears any previous
            // drawing.
            if (items == null || items.Count == 0)
            {
                this.RenderOpen().Close();
                return;
            }
            // RenderOpen replaces the whole content; items draw in list order, so later items
            // paint over earlier ones.
            using (var drawingContext = this.RenderOpen())
            {
                foreach (var item in items)
                {
                    item.Render(drawingContext);
                }
                drawingContext.Close();
            }
        }
        #endregion
    }
}
