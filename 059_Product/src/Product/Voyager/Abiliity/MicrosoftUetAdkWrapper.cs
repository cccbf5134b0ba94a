/*
 * Implements the Microsoft tracking interface as a lazily created singleton whose methods forward
 * straight to exported functions of Weldalio.UetWrapper.dll through P/Invoke, returning native
 * results unchanged. Strings are marshaled as UTF-16 under the StdCall convention. The DLL is
 * loaded on the first extern call, so a missing file shows up as DllNotFoundException at that call
 * rather than when the instance is made.
 */
using System.Text;
using System.Text.Unicode;
using System.Runtime.InteropServices;

namespace Product.Voyager.Abiliity
{
    class MicrosoftUetAdkWrapper : IMicrosoftAdTrackingWrapper
    {
        static MicrosoftUetAdkWrapper _instance;
        // 常量定义
        public int UEDTagId { get; } = 0;
        public string UEDProductId { get; } = "YOUR_STORE_PRODUCT_ID";
        public bool IsInitSuccess { get; private set; } = false;
        public static MicrosoftUetAdkWrapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MicrosoftUetAdkWrapper();
                }
                return _instance;
            }
        }
        [DllImport("Weldalio.UetWrapper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int UET_Init(string registryKey, string productId, int tagId);
        [DllImport("Weldalio.UetWrapper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int UET_TrackGoal(string action, string label, string category, double revenue, string currency);

        /// <summary>
        /// Declared without CharSet because it takes no strings.
        /// </summary>
        [DllImport("Weldalio.UetWrapper.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void UET_Shutdown();

        /// <summary>
        /// With [Out], the native text is copied back into buffer, and bufferSize tells the native
        /// side how many characters it may write.
        /// </summary>
        [DllImport("Weldalio.UetWrapper.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int UET_GetClickId([Out] StringBuilder buffer, int bufferSize);
        public int UETInit(string registryKey, string productId, int tagId)
        {
            return UET_Init(registryKey, productId, tagId);
        }

        public int UETTrackGoal(string action, string label, string category, double revenue, string currency)
        {
            return UET_TrackGoal(action, label, category, revenue, currency);
        }

        public void UETShutdown()
        {
            UET_Shutdown();
        }

        /// <summary>
        /// Does the same as UETShutdown, so calling both runs the native shutdown twice.
        /// </summary>
        public void Release()
        {
            UET_Shutdown();
        }
        public int UETGetClickId([Out] StringBuilder buffer, int bufferSize)
        {
            return UET_GetClickId(buffer, bufferSize);
        }
    }
}
