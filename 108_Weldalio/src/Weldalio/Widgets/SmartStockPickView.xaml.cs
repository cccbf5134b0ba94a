/*
 * Hosts two tabs: index 0 for condition picking and index 1 for saved strategies. Each real tab
 * switch records which page is current on the shared view model, reports a tracking action, and
 * raises SelectionChangedEvent with the new index as sender. It also pushes a user-action tag that
 * is empty on the first selection. Condition data is loaded on the first visit only, while the
 * strategy tab ensures some strategy is checked and loaded. The strategy tab header shows the list
 * count and is rewritten whenever the view model reports a new count.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Sdk;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Widgets
{
    /// <summary>
    /// SmartStockPickView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartStockPickView : UserControl
    {
        #region 事件

        /// <summary>
        /// The sender passed to subscribers is the newly selected tab index, boxed as an int.
        /// </summary>
        public event EventHandler SelectionChangedEvent;

        #endregion

        /// <summary>
        /// -1 means no tab has been handled yet. It lets the first selection push an empty tag, and
        /// later lets repeated selections of the same index be ignored.
        /// </summary>
        public int _oldSelectedIndex = -1;
        private bool _initConditionPage = false;
        private bool _initStrategyPage = false;

        public SmartStockPickView()
        {
            InitializeComponent();
            SmartStockPickVM.CurIntance.MystrategyCountUpdateEvent += MystrategyCountUpdate;
            // The header is set immediately from the current list count, since the event only
            // fires on later changes.
            MystrategyCountUpdate(SmartStockPickVM.CurIntance.SmartStockStrategyList.Count, new EventArgs());
        }
                
        private void StockWarnTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string bratenorTag = "";
            e.Handled = true;

            // SelectionChanged from inner selectors bubbles up here with the tab index unchanged,
            // and such events are ignored.
            if (this.tabControl.SelectedIndex == _oldSelectedIndex)
                return;

            if (tabControl.SelectedIndex == 0)
            {
                bratenorTag = _oldSelectedIndex == -1 ? "" : "选股 Tab 切换: 我的策略 -> 条件选股";
                //条件选股
                _oldSelectedIndex = 0;
                WeldalioBratenor.Current.SendActionNew(25009, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "选股", "智能选股", "条件选股" });
                this.SelectionChangedEvent?.Invoke(this.tabControl.SelectedIndex, e);
                SmartStockPickVM.CurIntance.CurPageIsMyStrategy = false;
                // Condition info is fetched only on the first visit to this tab.
                if (!_initConditionPage)
                {
                    SmartStockPickVM.CurIntance.UpdateConditionInfo();
                    _initConditionPage = true;
                }
                WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(bratenorTag, null);
            }
            else if (tabControl.SelectedIndex == 1)
            {
                bratenorTag = _oldSelectedIndex == -1 ? "" : "选股 Tab 切换: 条件选股 -> 我的策略";
                //我的策略
                _oldSelectedIndex = 1;
                WeldalioBratenor.Current.SendActionNew(25010, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "选股", "智能选股", "我的策略" });
                this.SelectionChangedEvent?.Invoke(this.tabControl.SelectedIndex, e);
                SmartStockPickVM.CurIntance.CurPageIsMyStrategy = true;
                // If no item is checked, the first one is checked and loaded. A checked item is
                // reloaded when it auto-refreshes or on the first visit; otherwise only its
                // auto-refresh flag is copied.
                if (SmartStockPickVM.CurIntance.SmartStockStrategyList?.Count > 0)
                {
                    //解决设置第一条数据无法选中bug
                    SmartStockStrategyItemModel item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.IsChecked);
                    if (item == null)
                    {
                        item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault();
                        item.IsChecked = true;
                        SmartStockPickVM.CurIntance.StrategyChanged(item);
                    }
                    else if (item.IsAutoRefresh || !_initStrategyPage)
                    {
                        SmartStockPickVM.CurIntance.StrategyChanged(item);
                    }
                    else
                    {
                        SmartStockPickVM.CurIntance.AutoRefresh = item.IsAutoRefresh;
                    }
                }
                else
                {
                    // An empty or null list clears the strategy view with an empty string.
                    SmartStockPickVM.CurIntance.StrategyChanged(string.Empty);
                }
                _initStrategyPage = true;
                // The tab-switch user action is pushed on both tabs; here it follows the
                // strategy page setup.
                WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(bratenorTag, null);
            }
        }

        /// <summary>
        /// A blockId of 0 checks and loads the first strategy whatever page is shown. A matching id
        /// is loaded only on the strategy page when it auto-refreshes. An unknown id falls back to
        /// the first item, which is loaded only on the strategy page.
        /// </summary>
        public void SetMystrategyItem(int blockId)
        {
            if (SmartStockPickVM.CurIntance.SmartStockStrategyList?.Count > 0)
            {
                if (blockId != 0)
                {
                    SmartStockStrategyItemModel item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault(p => p.BlockId == blockId);
                    if (item != null)
                    {
                        item.IsChecked = true;
                        if (SmartStockPickVM.CurIntance.CurPageIsMyStrategy && item.IsAutoRefresh)
                        {
                            SmartStockPickVM.CurIntance.StrategyChanged(item);
                        }
                    }
                    else
                    {
                        item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault();
                        item.IsChecked = true;
                        if (SmartStockPickVM.CurIntance.CurPageIsMyStrategy)
                        {
                            SmartStockPickVM.CurIntance.StrategyChanged(item);
                        }
                    }
                }
                else
                {
                    SmartStockStrategyItemModel item = SmartStockPickVM.CurIntance.SmartStockStrategyList.FirstOrDefault();
                    item.IsChecked = true;
                    SmartStockPickVM.CurIntance.StrategyChanged(item);
                }
            }
            else
            {
                SmartStockPickVM.CurIntance.StrategyChanged(string.Empty);
            }
        }

        private void MystrategyCountUpdate(object sender, EventArgs e)
        {
            // The header is reset from its resource key before the count is appended, so suffixes
            // do not pile up. For example, a count of 3 appends "(3)".
            MyStrategyTabItem.set_header_text("SmartStockPick.MyStrategy");
            MyStrategyTabItem.Header += "(" + sender.ToString() + ")";
        }
    }
}
