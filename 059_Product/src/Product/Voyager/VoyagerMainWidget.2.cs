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
    }
}
