/*
 * Keeps four boolean link switches in one lazily created shared instance and stores them per
 * account in an INI file under the application's users folder. The first access to Instance builds
 * the object and runs Load, which reads the Link section of the account's MutilPeriod.ini when
 * that file exists. Each property setter stores its value and then calls Save, which rewrites all
 * four keys. Load and Save report any exception to the APM statistics center instead of throwing
 * it, so a failed read leaves the defaults in place.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.UI.Theming;
using System;
using System.IO;
using Weldalio.Core.DataModel;

namespace Weldalio.Sdk.Config
{
    public class MutilPeriodLinkConfig
    {
        private static readonly object _lock = new object();
        private static MutilPeriodLinkConfig _instance;
        private bool _datePointLink;
        private bool _indicatorLink;
        /// <summary>
        /// Starts true to match the default that Load uses for ReticleLink, so it reads true even
        /// when no settings file exists.
        /// </summary>
        private bool _reticleLink = true;
        private bool _dateRangeLink;

        public static MutilPeriodLinkConfig Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on the lock from building and
                // loading a second instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new MutilPeriodLinkConfig();
                            _instance.Load();
                        }
                    }
                }

                return _instance;
            }
        }

        public bool DatePointLink
        {
            get => _datePointLink;
            set
            {
                // Persists at once; Save rewrites all four keys, so setting one property also
                // stores the current values of the other three.
                _datePointLink = value;
                Save();
            }
        }

        public bool IndicatorLink
        {
            get => _indicatorLink;
            set
            {
                _indicatorLink = value;
                Save();
            }
        }

        public bool ReticleLink
        {
            get => _reticleLink;
            set
            {
                _reticleLink = value;
                Save();
            }
        }

        public bool DateRangeLink
        {
            get => _dateRangeLink;
            set
            {
                _dateRangeLink = value;
                Save();
            }
        }

        public MutilPeriodLinkConfig()
        {

        }
        public void Load()
        {
            try
            {
                // The path follows the account in the current token at call time, so account A
                // reads from the base directory plus users\A\index_setting\MutilPeriod.ini.
                string settingPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + NewProtocol.CurrentToken.Info.Account + "\\index_setting\\MutilPeriod.ini";
                // With no file the fields keep their initializer values, so only ReticleLink is
                // true.
                if (!File.Exists(settingPath))
                    return;
                IniDictionary paramDic = WeldalioHelper.ParseIniFile(settingPath);
                // Load assigns the backing fields directly, so reading the file does not trigger
                // Save.
                GetBoolFromParam(paramDic, "DatePointLink", "false", false, out _datePointLink);
                GetBoolFromParam(paramDic, "IndicatorLink", "false", false, out _indicatorLink);
                GetBoolFromParam(paramDic, "ReticleLink", "true", true, out _reticleLink);
                GetBoolFromParam(paramDic, "DateRangeLink", "false", false, out _dateRangeLink);
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeriodLinkConfig",
                    Business = "Load"
                }, ex);
            }

        }

        public void Save()
        {
            try
            {
                // The directory has to exist before the profile writes below, so it is created
                // first when missing.
                string settingPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + NewProtocol.CurrentToken.Info.Account + "\\index_setting\\";
                if (!Directory.Exists(settingPath))
                    Directory.CreateDirectory(settingPath);
                settingPath = settingPath + "MutilPeriod.ini";
                // bool.ToString writes "True" or "False", which bool.TryParse in Load reads back
                // regardless of case; section, key and value are all passed as GBK bytes.
                WinApi.WritePrivateProfileString(WeldalioHelper.GbkEncoding.GetBytes("Link"), WeldalioHelper.GbkEncoding.GetBytes("DatePointLink"), WeldalioHelper.GbkEncoding.GetBytes(DatePointLink.ToString()), settingPath);
                WinApi.WritePrivateProfileString(WeldalioHelper.GbkEncoding.GetBytes("Link"), WeldalioHelper.GbkEncoding.GetBytes("IndicatorLink"), WeldalioHelper.GbkEncoding.GetBytes(IndicatorLink.ToString()), settingPath);
                WinApi.WritePrivateProfileString(WeldalioHelper.GbkEncoding.GetBytes("Link"), WeldalioHelper.GbkEncoding.GetBytes("ReticleLink"), WeldalioHelper.GbkEncoding.GetBytes(ReticleLink.ToString()), settingPath);
                WinApi.WritePrivateProfileString(WeldalioHelper.GbkEncoding.GetBytes("Link"), WeldalioHelper.GbkEncoding.GetBytes("DateRangeLink"), WeldalioHelper.GbkEncoding.GetBytes(DateRangeLink.ToString()), settingPath);
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MutilPeriodLinkConfig",
                    Business = "Save"
                }, ex);
            }
        }

        /// <summary>
        /// Reads the key from the Link section with defaultValue as the fallback text, then parses
        /// it; text that is not a boolean, such as "1" or "yes", yields value instead. For example,
        /// a missing ReticleLink key returns "true", which parses to true.
        /// </summary>
        private static void GetBoolFromParam(IniDictionary paramDic, string key, string defaultValue, bool value, out bool result)
        {
            if (!bool.TryParse(ini_file.GetPrivateProfileString(paramDic, "Link", key, defaultValue), out result))
            {
                result = value;
            }
        }
    }
}
