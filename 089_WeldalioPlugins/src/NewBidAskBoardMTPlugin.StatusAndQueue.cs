/*
 * Drives the bid/ask board's status-dependent layout: it switches the ask and bid panels between
 * full and shrink views, checks the stop_brand field, fetches a suspension reply over HTTP, and
 * shows a delegate order queue at the upper-limit price. UpdateStatusSelf is the branch point:
 * when IsStopBrand is true it shrinks the ask side, calls StopBrand(true) and hides the queue;
 * otherwise it passes the quote dictionary on to change_status_self. ResetDelegateQueue shows the
 * queue and starts _timer_delegate. Each tick queries the order levels for the current security
 * and pushes the results to _queueModel and _delegateInfoModel on the dispatcher. These paths
 * share lastedCache, _security and the _isTaskRunning flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.LayoutManager.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.controls.Rank;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using Weldalio.Widgets;
using OxyPlot;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Weldalio.Sdk.Trade;
using System.Windows.Forms;
using Weldalio.Context.Interface;
using Form = System.Windows.Forms.Form;
using Microsoft.Extensions.Logging;
using Weldalio.Context.Interface.MCP;

using IQuickTipInterface = Weldalio.Widgets.BidAskBoard.IQuickTipInterface;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using EntrustType = Weldalio.Sdk.EntrustType;
namespace Weldalio.Plugins
{
    public partial class NewBidAskBoardMTPlugin : MTPluginBase<NewBidAskBoardMTOptions, NewBidAskBoardMTGeneralSettings, NewBidAskBoardMTSecureSettings>,
        ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields,
        IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial,
        IBidCountShowTypeSettable, IShieldFunctionSettable, IFixedWidget, IMultiStockController, IDisposable,
        IMcpComponentInstance, IMcpGetDataInterface, IClawContext, IMcpCapabilityProvider
    {
        /// <summary>
        /// Restores the full layout on both sides, undoing the shrunk state that
        /// UpdateAskShinkPanelVisibility can set on either side.
        /// </summary>
        public void ControlPanelVisible()
        {
            ask_LeftImage.Visibility = Visibility.Collapsed;
            ShirinkPanel.Visibility = Visibility.Collapsed;
            ask_panel.Visibility = Visibility.Visible;
            bid_LeftImage.Visibility = Visibility.Collapsed;
            BidShirinkPanel.Visibility = Visibility.Collapsed;
            bid_panel.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Reads the cached item for _security at CurTime and passes it to update_data, but only
        /// when data comes from the super-trade cache.
        /// </summary>
        private void UpdateDataBySuperTradeCurTime()
        {
            if (!IsDataFromSuperTradeCache)
            {
                return;
            }
            var dic = TrendDetailsDataCache.instance.GetDataItem(_security, CurTime, list_current_fields).ConvertToObjectDic();
            foreach (var temp in list_current_fields)
            {
                // Fields missing from the cached item are added with a null value, so update_data
                // gets a key for every entry of list_current_fields, not just the ones the cache
                // held.
                if (!dic.ContainsKey(temp))
                {
                    dic[temp] = null;
                }
            }
            update_data(dic);
        }

        /// <summary>
        /// Requests only the RiseLimitState field for one security and converts it to display text.
        /// A null or bad security, a null response, or a reply without that security all give an
        /// empty string.
        /// </summary>
        private static async Task<string> GetLimitUpState(Security code)
        {
            if (Security.IsNullOrBad(code))
            {
                return string.Empty;
            }

            var response = new RealtimeReplyDataV3(await NewProtocol.DataCenter.RequestStatscalcRealtimeV3(new List<Security> { code }, new List<QuoteField> { QuoteFields.RiseLimitState }));
            if (response?.data != null && response.data.TryGetValue(code, out var item))
            {
                return FieldTextConverter.RiseUpLimitStateText(item[QuoteFields.RiseLimitState]);
            }
            return string.Empty;
        }
        #region StopBrand
        /// <summary>
        /// Fetches the suspension reply for a security, stores it in _suspensionReplyData and
        /// returns whether that store is non-null. _stopBrandSecurity holds the last security
        /// requested, so a null security or a repeat of that security skips the HTTP call and
        /// reports the existing store.
        /// </summary>
        private async Task<bool> RequestSuspensionReply(Security security, bool requestAgain = true)
        {
            if (security == null || security.Equals(_stopBrandSecurity))
            {
                return _suspensionReplyData != null;
            }
            _stopBrandSecurity = security;
            // The URL is the base address followed by market(code), built from the market's
            // OldIdOrNewMarket and the security code.
            var url = _suspensionRelpyUrl + string.Format("{0}({1})", security.Market.OldIdOrNewMarket, security.Code);
            var json = await Globals.HttpGetStringAsync(url, false);
            // Another call may have replaced _stopBrandSecurity while this request was in flight.
            // The late reply is then dropped and false returned, so it cannot overwrite the newer
            // security's data.
            if (!security.Equals(_stopBrandSecurity))
            {
                return false;
            }
            if (json != null)
            {
                var response = JsonHelper.DeserializeObjectByString<SuspensionReplyModel>(json);
                if (response != null)
                {
                    // For status -1 with requestAgain set, _stopBrandSecurity is cleared so the
                    // next call fetches again. One retry is also scheduled after five seconds; it
                    // runs only if s is still the plugin's Security and passes false as the second
                    // StopBrand argument.
                    if (response.StatusCode == -1)
                    {
                        if (requestAgain)
                        {
                            _stopBrandSecurity = null;
                            var s = security;
                            Task.Delay(5000).ContinueWith(async _t =>
                            {
                                if (s.Equals(Security))
                                {
                                    await StopBrand(_stopBrand, false);
                                    _stopBrandSecurity = null;
                                }
                            }).ConfigureAwait(false);
                        }
                        _suspensionReplyData = response.Data;
                    }
                    else if (response.StatusCode == -3)
                    {
                        // Status -3 also clears the remembered security when requestAgain is set,
                        // but schedules no retry.
                        if (requestAgain)
                        {
                            _stopBrandSecurity = null;
                        }
                        _suspensionReplyData = response.Data;
                    }
                    else
                    {
                        _suspensionReplyData = response.Data;
                    }
                    // Every status branch stores response.Data, so the return value depends on the
                    // payload whatever the status code was.
                    return _suspensionReplyData != null;
                }
            }
            // A null body or a body that fails to deserialize returns false but leaves
            // _stopBrandSecurity set, so a later call for the same security does not fetch again.
            return false;
        }

        /// <summary>
        /// Returns Helpers.IsSecurityTrading for _security and the stop_brand symbol. The symbol
        /// comes from dic first and falls back to the DataPool value when dic lacks it or holds an
        /// empty string.
        /// </summary>
        private bool IsStopBrand(Dictionary<Field, object> dic)
        {
            var result = false;
            var symbol = "";
            if (dic.TryGetValue(QuoteFields.stop_brand, out var _symbol))
            {
                symbol = _symbol.ValueAsString();
            }
            if (string.IsNullOrEmpty(symbol))
            {
                var _cache = DataPool.GetValue(_security, QuoteFields.stop_brand);
                if (_cache != null)
                {
                    var cacheSymbol = _cache.ValueAsString();
                    if (!string.IsNullOrEmpty(cacheSymbol))
                    {
                        symbol = cacheSymbol;
                    }
                }
            }
            // With no symbol from either source the result stays false.
            if (!string.IsNullOrEmpty(symbol))
            {
                result = Helpers.IsSecurityTrading(_security, symbol);
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Shrinks one side and shows the other in full: true works on the ask side, false on the
        /// bid side. Example with true and IsMultiStock false: IsAskShinkPanelVisible true makes
        /// ShirinkPanel visible and collapses ask_panel and ask_LeftImage; false shows ask_panel
        /// and ask_LeftImage instead. In multi-stock mode only the full panel shows.
        /// </summary>
        private void UpdateAskShinkPanelVisibility(bool isLimitUp = true)
        {
            if (isLimitUp)
            {
                bid_LeftImage.Visibility = Visibility.Collapsed;
                BidShirinkPanel.Visibility = Visibility.Collapsed;
                bid_panel.Visibility = Visibility.Visible;
                ask_panel.Visibility = IsAskShinkPanelVisible && !IsMultiStock ? Visibility.Collapsed : Visibility.Visible;
                ShirinkPanel.Visibility = IsAskShinkPanelVisible && !IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
                ask_LeftImage.Visibility = !IsAskShinkPanelVisible && !IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                ask_LeftImage.Visibility = Visibility.Collapsed;
                ShirinkPanel.Visibility = Visibility.Collapsed;
                ask_panel.Visibility = Visibility.Visible;
                bid_panel.Visibility = IsBidShinkPanelVisible && !IsMultiStock ? Visibility.Collapsed : Visibility.Visible;
                BidShirinkPanel.Visibility = IsBidShinkPanelVisible && !IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
                bid_LeftImage.Visibility = !IsBidShinkPanelVisible && !IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        private async Task UpdateStatusSelf(Dictionary<Field, object> dic)
        {
            if (IsStopBrand(dic))
            {
                // Called with its default true, so only the ask side is shrunk here.
                UpdateAskShinkPanelVisibility();
                await StopBrand(true);
                // The delegate queue is hidden and its timer stopped while IsStopBrand holds.
                ResetDelegateQueue(false);
            }
            else
            {
                await StopBrand(false);
                await change_status_self(dic);
            }
        }
        /// <summary>
        /// Refreshes the delegate queue. ResetDelegateQueue also calls it directly with null
        /// arguments. While a request is running, _isTaskRunning makes any further call return at
        /// once.
        /// </summary>
        private async void _timer_delegate_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            if (_isTaskRunning) return;

            _isTaskRunning = true;
            try
            {
                var oldSecurity = _security;
                // Runs only when lastedCache's full_code matches the current _security and its
                // upperlim parses as a double, so a cache from a previous security never drives a
                // request. The upper-limit value is used as the queue price.
                if (lastedCache.TryGetValue(QuoteFields.full_code, out var oldCode)
                    && oldCode.Equals(oldSecurity)
                    && lastedCache.TryGetValue(QuoteFields.upperlim, out var upper)
                    && upper.TryValueAsDouble(out var limitup))
                {
                    var entrustItems = RankController.GetEntrustItems(oldSecurity, limitup, EntrustType.Delegate);
                    System.Threading.Tasks.Task requestTask = DoRequestDelegate(oldSecurity, limitup, entrustItems);
                    // The request is raced against a five-second delay. If the delay finishes
                    // first, the handler returns without awaiting the request, and the finally
                    // block still runs.
                    System.Threading.Tasks.Task timeoutTask = System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(5));
                    var completedTask = await System.Threading.Tasks.Task.WhenAny(requestTask, timeoutTask);
                    if (completedTask == timeoutTask)
                    {
                        return;
                    }
                    await requestTask;
                }
            }
            finally
            {
                // Runs on every exit, clearing the guard and starting _timer.
                _isTaskRunning = false;
                _timer.Start();
            }

        }
        /// <summary>
        /// Shows the queue only when all of these hold: ShowDelegateQueue is set, ShowCount is not
        /// NotShow, at least one Delegate entrust item exists at the upperlim price, the ask shrink
        /// panel is visible and _stopBrand is false. Otherwise it hides the queue. Without an
        /// upperlim in lastedCache nothing changes.
        /// </summary>
        private async System.Threading.Tasks.Task RefreshDelegateQueueByCache()
        {
            if (lastedCache.TryGetValue(QuoteFields.upperlim, out var upper))
            {
                var entrustItems = RankController.GetEntrustItems(_security, upper.ValueAsDouble(), EntrustType.Delegate);
                if (ShowDelegateQueue && ShowCount != ShowCountMode.NotShow && entrustItems.Count > 0
                    && IsAskShinkPanelVisible && !_stopBrand)
                {
                    // ResetDelegateQueue changes UI elements, so both branches run it on the
                    // dispatcher.
                    await Dispatcher.InvokeAsync(() =>
                    {
                        ResetDelegateQueue(true);
                    });
                }
                else
                {
                    await Dispatcher.InvokeAsync(() =>
                    {
                        ResetDelegateQueue(false);
                    });
                }
            }
        }
        /// <summary>
        /// Showing makes the three queue elements visible, refreshes once at once through the timer
        /// handler, then starts _timer_delegate. Hiding collapses them and stops that timer.
        /// </summary>
        private void ResetDelegateQueue(bool isShow)
        {
            if (isShow)
            {
                _delegateInfo.Visibility = Visibility.Visible;
                _queue.Visibility = Visibility.Visible;
                _tip.Visibility = Visibility.Visible;
                _timer_delegate_Elapsed(null, null);
                _timer_delegate.Start();
            }
            else
            {
                _delegateInfo.Visibility = Visibility.Collapsed;
                _queue.Visibility = Visibility.Collapsed;
                _tip.Visibility = Visibility.Collapsed;
                _timer_delegate.Stop();
            }
        }
        /// <summary>
        /// Queries the order levels of a security at a price, builds the queue display off the UI
        /// thread, and applies the results to the models on the dispatcher.
        /// </summary>
        private async System.Threading.Tasks.Task DoRequestDelegate(Security security, double price, List<EntrustSimpleItem> entrustItems)
        {
            var parameter = DataAccessor.ParameterFactory.Business.CreateOrdersLevelParameters(security, EntrustType.Delegate.GetRequestType(), "1", 200, true);
            parameter.OrderLevelsType = OrderLevelsType.PItem;
            parameter.price = price;

            var response = await DataAccessor.QueryOrdersLevelAsync(parameter);

            IOrderLevel? orderlevel;
            // A bad response or an empty OrderLevels list resets both models and ends the refresh.
            if (!response.IsBad && (orderlevel = response.Data.OrderLevels.FirstOrDefault()) != null)
            {
            }
            else
            {
                await Dispatcher.InvokeAsync(() =>
                {
                    _delegateInfoModel.Reset();
                    _queueModel.Reset();
                });
                return;
            }
            var orderLevcelItems = orderlevel.OrderQueue;
            // Only the first entrust item is used for the front-of-queue lookup. Its WTAmount and
            // WTTime are read only when RefreshTrading returns true.
            var entrustItem = entrustItems.FirstOrDefault();

            // ConfigureAwait(false) lets the calculation continue off the UI thread; the model
            // updates then go back through Dispatcher.InvokeAsync.
            var inital = await QueueDisplayModel.Initializer.CalculateAsync(orderLevcelItems).ConfigureAwait(false);
            await Dispatcher.InvokeAsync(() =>
            {
                _delegateInfoModel.Reset();
                _queueModel.RefreshDetailInfo(inital);
                if (_queueModel.RefreshTrading(entrustItems))
                {
                    // GetFrontInfo uses the queue index that RefreshTrading produced. Only the
                    // last two tuple elements, order_front_count and order_front_volume, are
                    // shown, and a null result leaves the info model reset.
                    var item = RankController.GetFrontInfo(_queueModel.Index, Security, price, entrustItem.WTAmount, entrustItem.WTTime);
                    if (item != null)
                    {
                        var (_, _, order_front_count, order_front_volume) = item.Value;
                        _delegateInfoModel.Refresh(order_front_count, order_front_volume);
                    }
                }
            });
        }
    }

}
