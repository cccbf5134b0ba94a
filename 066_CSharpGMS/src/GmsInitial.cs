/*
 * Performs the native SDK start-up behind GmsSharp. InitSDK records the logger, hands the SDK a
 * log callback and starts it from the hxsdk.dll path, then applies proxy settings and auth.
 * InitAuth picks the license version from the credentials, stamps a fresh client id and sends the
 * auth JSON as GB2312 bytes; UpdateAuthInfo calls it again later. IsInitialized and Version are
 * the shared state that GmsSharp and SessionClient read back.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Defines;
using System.IO;
using Weldalio.Gms.Wrapper.Business.Auth;

namespace CSharpGMS
{
    internal class GmsInitial
    {
        
        public GmsInitial() {
            Version = LicenseVersion.V4;
        }
        private  const uint TIMEOUT = 4;
        private ILoggerHandler Logger { get; set; }
        /// <summary>
        /// Target of the native log callback. Log lines are dropped when no logger was supplied.
        /// </summary>
        private void LoggerInfo(string log) 
        {
            Logger?.OnOutput(log);
        }
      
        /// <summary>
        /// An empty configured path falls back to hxsdk.dll in the current working directory.
        /// </summary>
        private string GetHxSdkPath(GmsSetting setting)
        {
            if (string.IsNullOrEmpty(setting.GmsHxSdkPath))
            {
                return Path.Combine(Directory.GetCurrentDirectory(), "hxsdk.dll");
            }
            return setting.GmsHxSdkPath;
        }
    
        /// <summary>
        /// Returns true, meaning the V3 license, when either UserId or SessionToken is null or
        /// empty.
        /// </summary>
        private bool CheckV3Protocol(IAuthHandler authInterface)
        {
            if (string.IsNullOrEmpty(authInterface.AuthInfo.LoginInfo.UserId) 
                || string.IsNullOrEmpty(authInterface.AuthInfo.LoginInfo.SessionToken))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever an auth model is present; a failure inside SetAuthInfo is only
        /// logged. This method sets Version to V3 but never back to V4, so later calls with full
        /// credentials keep V3.
        /// </summary>
        internal bool InitAuth(IAuthHandler authInterface)
        {
            if (authInterface != null 
                && authInterface.AuthInfo != null)
            {
                if (CheckV3Protocol(authInterface))
                {
                    Version = LicenseVersion.V3;
                }
                // A new GUID on every call, so each auth update gives the client a new UdID and
                // new trace-id prefixes.
                authInterface.AuthInfo.ClienInfo.UdID = Guid.NewGuid().ToString();
                AuthInfoModel auth = authInterface.AuthInfo;
                string passportJson;
                {
                    var authOptions = new JsonSerializerOptions();
                    authOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
                    passportJson = JsonSerializer.Serialize (auth, authOptions);
                    if (!string.IsNullOrEmpty (passportJson))
                    {
                        // Encoded without a terminator; the byte count is passed alongside the
                        // pointer instead.
                        using (PinnedBytes passNative = new PinnedBytes (passportJson, EncodingMode.Gbk2312))
                        {
                            try
                            {
                                GmsPInvoke.SetAuthInfo (passNative.GetSourcePtr (0), (uint) passNative.GetBytesCount ());
                            }
                            catch (Exception ex)
                            {
                                Logger?.OnOutput ("InitAuth:" + ex.Message);
                            }
                        }
                    }
                }
                return true;
            }
            return false; 
        }

        private void InitialProxy(Business.Auth.IProxyHandler handler)
        {            
            // Runs only once the SDK reports initialized, so InitSDK must call it after InitSdkW.
            // A null host, account or password reaches SetProxy as a zero pointer.
            if (handler != null && handler.ProxyInfo != null && GmsSharp.Instance.IsInitialized())
            {
                try
                {
                    using (PinnedBytes hostBytes = new PinnedBytes (handler.ProxyInfo.Host, EncodingMode.Gbk2312, true))
                    {
                        using (var accBytes = new PinnedBytes(handler.ProxyInfo.Account, EncodingMode.Gbk2312, true))
                        {
                            using (var passBytes = new PinnedBytes(handler.ProxyInfo.Password, EncodingMode.Gbk2312, true))
                            {
                                GmsPInvoke.SetProxy((int)handler.ProxyInfo.ConnectProxyType, hostBytes.GetSourcePtr(0), handler.ProxyInfo.Port, accBytes.GetSourcePtr(0), passBytes.GetSourcePtr(0));
                            }
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    Logger?.OnOutput("GMS Proxy Error:" + ex.Message);
                }
            }
        }


        /// <summary>
        /// Held in properties so the log delegate stays reachable for as long as the native side
        /// may call it.
        /// </summary>
        private GmsHandlers.LogFunctionDelegate LoggerDelegate { get; set; }
        private  IntPtr LoggerDelegateIntptr { get; set; }

        /// <summary>
        /// Returns false on a second call; otherwise true only when both SDK start-up and auth
        /// setup succeed.
        /// </summary>
        internal bool InitSDK(GmsSetting setting)
        {
            // A second call does nothing and returns false, even though the SDK is still
            // initialized.
            if (IsInitialized)
            {
                Logger?.OnOutput("InitSDK: the gms had been Initialized!");
                return false;
            }
            var level = (GmsLoggerLevel)(setting.LoggerHandler != null ? (int)setting.LoggerHandler.Level : (int)GmsLoggerLevel.Info);
            Logger = setting.LoggerHandler;
            
            LoggerDelegate = LoggerInfo;
            LoggerDelegateIntptr = Marshal.GetFunctionPointerForDelegate<GmsHandlers.LogFunctionDelegate>(LoggerDelegate);
            using (var hxSdkPath = new NativeUniString(GetHxSdkPath(setting)))
            {
                try
                {
                    // An exception from InitSdkW is logged and leaves IsInitialized false.
                    IsInitialized =    GmsPInvoke.InitSdkW((int) level, LoggerDelegateIntptr, TIMEOUT, hxSdkPath.Handle);
                    if (!IsInitialized)
                    {
                        Logger?.OnOutput ("InitSdk Error!");
                    }
                }
                catch (Exception ex)
                {
                    Logger?.OnOutput ("InitSDK:" + ex.Message);
                }
            }
            // Proxy setup is skipped if start-up failed, but InitAuth still runs, and the overall
            // result is true only when both succeed.
            InitialProxy(setting.ProxyHandler);
            return  InitAuth(setting.AuthHandler) && IsInitialized;
        }
        
        internal bool IsInitialized { get; set; }
        
        internal LicenseVersion Version { get; set; } = LicenseVersion.V4;

        }
}
