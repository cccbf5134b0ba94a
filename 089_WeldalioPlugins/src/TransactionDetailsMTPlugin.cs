using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.Widgets.TradeDetails;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 逐笔成交 plug-in (id TradingDetailsMT): the trades of the followed security, newest at the bottom, laid
    /// out column-major on 108's <see cref="TradeDetailVisual"/> (time, price, volume or amount, the buy order
    /// and the sell order). Consecutive trades of one level-2 order number are drawn as one merged block
    /// (<see cref="CombineOrder"/>).
    /// </summary>
    public class TransactionDetailsMTPlugin : MTPluginBase<TransactionDetailsMTOptions, TransactionDetailsMTGeneralSettings, TransactionDetailsMTSecureSettings>, ISecuritySettable
    {
        /// <summary>
        /// The picture the level-one layout of an edition shows, relative to the program's folder.
        /// </summary>
        protected string _tradeDetailBkImage = "res/TradeDetail/TradeDetailBk.png";

        private static readonly List<QuoteField> RequestFields = new List<QuoteField>
        {
            QuoteFields.trade_time, QuoteFields.date_time, QuoteFields.latest, QuoteFields.transaction_volume, QuoteFields.volclass,
            QuoteFields.QZXCJL, QuoteFields.QZXCCBHL
        };
        private static readonly List<QuoteField> SubscribeFields = new List<QuoteField>(RequestFields) { QuoteFields.full_code };

        private readonly TradeDetailCache _cache = new TradeDetailCache();
        private readonly TradeDetailPluginAdapter _adapter = new TradeDetailPluginAdapter();
        private readonly TradeDetailVisual _visual = new TradeDetailVisual();
        private readonly List<DataPushJob> _pushJobs = new List<DataPushJob>();
        private Security _security = Security.BadSecurity;
        private double _preClose = double.NaN;
        private double _outstandingShares;
        /// <summary>Cache index of the first trade shown.</summary>
        private int _firstIndex;
        /// <summary>True while the newest trades are shown, so that pushes move the board on.</summary>
        private bool _followLast = true;
        private bool _isRequestingMore;
        /// <summary>True once a request for earlier trades came back empty: the day's first trade is cached.</summary>
        private bool _historyEnded;

        public override bool isLogicSealMember { get; set; } = true;

        public TransactionDetailsMTPlugin(PluginDirectorBase director, string pluginGuid = "")
            : base(director, pluginGuid)
        {
            MTPluginTitleBar.SetTitleKey("Common.Func.TransactionDetails");
            _visual.IsRowHoverable = true;
            _visual.IsRowSelectable = true;
            _visual.IsMouseWheel = true;
            _visual.SelectRowFillKey = BrushKeys.F3;
            _visual.HoverRowFillKey = BrushKeys.F2;
            _visual.ToggleUpDownHandler = OnToggle;
            _visual.SizeChanged += (s, e) => Redraw();
            _cache.UpdateUIChanged = (updateCount, scrollCount) => Dispatcher.BeginInvoke(new Action(() => OnHistoryArrived(updateCount, scrollCount)));
            _cache.UpdateUIPushChanged = count => Dispatcher.BeginInvoke(new Action(Redraw));
            MTPluginContent = PluginMask.ShowMask ? CreateL1Layout() : (UIElement)_visual;
        }

        /// <summary>
        /// What a user without level-2 rights sees: the board under the plug-in mask with its tip.
        /// </summary>
        protected virtual UserControl CreateL1Layout()
        {
            return new UserControl { Content = PluginMask.GenerateCurrentRoleElement(() => (_visual, "TradeDetail.Tip")) };
        }

        public Security Security
        {
            get => _security;
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;
                _cache.security = value;
                _firstIndex = 0;
                _followLast = true;
                _preClose = double.NaN;
                _outstandingShares = 0;
                StopDataFeed();
                StartDataFeed();
            }
        }

        public override void StartDataFeed()
        {
            if (Security.IsNullOrBad(_security))
            {
                return;
            }
            RequestQuote();
            RequestFirstTrades();
        }

        public override void StopDataFeed()
        {
            _pushJobs.Stop();
            _pushJobs.Clear();
            _cache.Clear();
            _isRequestingMore = false;
            _historyEnded = false;
            Redraw();
        }

        public override void MarketChanged(string market)
        {
            // A market's reset (a two-letter market code within the security's market) starts the day again.
            if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                _cache.MarketChanged();
                _followLast = true;
                StopDataFeed();
                StartDataFeed();
            }
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs securityArgs)
            {
                Security = securityArgs.CastSecurity;
            }
        }

        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            var showMoney = new MenuItem { IsCheckable = true, IsChecked = MTOptions.GeneralSettings.ShowMoney };
            showMoney.Header = Environment[TransactionDetailsMTEnvironment.TransactionDetailsMoney];
            showMoney.Click += (s, e) =>
            {
                MTOptions.GeneralSettings.ShowMoney = showMoney.IsChecked;
                SaveSettings();
                Redraw();
            };
            contextMenu.Items.Add(showMoney);
        }

        private IEnvironment Environment => ((PluginDirectorBase)Director).Environment;

        private async void RequestQuote()
        {
            var security = _security;
            var responses = await NewProtocol.DataCenter.RequestRealtimeV2(security, new List<QuoteField> { QuoteFields.prev_close, QuoteFields.shared_capitalization });
            var reply = new RealtimeReplyData(responses);
            if (security != _security || !reply.data.ContainsKey(security))
            {
                return;
            }
            var values = reply.data[security];
            if (values.ContainsKey(QuoteFields.prev_close))
            {
                values[QuoteFields.prev_close].TryValueAsDouble(out _preClose);
            }
            if (values.ContainsKey(QuoteFields.shared_capitalization))
            {
                values[QuoteFields.shared_capitalization].TryValueAsDouble(out _outstandingShares);
            }
            Redraw();
        }

        /// <summary>
        /// The last screenful of trades, then the push for what follows.
        /// </summary>
        private async void RequestFirstTrades()
        {
            var security = _security;
            int count = Math.Max(_adapter.Count, 1);
            var response = await NewProtocol.DataCenter.RequestTransactionDetailV2(security, RequestFields, count, DateTime.MinValue);
            if (security != _security)
            {
                return;
            }
            if (!response.IsTimeOutResponse)
            {
                var reply = new TransactionDetailReplyData(response) { code = security };
                _cache.on_cache_reply(reply, -count, 0, 0);
            }
            var job = NewProtocol.DataCenter.SubscribeTraderDetailV2(security, SubscribeFields);
            job.Pushed += (pushJob, data) => _cache.on_cache_push(new TransactionDetailReplyData(data as DataResponseV2));
            _pushJobs.Add(job);
        }

        /// <summary>
        /// The screenful before the oldest cached trade, asked for when the board is scrolled past its top.
        /// </summary>
        private async void RequestEarlierTrades(int scrollCount)
        {
            if (_isRequestingMore || _historyEnded || _cache.Empty())
            {
                return;
            }
            _isRequestingMore = true;
            var security = _security;
            var end = converter.to_datetime(_cache.begin - 1);
            var response = await NewProtocol.DataCenter.RequestTransactionDetailV2(security, RequestFields, Math.Max(_adapter.Count, 1), end);
            _isRequestingMore = false;
            if (security != _security || response.IsTimeOutResponse)
            {
                return;
            }
            var reply = new TransactionDetailReplyData(response) { code = security };
            _historyEnded = reply.data.Count == 0;
            _cache.OnCacheReplyFullData(reply, scrollCount);
        }

        /// <summary>
        /// Trades put before the cached ones move the shown ones down by their count, less the rows asked to scroll.
        /// </summary>
        private void OnHistoryArrived(int updateCount, int scrollCount)
        {
            if (!_followLast)
            {
                _firstIndex = Math.Max(0, _firstIndex + updateCount - scrollCount);
            }
            Redraw();
        }

        private void OnToggle(ToggleLevel level)
        {
            int step = level == ToggleLevel.UpPage || level == ToggleLevel.DownPage ? Math.Max(_adapter.Count, 1) : 1;
            if (level == ToggleLevel.UpOne || level == ToggleLevel.UpPage)
            {
                if (_firstIndex - step < 0)
                {
                    RequestEarlierTrades(step - _firstIndex);
                }
                _followLast = false;
                _firstIndex = Math.Max(0, _firstIndex - step);
            }
            else
            {
                _firstIndex += step;
                // Back at the newest trades the board follows the push again.
                _followLast = _firstIndex + _adapter.Count >= _cache.Count;
            }
            Redraw();
        }

        private void Redraw()
        {
            double width = _visual.ActualWidth;
            double height = _visual.ActualHeight - _adapter.HEADER_HEIGHT;
            if (width <= 0 || height <= 0 || Security.IsNullOrBad(_security))
            {
                _visual.ClearAll();
                return;
            }
            _adapter.Reset(width, height);
            var data = _followLast
                ? _cache.on_get_last_data(_adapter.Count)
                : _cache.OnGetByPos(_firstIndex, _firstIndex + _adapter.Count - 1);
            _firstIndex = data.CacheIndex;
            var rows = data.valuelist.Select(v => v.Item2).ToList();
            if (_followLast && rows.Count < _adapter.Count)
            {
                // A board larger than what the first request brought fills up with earlier trades.
                RequestEarlierTrades(0);
            }

            var tableItems = new List<TradeDetailBaseItem>();
            var layerItems = new List<TradeDetailBaseItem>();
            AddHeaders(tableItems);
            AddRows(data.valuelist, tableItems);
            AddOrders(rows, data.CacheIndex, true, tableItems, layerItems);
            AddOrders(rows, data.CacheIndex, false, tableItems, layerItems);

            _visual.ResetTableProperty(_adapter.Row, rows.Count, _adapter.Count, _adapter.RowHeight, _adapter.HEADER_HEIGHT,
                _adapter.ROW_MARGIN, _adapter.RowWidth, _adapter.Col);
            _visual.PlotTable(tableItems, layerItems);
            _visual.ReplotSelect();
        }

        private double ColumnLeft(int col) => col * (_adapter.RowWidth + _adapter.ROW_MARGIN);

        private void AddHeaders(List<TradeDetailBaseItem> items)
        {
            bool showMoney = MTOptions.GeneralSettings.ShowMoney;
            for (int col = 0; col < _adapter.Col; col++)
            {
                double left = ColumnLeft(col);
                items.Add(HeaderItem(left, 0, _adapter.TimeWidth, "TradeDetail.Header.Time"));
                items.Add(HeaderItem(left, _adapter.TimeRight, _adapter.PriceWidth, "TradeDetail.Header.Price"));
                var amount = new TradeDetailTextItemBuilder().WithText(showMoney ? Environment[TransactionDetailsMTEnvironment.TransactionDetailsMoney] : Theme.Strings["TradeDetail.Header.Volume"])
                    .WithIsHeader(true).WithFontKey(FontKeys.Smaller).WithForeground(BrushKeys.T3)
                    .WithArea(new Rect(left + _adapter.PriceRight, 0, _adapter.AmountOrQuantityWidth, _adapter.HEADER_HEIGHT)).Build();
                items.Add(amount);
                items.Add(HeaderItem(left, _adapter.AmountOrQuantityRight, _adapter.BuyWidth, "TradeDetail.Header.Buy"));
                items.Add(HeaderItem(left, _adapter.BuyRight, _adapter.SellWidth, "TradeDetail.Header.Sell"));
            }
        }

        private TradeDetailBaseItem HeaderItem(double columnLeft, double left, double width, string key)
        {
            return new TradeDetailTextItemBuilder().WithContentKey(key).WithIsHeader(true).WithFontKey(FontKeys.Smaller)
                .WithForeground(BrushKeys.T3).WithArea(new Rect(columnLeft + left, 0, width, _adapter.HEADER_HEIGHT)).Build();
        }

        private void AddRows(List<Tuple<long, TradeDetailData>> rows, List<TradeDetailBaseItem> items)
        {
            bool showMoney = MTOptions.GeneralSettings.ShowMoney;
            string priceFormat = "F" + _security.GetCodeDecimal();
            for (int i = 0; i < rows.Count; i++)
            {
                var trade = rows[i].Item2;
                double left = ColumnLeft(i / _adapter.Row);
                double top = _adapter.HEADER_HEIGHT + (i % _adapter.Row) * _adapter.RowHeight;
                items.Add(CellItem(converter.to_datetime(rows[i].Item1).ToString("HH:mm:ss"), BrushKeys.T2,
                    new Rect(left, top, _adapter.TimeWidth, _adapter.RowHeight)));
                string priceColor = double.IsNaN(_preClose) ? BrushKeys.DataUnchanged : TradeDetailHelpers.GetPriceColor(trade.LastPrice, _preClose);
                items.Add(CellItem(trade.LastPrice.ToString(priceFormat), priceColor,
                    new Rect(left + _adapter.TimeRight, top, _adapter.PriceWidth, _adapter.RowHeight)));
                string volume = showMoney
                    ? TradeDetailHelpers.FormatAmount(Math.Round(trade.TransactionVolume) * trade.LastPrice)
                    : TradeDetailHelpers.FormatVolume(trade.TransactionVolume, _security);
                items.Add(CellItem(volume, TradeDetailHelpers.GetBidsColor(trade.VolClass),
                    new Rect(left + _adapter.PriceRight, top, _adapter.AmountOrQuantityWidth, _adapter.RowHeight)));
            }
        }

        private static TradeDetailBaseItem CellItem(string text, string foreground, Rect area)
        {
            return new TradeDetailTextItemBuilder().WithText(text).WithForeground(foreground).WithFontKey(FontKeys.Small).WithArea(area).Build();
        }

        /// <summary>
        /// Each run of shown trades that carry one order number of a side (buy or sell; 0 is no order) is one
        /// merged block, its amount and volume taken over the whole order, shown trades or not.
        /// </summary>
        private void AddOrders(List<TradeDetailData> rows, int cacheIndex, bool isBuy, List<TradeDetailBaseItem> items, List<TradeDetailBaseItem> layerItems)
        {
            int begin = 0;
            while (begin < rows.Count)
            {
                int number = isBuy ? rows[begin].BuyOrder : rows[begin].SellOrder;
                int end = begin;
                while (end + 1 < rows.Count && (isBuy ? rows[end + 1].BuyOrder : rows[end + 1].SellOrder) == number)
                {
                    end++;
                }
                if (number > 0)
                {
                    var order = new CombineOrder
                    {
                        Security = _security,
                        OutstandingShares = _outstandingShares,
                        RowCount = _adapter.Row,
                        CacheIndex = cacheIndex,
                        EndIndex = end,
                        IsBuy = isBuy,
                    };
                    double volume = 0, amount = 0;
                    for (int i = begin; i <= end; i++)
                    {
                        volume += rows[i].TransactionVolume;
                        amount += rows[i].TransactionVolume * rows[i].LastPrice;
                    }
                    order.ResetData(begin, amount, number, isBuy ? BrushKeys.DataRise : BrushKeys.DataFall, volume);
                    _cache.GetTopMegerItemData(order);
                    order.GeneralMultiOrderUI(items, layerItems, begin, _adapter, type => OrderTip(order), index => _visual.PlotSelect(index, order.EndIndex));
                }
                begin = end + 1;
            }
        }

        private string OrderTip(CombineOrder order)
        {
            return string.Format("{0} {1}  {2}  {3}  {4}", Theme.Strings[order.IsBuy ? "TradeDetail.BuyIn" : "TradeDetail.SellOut"], order.OrderNumber,
                order.OrderCount, TradeDetailHelpers.FormatVolume(order.Volume, _security), TradeDetailHelpers.FormatAmount(order.Amount));
        }
    }
}
