/*
 * Holds one display row of text columns labelled with Display attributes, plus the original
 * DateTime and Security kept as public fields; the constructor fills every member, and XiaDan gets
 * its text from a language lookup instead of an argument.
 */
using Weldalio.Core;
using System;
using System.ComponentModel.DataAnnotations;

namespace Weldalio.Widgets
{
    public class TabHeaderClass
    {
        [Display(Name = "时间")]
        public string time
        {
            get;
            set;
        }
        [Display(Name = "名称")]
        public string name
        {
            get;
            set;
        }
        [Display(Name = "资金净额")]
        public string total
        {
            get;
            set;
        }
        [Display(Name = "涨幅")]
        public string rise_percent
        {
            get;
            set;
        }
        [Display(Name = "")]
        public string XiaDan
        {
            get;
            set;
        }
        /// <summary>
        /// These two are fields, not properties, so WPF bindings cannot reach them.
        /// </summary>
        public DateTime dateTime;
        public Security sec;

        public TabHeaderClass(string ti,string na,string to,string rise,Security se,DateTime dateTime)
        {
            sec = se;
            time = ti;
            name = na;
            total = to;
            rise_percent = rise;
            this.dateTime = dateTime;
            // Fetched once per row, so a row keeps this text after the language changes.
            XiaDan = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("闪电下单", false, false);
        }

    }
}
