/*
 * Holds the string names used as keys, element names and node paths in the multi-screen window's
 * stored layout; nothing here reads or writes, and other code formats and looks these names up.
 */
using System.Windows;
using Weldalio.Core;
using Jalsavan.Sdk;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    public class MultiScreenConfigKeys
    {
        public const string RootName = "MultiScreenWindow";
        public const string TitleBar = "TitleBar";
        public const string Node = "Node";
        public const string FirstPage = "TitleBar/Node";
        /// <summary>
        /// XPath-style template: string.Format fills {0} with the name attribute of the TitleBar
        /// node whose child Nodes are wanted.
        /// </summary>
        public const string SecondPage = "TitleBar/Node[@name='{0}']/Node";
        /// <summary>
        /// Goes one level below SecondPage: {0} is the top node's name and {1} is the index
        /// attribute of its child, whose Nodes are selected.
        /// </summary>
        public const string ThirdPage = "TitleBar/Node[@name='{0}']/Node[@index='{1}']/Node";
        public const string CommonNode = "CommonNode";
        public const string QuotationPageLastWidgetArgs = "QuotationPageLastWidgetArgs";
        public const string QuotationPageFavouriteWidgetArgs = "QuotationPageFavouriteWidgetArgs";
        public const string QuotationSecurity = "QuotationSecurity";
        public const string QuotationRightSelectedIndex = "QuotationRightSelectedIndex";
        public const string QuotationLeftSelectedIndex = "QuotationLeftSelectedIndex";
        public const string QuotationBottomSelectedIndex = "QuotationBottomSelectedIndex";
        public const string QuotationChartGroupPeriod = "QuotationChartGroupPeriod";
        public const string DrawlineControlVisible = "DrawlineControlVisible";
        public const string MeasureToolTipVisible = "MeasureToolTipVisible";

        //浮动窗口最后位置
        public const string FloatWindowTrendPosition = "FloatWindowTrendPosition";

        /// <summary>
        /// Like FloatWindowTrendPosition, this key stores the last position of a floating window.
        /// </summary>
        public const string FloatWindowCandlePosition = "FloatWindowCandlePosition";
        public const string FloatWindowTickPosition = "FloatWindowTickPosition";

        //行权价升序状态
        public const string OptionExePriceIsAscendant = "OptionExePriceIsAscendant";
        public const string FuturesWatchListFilterSelectTagList = "FuturesWatchListFilterSelectTagList";
    }
}
