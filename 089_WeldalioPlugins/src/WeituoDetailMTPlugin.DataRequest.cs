/*
 * Loads a quote snapshot for the current Security, starts the order and CheDan lists, and pages
 * older rows into either list on demand. DoRequestAsync resets the paging state and reads previous
 * close, price limits, best bid and ask, the name and stop_brand. It then lays out the panels,
 * starts the cache request, restarts the repeating timer and subscribes to stop_brand. RequestMore
 * and RequestCheDanMore each block overlapping calls with their own flag and record the list size
 * before asking the cache for more rows. Both pass the reply count to OnRequestReturn, which
 * decides whether the matching Load More button stays enabled.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldalio.Plugins
{
    public partial class WeiTuoDetailMTPlugin
    {
        private async Task DoRequestAsync()
        {
            // StopDataFeed stops the timer and both subscriptions and calls Clear, which empties
            // the caches and panels and sets bid and ask to NaN. Nothing from the previous
            // security is left on screen while the new request runs.
            StopDataFeed();
            _isTopToEnd = false;
            _isTopToEndCheDan = false;

            // Both Load More buttons start enabled for a fresh load. OnRequestReturn disables one
            // only after a reply shows that the start of its list has been reached.
            _btnMore.Dispatcher.Invoke(() =>
            {
                _btnMore.IsEnabled = true;
                _btnMoreCheDan.IsEnabled = true;
            });

            Logger.Warning("****请求昨收****", true);
            // Without a usable Security the method stops here, after the reset, and the lists stay
            // empty.
            if (Security.IsNullOrBad(Security))
                return;
            #region 异步请求
            var fields1 = new List<QuoteField> { QuoteFields.security_name, QuoteFields.upperlim, QuoteFields.lowerlim, QuoteFields.prev_close, QuoteFields.stop_brand, QuoteFields.bid_price_1, QuoteFields.ask_price_1 };
            // One snapshot request covers every field read below. Each TryValueAsDouble sits
            // behind a ContainsKey check, so a field missing from the reply leaves its field
            // unchanged. For bid and ask that value is the NaN that Clear has just set.
            var dataResponses = await NewProtocol.DataCenter.RequestRealtimeV2(Security, fields1);
            var reply = new RealtimeReplyData(dataResponses);
            dataResponses.Reset();
            var datas = reply.data;
            if (datas.ContainsKey(Security))
            {
                var fieldDatas = datas[Security];
                if (fieldDatas.ContainsKey(QuoteFields.prev_close))
                {
                    fieldDatas[QuoteFields.prev_close].TryValueAsDouble(out _preClose);
                }
                if (fieldDatas.ContainsKey(QuoteFields.upperlim))
                {
                    fieldDatas[QuoteFields.upperlim].TryValueAsDouble(out _upperLimit);
                }
                if (fieldDatas.ContainsKey(QuoteFields.lowerlim))
                {
                    fieldDatas[QuoteFields.lowerlim].TryValueAsDouble(out _lowerLimit);
                }
                if (fieldDatas.ContainsKey(QuoteFields.bid_price_1))
                {
                    fieldDatas[QuoteFields.bid_price_1].TryValueAsDouble(out _bidPrice);
                }
                if (fieldDatas.ContainsKey(QuoteFields.ask_price_1))
                {
                    fieldDatas[QuoteFields.ask_price_1].TryValueAsDouble(out _askPrice);
                }
                // _codeName must be set before StopBrand, because the StopBrand setter reads
                // _codeName.Length to decide whether to post the title and tip update.
                _codeName = fieldDatas[QuoteFields.security_name].ValueAsString();
                if (fieldDatas.ContainsKey(QuoteFields.stop_brand))
                {
                    // Only the first two characters of stop_brand are kept, which matches the
                    // two-character keys of StopBrandDescriptions. A code shorter than two
                    // characters is used as it is.
                    string code = fieldDatas[QuoteFields.stop_brand].ValueAsString();
                    if (code.Length >= 2)
                    {
                        code = code.Substring(0, 2);
                    }
                    StopBrand = code;
                    // OnStopBrandChange runs here even when the StopBrand setter saw no change.
                    // The bid/ask tracking and the direction header are therefore set up again on
                    // every fresh load.
                    OnStopBrandChange();
                }
            }
            else
            {
                // A reply that does not contain this security ends the load. No panel layout,
                // cache request, timer or stop_brand subscription is started.
                Logger.Warning("****stop****", true);
                return;
            }
            #endregion

            // The panels are sized on the UI thread before the cache request, so RowCount and
            // ColumnsCount are known when the first rows arrive.
            this.Dispatcher.Invoke(() =>
            {
                this.UpdatePanels();
            });

            // The cache request gets the current filter bounds and mode. Once it has completed,
            // the marks are applied again to whatever the panels now show.
            await _caches.StartRequestAsync(true, ValueFilterMin, ValueFilterMax, CurrentFilterMode);
            UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);
            // The timer that asks each order panel for its other data is restarted, except for
            // Shanghai stocks, where it stays stopped.
            RequestTimer.Stop();
            if (!Security.Market.IsOneOfShanghaiStock())
            {
                RequestTimer.Start();
            }
            // The stop_brand push subscription is made last. DoSubscriptionStopBrand makes it only
            // while the widget is visible.
            DoSubscriptionStopBrand();
        }


        private async Task RequestMore(bool IsFromButtonClick = false)
        {
            // While one request is awaiting, a second call returns at once. The finally block
            // clears the flag whether the request succeeds or throws.
            if (_isRequestingMore) return;
            _isRequestingMore = true;

            Dispatcher.Invoke(() =>
            {
                // The button stays disabled for the whole request, and any mouse capture is
                // released.
                _btnMore.IsEnabled = false;
                Mouse.Capture(null);
            });

            // _lastTotalCount holds the size of the list for the current filter mode before the
            // request. OnUpdateWeiTuoChanged subtracts it from the new size to find the rows
            // gained. For example, 300 rows before and 800 after give 500.
            if (CurrentFilterMode.Equals(BidMode.Volume))
            {
                _lastTotalCount = _caches.FilterOrderDataVolume.Count;
            }
            else if (CurrentFilterMode.Equals(BidMode.Money))
            {
                _lastTotalCount = _caches.FilterOrderDataMoney.Count;
            }
            else
            {
                _lastTotalCount = _caches.OrderData.Count;
            }
            try
            {
                int result = await _caches.DoRequestMoreAsync(_valueFilterMin, _valueFilterMax, CurrentFilterMode, IsFromButtonClick);

                // OnRequestReturn re-enables or disables the button from the reply count and
                // records whether the start of the list was reached.
                _isTopToEnd = OnRequestReturn(result, _btnMore);
            }
            catch
            {
                // On failure the button is enabled again so the user can retry. The exception is
                // then rethrown to the caller.
                Dispatcher.Invoke(() => { _btnMore.IsEnabled = true; });
                throw;
            }
            finally
            {
                _isRequestingMore = false;
            }
        }

        private async Task RequestCheDanMore(bool IsFromButtonClick = false)
        {
            // The guard works like the one in RequestMore but uses its own flag, so both lists can
            // page at the same time.
            if (_isRequestingCDMore) return;
            _isRequestingCDMore = true;

            Dispatcher.Invoke(() =>
            {
                _btnMoreCheDan.IsEnabled = false;
            });


            // _lastTotalCountCheDan plays the same role for OnUpdateCheDanChanged that
            // _lastTotalCount plays for the order list.
            if (CurrentFilterMode.Equals(BidMode.Volume))
            {
                _lastTotalCountCheDan = _caches.FilterCheDanDataVolume.Count;
            }
            else if (CurrentFilterMode.Equals(BidMode.Money))
            {
                _lastTotalCountCheDan = _caches.FilterCheDanDataMoney.Count;
            }
            else
            {
                _lastTotalCountCheDan = _caches.CheDanData.Count;
            }

            try
            {
                int result = await _caches.DoRequestMoreCheDanAsync(_valueFilterMin, _valueFilterMax, CurrentFilterMode, IsFromButtonClick);

                // The reply decides the CheDan button's state. Whether the start was reached is
                // stored in _isTopToEndCheDan, which DoRequestAsync and Clear reset to false.
                _isTopToEndCheDan = OnRequestReturn(result, _btnMoreCheDan);
            }
            catch
            {
                // On failure the CheDan button is enabled again and the exception is passed on.
                Dispatcher.Invoke(() => { _btnMoreCheDan.IsEnabled = true; });
                throw;
            }
            finally
            {
                _isRequestingCDMore = false;
            }
        }

        /// <summary>
        /// A reply with 0 to 6999 rows means the start of the data has been reached, so the button
        /// is disabled. A negative count or a count of 7000 or more keeps it enabled. Returns
        /// whether the start was reached; the callers record it in _isTopToEnd and
        /// _isTopToEndCheDan.
        /// </summary>
        private bool OnRequestReturn(int returnCount, WeldalioTextButton button)
        {
            // For example, a reply of 2500 rows disables the button, while 7000 or -1 leaves it
            // enabled.
            var itTopToEnd = (0 <= returnCount && returnCount < 7000);
            Dispatcher.Invoke(() =>
            {
                button.IsEnabled = !itTopToEnd;
            });

            // Marks are applied again after every page, so the highlight colours follow the
            // current mark bounds once the new rows are drawn.
            UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);
            return itTopToEnd;
        }
    }
}
