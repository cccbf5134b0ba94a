/*
 * Hosts several pages in one grid and shows only the page named by PageName. The first time a name
 * is set, its page is built through a static factory; after that the same page is reused. Setting
 * PageName hides every other child, reports the name to ModuleHost, adds the page to the grid if
 * it is new, and then makes it visible. The factory is static, so replacing it changes page
 * creation for every instance, while each instance keeps its own page cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.NanoApps.LegacyPages
{
    public class ExpandPage : UserControl, Weldalio.Sdk.ModuleModel.IPageSettable
    {
        /// <summary>
        /// 要显示什么页面权交给子类定义ExpandPageFactory来实现
        /// </summary>
        protected static IExpandPageAbstractFactory ExpandPageFactory { get; set; } = new ExpandPageFactory();

        /// <summary>
        /// 通过key在Pages中获取页面
        /// </summary>
        private Dictionary<string, FrameworkElement> Pages = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// 需要显示在这里的页面名称
        /// </summary>
        private string _PageName = string.Empty;
        public string PageName
        {
            get => _PageName;
            set
            {
                #region 其他所有页面变更为不可见
                foreach (var item in MainGrid.Children)
                {
                    if (item is FrameworkElement elem)
                    {
                        // The page already stored under the requested name is left as it is, and
                        // every other child is collapsed. On the first request for a name nothing
                        // matches, so all existing pages are hidden.
                        if (Pages.ContainsKey(value) && elem == Pages[value])
                        {
                            //不能处理key对应的页面
                        }
                        else
                        {
                            //把非key对应的页面都设置为不可见
                            elem.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                #endregion

                //将当前页面切换信息发送给ModuleHost,以便在某个模块开启时，自动以该页面为基准开启组件 for bug: 269
                //组件中有这个需求，场景如下：
                //理财模块开启时，不仅会打开“A股理财组件”，而且还需要知道将窗口切换到哪个页面
                //避免情况：在三板交易页面开启理财功能，A股理财组件会自动出现，但是主壳不会自动进入A股的理财界面
                Weldalio.Sdk.ModuleModel.ModuleHost.CurrentPageName = value;

                #region 把需要显示的页面添加到Pages中,并置为可见【如果需要】
                FrameworkElement targetPage = null;
                // Only a name that is not yet in Pages reaches the factory. The factory's getters
                // build a new page on every read, so this cache is what keeps one page per name
                // and stops it being added to MainGrid twice. For example, setting FuturesPage
                // twice creates and adds the page once; the second set only shows it again.
                if (!Pages.TryGetValue(value, out targetPage))
                {
                    //真新建页面
                    if (value.Equals(Context.Misc.PageNames.NewThreeBoardPage))
                    {
                        targetPage = ExpandPageFactory.GetNewThreeBoardPage;
                    }
                    else if (value.Equals(Context.Misc.PageNames.FuturesPage))
                    {
                        targetPage = ExpandPageFactory.GetFuturesPage;
                    }
                    else if (value.Equals(Context.Misc.PageNames.OptionPage))
                    {
                        targetPage = ExpandPageFactory.GetOptionPage;
                    }
                    else if (value.Equals(Context.Misc.PageNames.ShangHaiGoldPage))
                    {
                        targetPage = ExpandPageFactory.GetShangHaiGoldPage;
                    }
                    else if (value.Equals(Context.Misc.PageNames.BondsPage))
                    {
                        targetPage = ExpandPageFactory.GetBondsPage;
                    }
                    else if (value.Equals(Context.Misc.PageNames.ForeignExchangePage))
                    {
                        targetPage = ExpandPageFactory.GetForeignExchangePage;
                    }
                    Pages.Add(value, targetPage);


                    //添加Page，写在这里，当_PageName发生变更时，才论到判定是否需要使用新的（防止反复添加）
                    this.MainGrid.Children.Add(Pages[value]);
                }
                targetPage.Visibility = Visibility.Visible;
                #endregion
                _PageName = value;
            }
        }
        private Grid MainGrid = new Grid();
        public ExpandPage() => Content = MainGrid;
    }


}
