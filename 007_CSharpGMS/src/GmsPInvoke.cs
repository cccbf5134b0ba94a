/*
 * Declares the stdcall entry points of GmsSessionSdk.dll, which the runtime loads on first call.
 * Calls follow an order: InitSdk or InitSdkW first, then proxy and auth setup, then CreateSession
 * and ConnectSessionAsync, then requests, pushes and empty heartbeat packages on the returned
 * handle. Text arguments are raw pointers to byte buffers the caller must keep pinned for the
 * duration of each call. DoRequestAsync and PushGmsMessage take a caller context pointer that is
 * handed back in their callback, and GetSessionState returns an int compared against
 * GMSSessionState values. Unless attributed otherwise, each bool return uses the default 4-byte
 * Win32 BOOL marshaling.
 */
using CSharpGMS.Business.Session;
using System;
using System.Runtime.InteropServices;

namespace CSharpGMS;


internal static class GmsPInvoke
{
    /// <summary>
    /// Bare file name, resolved through the platform's normal native library search.
    /// </summary>
    private const string GMSName = "GmsSessionSdk.dll";

    /// <summary>
    /// 初始化
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern bool InitSdk(int logLevel, IntPtr LogFunction, uint lTimeOutCheckInterval, IntPtr GmsLibPath);

    /// <summary>
    /// 初始化（宽字符）
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]

    internal static extern bool InitSdkW(int logLevel, IntPtr LogFunction, uint lTimeOutCheckInterval, IntPtr GmsLibPath);

    /// <summary>
    /// Takes a native callback pointer for DNS resolution results.
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern void SetDnsResolvedCallback(IntPtr DnsResolvedCallback);

    /// <summary>
    /// 代理设置
    /// </summary>
    /// <param name="host">代理</param>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern void SetProxy(int type, IntPtr host, ushort port, IntPtr accountPtr, IntPtr passwordPtr);

    /// <summary>
    /// 设置auth信息
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern void SetAuthInfo(IntPtr authInfo, uint len);

    /// <summary>
    /// Returns a session handle and reports failure through errorCode. SessionClient passes a
    /// null-terminated UTF-8 JSON server description along with event and push callback pointers,
    /// and those callbacks must stay valid for the session's life.
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern IntPtr CreateSession(IntPtr serverInfo, IntPtr eventCallback, IntPtr serverPushCallback, out int errorCode); //创建连接

    /// <summary>
    /// 销毁连接
    /// </summary>
    /// <param name="hSession">HSESSION</param>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern void DestroySession(IntPtr hSession);

    /// <summary>
    /// 会话连接授权请求
    /// </summary>
    /// <param name="authHead">jsonauth结构</param>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern bool ConnectSessionAsync(IntPtr hSession, IntPtr authHead, uint len);

    /// <summary>
    /// 断开连接
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern void DisConnect(IntPtr hSession);

    /// <summary>
    /// 获取会话
    /// </summary>
    /// <param name="server">server信息指针</param>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern IntPtr GetSession(IntPtr server);

    /// <summary>
    /// 获取回话当前state
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern int GetSessionState(IntPtr hSession);

    /// <summary>
    /// Takes a buffer pointer and returns a length through pBufferLen.
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern bool GetConnectedSite(IntPtr hSession, IntPtr pBuffer, out uint pBufferLen);

    /// <summary>
    /// Takes a site-data buffer pointer to release.
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern void ReleaseSiteData(IntPtr bufferPtr);

    /// <summary>
    /// 异步请求
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern bool DoRequestAsync(IntPtr hSession, IntPtr pContent, IntPtr responseCallback, uint timeoutSecond, ushort serviceType, IntPtr requestHeader, IntPtr requestBody, uint requestBodyLength);

    /// <summary>
    /// 推送信息
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern bool PushGmsMessage(IntPtr sessionHandle, IntPtr contentPtr, IntPtr pushResultCallBack, uint timeoutSecond, ushort serviceType, IntPtr messageHeader, IntPtr messageBody, uint messageBodyLength);

    /// <summary>
    /// 释放内核
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern void ReleaseGmsSessionSdk();

    /// <summary>
    /// 发送空包
    /// </summary>
    [DllImport(GMSName, CallingConvention = CallingConvention.StdCall)]
    internal static extern bool SendEmptyPackage(IntPtr hSession);

    
}
