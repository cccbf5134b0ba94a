/*
 * Names a page to open, either by a single page name or by a path of names; each constructor fills
 * one and leaves the other empty. PageLocations offers shared instances built from names.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public class PageLocation
    {
        ///<summary>
        /// 定位的弹出的页面，如果只有一个位置，则默认为弹出页面
        ///</summary>
        public string PageName { get; } = string.Empty;

        ///<summary>
        /// 定位路径，如果列表中有多个元素，文名文本需用指向相同的目标，且只有最后一个元素被处理
        ///</summary>
        public List<string> PagePath { get; } = new List<string>();

        public PageLocation(string pageName) 
        {
            this.PageName = pageName;
        }

        public PageLocation(List<string> pagePath) 
        {
            // A null path becomes an empty list, and a given list is kept by reference, so the
            // caller's later changes show through.
            this.PagePath = pagePath ?? new List<string>();
        }
    }


    /// <summary>
    /// Each preset is one static instance, and its PagePath list can still be changed by any
    /// caller.
    /// </summary>
    public static class PageLocations 
    {
        public static PageLocation HomePage{ get; } = new PageLocation("HomePage");

        public static PageLocation FirstPage { get; } = new PageLocation("FirstPage");

        public static PageLocation AutoPage { get; } = new PageLocation("AutoPage");

        public static PageLocation SelfStockPage { get; } = new PageLocation("SelfStockPage");

        public static PageLocation QuotationPage { get; } = new PageLocation("QuotationPage");

        public static PageLocation F10Page { get; } = new PageLocation("F10Page");

        public static PageLocation RecentViewedPage { get; } = new PageLocation("RecentViewed");
    }
}
