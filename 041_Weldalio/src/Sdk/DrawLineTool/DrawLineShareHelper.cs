/*
 * Static helpers for line-drawing sharing. They open the community post or detail windows through
 * CommunityManager, raise ConsoleEvents for the community tab, the share manager and version
 * updates, and forward subscribed-plan updates to one event. JumpToSecurity turns a market, code
 * and period string into a change of the primary window's security, followed by a jump to the
 * quotation page. Period strings use GetTransPeriod's encoding, and TRENDID selects the trend
 * page. CurrentSecurity is a static slot read by the share success popup.
 */
using System;
using System.Windows;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk.Community;
using Weldalio.Sdk.FuturePro;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Sdk.DrawLineTool
{
    public static class DrawLineShareHelper
    {
        /// <summary>
        /// Compared with the period string in JumpToSecurity; a match selects the trend page
        /// instead of a periodic chart.
        /// </summary>
        public const string TRENDID = "8192";
        /// <summary>
        /// Market string of the Security passed to the quotation page in JumpToSecurity.
        /// </summary>
        public const string SPECIAL = "SPECIAL";

        private static string _drawlineSharedData;

        public static string DrawLineSharedData
        {
            get { return _drawlineSharedData; }
            set { _drawlineSharedData = value; }
        }

        public static Security CurrentSecurity { get; set; }


        #region Cef相关
        /// <summary>
        /// 周月年K线ID需要移位
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public static string GetTransPeriod(int period)
        {
            // Example: if week's real id is n, the result is n + 1 as a string, while every other
            // period keeps its id. JumpToSecurity applies the same mapping when matching, so both
            // sides agree.
            if ((period == Periods.week.GetRealId()) || (period == Periods.month.GetRealId()) || (period == Periods.year.GetRealId()))
            {
                period++;
            }
            return period.ToString();
        }

        /// <summary>
        /// 打开社区帖子或者详情窗口
        /// </summary>
        /// <param name="isPost">是否是发帖子</param>
        /// <param name="title"></param>
        /// <param name="url"></param>
        public static void ShowDrawLineShareCommunityPostWindow(bool isPost, string title, string url)
        {
            // Post path: the title handler is attached only when this method builds the window, so
            // a window built first by ShowCommunityWindow gets no title hook.
            if (isPost)
            {
                if (CommunityManager.CommunityInstance.PostWindow == null)
                {
                    CommunityManager.CommunityInstance.InitPostWindow();
                    CommunityManager.CommunityInstance.PostWindow.Title = title;
                    // TitleChanged comes from the browser, so the title update is posted to the
                    // WPF dispatcher with BeginInvoke before it touches the window.
                    CommunityManager.CommunityInstance.PostBrowser.webBrowser.TitleChanged += (sender, e) =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action<WeldalioWindow, string>(SetTitleAction),
                           CommunityManager.CommunityInstance.PostWindow, e.Title.ToString());
                    };
                }
                // Each call navigates, restores a minimized window and sets it topmost; the window
                // is not activated here.
                CommunityManager.CommunityInstance.PostBrowser.nagevite(url);
                CommunityManager.CommunityInstance.PostWindow.Show();
                if (CommunityManager.CommunityInstance.PostWindow.WindowState == WindowState.Minimized)
                {
                    CommunityManager.CommunityInstance.PostWindow.WindowState = WindowState.Normal;
                }
                CommunityManager.CommunityInstance.PostWindow.Topmost = true;
            }
            else
            {
                // Detail path: the tab inserted at index 0 becomes selected, which navigates the
                // shared browser and sets the window title.
                TabContentModel tab = new TabContentModel();
                tab.Url = url;
                tab.Title = title;
                if (CommunityManager.CommunityInstance.CommunityWindow == null)
                {
                    CommunityManager.CommunityInstance.InitCommunityWindow();
                }
                CommunityManager.CommunityInstance.CommunityDetailsNavigate.Tablist.Insert(0, tab);
                CommunityManager.CommunityInstance.CommunityWindow.Show();
                if (CommunityManager.CommunityInstance.CommunityWindow.WindowState == WindowState.Minimized)
                {
                    CommunityManager.CommunityInstance.CommunityWindow.WindowState = WindowState.Normal;
                }
            }
        }

        private static void SetTitleAction(WeldalioWindow web_window, string title)
        {
            try
            {
                if (web_window == null) return;
                // Unlike CommunityNavigate.SetTitleAction, this also waits until the window is
                // loaded, so titles reported before the first show are dropped; exceptions are
                // swallowed.
                if (!string.IsNullOrEmpty(title) && web_window.IsLoaded)
                {
                    title = title.GetLimitedTitle();
                    web_window.SetTitleContent(title);
                    web_window.Title = title;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 打开画线社区
        /// </summary>
        /// <param name="security"></param>
        public static void OpenDrawLineCommunity(Security security)
        {
            // The true argument and the security pass through unchanged to ConsoleEvents.
            ConsoleEvents.InvokeOpenCommunityTabEvent(true, security);
        }
        #endregion

        #region 用户管理相关

        /// <summary>
        /// 打开画线分享管理窗口
        /// </summary>
        /// <param name="marketId"></param>
        /// <param name="stockCode"></param>
        /// <param name="period"></param>
        public static void OpenDrawLineShareManagerWindow(string marketId, string stockCode, string period)
        {
            ConsoleEvents.InvokeOpenShareManagerWindowEvent(marketId, stockCode, period);
        }

        /// <summary>
        /// A Func event: with several subscribers, invoking it returns only the last subscriber's
        /// result.
        /// </summary>
        public static event Func<string, string, string, long, long, bool> UpdateSubscribedPlanEventHandler;


        public static bool UpdateSubscribedSharePlan(string market, string code, string periodID, long oldShareID, long newShareID)
        {
            // With no subscriber the update reports false.
            if (UpdateSubscribedPlanEventHandler == null)
            {
                return false;
            }
            return UpdateSubscribedPlanEventHandler.Invoke(market, code, periodID, oldShareID, newShareID);
        }


        #endregion

        #region 图文混排，处理点击历史画线节点跳转
        /// <summary>
        /// 处理点击历史画线节点跳转
        /// </summary>
        /// <param name="marketId"></param>
        /// <param name="stockCode"></param>
        /// <param name="period"></param>
        public static void JumpToSecurity(string marketId, string stockCode, string period)
        {
            // Invoke blocks the caller until the whole jump has run on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var args = new KeyboardElfResultCastArgs();
                // The security change runs first, as if chosen from the keyboard lookup, before
                // the page change below.
                args.new_security = new Security(Market.Parse(marketId), new Core.Code(stockCode));
                args.from_type = where_from_type.keyboard_elf;
                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(args,LayoutWindowManager.PrimaryWindow);

                // A period string that matches no entry, such as an unknown number, falls back to
                // day.
                var id = Periods.day.Key;
                if (period == TRENDID)
                {
                    id = Periods.trend.Key;
                }
                else
                {
                    var list = Helpers.GetAllPeiods(true, true);
                    foreach (var p in list)
                    {
                        // Example: a period string equal to week's real id plus one matches week,
                        // because GetTransPeriod shifts that id; the first matching period wins.
                        var str = GetTransPeriod(p.GetRealId());
                        if (period == str)
                        {
                            id = p.Key;
                            break;
                        }
                    }
                }
                var keyArgs = new KeyboardElfResultCastArgs();
                // The chosen period key is packed into a Security with SPECIAL and passed as the
                // page argument.
                keyArgs.new_security = new Security(DrawLineShareHelper.SPECIAL, id);
                LayoutWindowManager.GetProductWidget(null).GotoPage(PageNames.QuotationPage, keyArgs);
            });
        }
        #endregion

        internal static void OpenClientVersionUpdateWindow()
        {
            ConsoleEvents.InvokeOpenCheckVersionUpdateEvent();
            
            
        }
    }
}
