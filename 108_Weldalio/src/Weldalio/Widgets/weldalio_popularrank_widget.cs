/*
 * Shows one security's popularity rank as text above a table that lists the ranked securities. The
 * constructor builds the layout, configures the hosted table, and starts a five-minute timer. Each
 * tick and each StartDataFeed call run two refreshes without awaiting them. RefreshRankText
 * snapshots _security, fetches its name and then its rank, and writes to the UI only while that
 * snapshot still matches. RefreshTableDataAsync fetches the full list, sorts it by rank, and puts
 * each row's rank change into the table's data pool. Setting Security refreshes only the text, and
 * only while the widget is visible.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Block = Weldalio.Core.Block;
using Timer = System.Timers.Timer;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;



namespace Weldalio.Widgets
{
    #region weldalio_own_data_class

    /// <summary>
    /// JsonPropertyName maps the snake_case keys of a single-security rank reply: a status code and
    /// message around the rank payload.
    /// </summary>
    public class StockRankData
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        [JsonPropertyName("data")]
        public RankInfoData Data { get; set; }
    }
    public class RankInfoData
    {
        [JsonPropertyName("rank_info")]
        public RankInfoDataItem RankInfo { get; set; }
    }
    /// <summary>
    /// UpdateDynamicText uses these as rank, total count and day-over-day change.
    /// </summary>
    public class RankInfoDataItem
    {
        [JsonPropertyName("rank")]
        public int Rank { get; set; }
        [JsonPropertyName("rank_amount")]
        public int RankAmount { get; set; }
        [JsonPropertyName("rank_change")]
        public int RankChange { get; set; }
    }
    public class AllStockRankData
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        [JsonPropertyName("data")]
        public AllRankInfoData Data { get; set; }
    }
    public class AllRankInfoData
    {
        [JsonPropertyName("rank_top")]
        public List<AllRankInfoDataItem> RankTop { get; set; }
    }
    /// <summary>
    /// RankChange is nullable; RefreshTableDataAsync turns a missing value into int.MinValue.
    /// Market and Code form the row's Security.
    /// </summary>
    public class AllRankInfoDataItem
    {
        [JsonPropertyName("rank")]
        public int Rank { get; set; }
        [JsonPropertyName("rank_change")]
        public int? RankChange { get; set; }
        [JsonPropertyName("market")]
        public string Market { get; set; }
        [JsonPropertyName("code")]
        public string Code { get; set; }
    }

    #endregion

    /// <summary>
    /// 个股人气排名
    /// </summary>
    public class PopularRankingWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritySettable, IGetTableControlInterface, IDisposable, ICustomBusinessCast
    {
        /// <summary>
        /// Passed as the second argument to both PopularRankingData requests.
        /// </summary>
        private readonly Security MarketIndexSecurity = new Security(Markets.JalsavanIndex, "881109");
        /// <summary>
        /// TableControl, GetTableControl and IsCustomBusiness all reach the table through casts of
        /// this widget. They depend on it implementing ITableWidgetInterface and
        /// ICustomBusinessCast.
        /// </summary>
        private Widget _tableWidget;

        public PopularRankingWidget()
        {
            DynamicTextBlock = new TextBlock { FontSize = Theme.Fonts.Smaller, Margin = new Thickness(8, 0, 8, 8) };
            TitleTextBlock = new TextBlock { FontSize = Theme.Fonts.Smaller, Margin = new Thickness(8, 8, 8, 4) };
            // Stays BadSecurity until the Security setter runs, so a timer tick before then
            // requests data for it.
            _security = Security.BadSecurity;

            var dock = new DockPanel { LastChildFill = true };
            var textTitle = Theme.Languages.GetCurrentLanguageText("当前个股在“沪深京A股”的人气排名:");
            TitleTextBlock.Text = textTitle;
            TitleTextBlock.SetForegroundKey(BrushKeys.C2);
            dock.Children.Add(TitleTextBlock);
            dock.Children.Add(DynamicTextBlock);
            // Both text blocks dock to the top in the order they were added, keeping the title
            // above the rank line. Because of LastChildFill, the table, added last, fills the
            // remaining space.
            DockPanel.SetDock(TitleTextBlock, Dock.Top);
            DockPanel.SetDock(DynamicTextBlock, Dock.Top);

            _tableWidget = ModuleHost.CreateWidget(WidgetKeys.WeldalioTableWidget);
            dock.Children.Add(_tableWidget);
            _tableWidget.Margin = new Thickness(0, 0, 0, 0);
            DockPanel.SetDock(_tableWidget, Dock.Bottom);

            var headKey = new TableGridIdentity { BoardTypeName = GridBoardTypes.HotStockRank.ToString(), BoardType = (int)GridBoardTypes.HotStockRank };
            // The service sorts ascending on the zero field, whose column heading is set to the
            // rank label.
            var tableService = new StocksQuoteService(headKey, QuoteFields.zero, SortOrder.ascending, "", false);
            tableService.SetZeroIndexText("排名");
            tableService.Block = new Block(-10, "人气排名");

            TableControl.ConfigureQuoteService(tableService);
            TableControl.FontSize = Theme.Fonts.Small;
            TableControl.IsCanClickHeader = false;
            TableControl.ListUnSupprotPushField = new List<Field>() { QuoteFields.JRPM };
            // The first three columns stay frozen. Header clicks and column dragging are off, and
            // rows arrive already in rank order from RefreshTableDataAsync.
            TableControl.FrozenColumnCount = 3;
            TableControl.EnableDragColumn = false;

            // 整体布局
            Child = dock;

            // Ticks begin here, before any StartDataFeed call or Security assignment.
            StartTimer();
        }

        /// <summary> 行情表格控件 </summary>
        private QuotationTableControl TableControl => (_tableWidget as ITableWidgetInterface).GetTableControl() as QuotationTableControl;
        public void StartTimer()
        {
            // 300000 ms is five minutes.
            timer = new Timer(300000);
            // Elapsed fires on a thread-pool thread, so both refreshes hand their UI writes to a
            // dispatcher.
            timer.Elapsed += TickHandler;
            timer.Enabled = true;
        }
        private void TickHandler(object sender, ElapsedEventArgs e)
        {
            // Neither call is awaited, so the two requests run side by side and the handler
            // returns at once.
            RefreshRankText();
            RefreshTableDataAsync();
        }
        public async Task RefreshRankText()
        {
            // The snapshot is compared with _security after each await, so stale replies are
            // dropped. For example, if Security changes from A to B mid-request, Equals(A, B) is
            // false and A's name and rank are never shown.
            var security = _security;
            var response = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { security }, new List<QuoteField>() { QuoteFields.security_name });
            var result = new RealtimeReplyDataWithCache(response);
            // Takes the first reply entry's field dictionary. The title changes only when that
            // entry has a security_name value; otherwise the previous title stays.
            if ((result.Data?.Values)?.FirstOrDefault() is { } securityDatas && securityDatas.TryGetValue(QuoteFields.security_name, out var securityName))
            {
                string textTitle = Theme.Languages.GetCurrentLanguageText($"{securityName} 在“沪深京A股”的人气排名:");
                // Awaits started from a timer tick may resume off the UI thread, so text-block
                // writes go through the application dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Equals(security, _security))
                        TitleTextBlock.Text = textTitle;
                }));
            }
            var info = await RequestCurrentSecurity(security);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!Equals(security, _security))
                {
                    return;
                }
                // A null rank reply becomes the -1 sentinel, which renders placeholders.
                if (info == null)
                {
                    UpdateDynamicText(-1, -1, -1);
                    return;
                }
                UpdateDynamicText(info.Rank, info.RankAmount, info.RankChange);
            }));
        }
        /// <summary>
        /// Rebuilds the line as "rank/total, change text, coloured count, unit". When the rank is
        /// -1, dashes replace every number.
        /// </summary>
        private void UpdateDynamicText(int numerator, int denominator, int change)
        {
            DynamicTextBlock.Inlines.Clear();

            var spanNumerator = new Span() { Foreground = Theme.Brushes[BrushKeys.DataFieldValue] };
            spanNumerator.Inlines.Add(new Run($"{(numerator == -1 ? "--" : numerator.ToString())}"));
            DynamicTextBlock.Inlines.Add(spanNumerator);
            DynamicTextBlock.Inlines.Add(new Run("/"));
            var spanDenominator = new Span() { Foreground = Theme.Brushes[BrushKeys.C2] };
            // The dash test reads numerator, so a -1 rank also hides a valid total.
            spanDenominator.Inlines.Add(new Run($"{(numerator == -1 ? "--" : denominator.ToString())}"));
            DynamicTextBlock.Inlines.Add(spanDenominator);
            // Holds the coloured absolute change, and is added only for a nonzero change.
            var extraInlines = new Span();
            if (numerator == -1)
            {
                DynamicTextBlock.Inlines.Add(new Run($", {Theme.Languages.GetCurrentLanguageText("较昨日--")}"));
                extraInlines.Foreground = Theme.Brushes[BrushKeys.C2];
            }
            else
            {
                if (change > 0)
                {
                    DynamicTextBlock.Inlines.Add(new Run($", {Theme.Languages.GetCurrentLanguageText("较昨日上升")}"));
                    extraInlines.Foreground = Theme.Brushes[BrushKeys.DataRise];
                }
                else if (change < 0)
                {
                    DynamicTextBlock.Inlines.Add(new Run($", {Theme.Languages.GetCurrentLanguageText("较昨日下降")}"));
                    extraInlines.Foreground = Theme.Brushes[BrushKeys.DataFall];
                }
                else
                {
                    DynamicTextBlock.Inlines.Add(new Run($", {Theme.Languages.GetCurrentLanguageText("较昨日保持不变")}"));
                    extraInlines.Foreground = Theme.Brushes[BrushKeys.C2];
                    // An unchanged rank skips the count and unit. A rank of 12 of 5000 with change
                    // 0 shows "12/5000" followed by the unchanged text.
                    return;
                }
                // A change of -3 shows 3 in the fall brush after the fall text.
                extraInlines.Inlines.Add(new Run($"{(numerator == -1 ? "--" : Math.Abs(change).ToString())}"));
                DynamicTextBlock.Inlines.Add(extraInlines);
                DynamicTextBlock.Inlines.Add(new Run("名"));
            }
        }

        /// <summary>
        /// Rows are pushed in the sorted order, each with a single extra field holding the rank
        /// change.
        /// </summary>
        public async Task RefreshTableDataAsync()
        {
            var allInfos = await RequestAllSecuritiesDataInfo();
            var listSecurities = new List<Security>();
            Dictionary<Security, IDictionary<Field, object>> pooldata = new Dictionary<Security, IDictionary<Field, object>> { };

            foreach (var item in allInfos)
            {
                var security = new Security(item.Market, item.Code);
                listSecurities.Add(security);
                // Fills a missing change with int.MinValue so every row carries an integer. A null
                // RankChange gives -2147483648.
                int change = item.RankChange == null ? int.MinValue : (int)item.RankChange;
                var dataField = new Dictionary<Field, object>();
                dataField.Add(new QuoteField(900232, "较昨日", FieldDataType.Integer, TradeClass.Common), change);
                // A repeated market/code overwrites its pool entry, but the security still appears
                // twice in listSecurities.
                pooldata[security] = dataField;
            }
            // The pool is filled before LocalSecurities is assigned, so the values are in place
            // when the row list changes. No security check is needed, because the list does not
            // depend on _security.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TableControl.AddDataToDataPool(pooldata);
                TableControl.LocalSecurities = listSecurities;
            }));
        }
        private async Task<List<AllRankInfoDataItem>> RequestAllSecuritiesDataInfo()
        {
            var popularRankingData = new PopularRankingData();
            var list = await popularRankingData.GetAllStockRank(RankInfoReqType.AllStocks, MarketIndexSecurity);
            // Ranks returned as 3, 1, 2 come out as 1, 2, 3.
            var orderList = list.OrderBy(item => item.Rank).ToList();
            return orderList;
        }
        /// <summary>
        /// Builds a fresh PopularRankingData per call; a null result is handled by RefreshRankText.
        /// </summary>
        private async Task<RankInfoDataItem> RequestCurrentSecurity(Security security)
        {
            var popularRankingData = new PopularRankingData();
            return await popularRankingData.GetStockRank(security, MarketIndexSecurity);
        }
        private TextBlock DynamicTextBlock;
        private TextBlock TitleTextBlock;
        private Timer timer;
        private Security _security;

        public override bool isLogicSealMember { get; set; }
        /// <summary>
        /// The setter refreshes only the rank text, and only when visible. An invisible widget
        /// picks up the change on the next StartDataFeed or tick.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                _security = value;
                if (IsVisible)
                {
                    RefreshRankText();
                }
            }
        }
        public bool IsCustomBusiness
        {
            get
            {
                return (_tableWidget as ICustomBusinessCast).IsCustomBusiness;
            }
            set
            {
                (_tableWidget as ICustomBusinessCast).IsCustomBusiness = value;
            }
        }
        public event Action<object, Security> CustomBusinessSecurityChanged;
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Refreshes immediately. Stop then Start restarts the five-minute interval from now, so
        /// the next tick comes a full interval later.
        /// </summary>
        public override void StartDataFeed()
        {
            RefreshRankText();
            RefreshTableDataAsync();
            timer.Stop();
            timer.Start();
        }
        public override void StopDataFeed()
        {
            // Requests already in flight still complete and update the UI.
            timer.Stop();
        }

        public UserControl GetTableControl()
        {
            return (_tableWidget as ITableWidgetInterface).GetTableControl();
        }

        #region IDisposable Support
        private bool _disposed = false; // 检测重复调用

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The timer is stopped and released only on the Dispose() path. A second call does nothing
        /// because _disposed is already set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // 停止计时器
                    if (timer != null)
                    {
                        timer.Stop();
                        timer = null;
                    }
                }
                _disposed = true;
            }
        }
        #endregion
    }
}
