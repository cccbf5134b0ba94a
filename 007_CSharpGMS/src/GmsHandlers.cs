/*
 * Declares the stdcall delegate types whose function pointers are handed to the native session
 * library: session events, log output, server pushes, request responses and push results.
 * Instances must stay referenced for as long as native code holds their pointers.
 * LogFunctionDelegate marshals its string argument as ANSI.
 */
using System;
using System.Runtime.InteropServices;

namespace CSharpGMS;

/// <summary>
/// 事件处理集合
/// </summary>
internal static class GmsHandlers
{
    /// <summary>
    /// 会话事件
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void SessionEventDelegate(IntPtr hSession, int sessinEvent, int error, IntPtr msg);

    /// <summary>
    /// 输出日志
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    internal delegate void LogFunctionDelegate(string log);


    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void ServerPushDelegate(IntPtr hSession, IntPtr header, uint headerLength, IntPtr body, uint bodyLength);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void ResponseDelegate(IntPtr pContent, int result, IntPtr header, uint headLength, IntPtr body, uint bodyLength);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void PushMsgDelegate(IntPtr pContent, int result);


}
