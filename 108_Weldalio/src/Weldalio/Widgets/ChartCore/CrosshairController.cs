/*
 * Draws a mouse-tracking crosshair on a WPF canvas: a vertical line, a horizontal line and a child
 * canvas of dot markers. All three are created hidden once in the constructor, then repositioned
 * and made visible on each Show. The chart area rectangle comes from the RenderContext, which Show
 * and Hide both read, so callers must pass a new one through UpdateContext before the layout is
 * used. If the host canvas clears its children, ReattachToCanvas must run before the next Show.
 * Dispose takes the elements off the canvas and drops every reference.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 十字光标控制器
    /// </summary>
    public class CrosshairController : IDisposable
    {
        /// <summary>
        /// Host canvas that owns the three crosshair elements; it is nulled on dispose, so a later
        /// ReattachToCanvas does nothing.
        /// </summary>
        private Canvas? _canvas;
        private RenderContext _context;
        private Line? _verticalLine;
        private Line? _horizontalLine;
        /// <summary>
        /// The markers live in their own canvas so Show can clear and rebuild just the dots without
        /// touching the two lines.
        /// </summary>
        private Canvas? _pointsCanvas;
        private bool _disposed;

        public CrosshairController(Canvas canvas, RenderContext context)
        {
            _canvas = canvas;
            _context = context;
            InitializeCrosshair();
        }

        /// <summary>
        /// 更新渲染上下文
        /// </summary>
        public void UpdateContext(RenderContext context)
        {
            _context = context;
        }

        /// <summary>
        /// 更新十字光标主题颜色（主题切换时调用）
        /// </summary>
        public void UpdateTheme()
        {
            // Only the two lines are restyled here; the dot markers look up their brush again on
            // every Show call.
            var lineStroke = Theme.Brushes[BrushKeys.Gray7];

            if (_verticalLine != null)
                _verticalLine.Stroke = lineStroke;

            if (_horizontalLine != null)
                _horizontalLine.Stroke = lineStroke;
        }

        /// <summary>
        /// 如果光标元素被 Panel.Children.Clear() 清除，重新挂回 Canvas
        /// </summary>
        public void ReattachToCanvas()
        {
            if (_canvas == null) return;

            // The Contains checks keep repeated calls from adding an element twice, which WPF
            // rejects because a visual can have only one parent.
            if (!_canvas.Children.Contains(_verticalLine))
            {
                _canvas.Children.Add(_verticalLine);
                Panel.SetZIndex(_verticalLine, 100);
            }

            if (!_canvas.Children.Contains(_horizontalLine))
            {
                _canvas.Children.Add(_horizontalLine);
                Panel.SetZIndex(_horizontalLine, 100);
            }

            if (!_canvas.Children.Contains(_pointsCanvas))
            {
                _canvas.Children.Add(_pointsCanvas);
                // The markers sit one layer above the lines so the dots draw on top where they
                // cross.
                Panel.SetZIndex(_pointsCanvas, 101);
            }
        }

        private void InitializeCrosshair()
        {
            if (_canvas == null) return;

            var lineStroke = Theme.Brushes[BrushKeys.Gray7];

            _verticalLine = new Line
            {
                Stroke = lineStroke,
                StrokeThickness = 2,
                Visibility = Visibility.Hidden
            };

            _horizontalLine = new Line
            {
                Stroke = lineStroke,
                StrokeThickness = 2,
                Visibility = Visibility.Hidden
            };

            // 创建数据点容器Canvas
            _pointsCanvas = new Canvas
            {
                Visibility = Visibility.Hidden
            };

            // The elements are added hidden, so nothing shows until the first Show with the mouse
            // inside the chart area.
            _canvas.Children.Add(_verticalLine);
            _canvas.Children.Add(_horizontalLine);
            _canvas.Children.Add(_pointsCanvas);

            // 设置十字光标始终在最上层（ZIndex = 100）
            Panel.SetZIndex(_verticalLine, 100);
            Panel.SetZIndex(_horizontalLine, 100);
            Panel.SetZIndex(_pointsCanvas, 101);
        }

        /// <summary>
        /// 显示十字光标（多序列，每个序列一个交叉点）
        /// </summary>
        /// <param name="position">鼠标位置</param>
        /// <param name="dataPointX">数据点的X坐标（吸附后，像素坐标）</param>
        /// <param name="highlightPoints">要高亮的数据点列表 (名称, 颜色, 屏幕坐标) - 用于显示小圆点标记</param>
        public void Show(
            Point position,
            double? dataPointX,
            List<(string Name, string Color, Point Point)>? highlightPoints)
        {
            // Leaving the chart area hides everything rather than clamping, so the crosshair is
            // never drawn beside the plot.
            if (!IsInChartArea(position))
            {
                Hide();
                return;
            }

            // ✅ 使用传入的 dataPointX（吸附后），如果没有则用鼠标位置
            double lineX = dataPointX ?? position.X;

            // ✅ 限制在 ChartArea 范围内
            if (lineX < _context.ChartArea.Left) lineX = _context.ChartArea.Left;
            // The snapped X can fall outside the area even when the mouse is inside. With Left 50,
            // Right 450 and dataPointX 460, the line is drawn at 450.
            if (lineX > _context.ChartArea.Right) lineX = _context.ChartArea.Right;

            // ✅ 竖线 X 坐标使用吸附后的 X
            _verticalLine!.X1 = lineX;
            _verticalLine.X2 = lineX;
            // The vertical line spans the full chart height at the snapped X. The horizontal line
            // below follows the raw mouse Y, since only X is snapped.
            _verticalLine.Y1 = _context.ChartArea.Top;
            _verticalLine.Y2 = _context.ChartArea.Bottom;
            _verticalLine.Visibility = Visibility.Visible;

            // ✅ 横线保持在鼠标 Y 位置
            _horizontalLine!.X1 = _context.ChartArea.Left;
            _horizontalLine.X2 = _context.ChartArea.Right;
            _horizontalLine.Y1 = position.Y;
            _horizontalLine.Y2 = position.Y;
            _horizontalLine.Visibility = Visibility.Visible;

            // ✅ 先清除之前的数据点小圆点标记
            _pointsCanvas!.Children.Clear();

            // ✅ 绘制数据点小圆点标记（在线条交叉处）
            if (highlightPoints != null && highlightPoints.Count > 0)
            {
                // The color string is a key into Theme.Brushes, not a color literal.
                foreach (var (name, color, screenPoint) in highlightPoints)
                {
                    var ellipse = new System.Windows.Shapes.Ellipse
                    {
                        Width = 7,
                        Height = 7,
                        Fill = Theme.Brushes[color]
                    };

                    // Each dot is 7×7, so it is shifted by half its size to centre it on the
                    // point. For example, point (120, 80) gives left 116.5 and top 76.5.
                    Canvas.SetLeft(ellipse, screenPoint.X - 3.5);
                    Canvas.SetTop(ellipse, screenPoint.Y - 3.5);

                    _pointsCanvas.Children.Add(ellipse);
                }

                _pointsCanvas.Visibility = Visibility.Visible;
            }
            else
            {
                // With no points to mark, the marker canvas is hidden; its children were already
                // cleared above.
                _pointsCanvas.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hide also clears the markers, dropping the ellipses until the next Show builds new ones.
        /// </summary>
        public void Hide()
        {
            _verticalLine!.Visibility = Visibility.Hidden;
            _horizontalLine!.Visibility = Visibility.Hidden;
            _pointsCanvas!.Visibility = Visibility.Hidden;
            _pointsCanvas.Children.Clear();
        }

        /// <summary>
        /// The bounds are inclusive on all four edges, so a position exactly on the border counts
        /// as inside.
        /// </summary>
        private bool IsInChartArea(Point position)
        {
            return position.X >= _context.ChartArea.Left &&
                   position.X <= _context.ChartArea.Right &&
                   position.Y >= _context.ChartArea.Top &&
                   position.Y <= _context.ChartArea.Bottom;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Elements are removed only on an explicit Dispose. _disposed is set either way, so a
        /// second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                if (_canvas != null)
                {
                    _canvas.Children.Remove(_verticalLine);
                    _canvas.Children.Remove(_horizontalLine);
                    _canvas.Children.Remove(_pointsCanvas);
                }

                _verticalLine = null;
                _horizontalLine = null;
                _pointsCanvas = null;
                _canvas = null;
            }

            _disposed = true;
        }
    }
}
