/*
 * Renders a chart tooltip as one DrawingVisual inside a VisualHost on a canvas. The host sits at a
 * high z-index with hit testing off, so it never takes mouse input from the chart under it. Show
 * makes two passes over the same TooltipData: the first builds every FormattedText and measures
 * the box, and the second draws the rounded background, the optional title and one row per item
 * (colored dot, "name: " text, value). The box is placed next to the cursor and flipped to the
 * other side when it would run past the canvas edge. The host must be reattached after the
 * canvas's children are cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 提示框控制器
    /// </summary>
    public class TooltipController : IDisposable
    {
        private Canvas? _canvas;
        private RenderContext _context;
        /// <summary>
        /// Holds only the current tooltip drawing; Show clears it and adds a new visual each time.
        /// </summary>
        private VisualHost? _tooltipHost;
        private bool _disposed;

        public TooltipController(Canvas canvas, RenderContext context)
        {
            _canvas = canvas;
            _context = context;
            InitializeTooltip();
        }

        /// <summary>
        /// 更新渲染上下文
        /// </summary>
        public void UpdateContext(RenderContext context)
        {
            _context = context;
        }

        /// <summary>
        /// 如果 Tooltip 元素被 Panel.Children.Clear() 清除，重新挂回 Canvas
        /// </summary>
        public void ReattachToCanvas()
        {
            if (_canvas == null) return;

            // The Contains check keeps repeated calls from adding the host a second time.
            if (!_canvas.Children.Contains(_tooltipHost))
            {
                _canvas.Children.Add(_tooltipHost);
                Panel.SetZIndex(_tooltipHost, 200);
            }
        }

        private void InitializeTooltip()
        {
            if (_canvas == null) return;

            // ✅ 使用 VisualHost 管理 Tooltip 绘制，保持与 Chart 相同的渲染方式
            _tooltipHost = new VisualHost
            {
                Visibility = Visibility.Hidden,
                IsHitTestVisible = false
            };
            _canvas.Children.Add(_tooltipHost);

            // 200 puts it above the crosshair lines (100) and markers (101) when both share a
            // canvas.
            Panel.SetZIndex(_tooltipHost, 200);  // 最顶层
        }

        /// <summary>
        /// 显示提示框
        /// </summary>
        public void Show(Point position, TooltipData data)
        {
            // Missing or empty data hides the tooltip instead of showing an empty box.
            if (_canvas == null || data == null || data.Items.Count == 0)
            {
                Hide();
                return;
            }

            // 清除旧的提示框DrawingVisual
            _tooltipHost!.Clear();

            // 创建新的DrawingVisual
            var drawingVisual = new DrawingVisual();
            // Drawing commands are committed when the context is disposed at the end of this
            // block, which is why the visual is added to the host only after it.
            using (var dc = drawingVisual.RenderOpen())
            {
                // Layout constants in device-independent pixels. borderWidth also serves as the
                // gap between rows; the dot is 7 px and sits 6 px before the name.
                double padding = 8;
                double borderWidth = 2;
                double colorBlockSize = 7;
                double spacing = 6;

                double currentY = padding;
                double maxWidth = 0;

                // 绘制标题
                System.Windows.Media.FormattedText? titleFt = null;
                if (!string.IsNullOrEmpty(data.Title))
                {
                    titleFt = Weldalio.Sdk.Helpers.MakeFormattedText(
                        data.Title,
                        Theme.Brushes[BrushKeys.C1],
                        11);

                    maxWidth = Math.Max(maxWidth, titleFt.Width);
                    // A 4 px gap separates the title from the first row.
                    currentY += titleFt.Height + 4;
                }

                // 预计算所有FormattedText
                var itemTexts = new List<(System.Windows.Media.FormattedText name, System.Windows.Media.FormattedText value, System.Windows.Media.Brush colorBrush)>();
                foreach (var item in data.Items)
                {
                    var nameFt = Weldalio.Sdk.Helpers.MakeFormattedText(
                        item.Name + ": ",
                        Theme.Brushes[BrushKeys.C1],
                        11);

                    var valueFt = Weldalio.Sdk.Helpers.MakeFormattedText(
                        item.Value,
                        Theme.Brushes[BrushKeys.C1],
                        11);

                    var colorBrush = Theme.Brushes[item.Color];

                    // Row width is dot + gap + name + value. For example, a name of 40 and a value
                    // of 30 give 7 + 6 + 40 + 30 = 83; the widest row or title sets maxWidth.
                    double itemWidth = colorBlockSize + spacing + nameFt.Width + valueFt.Width;
                    maxWidth = Math.Max(maxWidth, itemWidth);

                    itemTexts.Add((nameFt, valueFt, colorBrush));
                    // Each row takes the taller of its text and its dot, plus the 2 px row gap.
                    currentY += Math.Max(nameFt.Height, colorBlockSize) + borderWidth;
                }

                // Replaces the last row gap with bottom padding. For example, a 15 px title and
                // two 15 px rows give 8 + 19 + 17 + 17 + 6 = 67.
                currentY += padding - borderWidth;

                // 计算tooltip最终尺寸和位置
                double tooltipWidth = maxWidth + padding * 2;
                double tooltipHeight = currentY;

                // The default position is 3 px below and right of the cursor.
                double tooltipX = position.X + 3;
                double tooltipY = position.Y + 3;

                // 边界检查
                if (tooltipX + tooltipWidth > _canvas.ActualWidth)
                {
                    // Flips to the left of the cursor on overflow. For example, with a 400 px
                    // canvas, cursor X 350 and width 100: 353 + 100 > 400, so X becomes 350 − 100
                    // − 3 = 247.
                    tooltipX = position.X - tooltipWidth - 3;
                }

                if (tooltipY + tooltipHeight > _canvas.ActualHeight)
                {
                    tooltipY = position.Y - tooltipHeight - 3;
                }

                // The final clamp keeps a flipped box off negative coordinates; a box larger than
                // the canvas can still run past the right or bottom edge.
                if (tooltipX < 0) tooltipX = 0;
                if (tooltipY < 0) tooltipY = 0;

                // 绘制背景和边框
                var bgBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity7);
                var borderBrush = Brushes.Black;
                var borderPen = Theme.Pens.CreateFrozenPen(borderBrush, 1, null);
                // Drawing uses the box's own origin; the host itself is moved with
                // Canvas.SetLeft/SetTop below.
                dc.DrawRoundedRectangle(
                   bgBrush,
                   borderPen,
                   new Rect(0, 0, tooltipWidth, tooltipHeight),
                   3, 3);

                // 绘制标题（使用预计算的FormattedText）
                currentY = padding;
                // The second pass restarts at the top padding and reuses the measured texts, so
                // the drawn layout matches the size computed above.
                if (titleFt != null)
                {
                    dc.DrawText(titleFt, new Point(padding, currentY));
                    currentY += titleFt.Height + 4;
                }

                // 绘制内容项（使用预计算的FormattedText）
                foreach (var (nameFt, valueFt, colorBrush) in itemTexts)
                {
                    double itemHeight = Math.Max(nameFt.Height, colorBlockSize);
                    // Centres the dot and the text vertically within the row height.
                    double colorY = currentY + (itemHeight - colorBlockSize) / 2;

                    // 颜色点
                    dc.DrawEllipse(
                        colorBrush,
                        null,
                        new Point(padding + colorBlockSize / 2, colorY + colorBlockSize / 2),
                        colorBlockSize / 2,
                        colorBlockSize / 2);

                    // 名称和值（使用预计算的FormattedText）
                    double textY = currentY + (itemHeight - nameFt.Height) / 2;
                    dc.DrawText(nameFt, new Point(padding + colorBlockSize + spacing, textY));
                    // The value starts right after the name's measured width; the trailing space
                    // in "name: " separates them.
                    dc.DrawText(valueFt, new Point(padding + colorBlockSize + spacing + nameFt.Width, textY));

                    currentY += itemHeight + borderWidth;
                }

                // 设置tooltip位置
                Canvas.SetLeft(_tooltipHost, tooltipX);
                Canvas.SetTop(_tooltipHost, tooltipY);
            }

            // 添加到 _tooltipHost
            _tooltipHost.AddVisual(drawingVisual);
            _tooltipHost.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            // Hide changes only visibility; the last drawing stays in the host until the next Show
            // clears it.
            if (_tooltipHost == null) return;
            _tooltipHost.Visibility = Visibility.Hidden;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Removal happens only on an explicit Dispose, and the flag makes a second call do
            // nothing.
            if (!_disposed && disposing)
            {
                if (_canvas != null)
                {
                    _canvas.Children.Remove(_tooltipHost);
                }

                _tooltipHost = null;
                _canvas = null;
            }

            _disposed = true;
        }
    }
}
