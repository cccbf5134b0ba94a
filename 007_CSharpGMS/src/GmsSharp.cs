/*
 * Provides the process-wide entry point: a lazily created singleton that validates settings, runs
 * GmsInitial once and reports whether the native SDK is ready. SessionClient checks IsInitialized
 * and logs through LoggerInfo, so Initialize must succeed before any session connects.
 */
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Session;
using System;

namespace CSharpGMS;


public class GmsSharp
{
    /// <summary>
    /// GMS设置
    /// </summary>
    private GmsSetting Settings { get;  set; }

    /// <summary>
    /// 懒加载
    /// </summary>
    private static readonly Lazy<GmsSharp> single = new Lazy<GmsSharp>(
        () =>
        {
            return new GmsSharp();
        }
        );



    /// <summary>
    /// GMS初始化器
    /// </summary>
    private readonly GmsInitial _InitialControler = new GmsInitial();

    /// <summary>
    /// 构造函数
    /// </summary>
    protected GmsSharp()
    {

    }

    /// <summary>
    /// 检查设置参数
    /// </summary>
    private bool CheckParams(GmsSetting settings)
    {
        // Rejects null settings and an empty or nonexistent core path; only the file's existence
        // is checked.
        if (settings == null || string.IsNullOrEmpty(settings.GmsHxSdkPath))
        {
            return false;
        }

        if (!System.IO.File.Exists(settings.GmsHxSdkPath))
        {
            return false;
        }

        return true;
    }

    public static GmsSharp Instance
    {
        get
        {
            return single.Value;
        }
    }

    /// <summary>
    /// SDK初始化
    /// </summary>
    public bool Initialize(GmsSetting settings)
    {
        if (!CheckParams(settings))
        {
            settings?.LoggerHandler?.OnOutput("hxsdk.dll wrong path!please check it!"); //日志输出回调
            return false;
        }
        // Settings are kept even if native init then fails, so LoggerInfo can still write log
        // lines.
        Settings = settings; //脏数据
        _InitialControler.InitSDK(settings); //SDK的初始化
        // Returns the initializer's flag rather than InitSDK's result, so a failed auth step still
        // reports success when native init worked.
        return _InitialControler.IsInitialized;
    }

    /// <summary>
    /// 更新授权信息
    /// </summary>
    public bool UpdateAuthInfo(IAuthHandler AuthInfo)
    {
        if (Settings != null)
        {
            Settings.AuthHandler = AuthInfo;
        }

        // Submits auth info even before Initialize; a null handler clears the stored one and
        // returns false.
        return _InitialControler.InitAuth(AuthInfo);
    }

    public void LoggerInfo(string info)
    {
        Settings?.LoggerHandler?.OnOutput(info);
    }

    /// <summary>
    /// 是否初始化
    /// </summary>
    public bool IsInitialized()
    {
        return _InitialControler.IsInitialized;
    }
}
