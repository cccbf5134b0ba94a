using System;
using System.Runtime.InteropServices;
using CSharpGMS.Business.Session.Enum;
using CSharpGMS.defines;

namespace CSharpGMS
{
    /// <summary>
    /// 回调函数
    /// </summary>
    internal static class GmsHandlers
    {
        /// <summary>
        /// SDK回调方法
        /// </summary>
        /// <param name="hSession">SDK句柄</param>
        /// <param name="sessinEvent">事件类型</param>
        /// <param name="error">错误码 0： 成功 ， 非0 错误</param>
        /// <param name="msg">回调信息</param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void SessionEventDelegate(IntPtr hSession, Int32 sessinEvent, Int32 error, IntPtr msg);

        /// <summary>
        /// 请求回调方法
        /// </summary>
        /// <param name="pContent">上下文</param>
        /// <param name="result">错误码 0 成功 非0 失败</param>
        /// <param name="header">返回包 头信息</param>
        /// <param name="headLength">返回包 头长度</param>
        /// <param name="body">返回包 体信息</param>
        /// <param name="bodyLength">返回包 体长度</param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void ResponseDelegate(IntPtr pContent, Int32 result, IntPtr header, UInt32 headLength, IntPtr body, UInt32 bodyLength);


        /// <summary>
        /// 日志回调方法
        /// </summary>
        /// <param name="log">日志信息 ansi </param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        internal delegate void LogFunctionDelegate(string log);

        /// <summary>
        /// 推送消息方法
        /// </summary>
        /// <param name="hSession">SDK句柄</param>
        /// <param name="header">消息头</param>
        /// <param name="headerLength">消息头长度</param>
        /// <param name="body">消息体</param>
        /// <param name="bodyLength">消息体长度</param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void ServerPushDelegate(IntPtr hSession, IntPtr header, UInt32 headerLength, IntPtr body, UInt32 bodyLength);

        /// <summary>
        /// Completion callback for push messages; pContent is the context pointer passed to
        /// SendPushMessage.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate void PushMsgDelegate(IntPtr pContent, Int32 result);
    }

    /// <summary>
    /// Cast to int and passed to InitSdkW as the log level, so these values must match the native
    /// library.
    /// </summary>
    public enum GmsLoggerLevel
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        error = 3,
        Fatal = 4,
    }
}
