/*
 * Exposes a process-wide GmsSharp singleton that validates settings, drives GmsInitial, and lets
 * SessionClient read back the auth model, license version and logger. Initialize must store the
 * settings before sessions can find the auth model.
 */
using System;
using System.IO;
using CSharpGMS.Business.Auth;
using Weldalio.Gms.Wrapper.Business.Auth;
using static CSharpGMS.GmsHandlers;

namespace CSharpGMS
{
    public class GmsSetting
    {
        public string GmsHxSdkPath { get; set; }
        public IAuthHandler AuthHandler { get; set; }
        public ILoggerHandler LoggerHandler { get; set; }
        public Business.Auth.IProxyHandler ProxyHandler { get; set; }
    }

    public class GmsSharp
    {
        private GmsSetting Settings { get; set; }
        private readonly GmsInitial _InitialControler = new GmsInitial();

        protected GmsSharp()
        {
        }

        /// <summary>
        /// Lazy with default settings creates the instance once, even when several threads ask at
        /// the same time.
        /// </summary>
        private static readonly Lazy<GmsSharp> single = new Lazy<GmsSharp>(()
            => new GmsSharp());


        private bool CheckParams(GmsSetting settings)
        {
            // Rejects null settings, an empty path, or a path to a file that does not exist.
            if (settings == null || string.IsNullOrEmpty(settings.GmsHxSdkPath) || !File.Exists(settings.GmsHxSdkPath))
            {
                return false;
            }

            return true;
        }

        internal AuthInfoModel GetAuthInfoModel()
        {
            return Settings?.AuthHandler?.AuthInfo;
        }
        internal LicenseVersion GetLicenseVersion() {
            return _InitialControler.Version;
        }

        public static GmsSharp Instance
        {
            get { return single.Value; }
        }

        public bool Initialize(GmsSetting settings)
        {
            if (!CheckParams(settings))
            {
                settings?.LoggerHandler?.OnOutput("hxsdk.dll wrong path!please check it!");
                return false;
            }

            Settings = settings;

            // The result shows only whether the SDK is up. An auth failure does not fail
            // Initialize, and a repeat call returns true because IsInitialized is already set.
            _InitialControler.InitSDK(settings);
            return _InitialControler.IsInitialized;
        }

        /// <summary>
        /// Replaces the stored handler when settings exist, then re-runs InitAuth, which assigns a
        /// new UdID and may lower the version to V3.
        /// </summary>
        public bool UpdateAuthInfo(IAuthHandler AuthInfo) {
            if (this.Settings != null) {
                this.Settings.AuthHandler = AuthInfo;
            }
            return this._InitialControler.InitAuth(AuthInfo);
        }
      
        public void LoggerInfo(string info)
        {
            Settings?.LoggerHandler?.OnOutput(info);
        }

        public bool IsInitialized()
        {
            return _InitialControler.IsInitialized;
        }
    }
}
