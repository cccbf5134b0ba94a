using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The SDK's shared helpers: the focused security, the product's feature switches, resource
    /// texts and small conveniences the widgets call by these names.
    /// </summary>
    public static partial class Helpers
    {
        #region 焦点证券

        private static Security _focusSecurity = Security.BadSecurity;

        /// <summary>
        /// Raised on every assignment of <see cref="_Security"/>, before the new value is stored, so
        /// a handler can still compare against the previous security.
        /// </summary>
        public static event Action<Security> FocusSecurityChanged;

        /// <summary>The security the user works on last, set by the grids, charts and pages.</summary>
        public static Security _Security
        {
            get => _focusSecurity;
            set
            {
                FocusSecurityChanged?.Invoke(value);
                _focusSecurity = value;
            }
        }

        #endregion

        #region 运行开关

        /// <summary>Paging direction of the trade detail lists: true pages towards older records.</summary>
        public static bool IsDown { get; set; }

        /// <summary>True while the main chart shows the intraday trend rather than candles.</summary>
        public static bool IsTrend { get; set; }

        /// <summary>Debug/CopyDataXmlDump of DataCenter.xml: dump the copy-data XML exchanged with other programs.</summary>
        public static bool IsCopyDataXmlDumpEnabled { get; set; }

        /// <summary>Debug/Cef/Console of DataCenter.xml: open the browser console.</summary>
        public static bool IsOpenCefConsole { get; set; }

        /// <summary>Writes the indicator diagnostics to the log.</summary>
        public static bool IsIndicatorLogEnabled { get; set; }

        /// <summary>Shows the rise/fall arrows beside prices in the grids.</summary>
        public static bool IsRiseDownFlagShow { get; set; }

        /// <summary>The Hong Kong level-2 flag of the pages was set for this session.</summary>
        public static bool IsSetHKLevel2Flag { get; set; }

        /// <summary>The Hong Kong warrant data was recorded once this session.</summary>
        public static bool IsRecordedHkWiWeiData { get; set; }

        #endregion

        #region 特殊配置

        /// <summary>
        /// The product's feature switches and settings as text (True/False, values, or lists joined
        /// by '|'), filled from the product's configuration at start.
        /// </summary>
        public static Dictionary<Functions, string> SpecialConfigMap { get; set; } = new Dictionary<Functions, string>();

        /// <summary>A switch of the product; def when the product does not set it or sets no boolean.</summary>
        public static bool GetSpecialConfig(Functions func, bool def = false)
            => SpecialConfigMap.TryGetValue(func, out var value) && bool.TryParse(value, out var result) ? result : def;

        /// <summary>A setting of the product; defaultValue when the product does not set it.</summary>
        public static string GetSpecialConfig(Functions func, string defaultValue)
            => SpecialConfigMap.TryGetValue(func, out var value) ? value : defaultValue;

        /// <summary>A list setting ("a|b|c"), empty entries dropped.</summary>
        public static HashSet<string> GetSpecialConfigSet(Functions func)
            => new HashSet<string>(GetSpecialConfig(func, string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));

        public static bool SpecialConfigMapContains(Functions func) => SpecialConfigMap.ContainsKey(func);

        /// <summary>Whether the product hides the grid column of this field id.</summary>
        public static bool IsNeedHideGridHeader(int fieldId)
            => GetSpecialConfigSet(Functions.Function_HideGridHeaderList).Contains(fieldId.ToString());

        /// <summary>
        /// The resource key the product uses in place of org (its "org&gt;replacement|..." map);
        /// org itself when it is not replaced.
        /// </summary>
        public static string GetSpecialResourceKey(string org)
        {
            foreach (var pair in GetSpecialConfigSet(Functions.Functions_ReplaceResourcereMap))
            {
                var parts = pair.Split('>');
                if (parts.Length == 2 && parts[0] == org)
                    return parts[1];
            }
            return org;
        }

        /// <summary>The text of the (possibly replaced) resource key.</summary>
        public static string GetSpecialResourceValue(string org) => TryFindAppStringResource(GetSpecialResourceKey(org));

        #endregion

        #region 资源与文本

        /// <summary>The application's string resource of the key; empty when there is none.</summary>
        public static string TryFindAppStringResource(this string key)
            => Application.Current?.TryFindResource(key) as string ?? string.Empty;

        /// <summary>The text in the script of the current language.</summary>
        public static string GetCNString2LanguageString(string text) => Theme.Languages.GetCurrentLanguageText(text);

        /// <summary>Simplified text turned traditional when the language is traditional Chinese.</summary>
        public static string SC2TC(string text) => Theme.Languages.GetCurrentLanguageText(text, true);

        public static FormattedText MakeFormattedText(string text, Brush brush, double size) => Theme.Fonts.MakeFormattedText(text, brush, size);

        /// <summary>The height of one line of the font key's size plus the margin, in whole pixels.</summary>
        public static int SetHeight(string fontkey, int marginValue) => (int)Math.Ceiling(Theme.Fonts.GetTextHeight(fontkey)) + marginValue;

        #endregion

        #region 系统

        public static void LoopAction(int steps, Action action) => UIHelpers.LoopAction(steps, action);

        public static string GetExeVersion() => Weldalio.Core.Win.Helpers.GetExeVersion();

        public static string GetWindowsVersionName() => Weldalio.Core.Win.Helpers.GetWindowsVersionName();

        public static WinVersion GetWindowsVersion() => (WinVersion)Weldalio.Core.Win.Helpers.GetWindowsVersion();

        public static bool isLatestNetVersion() => DotNetEnvHelper.IsLatestDotnetVersion();

        /// <summary>Windows older than Windows 7 (6.1).</summary>
        public static bool OSIsBelowWin7SP0() => Environment.OSVersion.Version < new Version(6, 1);

        /// <summary>The lines one wheel notch scrolls, as set in Windows.</summary>
        public static int system_scrollwheel_length => SystemParameters.WheelScrollLines;

        public static int GetSystemScrollWheelLength() => SystemParameters.WheelScrollLines;

        #endregion

        #region 数值

        /// <summary>The price reached the limit-up or limit-down price; limits of 0 or less are not set.</summary>
        public static bool IsLimitUpOrLimitDown(double value, double upperlim, double lowerlim)
            => value > 0 && ((upperlim > 0 && value >= upperlim) || (lowerlim > 0 && value <= lowerlim));

        /// <summary>As above, the prices compared at the security's price decimals.</summary>
        public static bool IsLimitUpOrLimitDown(Security security, double value, double upperlim, double lowerlim)
        {
            int decimals = (int)security.Market.Info.DecimalDigits;
            return IsLimitUpOrLimitDown(Math.Round(value, decimals), Math.Round(upperlim, decimals), Math.Round(lowerlim, decimals));
        }

        /// <summary>The market part of a block tree's "market:code" entry: the old numeric market id.</summary>
        public static string GetMarketId(Security security, short oldId) => oldId.ToString();

        /// <summary>
        /// The account of the signed-in user, which names the user's folder under users\; null
        /// before a login.
        /// </summary>
        public static string GetCurUserName() => NewProtocol.CurrentToken?.Info?.Account;

        #endregion
    }
}
