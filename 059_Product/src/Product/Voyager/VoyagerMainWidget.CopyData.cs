using System;
using System.Runtime.InteropServices;
using Weldalio.Sdk;

namespace Product.Voyager
{
    /// <summary>
    /// The main widget's copy-data entry: the WM_COPYDATA messages that its window receives (from the
    /// trading client and the helper programs) are raised here as <see cref="FuncHandle"/>.
    /// </summary>
    public partial class VoyagerMainWidget
    {
        public event handle_copydata_function FuncHandle;

        /// <summary>
        /// Hands a message that the main window received to the widget's handlers.
        /// </summary>
        public void RaiseCopyData(int hWnd, int type, CopyData.COPYDATASTRUCT_C_SHARP_EX data)
        {
            FuncHandle?.Invoke(hWnd, type, data);
        }

        /// <summary>
        /// The trading client's CPYDATA_SHOW_MINIXD (whether the quotes side shows its mini order window):
        /// the record's data is a 32-bit flag; a non-zero one brings the order window up (or starts the
        /// order client), as the other show commands do; zero or no data asks nothing.
        /// </summary>
        private void handle_trade_window_state(IntPtr data)
        {
            if (data != IntPtr.Zero && Marshal.ReadInt32(data) != 0)
            {
                trade_commands.instance.DoShowXiadan();
            }
        }
    }
}
