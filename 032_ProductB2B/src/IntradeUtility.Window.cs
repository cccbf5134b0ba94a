using System;

namespace Product.B2B
{
    /// <summary>
    /// The order window's check of <see cref="IntradeUtility"/>, in a file of its own: it needs none of
    /// the order client's data fields that the rest of the class waits for.
    /// </summary>
    public static partial class IntradeUtility
    {
        /// <summary>
        /// 窗口是否存在
        /// </summary>
        public static bool IsActiveWindow(int hWnd)
        {
            // Zero and negative handles are rejected before asking the OS, so -1 from
            // GetFirstHandle always reads as not present.
            if (hWnd > 0 && Weldalio.UI.Theming.WinApi.IsWindow(new IntPtr(hWnd)))
            {
                return true;
            }
            return false;
        }
    }
}
