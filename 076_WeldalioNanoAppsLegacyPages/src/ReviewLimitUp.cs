/*
 * Builds a limit-up review page with three stacked parts: a history grid of daily limit-up counts
 * and rates, a bar of column checkboxes, and a stock grid for a single day. Showing the page
 * subscribes to market changes and, on the first show, captions the stock grid's 22 date columns
 * from daily index candles. It then loads the history and starts a one-minute timer that asks for
 * the history again after about 15:25 server time, until the newest day is today. When the history
 * grid raises RequseStockDate with a date, that day's stocks are loaded and the optional columns
 * move next to that day's column. The checkbox state lives in _congfig, is read from and written
 * to a per-account JSON file, and decides which optional columns RequestHead and Check keep in the
 * stock grid's column scheme.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.NanoApps.LegacyPages
{
    public class ReviewLimitUp : WeakEventUserControl, IWeekEventFont, IMarketChanged
    {
        /// <summary>
        /// Rows of the history grid, keyed by the raw date text of each reply entry, each mapping a
        /// column header to its cell. RequestHistoryDarwHandle clears and refills it on every
        /// accepted reply and passes it to blockList.
        /// </summary>
        private readonly Dictionary<object, Dictionary<SoftDataGridColumnObject, SoftDataGridDataObject>> softspdata = new Dictionary<object, Dictionary<SoftDataGridColumnObject, SoftDataGridDataObject>>();
        /// <summary>
        /// Maps history-grid headers to text keys and is passed to blockList as its Annotation.
        /// Each key must match, character for character, a header string written in
        /// RequestHistoryDarwHandle. Here that is the five board-count headers and the two profit
        /// headers.
        /// </summary>
        private readonly Dictionary<string, string> annotation = new Dictionary<string, string>()
        {
          { "一板", "limitUpAnalyse.OnePlate" },
          { "二板", "limitUpAnalyse.TwoPlate" },
          { "三板", "limitUpAnalyse.ThreePlate" },
          { "四板", "limitUpAnalyse.FourPlate" },
          { "五板及以上", "limitUpAnalyse.FivePlate" },
          { "昨日涨停收益", "limitUpAnalyse.yesterdayHitProfit" },
          { "今日接板收益", "limitUpAnalyse.todayHitProfit" }
        };
        /// <summary>
        /// Securities of the day loaded last, in reply order. RequestDateDarwHandle rebuilds it and
        /// hands it to the stock grid as local_securities.
        /// </summary>
        private readonly List<Security> secList = new List<Security>();
        /// <summary>
        /// One parsed record per stock of the chosen day, rebuilt together with secList and then
        /// turned into spdata.
        /// </summary>
        private readonly List<FundJsonData> jsonDatalist = new List<FundJsonData>();
        /// <summary>
        /// Field values per security that go into the stock grid's pool. If two records give equal
        /// Security keys, Add throws and the catch in RequestDateDarwHandle empties the grid.
        /// </summary>
        private readonly Dictionary<Security, Dictionary<Field, object>> spdata = new Dictionary<Security, Dictionary<Field, object>>();
        private readonly TextBlock titleVolText = new TextBlock() { Text = "", Margin = new Thickness(13, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Minute timer, started and stopped in HandleVisibleChanged. A successful requireToday
        /// history request also stops it. Its Elapsed handler runs on a pool thread, which is why
        /// HandleUpdateDateDarwTimerElapsed goes through the Dispatcher.
        /// </summary>
        private System.Timers.Timer updateDateDarwTimer { get; } = new System.Timers.Timer();
        /// <summary>
        /// Title date. RequestHistoryDarwHandle replaces it with the first history entry's date and
        /// weekday name.
        /// </summary>
        private readonly TextBlock dateText = new TextBlock() { Text = "--）", VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// History grid (a SoftDataGrid) in row 1 of _mainGrid. Its RequseStockDate event drives
        /// RequestDateDarwHandle.
        /// </summary>
        private Widget blockList;
        /// <summary>
        /// Per-stock grid in row 3 of _mainGrid. RequestHead, Check and ConfigHeadColumn rebuild
        /// its column scheme.
        /// </summary>
        private Widget stockList;
        /// <summary>
        /// Shows the day chosen for the stock grid. RequestDateDarwHandle sets it before its
        /// request, so it changes even if the request fails.
        /// </summary>
        private readonly TextBlock histroydateText = new TextBlock() { Text = "--", VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock centerVolText = new TextBlock() { Text = "", Margin = new Thickness(13, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Each of the five checkboxes gets one id of _removeIds as its Tag in MakeCenterPanel, and
        /// all five share the Check handler. This one is added last to its DockPanel, so it fills
        /// the leftover width. Its Right alignment keeps it beside the other boxes.
        /// </summary>
        private readonly CheckBox limitUpReson = new CheckBox()
        {
            Padding = new Thickness(4, 0, 4, 0),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        private readonly CheckBox limitUpState = new CheckBox()
        {
            Padding = new Thickness(4, 0, 4, 0),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        private readonly CheckBox limitUpType = new CheckBox()
        {
            Padding = new Thickness(4, 0, 4, 0),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        private readonly CheckBox floatCap = new CheckBox()
        {
            Padding = new Thickness(4, 0, 4, 0),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        /// <summary>
        /// Rightmost checkbox of the bar. The right margin keeps it off the panel edge.
        /// </summary>
        private readonly CheckBox turnoverRate = new CheckBox()
        {
            Padding = new Thickness(4, 0, 4, 0),
            Margin = new Thickness(0, 0, 10, 0),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        /// <summary>
        /// A 0/1 flag taken with Interlocked.Exchange. A minute tick that finds it set returns at
        /// once, so two ticks never run the body together.
        /// </summary>
        private int indexAucUpdateLock = 0;
        /// <summary>
        /// The same kind of flag for retry ticks of requestDateDarwTimer. It is taken on the UI
        /// thread inside the Dispatcher callback.
        /// </summary>
        private int indexAucErrorLock = 0;
        private Grid _mainGrid = new Grid();
        /// <summary>
        /// Session trade date as yyyyMMdd text, filled by RequestHead. RequestDateDarwHandle
        /// compares each stock's first history date with it to choose how the history entries line
        /// up with DATE2 to DATE22.
        /// </summary>
        private string trade_latest_time1 = "";
        /// <summary>
        /// Retry timer for failed history requests. The catch in RequestHistoryDarwHandle sets it
        /// to 5 seconds and starts it. The next success stops it through error_flag, and so does
        /// the 24th failure.
        /// </summary>
        private System.Timers.Timer requestDateDarwTimer { get; } = new System.Timers.Timer();
        /// <summary>
        /// Makes RequestHead run on the first show only. Later shows reuse the scheme it saved.
        /// </summary>
        private bool _isFirstEnter = true;
        private int failedRequestCount;
        /// <summary>
        /// The three filter flags are sent as the block_techboard, block_2ndboard and block_st
        /// values of both requests. SetSelectMarket sets them from the market selection, and they
        /// take effect on the next request.
        /// </summary>
        private bool techboard;
        private bool nboard;
        private bool st;
        /// <summary>
        /// Set when a retry has been scheduled, so that the next successful history reply stops
        /// requestDateDarwTimer.
        /// </summary>
        private bool error_flag;
        /// <summary>
        /// Column id to yyyyMMdd date, rebuilt by RequestHead and used to caption each date column
        /// as MM-dd.
        /// </summary>
        private readonly Dictionary<string, string> keyValues = new Dictionary<string, string>();
        /// <summary>
        /// Ids of the 22 date columns, newest day first. RequestHead pairs them with the index
        /// candles from the last one backwards, so each later id lies one candle further back.
        /// </summary>
        private readonly List<string> _ids = new List<string>()
        {
          "592550",
          "900037",
          "900038",
          "900039",
          "900040",
          "900041",
          "900042",
          "900043",
          "900044",
          "900045",
          "900046",
          "900047",
          "900048",
          "900049",
          "900050",
          "900051",
          "900052",
          "900053",
          "900054",
          "900055",
          "900056",
          "900057"
        };
        /// <summary>
        /// Ids of the optional columns, one per checkbox Tag. RequestHead drops the hidden ones.
        /// RequestDateDarwHandle and Check lift them out as a group, and ConfigHeadColumn reinserts
        /// that group after the chosen day's column.
        /// </summary>
        private readonly List<string> _removeIds = new List<string>()
        {
          "900031",
          "900032",
          "900033",
          "900034",
          "900035"
        };
        /// <summary>
        /// Column id to shown or hidden, parsed as JSON from LimitUpAnalyseItem.ini in the
        /// account's folder under the application base directory. Each load replaces the whole
        /// dictionary. Check writes the whole dictionary back.
        /// </summary>
        private Dictionary<string, bool> _congfig = new Dictionary<string, bool>();
        /// <summary>
        /// Last day raised by the history grid, in the text form the event passes. It is null until
        /// the first pick. ConfigHeadColumn parses it to find the matching column.
        /// </summary>
        private string _newData;
        /// <summary>
        /// Fields asked for in the index candle request. RequestHead reads back only date_time.
        /// </summary>
        private readonly List<QuoteField> _fields = new List<QuoteField>()
    {
      QuoteFields.date_time,
      QuoteFields.open,
      QuoteFields.close
    };

        /// <summary>
        /// Minute tick of updateDateDarwTimer. Before the cutoff it does nothing. After it, it asks
        /// for the history in requireToday mode until a reply whose newest day is today stops the
        /// timer.
        /// </summary>
        private void HandleUpdateDateDarwTimerElapsed(object sender, EventArgs e)
        {
            // Skips this tick if another one still holds the flag. The finally block clears the
            // flag on the early return below and on exceptions alike.
            if (Interlocked.Exchange(ref this.indexAucUpdateLock, 1) != 0)
                return;
            try
            {
                // Next(1, 60) returns 1 to 59, so the cutoff is 15:25 plus that many seconds,
                // drawn again on every tick. With num = 7 the text is "15:25:7", which
                // Convert.ToDateTime reads as 15:25:07 on the current date.
                int num = new Random().Next(1, 60);
                DateTime serverTimeV2 = NewProtocol.DataCenter.ServerTimeV2;
                DateTime dateTime = Convert.ToDateTime("15:25:" + num.ToString());
                // Server time decides, not the local clock. For example, server time 15:25:03
                // against a cutoff of 15:25:07 returns and waits for the next tick.
                if (DateTime.Compare(serverTimeV2, dateTime) <= 0)
                    return;
                // The request touches WPF elements, so it has to run on the UI thread. Passing
                // requireToday = true makes RequestHistoryDarwHandle accept the reply only when its newest
                // date is today, and only then stop this timer.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.RequestHistoryDarwHandle(this.techboard, this.nboard, this.st, true);
                }));
            }
            finally
            {
                Interlocked.Exchange(ref this.indexAucUpdateLock, 0);
            }
        }

        /// <summary>
        /// Creates a security grid with three frozen columns, placed in the layout group. A
        /// focuse_index of 0 picks the first-focus function and any other value the second. The
        /// constructor passes 1.
        /// </summary>
        private static Widget create_security_grid_by_collection_id(int focuse_index)
        {
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            ((IFrozenColumnCountSettable)widget).SetFrozenColumnCount(3);
            widget.CastGroup = WidgetGroups.InLayout;
            ((IFunctionSettable)widget).weldalio_func = focuse_index == 0 ? weldalio_function.datagrid_first_focus_func : weldalio_function.datagrid_second_focus_func;
            return widget;
        }

        /// <summary>
        /// Builds the stock grid's column scheme once. It captions the 22 date columns from the
        /// last 22 daily index candles and the session trade date, drops the optional columns that
        /// the settings hide, saves the scheme and points stockList at it. Whether this succeeds or
        /// throws, it ends by loading the history grid.
        /// </summary>
        public async System.Threading.Tasks.Task RequestHead()
        {
            try
            {
                // Cleared first because keyValues.Add below throws on a repeated key.
                this.keyValues.Clear();
                string account = NewProtocol.CurrentToken.Info.Account;
                // Same per-account path that MakeCenterPanel and Check use. Reading it here
                // replaces _congfig with the file's content.
                string path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\LimitUpAnalyseItem.ini";
                if (File.Exists(path))
                    this._congfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, bool>>(File.ReadAllText(path));

                Security security = new Security("USHI", "1A0001");
                // The trade date comes from the market-info service. If the service holds no
                // session for this security yet, today's time info is requested and saved first,
                // then the trade date is read.
                if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(security)))
                {
                    string dataResponse = ((DataResponse)await NewProtocol.DataCenter.RequestTodayTimeInfoV2(security, "", new DateTime?())).AsString();
                    time_zone_market_info_service.instance.SaveData(security, dataResponse);
                    this.trade_latest_time1 = time_zone_market_info_service.instance.GetTradeDate(security);
                }
                else
                    this.trade_latest_time1 = time_zone_market_info_service.instance.GetTradeDate(security);

                // Asks for 22 daily candles with normal rights status, so the loop below reads
                // indices 21 down to 0 or 1. The candle dates are read as text and later parsed as
                // yyyyMMdd, so they must come in that form.
                CandleReplyDataV2 candleReplyData = new CandleReplyDataV2(await NewProtocol.DataCenter.RequestCandleV2(releated_securites.sh_index, Periods.day, 22L, "0", (IEnumerable<QuoteField>)this._fields, new RightArgs()
                {
                    Status = RightStatus.Normal
                }, "", new DateTime?()), Periods.day, null);
                // Starts from the user's scheme, or the system scheme when the user has none. The
                // list is edited in place below and then saved as the new scheme.
                List<IDDtos> configDto = list_head_scheme_manager.instance.GetUserOrSystemItemsDefs(GridBoardTypes.ReviewLimitUp);
                // Index of the last of the 22 candles. Each id in the loop takes one index lower.
                int index = 21;
                // The history columns are labelled from the index candles, newest first. When the
                // session's trade date is not the newest candle's date, that trade date belongs to
                // a day with no candle yet. Id 592550 then takes the trade date, and the other ids
                // start from the newest candle.
                if (!this.trade_latest_time1.Equals(candleReplyData.data[index][(Field)QuoteFields.date_time].ToString()))
                {
                    // The trade date is already yyyyMMdd text, so it is captioned the same way as
                    // the candle dates.
                    this.keyValues.Add("592550", this.trade_latest_time1);
                    // This removes the id from the field list itself, so the loop below skips
                    // it. RequestHead runs only on the first show, which keeps a second pass
                    // from meeting a shortened list.
                    this._ids.Remove("592550");
                }
                // Trace: when the trade date equals candle 21's date, the 22 ids take candles 21,
                // 20, down to 0, so 592550 gets candle 21 and 900057 candle 0. Otherwise 592550
                // holds the trade date and 900037 to 900057 take candles 21 down to 1.
                foreach (string key in this._ids)
                {
                    this.keyValues.Add(key, candleReplyData.data[index][(Field)QuoteFields.date_time].ToString());
                    --index;
                }
                // The optional columns are hidden to match the checkbox defaults in
                // MakeCenterPanel. With no saved settings, every optional column except 900031
                // (reason) is dropped. With saved settings, the ids stored as false are dropped,
                // and ids missing from the file follow the same defaults.
                foreach (string removeId in this._removeIds)
                {
                    if (_congfig.Count != 0)
                    {
                        // Example: a file holding 900032 = true and no entry for 900033 keeps
                        // 900032 and drops 900033, because a missing id other than 900031 counts
                        // as hidden.
                        if (_congfig.ContainsKey(removeId) ? !_congfig[removeId] : !removeId.Equals("900031"))
                        {
                            // Only the first column with this id is removed from the list.
                            IEnumerable<IDDtos> configlist = configDto.Where(p => p.RealID.ToString().Equals(removeId));
                            if (configlist.Count() != 0)
                            {
                                configDto.Remove(configlist.First());
                            }
                        }
                    }
                    else if (!removeId.Equals("900031"))
                    {
                        IEnumerable<IDDtos> configlist = configDto.Where(p => p.RealID.ToString().Equals(removeId));
                        if (configlist.Count() != 0)
                        {
                            configDto.Remove(configlist.First());
                        }
                    }
                }

                // Each date column's caption becomes its date as MM-dd. A value that is not
                // yyyyMMdd throws, and the catch skips the rest of the setup.
                foreach (KeyValuePair<string, string> keyValue in this.keyValues)
                {
                    IEnumerable<IDDtos> configlist = configDto.Where(p => p.RealID.ToString().Equals(keyValue.Key));
                    if (configlist.Count() != 0)
                        configlist.First().FieldName = DateTime.ParseExact(keyValue.Value, "yyyyMMdd", CultureInfo.CurrentCulture).ToString("MM-dd");
                }

                // Saves the edited list under the ReviewLimitUp key. SetBoardType then makes
                // stockList use that board type.
                SchemeDto scheme = SchemeDto.CreateNewSchemeDto(GridBoardTypes.ReviewLimitUp.ToString(), GridBoardTypes.ReviewLimitUp.ToString(), string.Empty, string.Empty, configDto);
                list_head_scheme_manager.instance.AddScheme(scheme, GridBoardTypes.ReviewLimitUp);
                ((IBoardTypeSettable)this.stockList).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.ReviewLimitUp, string.Empty));
            }
            catch (Exception ex)
            {
                // Any failure above, such as a failed candle or time request or a parse error, is
                // logged and reported. If it happens before AddScheme, the saved scheme is left as
                // it was.
                Logger.Info("上证或者k线时间请求丢包", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "ReviewLimitUp",
                    Business = "RequestHead"
                }, ex);
            }
            // Runs after both success and failure, so the history grid is loaded either way. It
            // uses the filter flags as they stand at this point.
            this.RequestHistoryDarwHandle(this.techboard, this.nboard, this.st);
        }

        /// <summary>
        /// Loads the stocks for one day raised by the history grid. It first moves the optional
        /// columns after that day's column, then shows the day in the bar, requests that day's
        /// details with the current filter flags, and feeds the stocks and their values to
        /// stockList. As an async void method, its caller does not wait for it.
        /// </summary>
        public async void RequestDateDarwHandle(string Date)
        {
            if (!this.IsVisible)
                return;
            this._newData = Date;
            List<IDDtos> configDto = list_head_scheme_manager.instance.GetUserOrSystemItemsDefs(GridBoardTypes.ReviewLimitUp);
            List<IDDtos> configList = new List<IDDtos>();
            List<IDDtos> configListNew = new List<IDDtos>();
            // Splits the current scheme into the optional columns (ids in _removeIds) and the
            // rest, keeping each group's order, so that ConfigHeadColumn can reinsert the optional
            // group after this day's column.
            foreach (IDDtos itemdto in configDto)
            {
                if (this._removeIds.Contains(itemdto.RealID.ToString()))
                {
                    configList.Add(itemdto);
                }
                else
                {
                    configListNew.Add(itemdto);
                }
            }
            ConfigHeadColumn(configListNew, configList);
            // Shows the day as yyyy/MM/dd plus the weekday name of the current culture, inside
            // full-width brackets.
            this.histroydateText.Text = "（" + DateTime.Parse(Date).ToString("yyyy/MM/dd") + " " + CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(DateTime.Parse(Date).DayOfWeek) + "）";
            // The request takes the date without dashes, so a yyyy-MM-dd value becomes yyyyMMdd.
            string strDate = Date.Replace("-", "");
            try
            {
                // The flags are written as True or False, the text that bool.ToString gives.
                string str = await Globals.HttpGetStringAsync("http://recap.quotes.example/limitup-recap/stock/details?date=" + strDate + "&&block_techboard=" + this.techboard.ToString() + "&&block_2ndboard=" + this.nboard.ToString() + "&&block_st=" + this.st.ToString(), false);
                Newtonsoft.Json.Linq.JObject jobject = Newtonsoft.Json.Linq.JObject.Parse(str);
                // A reply with any other code leaves the stock grid as it was.
                if (jobject["code"].ToString() == "0")
                {
                    // data.query holds the stock records. A reply without it throws, and the catch
                    // empties the grid.
                    List<Newtonsoft.Json.Linq.JObject> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Newtonsoft.Json.Linq.JObject>>(jobject["data"]["query"].ToString());
                    this.secList.Clear();
                    this.jsonDatalist.Clear();
                    foreach (Newtonsoft.Json.Linq.JObject jdata in list)
                    {
                        // The market is built from the old-style id in the reply's stockMatket
                        // field, spelled as the reply spells it.
                        Security security = new Security(Market.ParseFromOldID(jdata["stockMatket"].ToString()), jdata["stockCode"].ToString());
                        this.secList.Add(security);
                        FundJsonData fundJsonData = new FundJsonData();
                        fundJsonData.security = security;
                        fundJsonData.REASON = jdata["reason"].ToString();
                        fundJsonData.STATUS = jdata["status"].ToString();
                        // Keeps the first four characters of type. A shorter value throws, and the
                        // catch empties the grid.
                        fundJsonData.TYPE = jdata["type"].ToString().Substring(0, 4);
                        fundJsonData.FLOAT_CAP = jdata["floatCap"].ToString();
                        fundJsonData.TURN_OVER_RATE = jdata["turnOverRate"].ToString();
                        // Here the first history entry is the latest trade day. Each DATEn takes
                        // the entry one position later than in the else branch, and DATE22 has no
                        // entry and is always "--". The emptiness test is made on the entry that
                        // is shown.
                        if (this.trade_latest_time1.Equals(DateTime.Parse(jdata["histories"][0]["tradeDate"].ToString()).ToString("yyyyMMdd")))
                        {
                            fundJsonData.DATE2 = jdata["histories"][1]["increaseRate"].ToString() != "" ? jdata["histories"][1]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE3 = jdata["histories"][2]["increaseRate"].ToString() != "" ? jdata["histories"][2]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE4 = jdata["histories"][3]["increaseRate"].ToString() != "" ? jdata["histories"][3]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE5 = jdata["histories"][4]["increaseRate"].ToString() != "" ? jdata["histories"][4]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE6 = jdata["histories"][5]["increaseRate"].ToString() != "" ? jdata["histories"][5]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE7 = jdata["histories"][6]["increaseRate"].ToString() != "" ? jdata["histories"][6]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE8 = jdata["histories"][7]["increaseRate"].ToString() != "" ? jdata["histories"][7]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE9 = jdata["histories"][8]["increaseRate"].ToString() != "" ? jdata["histories"][8]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE10 = jdata["histories"][9]["increaseRate"].ToString() != "" ? jdata["histories"][9]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE11 = jdata["histories"][10]["increaseRate"].ToString() != "" ? jdata["histories"][10]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE12 = jdata["histories"][11]["increaseRate"].ToString() != "" ? jdata["histories"][11]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE13 = jdata["histories"][12]["increaseRate"].ToString() != "" ? jdata["histories"][12]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE14 = jdata["histories"][13]["increaseRate"].ToString() != "" ? jdata["histories"][13]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE15 = jdata["histories"][14]["increaseRate"].ToString() != "" ? jdata["histories"][14]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE16 = jdata["histories"][15]["increaseRate"].ToString() != "" ? jdata["histories"][15]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE17 = jdata["histories"][16]["increaseRate"].ToString() != "" ? jdata["histories"][16]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE18 = jdata["histories"][17]["increaseRate"].ToString() != "" ? jdata["histories"][17]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE19 = jdata["histories"][18]["increaseRate"].ToString() != "" ? jdata["histories"][18]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE20 = jdata["histories"][19]["increaseRate"].ToString() != "" ? jdata["histories"][19]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE21 = jdata["histories"][20]["increaseRate"].ToString() != "" ? jdata["histories"][20]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE22 = "--";
                        }
                        else
                        {
                            // Example: when the first history date is not the trade date, entry 0
                            // goes to DATE2 and entry 20 to DATE22. In the branch above, entry 1
                            // goes to DATE2 and entry 20 to DATE21. An increaseRate given as empty
                            // text shows as --.
                            fundJsonData.DATE2 = jdata["histories"][0]["increaseRate"].ToString() != "" ? jdata["histories"][0]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE3 = jdata["histories"][1]["increaseRate"].ToString() != "" ? jdata["histories"][1]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE4 = jdata["histories"][2]["increaseRate"].ToString() != "" ? jdata["histories"][2]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE5 = jdata["histories"][3]["increaseRate"].ToString() != "" ? jdata["histories"][3]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE6 = jdata["histories"][4]["increaseRate"].ToString() != "" ? jdata["histories"][4]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE7 = jdata["histories"][5]["increaseRate"].ToString() != "" ? jdata["histories"][5]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE8 = jdata["histories"][6]["increaseRate"].ToString() != "" ? jdata["histories"][6]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE9 = jdata["histories"][7]["increaseRate"].ToString() != "" ? jdata["histories"][7]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE10 = jdata["histories"][8]["increaseRate"].ToString() != "" ? jdata["histories"][8]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE11 = jdata["histories"][9]["increaseRate"].ToString() != "" ? jdata["histories"][9]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE12 = jdata["histories"][10]["increaseRate"].ToString() != "" ? jdata["histories"][10]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE13 = jdata["histories"][11]["increaseRate"].ToString() != "" ? jdata["histories"][11]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE14 = jdata["histories"][12]["increaseRate"].ToString() != "" ? jdata["histories"][12]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE15 = jdata["histories"][13]["increaseRate"].ToString() != "" ? jdata["histories"][13]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE16 = jdata["histories"][14]["increaseRate"].ToString() != "" ? jdata["histories"][14]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE17 = jdata["histories"][15]["increaseRate"].ToString() != "" ? jdata["histories"][15]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE18 = jdata["histories"][16]["increaseRate"].ToString() != "" ? jdata["histories"][16]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE19 = jdata["histories"][17]["increaseRate"].ToString() != "" ? jdata["histories"][17]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE20 = jdata["histories"][18]["increaseRate"].ToString() != "" ? jdata["histories"][18]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE21 = jdata["histories"][19]["increaseRate"].ToString() != "" ? jdata["histories"][19]["increaseRate"].ToString() : "--";
                            fundJsonData.DATE22 = jdata["histories"][20]["increaseRate"].ToString() != "" ? jdata["histories"][20]["increaseRate"].ToString() : "--";
                        }
                        this.jsonDatalist.Add(fundJsonData);
                    }
                    // A day with no stocks clears the grid's pool data instead of building an
                    // empty pool.
                    if (this.secList.Count < 1)
                    {
                        ((ISetStockPoolDataSettable)this.stockList).StockPoolData = null;
                    }
                    else
                    {
                        // Rebuilt from scratch so that stocks of the previous day do not stay in
                        // the pool.
                        this.spdata.Clear();
                        foreach (FundJsonData jsonData in this.jsonDatalist)
                        {
                            Dictionary<Field, object> dictionary = new Dictionary<Field, object>();
                            dictionary.Add(QuoteFields.REASON, jsonData.REASON);
                            dictionary.Add(QuoteFields.STATUS, jsonData.STATUS);
                            dictionary.Add(QuoteFields.TYPE, jsonData.TYPE);
                            dictionary.Add(QuoteFields.FLOAT_CAP, jsonData.FLOAT_CAP);
                            dictionary.Add(QuoteFields.TURN_OVER_RATE, jsonData.TURN_OVER_RATE);
                            dictionary.Add(QuoteFields.DATE2, jsonData.DATE2);
                            dictionary.Add(QuoteFields.DATE3, jsonData.DATE3);
                            dictionary.Add(QuoteFields.DATE4, jsonData.DATE4);
                            dictionary.Add(QuoteFields.DATE5, jsonData.DATE5);
                            dictionary.Add(QuoteFields.DATE6, jsonData.DATE6);
                            dictionary.Add(QuoteFields.DATE7, jsonData.DATE7);
                            dictionary.Add(QuoteFields.DATE8, jsonData.DATE8);
                            dictionary.Add(QuoteFields.DATE9, jsonData.DATE9);
                            dictionary.Add(QuoteFields.DATE10, jsonData.DATE10);
                            dictionary.Add(QuoteFields.DATE11, jsonData.DATE11);
                            dictionary.Add(QuoteFields.DATE12, jsonData.DATE12);
                            dictionary.Add(QuoteFields.DATE13, jsonData.DATE13);
                            dictionary.Add(QuoteFields.DATE14, jsonData.DATE14);
                            dictionary.Add(QuoteFields.DATE15, jsonData.DATE15);
                            dictionary.Add(QuoteFields.DATE16, jsonData.DATE16);
                            dictionary.Add(QuoteFields.DATE17, jsonData.DATE17);
                            dictionary.Add(QuoteFields.DATE18, jsonData.DATE18);
                            dictionary.Add(QuoteFields.DATE19, jsonData.DATE19);
                            dictionary.Add(QuoteFields.DATE20, jsonData.DATE20);
                            dictionary.Add(QuoteFields.DATE21, jsonData.DATE21);
                            dictionary.Add(QuoteFields.DATE22, jsonData.DATE22);
                            this.spdata.Add(jsonData.security, dictionary);
                        }
                        // The pool wraps spdata, so the grid gets the string values parsed above,
                        // unchanged.
                        RealtimeReplyData pooldata = this.CalcData(this.spdata);
                        // Passed to the grid as NotSupportSortFields, with its sort timer turned
                        // off. The list covers code, name, status, type, float cap, turnover rate
                        // and DATE1 to DATE22. REASON is left out, and the constructor makes it
                        // the default descending sort.
                        List<Field> fieldList = new List<Field>();
                        fieldList.Add(QuoteFields.full_code);
                        fieldList.Add(QuoteFields.security_name);
                        fieldList.Add(QuoteFields.STATUS);
                        fieldList.Add(QuoteFields.TYPE);
                        fieldList.Add(QuoteFields.FLOAT_CAP);
                        fieldList.Add(QuoteFields.TURN_OVER_RATE);
                        fieldList.Add(QuoteFields.DATE1);
                        fieldList.Add(QuoteFields.DATE2);
                        fieldList.Add(QuoteFields.DATE3);
                        fieldList.Add(QuoteFields.DATE4);
                        fieldList.Add(QuoteFields.DATE5);
                        fieldList.Add(QuoteFields.DATE6);
                        fieldList.Add(QuoteFields.DATE7);
                        fieldList.Add(QuoteFields.DATE8);
                        fieldList.Add(QuoteFields.DATE9);
                        fieldList.Add(QuoteFields.DATE10);
                        fieldList.Add(QuoteFields.DATE11);
                        fieldList.Add(QuoteFields.DATE12);
                        fieldList.Add(QuoteFields.DATE13);
                        fieldList.Add(QuoteFields.DATE14);
                        fieldList.Add(QuoteFields.DATE15);
                        fieldList.Add(QuoteFields.DATE16);
                        fieldList.Add(QuoteFields.DATE17);
                        fieldList.Add(QuoteFields.DATE18);
                        fieldList.Add(QuoteFields.DATE19);
                        fieldList.Add(QuoteFields.DATE20);
                        fieldList.Add(QuoteFields.DATE21);
                        fieldList.Add(QuoteFields.DATE22);
                        ((ISetStockPoolDataSettable)this.stockList).StockPoolData = pooldata;
                        ((ILocalSecuritiesSettable)this.stockList).local_securities = this.secList;
                        ((INotSupportSortFieldsSettable)this.stockList).IsEnableSortTimer = false;
                        ((INotSupportSortFieldsSettable)this.stockList).NotSupportSortFields = fieldList;
                    }
                }
            }
            catch (Exception ex)
            {
                ((ISetStockPoolDataSettable)this.stockList).StockPoolData = null;
                // Any failure empties the stock grid and is reported. The column order and the day
                // text set above stay as they are.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "ReviewLimitUp",
                    Business = "RequestDateDarwHandle"
                }, ex);
            }
        }

        /// <summary>
        /// Fetches the daily limit-up history with the three filter values and fills blockList with
        /// one row per date. With requireToday it replaces the rows only when the first entry's
        /// date is today, and then stops the minute timer. A failure schedules retries through
        /// requestDateDarwTimer. Callers such as the timers, RequestHead and the market handlers do
        /// not wait for it.
        /// </summary>
        public async void RequestHistoryDarwHandle(
          bool block_techboard,
          bool block_2ndboard,
          bool block_st,
          bool requireToday = false)
        {
            // A hidden page makes no request. HandleVisibleChanged starts the minute timer again
            // on the next show.
            if (!this.IsVisible)
                return;
            try
            {
                string str = await Globals.HttpGetStringAsync("http://recap.quotes.example/limitup-recap/stock/get_history?block_techboard=" + block_techboard.ToString() + "&block_2ndboard=" + block_2ndboard.ToString() + "&block_st=" + block_st.ToString(), false);
                Newtonsoft.Json.Linq.JObject jobject1 = Newtonsoft.Json.Linq.JObject.Parse(str);
                if (jobject1["code"].ToString() == "0")
                {
                    Newtonsoft.Json.Linq.JToken jtoken = jobject1["data"]["query"];
                    if (requireToday)
                    {
                        // In requireToday mode the first entry of the query array is taken as the newest
                        // day. If that day is not today, the server has not rolled over yet and
                        // nothing is replaced. The minute timer keeps running and asks again.
                        DateTime dateTime = DateTime.Parse(jtoken[0]["date"].ToString());
                        DateTime date = dateTime.Date;
                        if (!(DateTime.Today == date))
                            return;
                        // Stopping here ends the minute polling for this showing. The next show
                        // starts it again.
                        this.updateDateDarwTimer.Stop();
                    }
                    softspdata.Clear();
                    // Rows follow the order in which dates first appear in the reply. A repeated
                    // date keeps its first entry.
                    foreach (Newtonsoft.Json.Linq.JToken jobject in jtoken.Children())
                    {
                        // The raw date text is both the row key and, after formatting as MM-dd,
                        // the first cell.
                        string key = jobject["date"].ToString();
                        if (!this.softspdata.ContainsKey(key))
                        {
                            Dictionary<SoftDataGridColumnObject, SoftDataGridDataObject> dictionary = new Dictionary<SoftDataGridColumnObject, SoftDataGridDataObject>();
                            // Each row has fourteen cells: the date, then thirteen values from
                            // lpAll to tdHitProfitAvg. The rates use the Value_100 format and the
                            // two profits Per_100. Widths are set only for the long headers: 100,
                            // 110 and 118.
                            dictionary[new SoftDataGridColumnObject("时间", TextAlignment.Center)] = new SoftDataGridDataObject(DateTime.Parse(key).ToString("MM-dd"), FieldValueFormat.None, FieldValueColor.Fixed_General);
                            dictionary[new SoftDataGridColumnObject("涨停总数", TextAlignment.Center)] = new SoftDataGridDataObject(jobject["lpAll"].ToString(), FieldValueFormat.None, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("一板", TextAlignment.Center)] = new SoftDataGridDataObject(jobject["lpOne"].ToString(), FieldValueFormat.None, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("二板", TextAlignment.Center)] = new SoftDataGridDataObject(jobject["lpTwo"].ToString(), FieldValueFormat.None, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("三板", TextAlignment.Center)] = new SoftDataGridDataObject(jobject["lpThree"].ToString(), FieldValueFormat.None, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("四板", TextAlignment.Center)] = new SoftDataGridDataObject(jobject["lpFour"].ToString(), FieldValueFormat.None, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("五板及以上", TextAlignment.Center, 100.0)] = new SoftDataGridDataObject(jobject["lpFive"].ToString(), FieldValueFormat.None, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("封板率", TextAlignment.Center)] = new SoftDataGridDataObject(jobject["lpCloseRate"].ToString(), FieldValueFormat.Value_100, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("一进二连板率", TextAlignment.Center, 110.0)] = new SoftDataGridDataObject(jobject["lp12Rate"].ToString(), FieldValueFormat.Value_100, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("二进三连板率", TextAlignment.Center, 110.0)] = new SoftDataGridDataObject(jobject["lp23Rate"].ToString(), FieldValueFormat.Value_100, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("三进四连板率", TextAlignment.Center, 110.0)] = new SoftDataGridDataObject(jobject["lp34Rate"].ToString(), FieldValueFormat.Value_100, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("四进五连板率", TextAlignment.Center, 110.0)] = new SoftDataGridDataObject(jobject["lp45Rate"].ToString(), FieldValueFormat.Value_100, FieldValueColor.Default);
                            dictionary[new SoftDataGridColumnObject("昨日涨停收益", TextAlignment.Center, 118.0)] = new SoftDataGridDataObject(jobject["ydHitProfitAvg"].ToString(), FieldValueFormat.Per_100, FieldValueColor.GeneralMark);
                            dictionary[new SoftDataGridColumnObject("今日接板收益", TextAlignment.Center, 118.0)] = new SoftDataGridDataObject(jobject["tdHitProfitAvg"].ToString(), FieldValueFormat.Per_100, FieldValueColor.GeneralMark);
                            this.softspdata.Add(key, dictionary);
                        }
                    }
                    ((ISoftDataGridDataSettable)this.blockList).Annotation = this.annotation;
                    ((ISoftDataGridDataSettable)this.blockList).HeadFontSize = FontKeys.Smaller;
                    ((ISoftDataGridDataSettable)this.blockList).SoftDataGridData = this.softspdata;
                    // The title shows the first entry's date, which the requireToday check above also
                    // treats as the newest day.
                    this.dateText.Text = DateTime.Parse(jobject1["data"]["query"][0]["date"].ToString()).ToString("yyyy/MM/dd") + " " + CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(DateTime.Parse(jobject1["data"]["query"][0]["date"].ToString()).DayOfWeek) + ")";
                    // A success that follows a scheduled retry stops the retry timer.
                    if (this.error_flag)
                        this.requestDateDarwTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                // Retries stop once failedRequestCount reaches 24, so at most 23 failures schedule a retry. The
                // class never resets failedRequestCount.
                ++this.failedRequestCount;
                // Example: the 23rd failure still schedules a retry, while the 24th only stops the
                // timer.
                if (this.failedRequestCount < 24)
                {
                    // AutoReset is left at its default (true), so the timer keeps firing every 5
                    // seconds until a success or the 24th failure stops it.
                    this.requestDateDarwTimer.Interval = 5000.0;
                    // Removing the handler before adding it keeps exactly one subscription,
                    // however many times this block runs.
                    this.requestDateDarwTimer.Elapsed -= new ElapsedEventHandler(this.HandleRequestDateDarwTimerElapsed);
                    this.requestDateDarwTimer.Elapsed += new ElapsedEventHandler(this.HandleRequestDateDarwTimerElapsed);
                    this.requestDateDarwTimer.Start();
                    this.error_flag = true;
                }
                else
                    this.requestDateDarwTimer.Stop();
                // Every failure is reported, including the ones that no longer schedule a retry.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "ReviewLimitUp",
                    Business = "RequestHistoryDarwHandle"
                }, ex);
            }
        }

        /// <summary>
        /// Retry tick. It moves to the UI thread and asks for the history without requireToday, so
        /// any successful reply replaces the rows. RequestHistoryDarwHandle returns at its first
        /// await, so the flag is held only until the request has been started.
        /// </summary>
        private void HandleRequestDateDarwTimerElapsed(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (Interlocked.Exchange(ref this.indexAucErrorLock, 1) != 0)
                    return;
                try
                {
                    this.RequestHistoryDarwHandle(this.techboard, this.nboard, this.st);
                }
                finally
                {
                    Interlocked.Exchange(ref this.indexAucErrorLock, 0);
                }
            }));
        }

        /// <summary>
        /// Builds the page: the minute timer, a four-row grid (title, history grid, checkbox bar,
        /// stock grid), both grids with their click reporting, and the link from the history grid's
        /// RequseStockDate to RequestDateDarwHandle. No data is requested here. The first request
        /// waits until the page becomes visible.
        /// </summary>
        public ReviewLimitUp()
        {
            this.updateDateDarwTimer.Interval = 60000.0;
            this.updateDateDarwTimer.Elapsed += new ElapsedEventHandler(this.HandleUpdateDateDarwTimerElapsed);
            this._mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            // Rows are a 25 px title, a history row sized from the normal font, a 25 px bar, and
            // the stock grid taking the rest. With a text height of 13 the history row is (13 + 7)
            // * 7 + 26 = 166 px. FontSizeChangedEvent applies the same formula.
            this._mainGrid.AddRows(new GridLength(25.0, GridUnitType.Pixel), new GridLength((Fonts.GetTextHeight(FontKeys.Normal) + 7.0) * 7.0 + 26.0, GridUnitType.Pixel), new GridLength(25.0, GridUnitType.Pixel), new GridLength(100.0, GridUnitType.Star));
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.HandleVisibleChanged);
            this.blockList = ModuleHost.CreateWidget(WidgetKeys.SoftDataGrid);
            this.blockList.SetBorderBrushKey(BrushKeys.L1);
            this.blockList.BorderThickness = new Thickness(0, 1.0, 0, 0);
            ((UIElement)this.blockList).PreviewMouseLeftButtonDown += new MouseButtonEventHandler((sender, e) =>
            {
                // Each left press on a grid reports an action with the value 25165 and a
                // three-part label path. The two grids differ only in the last part of that path.
                WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停复盘.历史涨停" });
            });
            // Passing 1 gives the stock grid the second focus function.
            this.stockList = create_security_grid_by_collection_id(1);
            ((IBlockSettable)this.stockList).Block = Blocks.my_limitUp;
            ((IBoardTypeSettable)this.stockList).SetDefaultFields((Field)QuoteFields.REASON, SortOrder.Descending);
            this.stockList.SetBorderBrushKey(BrushKeys.L1);
            this.stockList.BorderThickness = new Thickness(0, 1.0, 0, 0);
            ((UIElement)this.stockList).PreviewMouseLeftButtonDown += new MouseButtonEventHandler((sender, e) =>
            {
                WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停复盘.涨停股票" });
            });
            ((ISoftDataGridDataSettable)this.blockList).RequseStockDate += new RequseStockDateEventHandler(this.RequestDateDarwHandle);
            DockPanel titlePanel = new DockPanel();
            // MakeCenterPanel reads the saved settings and sets the checkboxes, so _congfig is
            // already loaded once the constructor ends.
            Border centerPanel = this.MakeCenterPanel();
            Border border = new Border();
            border.Child = titlePanel;
            border.BorderThickness = new Thickness(0, 1.0, 0, 0);
            Border titleBorder = border;
            titleBorder.SetBorderBrushKey(BrushKeys.L2);
            titlePanel.SetBackgroundKey(BrushKeys.F3);
            centerPanel.SetBackgroundKey(BrushKeys.F3);
            this.titleVolText.set_ui_text("LimitUpAnalyse.titleVol");
            this.titleVolText.SetFontSizeKey(FontKeys.Smaller);
            this.dateText.SetFontSizeKey(FontKeys.Smaller);
            this.titleVolText.SetForegroundKey(BrushKeys.C2);
            this.dateText.SetForegroundKey(BrushKeys.C2);
            titlePanel.AddChild(this.titleVolText, Dock.Left);
            titlePanel.AddChild(this.dateText, Dock.Left);
            Grid.SetRow(titleBorder, 0);
            Grid.SetRow(this.blockList, 1);
            Grid.SetRow(centerPanel, 2);
            Grid.SetRow(this.stockList, 3);
            this._mainGrid.Children.Add(titleBorder);
            this._mainGrid.Children.Add(this.blockList);
            this._mainGrid.Children.Add(centerPanel);
            this._mainGrid.Children.Add(this.stockList);
            this.Child = this._mainGrid;
        }

        /// <summary>
        /// Showing the page subscribes to market changes, runs RequestHead on the first show only,
        /// applies the current market selection and starts the minute timer. Hiding it unsubscribes
        /// and stops the minute timer. The retry timer is not touched here.
        /// </summary>
        private void HandleVisibleChanged(
          object obj,
          DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.MarketChangedEventSubscriber();
                if (this._isFirstEnter)
                {
                    // Not awaited. RequestHead returns at its first await, so SetSelectMarket
                    // below normally sets the filter flags before RequestHead reaches its history
                    // request at the end.
                    this.RequestHead();
                    this._isFirstEnter = false;
                }
                // Reads the current selection on every show, so changes made while the page was
                // hidden still reach the next request.
                this.SetSelectMarket(MarketSelection.SelectMarketTypes);
                this.updateDateDarwTimer.Start();
            }
            else
            {
                this.MarketChangedEventUnSubscriber();
                this.updateDateDarwTimer.Stop();
            }
        }

        /// <summary>
        /// Sets the three filter flags from the selection. Nothing is requested here, so the flags
        /// take effect on the next history or day request.
        /// </summary>
        public void SetSelectMarket(List<SelectedMarketType> selectMarket)
        {
            this.st = !selectMarket.Contains(SelectedMarketType.ChiNext);
            this.nboard = this.techboard = true == !selectMarket.Contains(SelectedMarketType.Star);
        }

        /// <summary>
        /// Handles market-selection events. It updates the flags and reloads the history at once,
        /// without requireToday, so any successful reply replaces the rows.
        /// </summary>
        public void MarketChangedSubscriber(List<SelectedMarketType> selectMarket)
        {
            this.SetSelectMarket(selectMarket);
            this.RequestHistoryDarwHandle(this.techboard, this.nboard, this.st);
        }

        public void MarketChangedEventSubscriber()
        {
            // Paired with MarketChangedEventUnSubscriber, both called from HandleVisibleChanged.
            AggregatorInstance.EventAggregator.Subscribe<List<SelectedMarketType>>(new Action<List<SelectedMarketType>>(this.MarketChangedSubscriber));
        }

        public void MarketChangedEventUnSubscriber()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<List<SelectedMarketType>>(new Action<List<SelectedMarketType>>(this.MarketChangedSubscriber));
        }

        /// <summary>
        /// Builds the checkbox bar, with a label and the chosen-day text on the left and five
        /// column checkboxes on the right. Each box's first state comes from _congfig. The reason
        /// box (900031) defaults to shown and the other four to hidden, the same defaults
        /// RequestHead applies when dropping columns.
        /// </summary>
        public Border MakeCenterPanel()
        {
            string account = NewProtocol.CurrentToken.Info.Account;
            string path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\LimitUpAnalyseItem.ini";
            if (File.Exists(path))
                this._congfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, bool>>(File.ReadAllText(path));
            this.histroydateText.SetForegroundKey(BrushKeys.C2);
            this.centerVolText.SetForegroundKey(BrushKeys.C2);
            this.centerVolText.set_ui_text("LimitUpAnalyse.centerVol");
            bool showReason = true;
            if (this._congfig.ContainsKey("900031"))
                showReason = this._congfig["900031"];
            this.limitUpReson.set_ui_text("LimitUpAnalyse.LimitUpReason");
            this.limitUpReson.Tag = "900031";
            // IsChecked is set before Checked and Unchecked are wired, here and for every box
            // below, so the first state does not run Check or rewrite the settings file.
            this.limitUpReson.IsChecked = new bool?(showReason);
            this.limitUpReson.Checked += new RoutedEventHandler(this.Check);
            this.limitUpReson.Unchecked += new RoutedEventHandler(this.Check);
            bool showState = false;
            if (this._congfig.ContainsKey("900032"))
                showState = this._congfig["900032"];
            this.limitUpState.set_ui_text("LimitUpAnalyse.LimitUpState");
            this.limitUpState.IsChecked = new bool?(showState);
            this.limitUpState.Tag = "900032";
            this.limitUpState.Checked += new RoutedEventHandler(this.Check);
            this.limitUpState.Unchecked += new RoutedEventHandler(this.Check);
            bool showType = false;
            if (this._congfig.ContainsKey("900033"))
                showType = this._congfig["900033"];
            this.limitUpType.set_ui_text("LimitUpAnalyse.LimitUpType");
            this.limitUpType.Tag = "900033";
            this.limitUpType.IsChecked = new bool?(showType);
            this.limitUpType.Checked += new RoutedEventHandler(this.Check);
            this.limitUpType.Unchecked += new RoutedEventHandler(this.Check);
            bool showFloatCap = false;
            if (this._congfig.ContainsKey("900034"))
                showFloatCap = this._congfig["900034"];
            this.floatCap.set_ui_text("LimitUpAnalyse.FloatCap");
            this.floatCap.Tag = "900034";
            this.floatCap.IsChecked = new bool?(showFloatCap);
            this.floatCap.Checked += new RoutedEventHandler(this.Check);
            this.floatCap.Unchecked += new RoutedEventHandler(this.Check);
            bool showTurnoverRate = false;
            // TryGetValue leaves showTurnoverRate false when the key is missing, the same as the ContainsKey
            // pattern used above.
            this._congfig.TryGetValue("900035", out showTurnoverRate);
            this.turnoverRate.set_ui_text("LimitUpAnalyse.TurnoverRate");
            this.turnoverRate.Tag = "900035";
            this.turnoverRate.IsChecked = new bool?(showTurnoverRate);
            this.turnoverRate.Checked += new RoutedEventHandler(this.Check);
            this.turnoverRate.Unchecked += new RoutedEventHandler(this.Check);
            Border centerBorder = new Border();
            centerBorder.BorderThickness = new Thickness(0, 1.0, 0, 0);
            centerBorder.SetBorderBrushKey(BrushKeys.L2);

            DockPanel dockPanel = new DockPanel();
            // The font size is bound as a resource, so the bar follows changes to
            // FontKeys.Smaller.
            dockPanel.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            dockPanel.AddChild(this.centerVolText, Dock.Left);
            dockPanel.AddChild(this.histroydateText, Dock.Left);
            dockPanel.SetBackgroundKey(BrushKeys.F3);
            // Right-docked children stack inward from the right edge in the order they are added.
            // Read left to right, the row is reason, state, type, float cap, turnover rate.
            dockPanel.AddChild(this.turnoverRate, Dock.Right);
            dockPanel.AddChild(this.floatCap, Dock.Right);
            dockPanel.AddChild(this.limitUpType, Dock.Right);
            dockPanel.AddChild(this.limitUpState, Dock.Right);
            // As the last child, limitUpReson fills the leftover width, because LastChildFill is
            // on by default.
            dockPanel.AddChild(this.limitUpReson, Dock.Right);

            centerBorder.Child = dockPanel;
            return centerBorder;
        }

        /// <summary>
        /// Handles both Checked and Unchecked of the five boxes, whose Tag holds the column id. It
        /// records the new state in _congfig, adds or removes that column in the scheme, and writes
        /// the whole _congfig to the settings file.
        /// </summary>
        public void Check(object sender, RoutedEventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            if (chk.IsChecked.Value)
            {
                if (this._congfig.ContainsKey(chk.Tag.ToString()))
                {
                    this._congfig[chk.Tag.ToString()] = true;
                }
                else
                {
                    this._congfig.Add(chk.Tag.ToString(), true);
                }
                // Checking adds the system definition of this column to the current list. The
                // optional group is then rebuilt from the system list, so a column already present
                // appears only once. For example, with 900032 shown, checking 900031 yields a
                // group of both, ordered as in the system list.
                List<IDDtos> configDto = list_head_scheme_manager.instance.GetItemsDefs(GridBoardTypes.ReviewLimitUp.ToString());
                List<IDDtos> dbConfigDto = list_head_scheme_manager.instance.GetSystemItemsDefs(GridBoardTypes.ReviewLimitUp);
                IEnumerable<IDDtos> iddtos = dbConfigDto.Where(p => p.RealID.ToString().Equals(chk.Tag));
                if (iddtos.Count() != 0)
                    configDto.Add(iddtos.First());
                List<IDDtos> configList = new List<IDDtos>();
                List<IDDtos> allConfigList = new List<IDDtos>();
                // Walks the system list so the optional group keeps system order. Optional ids
                // absent from configDto are skipped because FirstOrDefault finds nothing.
                foreach (IDDtos itemdto in dbConfigDto)
                {
                    if (this._removeIds.Contains(itemdto.RealID.ToString()))
                    {
                        IDDtos iddtos1 = configDto.FirstOrDefault(p => p.RealID.ToString().Equals(itemdto.RealID.ToString()));
                        if (iddtos1 != null)
                        {
                            allConfigList.Add(iddtos1);
                        }
                    }
                }
                // The other columns keep the order of the current list. Optional ids are filtered
                // out here so they appear only through the group.
                foreach (IDDtos itemdto in configDto)
                {
                    if (!this._removeIds.Contains(itemdto.RealID.ToString()))
                    {
                        configList.Add(itemdto);
                    }
                }
                // ConfigHeadColumn places the group after the column of the last chosen day, or at
                // the end if no day has been chosen.
                ConfigHeadColumn(configList, allConfigList);
            }
            else
            {
                if (this._congfig.ContainsKey(chk.Tag.ToString()))
                {
                    this._congfig[chk.Tag.ToString()] = false;
                }
                else
                {
                    this._congfig.Add(chk.Tag.ToString(), false);
                }
                // Unchecking removes only this column and resets the grid's columns, without
                // calling ConfigHeadColumn, so the other columns keep their places.
                List<IDDtos> configDto = list_head_scheme_manager.instance.GetItemsDefs(GridBoardTypes.ReviewLimitUp.ToString());
                IDDtos iddtos = configDto.FirstOrDefault(p => p.RealID.ToString().Equals(chk.Tag));
                if (iddtos != null)
                    configDto.Remove(iddtos);

                SchemeDto scheme = SchemeDto.CreateNewSchemeDto(GridBoardTypes.ReviewLimitUp.ToString(), GridBoardTypes.ReviewLimitUp.ToString(), string.Empty, string.Empty, configDto);
                list_head_scheme_manager.instance.AddScheme(scheme, GridBoardTypes.ReviewLimitUp);
                ((IResetColumnSettable)this.stockList).ResetColumn(GridBoardTypes.ReviewLimitUp);
            }
            // Saved as JSON on every change, whichever branch ran.
            string s = Newtonsoft.Json.JsonConvert.SerializeObject(this._congfig);
            string account = NewProtocol.CurrentToken.Info.Account;
            // The same per-account path that RequestHead and MakeCenterPanel read.
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\LimitUpAnalyseItem.ini", s, Encoding.UTF8);
        }

        /// <summary>
        /// Rebuilds the column order from list (the ordinary columns, in order) and configList (the
        /// optional group). The group goes right after any column whose caption equals the chosen
        /// day as MM-dd, or at the end when none matches. The result is saved as the scheme and
        /// applied to stockList. Any exception ends the method without a report.
        /// </summary>
        public void ConfigHeadColumn(List<IDDtos> list, List<IDDtos> configList)
        {
            try
            {
                Logger.Info("切换时间" + this._newData, true);
                List<IDDtos> configItem = new List<IDDtos>();
                bool isContain = false;
                // Example: list = [name, D1, D2, D3] with D2's caption equal to the chosen day,
                // and configList = [R, S], gives [name, D1, D2, R, S, D3]. If no caption matches,
                // the result is [name, D1, D2, D3, R, S].
                foreach (IDDtos item in list)
                {
                    // This parses _newData. Before any day has been picked it is null and no
                    // column matches.
                    if (this._newData != null && item.FieldName.Equals(DateTime.Parse(this._newData).ToString("MM-dd")))
                    {
                        isContain = true;
                        configItem.Add(item);
                        foreach (IDDtos itemNew in configList)
                        {
                            configItem.Add(itemNew);
                        }
                    }
                    else
                    {
                        configItem.Add(item);
                    }
                }
                // The group is appended after all of list when no caption matched, which is always
                // the case before any day has been chosen.
                if (!isContain)
                {
                    foreach (IDDtos itemNew in configList)
                    {
                        configItem.Add(itemNew);
                    }
                }
                // The scheme is saved under the ReviewLimitUp key before the grid is told to
                // reload or reset.
                SchemeDto itemDto = SchemeDto.CreateNewSchemeDto(GridBoardTypes.ReviewLimitUp.ToString(), GridBoardTypes.ReviewLimitUp.ToString(), string.Empty, string.Empty, configItem);
                list_head_scheme_manager.instance.AddScheme(itemDto, GridBoardTypes.ReviewLimitUp);
                // The last caption is parsed from MM-dd, which takes the current year. If the
                // selected day is on or before that date, the grid reloads with the new column
                // order. Otherwise, or with no day selected, only the columns are reset.
                if (this._newData != null && DateTime.Parse(list.Last().FieldName).CompareTo(DateTime.Parse(this._newData)) >= 0)
                {
                    ((IBoardTypeSettable)this.stockList).ReloadedType(GridIdentity.CreateGridIdentity(GridBoardTypes.ReviewLimitUp, string.Empty), configItem.ToArray(), "reset");
                }
                else
                {
                    ((IResetColumnSettable)this.stockList).ResetColumn(GridBoardTypes.ReviewLimitUp);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps the history row in step with the normal font, using the constructor's formula. The
        /// other rows are fixed or star-sized.
        /// </summary>
        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            this._mainGrid.RowDefinitions[1].Height = new GridLength((Fonts.GetTextHeight(FontKeys.Normal) + 7.0) * 7.0 + 26.0, GridUnitType.Pixel);
        }

        /// <summary>
        /// Wraps the per-security values in a RealtimeReplyData for the stock grid's pool. No
        /// values are computed here.
        /// </summary>
        private RealtimeReplyData CalcData(
          Dictionary<Security, Dictionary<Field, object>> pooldata)
        {
            return new RealtimeReplyData(pooldata);
        }

        /// <summary>
        /// Reacts only to the exact market string SH and ignores every other value. The reload uses
        /// requireToday, so the rows change only once the newest history day is today, and that
        /// success also stops the minute timer.
        /// </summary>
        public void MarketChanged(string market)
        {
            if (market.Length != 2 || !market.Equals((object)"SH"))
                return;
            this.RequestHistoryDarwHandle(this.techboard, this.nboard, this.st, true);
        }

        /// <summary>
        /// Parsed record for one stock of the chosen day. Every value stays the text read from the
        /// reply. DATE2 to DATE22 hold increaseRate values, lined up by RequestDateDarwHandle
        /// according to whether the first history day is the trade date.
        /// </summary>
        public class FundJsonData
        {
            public Security security { get; set; }

            public string REASON { get; set; }

            public string STATUS { get; set; }

            public string TYPE { get; set; }

            public string FLOAT_CAP { get; set; }

            public string TURN_OVER_RATE { get; set; }

            public string DATE2 { get; set; }

            public string DATE3 { get; set; }

            public string DATE4 { get; set; }

            public string DATE5 { get; set; }

            public string DATE6 { get; set; }

            public string DATE7 { get; set; }

            public string DATE8 { get; set; }

            public string DATE9 { get; set; }

            public string DATE10 { get; set; }

            public string DATE11 { get; set; }

            public string DATE12 { get; set; }

            public string DATE13 { get; set; }

            public string DATE14 { get; set; }

            public string DATE15 { get; set; }

            public string DATE16 { get; set; }

            public string DATE17 { get; set; }

            public string DATE18 { get; set; }

            public string DATE19 { get; set; }

            public string DATE20 { get; set; }

            public string DATE21 { get; set; }

            public string DATE22 { get; set; }
        }
    }
}
