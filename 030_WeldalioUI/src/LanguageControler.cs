using System;
using System.Windows;
using System.Collections.Generic;

namespace Weldalio.UI
{
    public partial class LanguageControler
    {
        //在类中设置一个私有的静态变量，用来保存类的唯一的实例
        internal static LanguageControler Current { get; set; } = new LanguageControler();
        //设置类的构造函数为私有的，是为了保证该类不被实例化
        private LanguageControler()
        {
        }

        public event LanguageChangedEventHandler LanguageChanged;

        /// <summary>
        /// Also raised by font weight and family changes, so listeners re-read both text and fonts.
        /// </summary>
        internal void RaiseLanguageChanged(string lang_id)
        {
            if (this.LanguageChanged != null)
            {
                LanguageChanged(lang_id);
            }
        }
        /// <summary>
        /// 1.0.1多语言资源地址
        /// </summary>
        /// <remarks>1.0.1多语言资源地址(使用 DataCrew_Resources.zh_cn.xaml)</remarks>
        private readonly List<string> Urls = new List<string>
        {

            "pack://Application:,,,/Weldalio;component/Themes/Language/Common_lang_"
        };
        /// <summary>
        /// 1.0.1获取rul
        /// </summary>
        /// <remarks>1.0.1多语言资源地址(使用 paginationSmallBrush.zh_cn.xaml)</remarks>
        public void AddLanguePath(string[] langurls)
        {
            if (langurls == null)
            {
                return;
            }
            Urls.AddRange(langurls);
        }

        private string _CurrentLanguageID = "zh_cn";

        /// <summary>
        /// 1.0.1当期的语言环境
        /// </summary>
        /// <remarks>1.0.1当期的语言环境(使用 zh_cn/ en_us/ zh_tw)</remarks>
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
            }
        }
        /// <summary>
        /// 1.0.1设置语言
        /// </summary>
        /// <remarks>1.0.1设置语言(使用 zh_cn/ en_us/ zh_tw)</remarks>
        /// <param name="lang_id"></param>
        public void SetLanguage(string lang_id)
        {
            CurrentLanguageID = lang_id;

            var rstemp_d = new ResourceDictionary();//
            foreach (var url in Urls)
            {
                var rd = new ResourceDictionary()
                {
                    Source = new Uri(url + lang_id + ".xaml")
                };
                rstemp_d.MergedDictionaries.Add(rd);
            }

            if (Application.Current.Resources.MergedDictionaries.Count == 0)
            {
                Application.Current.Resources.MergedDictionaries.Add(rstemp_d);
            }
            else
            {
                Application.Current.Resources.MergedDictionaries[0] = rstemp_d;
            }

            RaiseLanguageChanged(lang_id);
        }
        /// <summary>
        /// Sets the language by its type: the id is the member's name.
        /// </summary>
        public void SetLanguage(LanguageType language) => SetLanguage(language.ToString());

        /// <summary>
        /// 1.0.1获取语言
        /// </summary>
        /// <remarks>1.0.1获取语言(使用 zh_cn/ en_us/ zh_tw)</remarks>
        /// <param name="isNeedConvert">false keeps the text as given in every language</param>
        /// <param name="fontBold">how the caller draws the text; the text itself is the same</param>
        /// <param name="useJupName">names the text as a display name; the conversion is the same</param>
        /// <returns></returns>
        public string GetCurrentLanguageText(string text, bool IsMustSimplifed = true, bool isNeedConvert = true, bool fontBold = false, bool useJupName = false)
        {
            string showtext = text;
            if (!isNeedConvert)
            {
                return showtext;
            }
            if (CurrentLanguageID == "zh_tw")
            {
                showtext = SimplifiedToTraditional(text);
            }
            else if (CurrentLanguageID == "zh_cn" && !IsMustSimplifed)
            {
                showtext = TraditionalToSimplified(text);
            }
            return showtext;
        }

        private string SimplifiedToTraditional(string scString)
        {
            return ConvertChinese(scString, ChineseConversionDirection.SimplifiedToTraditional);
        }
        private string TraditionalToSimplified(string scString)
        {
            return ConvertChinese(scString, ChineseConversionDirection.TraditionalToSimplified);
        }

        /// <summary>
        /// 将繁体转成简体
        /// </summary>
        /// <param name="scString"></param>
        /// <returns></returns>
        public string GetSimplifiedStr(string scString)
        {
            if (CurrentLanguageID == "zh_tw")
            {
                return ConvertChinese(scString, ChineseConversionDirection.TraditionalToSimplified);
            }
            else
            {
                return scString;
            }
        }
    }

    public static class LanguageTextExtension
    {
        /// <summary>The text in the current language (callers write <c>"..".GetCurrentLanguageText()</c>).</summary>
        public static string GetCurrentLanguageText(this string text, bool IsMustSimplifed = true, bool isNeedConvert = true)
            => LanguageControler.Current.GetCurrentLanguageText(text, IsMustSimplifed, isNeedConvert);
    }

    public class ThemeLanguageEventArgs : EventArgs
    {
        public string LanguageId { get; set; }
    }
}
