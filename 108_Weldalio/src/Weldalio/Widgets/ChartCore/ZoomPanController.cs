/*
 * Lets the user zoom the X axis with the mouse wheel and pan it by left-dragging. Both write a new
 * Min/Max straight into the shared RenderContext's XRange and then raise ChartNeedsUpdate so the
 * owner redraws. Wheel and button handlers are attached to the canvas only while their feature is
 * enabled. Mouse moves are not subscribed here, so a drag pans only when the owner passes moves to
 * HandleMouseMove. Both operations clamp to limits built from DataBounds, widened by ConfigBounds,
 * with no left limit while HasMoreHistory is set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using Weldalio.Resource.Cursors;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 缩放和平移控制器
    /// </summary>
    public class ZoomPanController : IDisposable
    {
        private System.Windows.Controls.Canvas? _canvas;
        private RenderContext _context;

        // 平移状态
        private bool _isPanning;
        /// <summary>
        /// Snapshot taken at button-down; each move is measured from it, not from the previous
        /// move.
        /// </summary>
        private Point _panStartPosition;
        private double _xScaleMinBeforePan;
        private double _xScaleMaxBeforePan;

        private bool _disposed;
        private bool _zoomEnabled;
        private bool _panEnabled;

        /// <summary>
        /// 图表需要更新事件
        /// </summary>
        public event EventHandler? ChartNeedsUpdate;

        public ZoomPanController(System.Windows.Controls.Canvas canvas, RenderContext context)
        {
            _canvas = canvas;
            _context = context;
        }

        /// <summary>
        /// 更新渲染上下文
        /// </summary>
        public void UpdateContext(RenderContext context)
        {
            _context = context;
        }

        #region 启用/禁用功能

        /// <summary>
        /// 启用缩放功能
        /// </summary>
        public void EnableZoom()
        {
            // The flag guards make enable and disable idempotent, so a handler is never subscribed
            // twice.
            if (_zoomEnabled || _canvas == null) return;

            _canvas.MouseWheel += OnMouseWheel;
            _zoomEnabled = true;
        }

        /// <summary>
        /// 禁用缩放功能
        /// </summary>
        public void DisableZoom()
        {
            if (!_zoomEnabled || _canvas == null) return;

            _canvas.MouseWheel -= OnMouseWheel;
            _zoomEnabled = false;
        }

        /// <summary>
        /// 启用平移功能
        /// </summary>
        public void EnablePan()
        {
            if (_panEnabled || _canvas == null) return;

            _canvas.MouseLeftButtonDown += OnMouseLeftButtonDown;
            _canvas.MouseLeftButtonUp += OnMouseLeftButtonUp;
            // The hand cursor marks that panning is available; a different hand cursor replaces it
            // during a drag.
            _canvas.Cursor = Cursors.Hand;  // 设置鼠标样式

            _panEnabled = true;
        }

        /// <summary>
        /// 禁用平移功能
        /// </summary>
        public void DisablePan()
        {
            if (!_panEnabled || _canvas == null) return;

            _canvas.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            _canvas.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            _canvas.Cursor = Cursors.Arrow;  // 恢复默认鼠标样式

            _panEnabled = false;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 处理鼠标移动（用于平移）
        /// </summary>
        public void HandleMouseMove(Point currentPos)
        {
            // Moves outside a drag are ignored.
            if (!_isPanning) return;

            // 计算数据空间的偏移量
            double dx = (currentPos.X - _panStartPosition.X) / (_context.ChartArea.Right - _context.ChartArea.Left) * _context.XRange.Range;

            // 计算边界(只允许缩放历史数据的范围)
            double xMin = _context.HasMoreHistory ? double.MinValue : _context.DataBounds.Min;

            // ConfigBounds can only widen the left limit, and only when no more history is
            // expected; NaN means no configured bound.
            if (!double.IsNaN(_context.ConfigBounds.Min) && !_context.HasMoreHistory)
            {
                xMin = Math.Min(xMin, _context.ConfigBounds.Min);
            }

            // The right limit is DataBounds.Max, widened by ConfigBounds.Max, and applies even
            // when more history exists.
            double xMax = _context.DataBounds.Max;

            if (!double.IsNaN(_context.ConfigBounds.Max))
            {
                xMax = Math.Max(xMax, _context.ConfigBounds.Max);
            }

            // 计算平移后的新范围
            double newXScaleMin = _xScaleMinBeforePan - dx;
            // Dragging right moves the window toward smaller values. With a 400 px chart and a
            // range of 100, a +40 px drag gives dx = 10, so [200, 300] becomes [190, 290].
            double newXScaleMax = _xScaleMaxBeforePan - dx;

            // 强制不超过 min（最左侧）
            if (newXScaleMin < xMin)
            {
                // Both ends shift by the same amount, so panning keeps the window's width.
                double adjustment = xMin - newXScaleMin;
                newXScaleMin += adjustment;
                newXScaleMax += adjustment;
            }

            // 强制不超过 max（最右侧）
            if (newXScaleMax > xMax)
            {
                double adjustment = newXScaleMax - xMax;
                newXScaleMin -= adjustment;
                newXScaleMax -= adjustment;

                // 如果调整后左侧超出了，则保持左侧不动，确保范围完整
                if (newXScaleMin < xMin)
                {
                    // A window wider than the limits gets pinned on the left and shrinks. With
                    // limits [0, 50] and window [−10, 70]: shifting right gives [0, 80], shifting
                    // left gives [−30, 50], and pinning gives [0, 50].
                    newXScaleMin = xMin;
                }
            }

            // 避免不必要的刷新
            if (Math.Abs(_context.XRange.Min - newXScaleMin) < 1e-9 && Math.Abs(_context.XRange.Max - newXScaleMax) < 1e-9)
            {
                // A 1e-9 tolerance skips the redraw when clamping left the range unchanged, such
                // as when dragging further against a limit.
                return;
            }

            // 直接更新XRange
            _context.XRange.Min = newXScaleMin;
            _context.XRange.Max = newXScaleMax;

            // Raised right after XRange is written, so handlers see the new range.
            ChartNeedsUpdate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 应用轴偏移（外部轴变化时调用）
        /// </summary>
        public void ApplyAxisOffset(double offset)
        {
            // 如果在拖拽中，也要更新拖拽起始位置，否则下次移动会回弹
            if (_isPanning)
            {
                // Outside a drag the offset is ignored, because the next drag takes a fresh
                // snapshot.
                _xScaleMinBeforePan += offset;
                _xScaleMaxBeforePan += offset;
            }
        }

        /// <summary>
        /// 当前是否在进行平移操作
        /// </summary>
        public bool IsPanning => _isPanning;

        #endregion

        #region 鼠标事件处理

        /// <summary>
        /// 鼠标滚轮事件（缩放）
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A coordinate system is needed to turn the mouse pixel into an axis value.
            if (_canvas == null || _context.XCoordinateSystem == null) return;

            Point position = e.GetPosition(_canvas);

            // 只在图表区域内响应
            if (!IsInChartArea(position)) return;

            // 计算边界(只允许缩放历史数据的范围)
            double xMin = _context.HasMoreHistory ? double.MinValue : _context.DataBounds.Min;

            if (!double.IsNaN(_context.ConfigBounds.Min) && !_context.HasMoreHistory)
            {
                xMin = Math.Min(xMin, _context.ConfigBounds.Min);
            }

            double xMax = _context.DataBounds.Max;

            if (!double.IsNaN(_context.ConfigBounds.Max))
            {
                xMax = Math.Max(xMax, _context.ConfigBounds.Max);
            }

            // Each wheel event scales the range by 0.9 to zoom in or 1.1 to zoom out, whatever the
            // Delta magnitude; a zero delta counts as zooming out.
            double zoomFactor = e.Delta > 0 ? 0.9 : 1.1;
            double valueAtMouse = _context.XCoordinateSystem.PixelToValue(position.X);
            double requestedRange = _context.XRange.Range * zoomFactor;
            // MinVisualRange sets a floor on how far zooming in can go.
            double minRange = _context.MinVisualRange;

            // 应用最小范围限制
            double newRange = Math.Max(requestedRange, minRange);

            // 先按照计划的焦点位置计算
            double newMin = valueAtMouse - (valueAtMouse - _context.XRange.Min) * (newRange / _context.XRange.Range);
            // Keeps the value under the cursor at the same fraction of the window. With range [0,
            // 100] and the mouse at 40, zooming in gives newRange 90, newMin = 40 − 40 × 0.9 = 4
            // and newMax = 94.
            double newMax = newMin + newRange;

            // 如果范围超过了数据可用范围，需要限制
            if (xMin != double.MinValue && xMax != double.MaxValue)
            {
                // Skipped while the left limit is double.MinValue; otherwise zooming out caps the
                // width at the available span.
                double availableRange = xMax - xMin;
                if (newRange > availableRange)
                {
                    newRange = availableRange;
                    // 重新计算边界
                    if (newMin < xMin)
                    {
                        newMin = xMin;
                    }
                    newMax = newMin + newRange;
                }
            }

            // 确保不超过左右边界
            if (newMin < xMin)
            {
                // Shifts the window right to the left limit, keeping its width.
                newMin = xMin;
                newMax = newMin + newRange;
            }
            if (newMax > xMax)
            {
                // Pins the right end. If the window is still wider than the limits, the left end
                // is pinned too and the width shrinks.
                newMax = xMax;
                newMin = newMax - newRange;
                if (newMin < xMin)
                {
                    newMin = xMin;
                }
            }

            // 避免不必要的刷新
            if (Math.Abs(_context.XRange.Min - newMin) < 1e-9 && Math.Abs(_context.XRange.Max - newMax) < 1e-9)
            {
                return;
            }

            // 直接更新XRange
            _context.XRange.Min = newMin;
            _context.XRange.Max = newMax;

            ChartNeedsUpdate?.Invoke(this, EventArgs.Empty);
            // Handled is set only when the range changed, so a wheel event that changes nothing
            // keeps bubbling.
            e.Handled = true;
        }

        /// <summary>
        /// 鼠标左键按下（开始平移）
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_canvas == null) return;

            Point position = e.GetPosition(_canvas);

            // 只在图表区域内响应
            if (!IsInChartArea(position)) return;

            // Snapshots the range and captures the mouse, so the button-up still arrives when
            // released outside the canvas.
            _isPanning = true;
            _panStartPosition = position;
            _xScaleMinBeforePan = _context.XRange.Min;
            _xScaleMaxBeforePan = _context.XRange.Max;
            _canvas.CaptureMouse();

            // 使用HevoHand鼠标样式
            _canvas.Cursor = CursorManager.WeldalioHand;

            e.Handled = true;
        }

        /// <summary>
        /// 鼠标左键释放（结束平移）
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isPanning && _canvas != null)
            {
                _isPanning = false;
                // Releasing capture returns mouse input to normal routing once the drag ends.
                _canvas.ReleaseMouseCapture();

                // 恢复平移鼠标样式
                _canvas.Cursor = Cursors.Hand;

                e.Handled = true;
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 检查位置是否在图表区域内
        /// </summary>
        private bool IsInChartArea(Point position)
        {
            // The bounds are inclusive on every edge, matching the crosshair's hit test.
            return position.X >= _context.ChartArea.Left &&
                   position.X <= _context.ChartArea.Right &&
                   position.Y >= _context.ChartArea.Top &&
                   position.Y <= _context.ChartArea.Bottom;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                // Unsubscribes the canvas handlers, restores the arrow cursor if pan was on, and
                // drops event subscribers, so nothing keeps this controller alive.
                DisableZoom();
                DisablePan();
                ChartNeedsUpdate = null;
                _canvas = null;
            }

            _disposed = true;
        }

        #endregion
    }
}
