/*
 * Shows a panel of six limit-up and limit-down statistics, each with a yesterday value and a
 * current value, fetched over HTTP for one date and one comma-separated filter. StartDataFeed
 * picks the date and filter, registers with the global timer and runs RefreshGrid; the timer
 * callback repeats the fetch only while the requested date is the server's current day.
 * RefreshGrid first resets every cell to "--", then fills cells from the JSON response through
 * GetLimitUpStrengthProperty. Two context-menu toggles save settings, rebuild the filter through
 * Filter and refresh again.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.EventAggragetor;
using Weldalio.Plugin.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Widgets;
using Weldalio.Sdk.Apm;
using Weldalio.UI.Controls;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Plugins
{
    public class LimitUpStrengthMTPlugin : MTPluginBase<LimitUpStrengthMTOptions, LimitUpStrengthMTGeneralSettings, LimitUpStrengthMTSecureSettings>, ITimerCallBackSettable
    {
        /// <summary>
        /// Ends in "?" so RefreshGrid can append the date and filter query parameters straight onto
        /// it.
        /// </summary>
        private const string _requestPrefix = "http://quotes.example/limit_up/focus_limit_up/v1/limit_strength?";
        /// <summary>
        /// Value sent as the filter query parameter: either taken from MarketSelection or built
        /// from _requestFilter by Filter.
        /// </summary>
        private string SelectedMarket;
        /// <summary>
        /// Stays DateTime.MinValue until StartDataFeed or SetDate assigns it, and RefreshGrid sends
        /// no request while it holds that value.
        /// </summary>
        private DateTime SelectedDate;

        private LimitUpStrength limitUpStrength;
        private const string _filterHS = "HS";
        private const string _filterGEM = "GEM2STAR";
        private const string _filterST = "ST";
        /// <summary>
        /// Working set of filter tokens joined by GetLimtStrMarket. HS is present from the start
        /// and no shown code removes it; GEM2STAR and ST are added or removed by the toggles.
        /// </summary>
        private List<string> _requestFilter = new List<string>
        {
           _filterHS,
        };
        public LimitUpStrengthMTPlugin(PluginDirectorBase director, string pluginGuid = "") : base(director, pluginGuid)
        {
            Border phase = new Border();
            phase.BorderThickness = new Thickness(0, 1, 0, 0);
            BorderExtension.SetBorderBrushKey(phase, "Brush.L2");

            limitUpStrength = new LimitUpStrength();
            phase.Child = limitUpStrength;

            // These BoardTitle strings are the same keys that RefreshGrid and ShowDefaultContent
            // use to index BoardConfigs, so a title changed here must also be changed there. Red
            // styles go to the three limit-up boards, green styles to the three limit-down boards.
            limitUpStrength.InitBoard(new List<LimitlabelDataModel> {
                new LimitlabelDataModel(){DataColor="Brush.Red6",BoardTitleColor="Brush.Red2",BoardTitle="LimitUpAnalyse.RaisingLimit" },
                new LimitlabelDataModel(){DataColor="Brush.Red6",BoardTitleColor="Brush.Red2",BoardTitle="LimitUpAnalyse.LimitUpClosureRate" },
                new LimitlabelDataModel(){DataColor="Brush.Red6",BoardTitleColor="Brush.Red2",BoardTitle="LimitUpAnalyse.DailyLimitOpen" },
                new LimitlabelDataModel(){DataColor="Brush.Green6",BoardTitleColor="Brush.Green2",BoardTitle="LimitUpAnalyse.LimitDown" },
                new LimitlabelDataModel(){DataColor="Brush.Green6",BoardTitleColor="Brush.Green2",BoardTitle="LimitUpAnalyse.LimitDownClosureRate" },
                new LimitlabelDataModel(){DataColor="Brush.Green6",BoardTitleColor="Brush.Green2",BoardTitle="LimitUpAnalyse.DropLimitOpen" }
            });
            //main content
            this.MTPluginContent = phase;
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Setter writes into the general settings and then calls SaveSettings, so every toggle
        /// from the context menu is saved at once.
        /// </summary>
        public bool StatisticsGme2Str
        {
            get => MTOptions.GeneralSettings.StatisticsGme2Str;
            set
            {
                this.MTOptions.GeneralSettings.StatisticsGme2Str = value;
                SaveSettings();
            }
        }
        public bool StatisticsST
        {
            get => MTOptions.GeneralSettings.StatisticsST;
            set
            {
                this.MTOptions.GeneralSettings.StatisticsST = value;
                SaveSettings();
            }
        }
        /// <summary>
        /// The DockingLayout test picks the source of date and market: without a layout they come
        /// from the shared date picker and MarketSelection; with one, the date is the local current
        /// date and the market is rebuilt from the two saved filter toggles.
        /// </summary>
        public override void StartDataFeed()
        {
            // Registration is what makes TimerElapedCallBack fire; StopDataFeed undoes it.
            GlobalTimers.Instance.Registry(this, 180);
            if (this.DockingLayout == null)
            {
                this.SelectedDate = TradeDayCalendar.DatePickerSelectDate.Value;
                this.SelectedMarket = MarketSelection.GetLimtUpFocusStrMarket();
            }
            else
            {
                //unified
                this.SelectedDate = DateTime.Now;
                this.SelectedMarket = Filter();
            }

            // Not awaited, so StartDataFeed returns before the HTTP request finishes.
            RefreshGrid();
        }
        public override void StopDataFeed()
        {
            GlobalTimers.Instance.UnRegistry(this);
        }

        /// <summary>
        /// async void because it is a timer callback with no caller to await it. Past dates are not
        /// polled, since their numbers no longer change.
        /// </summary>
        public async void TimerElapedCallBack()
        {
            if (requestDateIsToday == false) return;
            await RefreshGrid();
        }
        public void SetDate(DateTime date)
        {
            this.SelectedDate = date;
            // Restarting the feed re-reads the date: in a docking layout StartDataFeed sets
            // SelectedDate to the local current date.
            base.RestartDataFeed();
        }

        /// <summary>
        /// Stores the market and restarts the feed so a new request is made.
        /// </summary>
        public void SetMarket(string market)
        {
            this.SelectedMarket = market;
            base.RestartDataFeed();
        }

        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            MenuItem HsPlateMenu = new MenuItem();
            HsPlateMenu.IsChecked = this.StatisticsGme2Str;
            HsPlateMenu.Header = this.Director.Environment["FilterGem2Star"];
            // The handler flips IsChecked by hand and pushes it into the property, which saves it.
            // The rebuild and refresh are queued at Background priority, so they run after the
            // click has been handled, not inside it.
            HsPlateMenu.Click += (sender, e) =>
            {
                var item = sender as MenuItem;
                if (item == null) return;
                item.IsChecked = !item.IsChecked;
                StatisticsGme2Str = item.IsChecked;
                _ = Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Filter reads both saved toggles, so the filter string reflects both menus,
                    // not only the one just clicked.
                    this.SelectedMarket = Filter();
                    RefreshGrid();
                }), DispatcherPriority.Background);
            };
            MTPluginContextMenu.Items.Add(HsPlateMenu);

            MenuItem STMenu = new MenuItem();
            STMenu.IsChecked = this.StatisticsST;
            STMenu.Header = this.Director.Environment["FilterST"];
            STMenu.Click += (sender, e) =>
            {
                var item = sender as MenuItem;
                if (item == null) return;
                item.IsChecked = !item.IsChecked;
                StatisticsST = item.IsChecked;
                _ = Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.SelectedMarket = Filter();
                    RefreshGrid();
                }), DispatcherPriority.Background);
            };
            MTPluginContextMenu.Items.Add(STMenu);

        }

        /// <summary>
        /// This plugin ignores plugin messages and market change events; its market comes only from
        /// StartDataFeed, SetMarket and the menu toggles.
        /// </summary>
        public override void CastMessage(PluginMessageArgs args)
        {
            return;
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            return;
        }

        public override void MarketChanged(string market)
        {
            return;
        }

        private async Task RefreshGrid()
        {
            // Clearing first means that an early return, an empty response, a non-zero status or a
            // parse error leaves "--" in every cell instead of values from the previous date or
            // filter.
            ShowDefaultContent();
            string data = string.Empty;
            if (SelectedDate == DateTime.MinValue) return;
            // For example, 5 March 2024 with both toggles on (GEM2STAR toggled first) gives
            // date=20240305&filter=HS,GEM2STAR,ST.
            string url = _requestPrefix + "date=" + this.SelectedDate.ToString("yyyyMMdd") + "&filter=" + SelectedMarket;
            data = await Globals.HttpGetStringAsync(url, false);
            if(String.IsNullOrEmpty(data)) return;
            try
            {
                using JsonDocument document = JsonDocument.Parse(data);
                var root = document.RootElement;
                // ToString yields "0" for both a JSON number 0 and a JSON string "0", so either
                // form counts as success.
                if (root.TryGetProperty("status_code", out JsonElement StatusCode) && StatusCode.ToString() == "0")
                {
                    // GetProperty throws if "data" is missing; the catch below handles that.
                    JsonElement aggData = root.GetProperty("data");
                    if (aggData.TryGetProperty("limit_up_count", out JsonElement LimitUpRespon))
                    {
                        if (LimitUpRespon.TryGetProperty("yesterday", out JsonElement YesterdayData)) {

                            // A rate is a fraction: "0.734" times 100 is 73.4, rounded to 73,
                            // shown as "73%". A value that fails to parse as a double leaves the
                            // "--" written by ShowDefaultContent in place.
                            string rate = GetLimitUpStrengthProperty(YesterdayData, "rate");
                            if (rate == "--") { limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.YesterdayData = "--"; }
                            else
                            {
                                if (Double.TryParse(rate, out var rateValue))
                                {
                                    var round = Math.Round((rateValue * 100), 0);
                                    limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.YesterdayData = ((int)round).ToString() + "%";

                                }
                            }

                            // Counts are shown exactly as the response text, with no parsing.
                            limitUpStrength.BoardConfigs["LimitUpAnalyse.DailyLimitOpen"].BoardData.YesterdayData = GetLimitUpStrengthProperty(YesterdayData, "open_num");
                            limitUpStrength.BoardConfigs["LimitUpAnalyse.RaisingLimit"].BoardData.YesterdayData = GetLimitUpStrengthProperty(YesterdayData, "num");

                        }

                        // The today block fills CurrentData the same way the yesterday block fills
                        // YesterdayData.
                        if(LimitUpRespon.TryGetProperty("today", out JsonElement todayData)) {

                            string rate = GetLimitUpStrengthProperty(todayData, "rate");
                            if (rate == "--") { limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.CurrentData = "--"; }
                            else
                            {
                                if (Double.TryParse(rate, out var rateValue))
                                {
                                    var round = Math.Round((rateValue * 100), 0);
                                    limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.CurrentData = ((int)round).ToString() + "%";

                                }
                            }

                            limitUpStrength.BoardConfigs["LimitUpAnalyse.DailyLimitOpen"].BoardData.CurrentData = GetLimitUpStrengthProperty(todayData, "open_num");
                            limitUpStrength.BoardConfigs["LimitUpAnalyse.RaisingLimit"].BoardData.CurrentData = GetLimitUpStrengthProperty(todayData, "num");
                        }
                    }
                    // Limit-down data is handled apart from limit-up data, so either group can be
                    // missing while the other is still filled.
                    if(aggData.TryGetProperty("limit_down_count",out JsonElement LimitDownRespon))
                    {
                        if (LimitDownRespon.TryGetProperty("yesterday",out JsonElement LDYesterday))
                        {
                            string rate = GetLimitUpStrengthProperty(LDYesterday, "rate");
                            if (rate == "--") { limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.YesterdayData = "--"; }
                            else
                            {
                                if (Double.TryParse(rate, out var rateValue))
                                {
                                    var round = Math.Round((rateValue * 100), 0);
                                    limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.YesterdayData = ((int)round).ToString() + "%";

                                }
                            }

                            limitUpStrength.BoardConfigs["LimitUpAnalyse.DropLimitOpen"].BoardData.YesterdayData = GetLimitUpStrengthProperty(LDYesterday, "open_num");
                            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDown"].BoardData.YesterdayData = GetLimitUpStrengthProperty(LDYesterday, "num");

                        }
                        if(LimitDownRespon.TryGetProperty("today", out JsonElement LimitDownToday))
                        {
                            // GetLimitUpStrengthProperty is called twice here, once for the "--"
                            // test and once for parsing; both calls read the server time.
                            if (GetLimitUpStrengthProperty(LimitDownToday, "rate") == "--")
                            {
                                limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.CurrentData = "--";
                            }
                            else
                            {
                                if (Double.TryParse(GetLimitUpStrengthProperty(LimitDownToday, "rate"), out var rateValue))
                                {
                                    var round = Math.Round((rateValue * 100), 0);
                                    limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.CurrentData = ((int)round).ToString() + "%";

                                }
                            }
                            limitUpStrength.BoardConfigs["LimitUpAnalyse.DropLimitOpen"].BoardData.CurrentData = GetLimitUpStrengthProperty(LimitDownToday, "open_num");
                            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDown"].BoardData.CurrentData = GetLimitUpStrengthProperty(LimitDownToday, "num");
                            // RefreshData is called only here, after the last group is written, so
                            // the view is updated once with all groups.
                            limitUpStrength.RefreshData();
                        }
                    }
                }
            }
            catch (Exception e)
            {

                // Any exception in parsing or filling, including a missing "data" property, is
                // reported to the APM center and written to the log, and is not rethrown.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo
                    (new WidgetStatisticInfo()
                    {
                        WidgetName = "LimitUpStrengthWidget",
                        Business = nameof(RefreshGrid),
                        Message ="涨停强度解析异常"
                    }, e);
                Logger.Info($"LimitUpAnalyse-LimitUpStrength-{nameof(RefreshGrid)}-{e}", true);
            }
        }
        /// <summary>
        /// Sets all twelve cells, yesterday and current for each of the six boards, to "--" and
        /// redraws, giving the placeholder state RefreshGrid starts from.
        /// </summary>
        private void ShowDefaultContent()
        {
            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.YesterdayData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.DailyLimitOpen"].BoardData.YesterdayData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.RaisingLimit"].BoardData.YesterdayData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.CurrentData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.DailyLimitOpen"].BoardData.CurrentData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.RaisingLimit"].BoardData.CurrentData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.YesterdayData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.DropLimitOpen"].BoardData.YesterdayData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDown"].BoardData.YesterdayData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.CurrentData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.DropLimitOpen"].BoardData.CurrentData = "--";
            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDown"].BoardData.CurrentData = "--";
            limitUpStrength.RefreshData();
        }
        /// <summary>
        /// Returns the property's text, or "--" when it is missing or JSON null.
        /// </summary>
        private string GetLimitUpStrengthProperty(JsonElement node, string propertyName)
        {
            if (node.TryGetProperty(propertyName, out JsonElement property) && property.ValueKind != JsonValueKind.Null)
            {
                DateTime ServeTime = DataCenter.Current.ServerTimeV2;
                // 集合竞价时间内 集合竞价涨停数为0时，前端展示--
                if (requestDateIsToday && ServeTime.Hour == 9 && ServeTime.Minute > 0 && ServeTime.Minute < 25 &&
                    int.TryParse(property.ToString(), out int val) && val == 0)
                {
                    return "--";
                }
                return property.ToString();
            }
            else
            {
                return "--";
            }
        }
        /// <summary>
        /// Both calls change _requestFilter; only the second return value is used, and by then the
        /// list holds both changes.
        /// </summary>
        private string Filter()
        {
            FilterGem2Star(this.StatisticsGme2Str);
            return FilterST(this.StatisticsST);
        }

        private string FilterGem2Star(bool filter)
        {
            // The Contains checks keep each token in the list at most once, however often the
            // toggles repeat. Tokens are added at the end, so their order follows the order they
            // were turned on.
            if (filter == true && !_requestFilter.Contains(_filterGEM))
            {
                _requestFilter.Add(_filterGEM);
            }
            else if (filter == false && _requestFilter.Contains(_filterGEM))
            {
                _requestFilter.Remove(_filterGEM);
            }
            return GetLimtStrMarket();
        }

        private string FilterST(bool filter)
        {
            if (filter == true && !_requestFilter.Contains(_filterST))
            {
                _requestFilter.Add(_filterST);
            }
            else if (filter == false && _requestFilter.Contains(_filterST))
            {
                _requestFilter.Remove(_filterST);
            }
            return GetLimtStrMarket();
        }

        /// <summary>
        /// Joins the tokens with commas and removes the trailing comma: [HS, ST] gives "HS,ST". An
        /// empty list gives an empty string.
        /// </summary>
        private string GetLimtStrMarket()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var item in _requestFilter)
            {
                stringBuilder.Append($"{item},");
            }
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Remove(stringBuilder.Length - 1, 1);
            }
            return stringBuilder.ToString();
        }

        //当前请求日期是否是服务器当天
        private bool requestDateIsToday
        {
            get
            {
                // Only the calendar day is compared; the time of day of either value plays no
                // part.
                DateTime serveTime = DataCenter.Current.ServerTimeV2;
                // Compares against SelectedDate, the date used for the request URL, which both
                // SetDate and StartDataFeed assign. This result gates the timer refresh and the
                // auction-time masking.
                return SelectedDate.Year == serveTime.Year
                  && SelectedDate.Month == serveTime.Month
                  && SelectedDate.Day == serveTime.Day;
            }
        }
    }
}
