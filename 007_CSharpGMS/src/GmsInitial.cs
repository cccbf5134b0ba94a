/*
 * Performs one-time native setup: it loads the core library through InitSdkW with a log callback,
 * applies an optional proxy, then serializes and submits the auth info. GmsSharp owns the single
 * instance and reads IsInitialized from it. The log delegate is kept in a property so it stays
 * alive while native code holds its pointer. The proxy is applied only once IsInitialized is true,
 * and auth info can be resubmitted later through InitAuth.
 */
using CSharpGMS.Business;
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Defines;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace CSharpGMS;

/// <summary>
/// GMS内核初始化
/// </summary>
internal class GmsInitial
{
    /// <summary>
    /// 日志
    /// </summary>
    private ILoggerHandler Logger { get; set; }

    /// <summary>
    /// Target of the native log callback; forwards each line to the configured handler, or drops it
    /// when none is set.
    /// </summary>
    private void LoggerInfo(string log)
    {
        Logger?.OnOutput(log);
    }

    /// <summary>
    /// TIMEOUT
    /// </summary>
    private const uint TIMEOUT = 4;

    /// <summary>
    /// 获取core的地址
    /// </summary>
    private string GetHxSdkPath(GmsSetting setting)
    {
        // An empty path falls back to hxsdk.dll in the current working directory, which is not
        // necessarily the executable's folder.
        if (string.IsNullOrEmpty(setting.GmsHxSdkPath))
        {
            return Path.Combine(Directory.GetCurrentDirectory(), "hxsdk.dll");//执行目录
        }

        return setting.GmsHxSdkPath;
    }

    /// <summary>
    /// 初始化验证
    /// </summary>
    internal bool InitAuth(IAuthHandler authInterface)
    {
        // Returns false only when the handler or its AuthInfo is null; a native call that throws
        // is logged, and the method still returns true.
        if (authInterface != null && authInterface.AuthInfo != null)
        {
            //授权验证
            authInterface.AuthInfo.ClienInfo.UdID = Guid.NewGuid().ToString(); //随记生成
            // The model already holds the UDID generated just above, so every call submits a
            // different udid and also writes it into the caller's object.
            var authModel = authInterface.AuthInfo;
            var options = new JsonSerializerOptions();
            options.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
            var authInfoContent = JsonSerializer.Serialize(authModel, options);
            if (!string.IsNullOrEmpty(authInfoContent))
            {
                // Encoded as GB2312 without a terminator, with the byte count passed alongside it.
                using var authInfo = new PinnedBytes(authInfoContent, EncodingMode.Gbk2312, false);
                try
                {
                    GmsPInvoke.SetAuthInfo(authInfo.GetSourcePtr(0), (uint)authInfo.GetBytesCount());
                }
                catch (Exception ex)
                {
                    Logger?.OnOutput("InitAuth:" + ex.Message);
                }
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// 初始化代理
    /// </summary>
    private void InitialProxy(IProxyHandler handler)
    {
        // Skipped when no handler or proxy info is given, or when InitSdkW has not succeeded.
        if (handler != null && handler.ProxyInfo != null && GmsSharp.Instance.IsInitialized())
        {
            try
            {
                // Each string is null-terminated GB2312; a null or empty value becomes a zero
                // pointer through PinnedBytes.
                using var host = new PinnedBytes(handler.ProxyInfo.Host, EncodingMode.Gbk2312, true);
                using var account = new PinnedBytes(handler.ProxyInfo.Account, EncodingMode.Gbk2312, true);
                using var password = new PinnedBytes(handler.ProxyInfo.Password, EncodingMode.Gbk2312, true);
                GmsPInvoke.SetProxy((int)handler.ProxyInfo.ConnectProxyType, host.GetSourcePtr(0), handler.ProxyInfo.Port, account.GetSourcePtr(0), password.GetSourcePtr(0));
            }
            catch (Exception ex)
            {
                Logger?.OnOutput("GMS Proxy Error:" + ex.Message);
            }
        }
    }

    private GmsHandlers.LogFunctionDelegate LoggerDelegate { get; set; }

    private IntPtr LoggerDelegateIntptr { get; set; }

    /// <summary>
    /// 初始化GMS库
    /// </summary>
    internal bool InitSDK(GmsSetting setting)
    {
        var isSuccess = false;
        // A second call logs and returns false without touching the existing setup.
        if (IsInitialized)
        {
            Logger?.OnOutput("InitSDK: the gms had been Initialized!");
            return default;
        }
        // Level defaults to Info (1) when no logger handler is set.
        var logLevel = (GmsLoggerLevel)(setting.LoggerHandler?.Level ?? GmsLoggerLevel.Info);
        Logger = setting.LoggerHandler;
        // Stored in a property so the delegate stays alive while the library keeps calling
        // LoggerDelegateIntptr.
        LoggerDelegate = new GmsHandlers.LogFunctionDelegate(LoggerInfo);
        LoggerDelegateIntptr = Marshal.GetFunctionPointerForDelegate(LoggerDelegate);
        // Copies the path into a native UTF-16 buffer for the wide-character InitSdkW.
        using var hxSdkPathHandle = new NativeUniString(GetHxSdkPath(setting));
        try
        {
            IsInitialized = isSuccess = GmsPInvoke.InitSdkW((int)logLevel, LoggerDelegateIntptr, TIMEOUT, hxSdkPathHandle.Handle);
            if (!isSuccess)
            {
                Logger?.OnOutput("InitSdk Error!");
            }
        }
        catch (Exception ex)
        {
            Logger?.OnOutput("InitSDK:" + ex.Message);
        }

        // Proxy and auth setup run even after a failed InitSdkW; the proxy step then skips itself,
        // while auth info is still submitted.
        InitialProxy(setting.ProxyHandler);
        // True only when both auth setup and SDK init succeed; GmsSharp.Initialize ignores this
        // value and reads IsInitialized instead.
        return InitAuth(setting.AuthHandler) && isSuccess;

    }

    /// <summary>
    /// 是否初始化
    /// </summary>
    internal bool IsInitialized { get; set; }
}
