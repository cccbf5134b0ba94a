/*
 * Holds a zero-terminated GBK copy of a managed string in memory from Marshal.AllocHGlobal and
 * exposes its address through Handle for native calls. The constructor converts once. A null input
 * or an out-of-memory failure leaves Handle as IntPtr.Zero, so callers should check for zero
 * before passing it on.
 */
using Weldalio.Core.Protocols;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Sdk.ApmReport
{
    /// <summary>  
    /// 非托管类型和托管类型之间互相转。  
    /// 托管代码“GBK编码”字符串，提供指向“GBK编码”字符串的指针(指向非托管类型)  
    /// </summary>  
    unsafe partial struct NativeGbkString : IDisposable
    {
        /// <summary>  
        /// 0结尾的“GBK编码”字符串。  
        /// </summary>  
        private IntPtr _handle;
        private bool _disposed;

        /// <summary>  
        /// 初始化NativeGbkString类的新实例  
        /// </summary>  
        /// <param name="originalString">托管代码“GBK编码”。</param>  
        public NativeGbkString(string originalString)
        {
            _disposed = false;
            _handle = IntPtr.Zero;

            try
            {
                _handle = this.StringToGbkPtr(originalString); //调用这个函数产生异常。
            }
            catch (OutOfMemoryException)
            {
                // Only out-of-memory is caught here. Other exceptions from the conversion
                // propagate out of the constructor.
                _handle = IntPtr.Zero;
            }
        }


        /// <summary>  
        /// 将托管代码“GBK编码”字符串变成非托管类型zero结尾的"GBK编码"字符串  
        /// </summary>  
        /// <param name="originalString">托管代码“字符串”。</param>  
        private IntPtr StringToGbkPtr(string originalString)
        {
            // A null string maps to a zero handle rather than an empty native string, so nothing
            // is allocated.
            if (originalString == null)
            {
                return IntPtr.Zero;
            }
            // GetMaxByteCount gives the worst-case byte count for this many chars, so any
            // conversion fits. The extra byte allocated below holds the terminator.
            int bufferSize = WeldalioHelper.GbkEncoding.GetMaxByteCount(originalString.Length); //分配缓冲区大小

            IntPtr handle = Marshal.AllocHGlobal((bufferSize + 1)); //多一个字节，给一个0结尾符。
            byte* pb = (byte*)handle;  

            int byteCount;
            fixed (char* chars = originalString)
            {
                // GetBytes returns the number of bytes actually written, which can be below
                // bufferSize. That count is the offset where the zero terminator goes.
                byteCount = WeldalioHelper.GbkEncoding.GetBytes(chars, originalString.Length, pb, bufferSize); //转换编码
            }
            *(pb + byteCount) = 0;  //手动添加0结尾符。
            return handle;
        }

        /// <summary> 
        /// 提供一个指向GBK编码字符串的指针（该字符串设置为非托管类型）。 
        /// </summary>  
        public IntPtr Handle
        {
            get { return _handle; }
        }
    }
}
