/*
 * A context-menu entry that opens the multi-stock page for the grid's selection. It can be
 * triggered by a click or by a MultiStockPageAdd event that carries a tile count. Both paths copy
 * the grid's selection into this item, navigate the owner window, and start GetSecuritiesAsync
 * without awaiting it. That method sends a multi-selection as is. Otherwise it fetches a window of
 * rows around the grid's current order position from the local block, a markets list or a block
 * request, then filters the result. WeldalioRiseSecuritiesEvent packs the outcome with the
 * provider's sort settings and raises LastSecurities on the owner window from the UI dispatcher.
 */
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using jalsavan.quote.dm;
using System.Linq;
using Weldalio.BusinessModule;
using Jalsavan.Sdk;
using System;
using Weldalio.UI.Controls;
using jalsavan.quote.front;
using Weldalio.UI;
using jalsavan.webui.dm;
using System.Windows.Threading;
using jalsavan.core;
using Weldalio.Interface.TradingPlanner;
using Weldalio.Util;
using Weldalio.Core.Extension;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization.Component
{
    namespace NewSecurityGrid
    {
        /// <summary>
        /// Jump-menu component. The host calls OnNotifyCustomizedEvent for the events listed in
        /// NeededEvents.
        /// </summary>
        public class MultiStockPageMenu : MenuItem, IPaintGridMenuItem
        {
            #region 成员
            /// <summary>
            /// A private copy of the selection, refilled by SetSelectedSecurities. The list object
            /// itself is never replaced.
            /// </summary>
            private List<Security> _selectedSecurities = new List<Security>();
            /// <summary>
            /// The first selected security. It starts as BadSecurity, so the IsNullOrBad checks
            /// stop both entry paths until a selection has been set.
            /// </summary>
            Security _currentSecurity = Security.BadSecurity;
            #endregion
            #region 属性
            private string _headerTextKey = "SecurityGrid.MultiStockPageFuture";
            public string HeaderTextKey
            {
                get
                {
                    return _headerTextKey;
                }

                set
                {
                    _headerTextKey = value;
                    this.SetHeaderText(value);
                }
            }

            public PaintGridComponentType ComponentType
            {
                get { return PaintGridComponentType.JumpMenu; }
            }

            public bool IsNeedReverseNotify { get; set; }
            public IPaintGridOuterDataProvider DataProvider
            {
                get; set;
            }

            public IPaintGridContainer Containers
            {
                get; set;
            }

            public List<PaintGridEventType> NeededEvents
            {
                get; set;
            }

            public ISecurityGrid SecurityGrid { get; set; }

            #endregion

            #region 构造函数
            public MultiStockPageMenu()
            {
                // Registering MultiStockPageAdd here is what routes that event from the host to
                // OnNotifyCustomizedEvent.
                NeededEvents = new List<PaintGridEventType>();
                NeededEvents.Add(PaintGridEventType.MultiStockPageAdd);
                HeaderTextKey = _headerTextKey;
                this.Click += new RoutedEventHandler(MultiStockPageMenu_Click);
            }

            #endregion
            #region 自己的逻辑
            private void MultiStockPageMenu_Click(object sender, RoutedEventArgs e)
            {
                if (SecurityGrid == null)
                    return;
                // The owner window is needed both for navigation and for raising the result event,
                // so a grid without one does nothing.
                var win = (SecurityGrid as Widget)?.GetOwnerWindow();
                if (win == null)
                    return;
                // The grid's live selection is read again at click time rather than relying on
                // what was stored when the menu opened.
                SetSelectedSecurities((SecurityGrid as ISecurityGridSelectionInterface).SelectedSecurities);
                if (_currentSecurity.IsNullOrBad())
                    return;
                win.MainWidget.GotoPage(PageNames.MultiStockPage);
                // Started and not awaited: the page switch and the action report do not wait for
                // the securities, which arrive later through the LastSecurities event.
                GetSecuritiesAsync();
                Weldalio.Sdk.BratenorControl.SendActionInPage(24985, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "多股同列", "右键" });
            }

            #endregion
            #region 接口实现
            public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
            {
                SetSelectedSecurities(selectedSecurities);
            }
            public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
            {
                if (type == PaintGridEventType.MultiStockPageAdd)
                {
                    // The selection is read straight from the grid because this path is driven by
                    // an event, not by a context-menu opening.
                    var selectedSecurities = (SecurityGrid as ISecurityGridSelectionInterface)?.SelectedSecurities;
                    Security curSecurity = selectedSecurities?.FirstOrDefault();
                    //对期权策略排名页做过滤
                    if (curSecurity == null || curSecurity.Market == Markets.OptionStrategy)
                        return;
                    //多股同列
                    if (selectedSecurities != null)
                        SetSelectedSecurities(selectedSecurities);
                    // Stops here if the copied selection's first entry is null or bad.
                    if (_currentSecurity.IsNullOrBad())
                        return;
                    var currentArgse = e as MultiStockPageArgs;
                    if (currentArgse != null)
                    {
                        // pageNum is the side of a square layout. A Number of 9 gives 3, 16 gives
                        // 4 and 25 gives 5. Any other Number, including 4, falls back to 2, that
                        // is 2 by 2. The same value is sent as both col and row below.
                        int pageNum = 2;
                        if (currentArgse.Number == 9)
                        {
                            pageNum = 3;
                            Weldalio.Sdk.BratenorControl.SendActionInPage(24975, new BratenorKeyInput() { Ctrl_press = true }, BratenorMouseInput.NoneMouse, new string[] { "9图", "多股同列" });
                        }
                        else if (currentArgse.Number == 16)
                        {
                            pageNum = 4;
                            Weldalio.Sdk.BratenorControl.SendActionInPage(24975, new BratenorKeyInput() { Ctrl_press = true }, BratenorMouseInput.NoneMouse, new string[] { "16图", "多股同列" });
                        }
                        else if (currentArgse.Number == 25)
                        {
                            pageNum = 5;
                            Weldalio.Sdk.BratenorControl.SendActionInPage(24975, new BratenorKeyInput() { Ctrl_press = true }, BratenorMouseInput.NoneMouse, new string[] { "25图", "多股同列" });
                        }
                        else
                            Weldalio.Sdk.BratenorControl.SendActionInPage(24975, new BratenorKeyInput() { Ctrl_press = true }, BratenorMouseInput.NoneMouse, new string[] { "4图", "多股同列" });
                        var win = (SecurityGrid as Widget)?.GetOwnerWindow();
                        if (win == null)
                            return;
                        win.MainWidget.GotoPage(PageNames.MultiStockPage);
                        GetSecuritiesAsync();
                        // The tile count change is raised after navigation and after
                        // GetSecuritiesAsync has been started.
                        win.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.MultiStockCountChange, new MutiStockCountChangeArgs() { col = pageNum, row = pageNum });
                    }
                }
            }

            public void RegistComponent()
            {
            }

            public void RemoveComponent()
            {
            }

            #endregion
            #region 辅助
            private void SetSelectedSecurities(List<Security> selectedSecurities)
            {
                // Entries are copied rather than keeping the caller's list, so later changes to
                // the grid's selection do not alter what this item stores. _currentSecurity
                // becomes the first entry, or default when the list is empty.
                _selectedSecurities.Clear();
                foreach (var item in selectedSecurities)
                {
                    _selectedSecurities.Add(item);
                }
                _currentSecurity = _selectedSecurities.FirstOrDefault();
            }

            #endregion
            #region 可移动
            private async Task GetSecuritiesAsync()
            {


                try
                {
                    // With more than one selected security, the page shows exactly those under
                    // local_securities, and no request is made.
                    if (_selectedSecurities != null && _selectedSecurities.Count > 1)
                    {
                        //多选股组合，且 不带板块
                        WeldalioRiseSecuritiesEvent(Blocks.local_securities, _selectedSecurities, _currentSecurity);
                        return;
                    }

                    //增加判断
                    if (_currentSecurity.IsNullOrBad())
                        return;

                    // The request window starts 200 rows before the grid's OrderBegin, clamped at
                    // 0, and its second bound is 400 past that start. OrderBegin 350 gives 150 and
                    // 550, and OrderBegin 50 gives 0 and 400. Sort order and field follow the data
                    // provider.
                    SortArgs sortArgs = new SortArgs(Math.Max(0, DataProvider.OrderBegin - 200),
                                   Math.Max(0, DataProvider.OrderBegin - 200) + 400,
                                   DataProvider.SortOrderType,
                                   DataProvider.SortField
                                   );

                    var lastSecurities = new List<Security>();

                    //  本地板块
                    if (SecurityGrid.GridBlock == Blocks.local_securities)
                    {
                        // ConfigureAwait(false) lets the rest of the method continue off the UI
                        // thread. That is why the result is raised through the dispatcher.
                        lastSecurities = await RequestSecuritiesHelper.SetDisplaySecuritiesFromLocalAsync(SecurityGrid, DataProvider, sortArgs).ConfigureAwait(false);
                    }
                    else if (SecurityGrid.GridBlock.IsMultiMarketsBlock())
                    {
                        {
                            // If the grid has no local markets, lastSecurities stays empty and
                            // nothing is raised.
                            if (SecurityGrid.LocalMarkets != null && SecurityGrid.LocalMarkets.Any())
                            {
                                var sortField = sortArgs.sort_by;
                                if (SecurityGrid is IOptionRankSecurityInterface)
                                {
                                    // Option rank grids sorted by days left are requested sorted
                                    // by option_exercise_day instead. Any other field is passed
                                    // unchanged.
                                    sortField = sortArgs.sort_by.FieldID == Weldalio.CompositeControl.OptionControl.OptionCommon.OptionExpireLeftDays.FieldID ? QuoteFields.option_exercise_day : sortArgs.sort_by;
                                }
                                var protocol = Weldalio.Sdk.NewProtocol.DataCenter;
                                var dmReply = await protocol.RequestMarketsSecurityListV2Async(SecurityGrid.LocalMarkets, sortArgs.begin, sortArgs.count, sortField, sortArgs.order).ConfigureAwait(false);
                                lastSecurities = new MarketListReplyData(dmReply).securities;

                            }
                        }
                    }
                    else
                    {
                        SortedSecurityReply reply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(SecurityGrid.GridBlock, sortArgs);
                        lastSecurities = reply.securities;
                        // A timeout is reported to the host, but whatever securities the reply
                        // holds are still used.
                        if (reply.isTimeOut)
                        {
                            NotifyHostEvent?.Invoke(PaintGridEventType.NetTimeOut, null, null);
                        }
                    }

                    // An empty result raises nothing. Otherwise null, bad and unsupported
                    // securities are dropped, and the rest is raised under the grid's block with
                    // the first selected security as current.
                    if (lastSecurities.Count > 0)
                    {
                        var valideSecrities = new List<Security>();
                        foreach (var security in lastSecurities)
                        {
                            if (!(security.IsNullOrBad()) && (!security.isUnsurpport))
                            {
                                valideSecrities.Add(security);

                            }
                        }
                        var block = SecurityGrid.GridBlock;
                        WeldalioRiseSecuritiesEvent(block, valideSecrities, _currentSecurity);
                    }

                }
                catch (Exception e)
                {
                    // Any failure is logged and swallowed. Both callers have already navigated, so
                    // the page simply gets no LastSecurities event.
                    Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(e, "GoToMultiStockPage");
                }
            }

            private async void HandleMultiStockRequest(ReplyData data)
            {
                var reply = data as SortedCollectionReplyData;
                if (SecurityGrid.GridBlock == Blocks.industry_type && _currentSecurity.Market.Equals(Markets.JalsavanIndex))
                {
                    var dmreply = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(_currentSecurity, new List<QuoteField>()
                    {
                        QuoteFields.security_name
                    });
                    var reply1 = new RealtimeReplyData(dmreply);
                    dmreply.Reset();
                    string indexName = reply1.data[_currentSecurity][QuoteFields.security_name].ValueAsString();
                    WeldalioRiseSecuritiesEvent(new Block(SecurityGrid.GridBlock.id, indexName), reply.securities, _currentSecurity);
                    return;
                }
                Block block = SecurityGrid.GridBlock;
                if (SecurityGrid.GridBlock == Blocks.local_securities)
                {
                    block = new Block(SecurityGrid.GridBlock.id, SecurityGrid.DisplayName);
                }
                if (reply != null && (reply.securities == null || reply.securities.Count == 0))
                {
                    WeldalioRiseSecuritiesEvent(block, SecurityGrid.DisplayedSecurities, _currentSecurity);
                    return;
                }
                WeldalioRiseSecuritiesEvent(block, reply.securities, _currentSecurity);
            }

            private void WeldalioRiseSecuritiesEvent(Block block, List<Security> securities, Security currentSecurity)
            {
                // Invoke runs synchronously on the application dispatcher, so window access and
                // raising the event happen on the UI thread even after ConfigureAwait(false).
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LayoutWindow win = (SecurityGrid as Widget)?.GetOwnerWindow();
                    LastSecuritiesArgs args = new LastSecuritiesArgs()
                    {
                        Block = block,
                        LastSecurities = securities,
                        CurrentSecurity = currentSecurity,
                        SortOrder = DataProvider.SortOrderType,
                        SortFiled = DataProvider.SortField
                    };
                    // If the grid has no owner window at this point, the event is dropped.
                    if (win != null)
                    {
                        win.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.LastSecurities, args);
                    }
                });
            }
            #endregion

            #region 事件
            public event GridNotifyHostEventHandler NotifyHostEvent;

            #endregion
        }
    }
}
