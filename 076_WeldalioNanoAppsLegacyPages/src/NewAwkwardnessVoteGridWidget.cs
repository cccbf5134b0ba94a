/*
 * Shows the holdings list of the current security, or an empty-data tip when there is nothing to
 * show. The list loads when the security changes while the control is visible, or when the control
 * becomes visible. Either path builds the grid panel once and sets an ETF flag from
 * SecurityToBlock. It then calls DataReplyAndHandle. That method fetches JSON over HTTP from one
 * of two endpoints, chosen by the flag, and parses the reply with the matching parser into a list
 * of securities and per-security rate strings. The results go to the grid widget as pool data and
 * local securities. A request counter drops replies that arrive after a newer request has started.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using Weldalio.Core.Common;
using System.Text.Json;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class NewAwkwardnessVoteGridWidget : UserControl, ISecuritySettable, IGroupable
    {
        /// <summary>
        /// Starting as the bad security means a load before any real security is set shows the
        /// empty tip.
        /// </summary>
        private Security _security = Security.BadSecurity;
        private bool _bIsETFSecurity = false;
        /// <summary>
        /// Each load takes the next value, and a reply is used only if its captured value still
        /// equals this one. For example, request 1 is pending when the security changes and starts
        /// request 2, so reply 1 (1 != 2) is dropped.
        /// </summary>
        private int _requestId = 0;
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Setting the same security again does not reload.
                if (_security == value)
                {
                    return;
                }
                this._security = value;
                // While hidden, the new security is only stored; the visibility handler loads it
                // once the control is shown.
                if (IsVisible)
                {
                    MakeDockPanel();
                    // The ETF flag picks both the endpoint and the parser, and the ETF holdings
                    // tip is shown only for ETF securities.
                    if (!SecurityToBlock.instance.IsETFSecurity(_security))
                    {
                        _holdSharesStockTip.Visibility = Visibility.Collapsed;
                        this._bIsETFSecurity = false;
                    }
                    else
                    {
                        _holdSharesStockTip.Visibility = Visibility.Visible;
                        this._bIsETFSecurity = true;
                    }
                    DataReplyAndHandle();
                }
            }
        }
        /// <summary>
        /// Defaults to Standalone, but the constructor sets it to InLayout.
        /// </summary>
        protected WidgetGroup _cast_group = WidgetGroups.Standalone;
        public WidgetGroup CastGroup
        {
            get
            {
                return _cast_group;
            }
            set
            {
                _cast_group = value;
            }
        }
        public Widget widgetETF;
        /// <summary>
        /// Becomes the control's content once data has loaded; _emptyDataTip is shown in every
        /// failure or no-data case.
        /// </summary>
        DockPanel dockpanelETF = new DockPanel();
        TextBlock _emptyDataTip = new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        /// <summary>
        /// LastChildFill is false so the header labels pack to the left without the last one
        /// stretching.
        /// </summary>
        private DockPanel panel = new DockPanel() { LastChildFill = false, Height = 25 };
        private TextBlock _reportDate = new TextBlock() { Margin = new Thickness(10, 4, 0, 3), HorizontalAlignment = HorizontalAlignment.Center };
        private TextBlock _textUpdateTime = new TextBlock() { Margin = new Thickness(0, 3, 0, 3) };
        private TextBlock _holdSharesStockTip = new TextBlock() { Margin = new Thickness(0, 4, 0, 3) };
        public NewAwkwardnessVoteGridWidget()
        {
            CastGroup = WidgetGroups.InLayout;
            this.SetBackgroundKey(UI.BrushKeys.F1);
            _emptyDataTip.SetTextKey("Common.TipBox.EmptyDataTip");
            _reportDate.SetTextKey("Common.Updatetime");
            _reportDate.SetFontSizeKey(FontKeys.Smaller);
            _reportDate.SetForegroundKey(BrushKeys.C2);
            _holdSharesStockTip.SetTextKey("Common.TipBox.ETFHoldSharesStockUpdateTimeTip");
            _holdSharesStockTip.SetFontSizeKey(FontKeys.Smaller);
            _holdSharesStockTip.SetForegroundKey(BrushKeys.C2);
            // 当控件可见性发生变化时发出提醒
            this.IsVisibleChanged += ahh;
        }

        /// <summary>
        /// 空白填充
        /// </summary>
        private void change_grid_content()
        {
            this.Content = this._emptyDataTip;
        }
        /// <summary>
        /// 根据控件是否显示设定成布局的dockpanel
        /// </summary>
        public DockPanel MakeDockPanel()
        {
            // The grid and header are created only on the first call, so later calls return the
            // same panel without adding children twice.
            if (widgetETF == null)
            {
                widgetETF = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
                widgetETF.CastGroup = WidgetGroups.NoGroup;
                (widgetETF as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.ETFHoldSharesStock, ""));
                (widgetETF as IBlockSettable).Block = DataModel.Business.Blocks.ETFHoldSharesStock;
                (widgetETF as IBoardTypeSettable).SetDefaultFields(QuoteFields.ETF_ZJZ, SortOrder.Descending);
                (widgetETF as IFrozenColumnCountSettable).SetFrozenColumnCount(6);
                (widgetETF as IFunctionSettable).weldalio_func = weldalio_function.命名;
                (widgetETF as IFunctionSettable).weldalio_func = weldalio_function.代码;
                (widgetETF as IFunctionSettable).weldalio_func = weldalio_function.涨跌幅;
                (widgetETF as IGridConf).SetGrid(FontKeys.Smaller);

                // The header strip shows the report-date label, the update-time text and the ETF
                // tip, left to right in the order they are added.
                panel.SetBackgroundKey(BrushKeys.F3);
                panel.AddChild(this._reportDate, Dock.Left);
                panel.AddChild(this._textUpdateTime, Dock.Left);
                panel.AddChild(this._holdSharesStockTip, Dock.Left);
                // The header is docked first so it sits above the grid.
                dockpanelETF.AddChild(panel, Dock.Top);
                dockpanelETF.AddChild(widgetETF, Dock.Top);
            }
            return dockpanelETF;
        }

        /// <summary>
        /// 数据回复处理
        /// </summary>
        private async void DataReplyAndHandle()
        {
            // The code is captured before any await, so the request uses the security that was
            // current when the load began.
            string curSecuCode = this._security.Code.ToString();
            // The counter is bumped before the visibility check, so even a load that exits early
            // invalidates any reply still in flight.
            int requestId = ++_requestId;
            if (!IsVisible || Security.IsNullOrBad(this._security))
            {
                change_grid_content();
                return;
            }

            try
            {
                string strReply;
                if (_bIsETFSecurity)
                {
                    strReply = await Globals.HttpGetStringAsync("https://eq.quotes.example/open/api/etf_tab/v1/fund/stock/list?market=" + Security.Market.OldIdOrNewMarket + "&stockcode=" + curSecuCode
                        + "&limit=10000&order_type=0", bCloseConnection: false);
                }
                else
                {
                    strReply = await Globals.HttpGetStringAsync("http://ai.quotes.example/fund/api/toptenstock?code=" + curSecuCode, bCloseConnection: false);
                }
                // Checked after the await because the security may have changed, or a new load
                // started, while the request was pending.
                if (requestId != _requestId)
                {
                    return;
                }

                // An empty reply is treated as no data or a timeout, so it is logged and the empty
                // tip is shown.
                if (string.IsNullOrEmpty(strReply))
                {
                    Logger.Error("持仓股无数据返回或请求超时", true);
                    change_grid_content();
                    return;
                }

                List<Security> securities = new List<Security>();
                List<ETFHoldSharesStockData> ETFHoldSharesStockDatas = new List<ETFHoldSharesStockData>();
                // Both parsers fill the two lists and return false when the status is not success
                // or no rows were parsed.
                bool bDataReady = this._bIsETFSecurity ? ETFResponseAnalysis(strReply, securities, ETFHoldSharesStockDatas) : OtherResponseAnalysis(strReply, securities, ETFHoldSharesStockDatas);
                if (!bDataReady)
                {
                    change_grid_content();
                    return;
                }

                // Builds a one-field row per held security that carries its rate under ETF_ZJZ. A
                // security repeated in the reply makes Add throw, and the catch below turns that
                // into the empty tip.
                Dictionary<Security, Dictionary<Field, object>> realTimeData = new Dictionary<Security, Dictionary<Field, object>>();
                foreach (var data in ETFHoldSharesStockDatas)
                {
                    Dictionary<Field, object> realTimeDictData = new Dictionary<Field, object>();
                    realTimeDictData.Add(QuoteFields.ETF_ZJZ, data.NumRate);
                    realTimeData.Add(data.security, realTimeDictData);
                }

                RealtimeReplyData d = CalcData(securities, realTimeData);
                (widgetETF as ISetStockPoolDataSettable).StockPoolData = d;
                (widgetETF as ILocalSecuritiesSettable).local_securities = securities;
                // Content switches to the grid panel only after the grid has received its data.
                this.Content = dockpanelETF;
            }
            catch (Exception e)
            {
                // Any parse, network or missing-property exception ends here and shows the empty
                // tip.
                Logger.Error("【" + nameof(NewAwkwardnessVoteGridWidget) + "." + "DataReplyAndHandle" + "】" + e.Message + ":" + e.InnerException?.Message, true);
                change_grid_content();
            }
        }
        /// <summary>
        /// 获取要返回的数据
        /// </summary>
        private RealtimeReplyData CalcData(List<Security> securities, Dictionary<Security, Dictionary<Field, object>> pooldata)
        {
            RealtimeReplyData pool_data = new RealtimeReplyData(pooldata);//构造要返回的数据
            return pool_data;
        }
        /// <summary>
        /// ETFWidget数据解析
        /// </summary>
        private bool ETFResponseAnalysis(string strReply, List<Security> securities, List<ETFHoldSharesStockData> ETFHoldSharesStockDatas)
        {
            // Expects status_code "0", and a data object with update_time and a list of items that
            // each have market, code and rate.
            using (JsonDocument j = JsonDocument.Parse(strReply))
            {
                JsonElement root = j.RootElement;
                if (root.TryGetProperty("status_code", out JsonElement statusCode) && statusCode.ToString() == "0")
                {
                    JsonElement data = root.GetProperty("data");
                    var update_time = data.GetProperty("update_time").ToString();
                    //更新时间
                    if (!string.IsNullOrEmpty(update_time))
                    {
                        // Prefixed with a colon because it follows the update-time label in the
                        // header strip.
                        _textUpdateTime.Text = "：" + update_time.ToString();
                    }
                    JsonElement list = data.GetProperty("list");
                    var jsonpoolList = JsonSerializer.Deserialize<List<JsonElement>>(list.ToString());
                    foreach (var item in jsonpoolList)
                    {
                        var dataindex = new ETFHoldSharesStockData();
                        var marketid = Market.ParseFromOldID(item.GetProperty("market").ToString());
                        var security = new Security(marketid, item.GetProperty("code").ToString());
                        // The rate is multiplied by 100, so 0.5 becomes "50". A rate that does not
                        // parse leaves NumRate null.
                        if (double.TryParse(item.GetProperty("rate").ToString(), out double pos))
                        {
                            dataindex.NumRate = (pos * 100).ToString();
                        }
                        dataindex.security = security;
                        // The whole-reply update time is stamped on every row. An empty or
                        // unparseable value throws here when the list has rows.
                        dataindex.date = DateTime.Parse(update_time);
                        securities.Add(security);
                        ETFHoldSharesStockDatas.Add(dataindex);
                    }
                    // An empty list returns false, which shows the empty tip.
                    if (securities.Count >= 1)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// 非ETF数据解析处理
        /// </summary>
        private bool OtherResponseAnalysis(string strReply, List<Security> securities, List<ETFHoldSharesStockData> JsonDatalist)
        {
            // Expects a code of "0" and a data array whose items have holdCodeMarket, holdCode,
            // holdNumRate and reportDate. A missing code property throws.
            using (JsonDocument j = JsonDocument.Parse(strReply))
            {
                JsonElement root = j.RootElement;
                JsonElement code = root.GetProperty("code");
                if (code.ToString() == "0" && root.TryGetProperty("data", out JsonElement casts))
                {
                    var jsonpoolList = JsonSerializer.Deserialize<List<JsonElement>>(casts.ToString());
                    // Shows the report date of the first row, or "--" when the array is empty.
                    _textUpdateTime.Text = "：" + (jsonpoolList.Count <= 0 ? "--" : jsonpoolList[0].GetProperty("reportDate").ToString());
                    foreach (var data in jsonpoolList)
                    {
                        // The code variable is reused to read each property of the row in turn.
                        code = data.GetProperty("holdCodeMarket");
                        Market market = Market.ParseFromOldID(code.ToString());
                        code = data.GetProperty("holdCode");
                        Security security = new Security(market, code.ToString());
                        var dataindex = new ETFHoldSharesStockData();
                        dataindex.security = security;
                        code = data.GetProperty("holdNumRate");
                        // Unlike the ETF parser, the rate is taken as given, with no scaling by
                        // 100.
                        dataindex.NumRate = code.ToString();
                        code = data.GetProperty("reportDate");
                        dataindex.date = DateTime.Parse(code.ToString());
                        securities.Add(security);
                        JsonDatalist.Add(dataindex);
                    }
                    if (securities.Count >= 1)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 控件可见性改变引发事件
        /// </summary>
        private void ahh(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler fires on both show and hide but acts only on show. It repeats the
            // setter's steps so a security set while hidden is loaded now.
            if (IsVisible)
            {
                MakeDockPanel();
                if (!SecurityToBlock.instance.IsETFSecurity(_security))
                {
                    _holdSharesStockTip.Visibility = Visibility.Collapsed;
                    this._bIsETFSecurity = false;
                }
                else
                {
                    _holdSharesStockTip.Visibility = Visibility.Visible;
                    this._bIsETFSecurity = true;
                }
                DataReplyAndHandle();
            }
        }

        /// <summary>
        /// One parsed holdings row: the held security, the report or update date, and the rate
        /// string the grid shows under ETF_ZJZ.
        /// </summary>
        public class ETFHoldSharesStockData
        {
            public Security security { get; set; }
            public DateTime date { get; set; }
            public string NumRate { get; set; }
        }
    }
}
