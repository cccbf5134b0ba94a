using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Weldalio.UI.Controls
{
    public enum FlowType
    {
        /// <summary>
        /// Explicit values keep the numbering fixed if members are reordered or the values are
        /// stored.
        /// </summary>
        FlowOutFromStart = 0,
        FlowOutFromEnd = 1,
        FlowInFromEnd = 2,
        FlowInFromStart = 3,
    }
    public enum ArrowRadioButtonType
    {
        /// <summary>
        /// Left extends outward, Middel hides the middle, Right tucks inward; keep the spelling
        /// Middel as callers use it.
        /// </summary>
        Left,//往左邊延伸出去
        Middel,//隱藏中間
        Right//往右邊內縮進來
    }

    public enum DragCursor
    {
        Grab,
        Grabbing
    }

    public interface IDragMoveAble
    {
        bool dragable { get; set; }
        FrameworkElement DragControl { get; }
    }

    public delegate void ActivateHandler(WeldalioWindow window, object sender, EventArgs e);

    public delegate void CloseHandler(WeldalioWindow window);

    /// <summary>
    /// Set handled to true to stop further processing of the window message.
    /// </summary>
    public delegate IntPtr WindowProc(WeldalioWindow window, IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);
}
