/*
 * Switches the application's localisation resources and converts Chinese text between simplified
 * and traditional script according to the current language id. One instance is reached through
 * Current. SetLanguage builds a ResourceDictionary that merges one XAML file per registered path
 * prefix, puts it in slot 0 of the application's merged dictionaries, then raises LanguageChanged.
 * The text helpers read CurrentLanguageID to pick a conversion direction, so they follow whatever
 * id SetLanguage last stored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.UI.Theming;
using System.Runtime.InteropServices;
namespace Weldalio.UI{
public class Language
    {


        public event LanguageChangedEventHandler LanguageChanged;
        /// <summary>
        /// Path prefixes, not full URIs: SetLanguage appends the id and ".xaml", so "zh_tw" turns
        /// the first entry into ".../Common_lang_zh_tw.xaml".
        /// </summary>
        private List<string> Urls = new List<string>() { "pack://Application:,,,/Weldalio.UI;component/Localizations/Common_lang_", "pack://Application:,,,/Weldalio.Widgets;component/lang_" };
        internal static Language Current { get; set; } = new Language();
        private Language()
        {
        }

        private string _CurrentLanguageID = "zh_cn";
        public string CurrentLanguageID
        {
            get
            {
                return _CurrentLanguageID;
            }
            private set
            {
                if (_CurrentLanguageID != value)
                {
                    _CurrentLanguageID = value;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The prefix only takes effect on the next SetLanguage call; dictionaries already loaded
        /// are not changed.
        /// </summary>
        public void AddLanguePath(string langueurl)
        {
            Urls.Add(langueurl);
        }
        public void SetLanguage(string lang_id)
        {

            // The id is stored and the dictionaries are rebuilt even when it equals the current
            // one, so calling again with the same id still reloads and raises the event.
            this.CurrentLanguageID = lang_id;
            ResourceDictionary rdNew = new ResourceDictionary();
            foreach (var item in Urls)
            {
                ResourceDictionary rd = new ResourceDictionary() { Source = new Uri(item + lang_id + ".xaml") };
                rdNew.MergedDictionaries.Add(rd);
            }

            // Slot 0 is treated as the language dictionary: the first call inserts it, and later
            // calls overwrite whatever occupies index 0.
            if (Application.Current.Resources.MergedDictionaries.Count == 0)
            {
                Application.Current.Resources.MergedDictionaries.Add(rdNew);
            }
            else
            {
                Application.Current.Resources.MergedDictionaries[0] = rdNew;
            }

            RaiseLanguageChanged(lang_id);
        }
        internal void RaiseLanguageChanged(string lang_id)
        {
            LanguageChanged?.Invoke(lang_id);
        }


        /// <summary>
        /// 转换语言类型
        /// </summary>
        public string GetCurrentLanguageText(string text, bool IsMustSimplifed = false)
        {
            string retStr = text;
            // "zh_tw" converts to traditional; "zh_cn" converts to simplified unless
            // IsMustSimplifed is true, in which case the text is returned as given; any other id
            // returns the input untouched.
            if (CurrentLanguageID == "zh_tw")
                retStr = SimplifiedToTraditional(text);
            else if (CurrentLanguageID == "zh_cn" && !IsMustSimplifed)
                retStr = TraditionalToSimplified(text);
            return retStr;
        }
        /// <summary>
        /// 简体转换为繁体
        /// </summary>
        /// <param name="scString"></param>
        private string SimplifiedToTraditional(string scString)
        {
            return ConvertChinese(scString, ChineseConversionDirection.SimplifiedToTraditional);
        }
        /// <summary>
        /// 繁体转换为简体
        /// </summary>
        /// <param name="scString"></param>
        private string TraditionalToSimplified(string scString)
        {
            return ConvertChinese(scString, ChineseConversionDirection.TraditionalToSimplified);
        }

        public string GetSimplifiedStr(string scString)
        {
            // Only converts when the current language is "zh_tw"; under every other id the input
            // comes back unchanged.
            if (CurrentLanguageID == "zh_tw")
            {
                return ConvertChinese(scString, ChineseConversionDirection.TraditionalToSimplified);
            }
            else
                return scString;
        }


    }
    public class ThemeLanguageEventArgs : EventArgs
    {
        public string Lang_Id { get; set; }
    }
}
