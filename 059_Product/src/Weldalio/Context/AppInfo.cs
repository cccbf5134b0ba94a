/*
 * Supplies application facts to the context layer. Product identity comes from VoyagerApplication,
 * publisher and contact details are fixed strings, and paths are derived from the app domain base
 * directory. Culture reads and writes go through Languages. The CurrentCultureChanged event is
 * bridged to Languages.LanguageChanged and stays attached to it only while at least one handler is
 * registered.
 */
using Weldalio.Context;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Product;
using Product.Voyager;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Reflection;

namespace Weldalio.Context
{
    internal class AppInfo : Singleton<AppInfo>, IAppInfo
    {
        private string _description;
        private Action<CultureInfo> _currentCultureChanged;

        public string ProductName => VoyagerApplication.ProductName;
        public string ProductId => VoyagerApplication.ProductId;

        public string Description
        {
            get
            {
                // The description is read from the entry assembly's file version info on first
                // access and then cached. A missing FileDescription is stored as empty, so the
                // lookup is not repeated.
                if (_description == null)
                {
                    _description = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileDescription;
                    if (_description == null)
                    {
                        _description = string.Empty;
                    }
                }
                return _description;
            }
        }

        public string Version => AppHelpers.GetExeVersion();
        public string Author => "示例软件股份有限公司";
        public string CopyRight => @"Copyright © 2020 Sample Software Co., Ltd. All rights reserved.";
        public string Website => @"https://www.sample-software.example/";
        public string Email => @"support@sample-software.example";
        public string Telephone => @"900000";
        public string AppDirectory => AppDomain.CurrentDomain.BaseDirectory;
        public string MainProgram => "happ.exe";
        /// <summary>
        /// Built by appending a fixed relative path, with Windows separators, to AppDirectory.
        /// </summary>
        public string PublicCacheDirectory => AppDirectory + @"\user\public\cache\";

        public CultureInfo CurrentCulture
        {
            get
            {
                return CultureInfo.GetCultureInfo(Languages.CurrentLanguageID);
            }
            set
            {
                LanguageType language;
                // The culture's text is parsed case-insensitively as a LanguageType. A culture
                // with no matching enum value is ignored and the current language stays unchanged.
                if (Enum.TryParse(value.ToString(), true, out language))
                {
                    Languages.SetLanguage(language);
                }
            }
        }

        private void OnLanguageChanged(string lang_id)
        {
            // The language id argument is not used; subscribers get the culture re-read from
            // Languages.
            _currentCultureChanged?.Invoke(CurrentCulture);
        }

        public event Action<CultureInfo> CurrentCultureChanged
        {
            add
            {
                // Hooks Languages.LanguageChanged only for the first subscriber, and the remove
                // accessor unhooks it when the last one leaves, so no handler stays attached with
                // nobody listening.
                if (_currentCultureChanged == null)
                {
                    Languages.LanguageChanged += OnLanguageChanged;
                }
                _currentCultureChanged += value;
            }
            remove
            {
                _currentCultureChanged -= value;
                if (_currentCultureChanged == null)
                {
                    Languages.LanguageChanged -= OnLanguageChanged;
                }
            }
        }
    }
}
