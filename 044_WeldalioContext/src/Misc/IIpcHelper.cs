using System;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 提供IPC通信帮助类
    /// </summary>
    public interface IIpcHelper : IWeldalioInterface
    {
        /// <summary>
        /// 异步发送XML数据和长度复制发送到指定目标窗口
        /// </summary>
        /// <param name="targetWnd">目标窗口句柄</param>
        /// <param name="xml">发送的XMl字符串</param>
        /// <param name="length">XML长度</param>
        /// <param name="isEncode">是否需要将XML编码为UTF8</param>
        Task SendCopyDataAsync(nint srcWnd, nint targetWnd, string xml, int length, bool isEncode = true);

        /// <summary>
        /// 同步发送XML数据和长度复制发送到指定目标窗口
        /// </summary>
        /// <param name="targetWnd"></param>
        /// <param name="xml"></param>
        /// <param name="length"></param>
        /// <param name="isEncode"></param>
        void SendCopyXmlData(nint srcWnd, nint targetWnd, string xml, int length, bool isEncode = true);

        /// <summary>
        /// 发送字符串
        /// </summary>
        /// <param name="targetWnd"></param>
        /// <param name="sendStr"></param>
        void SendCopyStrData(nint srcWnd, nint targetWnd, string sendStr);
    }
}
