/*
 * Extension that converts a mouse-related EventArgs into a point relative to the container's mask
 * canvas, so positions share the mask coordinate system.
 */
using Weldalio.DataVisualization.Interface;
using System;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 鼠标相关的方法
    /// </summary>
    internal static class MouseExtension
    {
        /// <summary>
        /// 获取相对指定Container的鼠标位置（Mask坐标系）(设计就根据鼠标事件而生的--2021.11.12)
        /// </summary>
        internal static Point GetMousePoint(this EventArgs e, IGetContainer container)
        {
            // Plain mouse events are measured directly, while ChartEventArgs is unwrapped to its
            // RealEventArgs, cast as a MouseEventArgs.
            if (e is MouseEventArgs mouseEvent)
                return mouseEvent.GetPosition(container.GetElementMask().AsCanvas());
            else if (e is ChartEventArgs chartEvent)
                return (chartEvent.RealEventArgs as MouseEventArgs).GetPosition(container.GetElementMask().AsCanvas());
            // Any other event type yields the point (0,0).
            return new Point();
        }

    }
}
