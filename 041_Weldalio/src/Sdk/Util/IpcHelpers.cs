using System.Threading.Tasks;


namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// ipc帮助类
    /// </summary>
    public partial class IpcHelpers
    {
        private IpcHelpers() { }


        /// <summary>
        /// 封装XML显示数据所用的消息头
        /// </summary>
        public unsafe struct IpcXmlHead
        {
            /// <summary>
            /// The fields are laid out in declaration order: an 8-byte flag first, then three
            /// 32-bit values, giving 20 bytes in total.
            /// </summary>
            internal fixed sbyte m_szFlag[8];
            internal uint m_ulHeadSize;
            internal uint m_ulPacketLen;		// 数据的总长度
            internal uint m_dwStyle;			// 消息样式,不论是否需要编码，需置编码标志
        }


        /// <summary>
        /// 异步向公式系统发送xml命令用于和Copy操作中的区块保存通信
        /// </summary>
        /// <param name="stcWnd"></param>
        /// <param name="targetWnd"></param>
        /// <param name="xml"></param>
        /// <param name="length"></param>
        /// <param name="isEncode"></param>
        /// <returns></returns>
        public static async Task SendCopyDataAsync(System.IntPtr stcWnd, System.IntPtr targetWnd, string xml, int length, bool isEncode = true)
        {
            // The blocking send runs on a thread-pool thread so the caller's UI thread is not held
            // up while the target window processes the message.
            await Task.Run(() => { SendCopyXmlData(stcWnd, targetWnd, xml, length, isEncode); });
        }
      
        
    }
}
