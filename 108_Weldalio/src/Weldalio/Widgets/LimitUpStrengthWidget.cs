/*
 * Shows a six-tile panel for a selected date and market filter: limit-up and limit-down counts,
 * closure rates and opened counts, today beside yesterday. The constructor builds the tiles.
 * StartDataFeed registers a timer, reads the shared date picker and market selection, and calls
 * RefreshGrid. RefreshGrid resets every tile to "--", fetches JSON over HTTP with site cookies,
 * writes the parsed values into the tile models and pushes them to the screen. The timer callback
 * refreshes again only for today's date. A 401 reply registers a cookie-update callback that
 * restarts the feed, and StopDataFeed removes both the timer and that callback.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;

namespace Weldalio.Widgets
{
    internal class LimitUpStrengthWidget : DateAndMarketControlWidget, ITimerCallBackSettable
    {
        /// <summary>
        /// The tile grid. Its BoardConfigs keys are the six title strings passed to InitBoard
        /// below, and every lookup in this class uses those same strings.
        /// </summary>
        LimitUpStrength limitUpStrength;
        private static ICookieManager _cookieManager => WeldalioContextHelper.WeldalioContext.CookieManager;
        /// <summary>
        /// RefreshGrid appends the query: date in yyyyMMdd form, then filter as the comma-joined
        /// market codes.
        /// </summary>
        private const string _requestPrefix = @"http://quotes.example/telsatix/pc_weldalio_ztjj/focus_limit_up/v1/limit_strength?";
        /// <summary>
        /// Kept in a field so that the same delegate instance registered on a 401 can later be
        /// unregistered in StopDataFeed.
        /// </summary>
        private Action<bool> _afterUpdateCookieAction;
        public LimitUpStrengthWidget(ViewableModule parent_module) : base(parent_module)
        {          
            Border border = new Border()
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
            };
            border.SetBorderBrushKey(BrushKeys.L2);
            // Runs after the cookie manager attempts a cookie update. Only a successful update
            // restarts the feed, which re-reads the date and market and requests again.
            _afterUpdateCookieAction = (getCookieSuccess) => {
                if (getCookieSuccess)
                {
                    RestartDataFeed();
                }
            };
            limitUpStrength = new LimitUpStrength();
            border.Child = limitUpStrength;
            // Six models laid out 2 by 3, row by row: the limit-up row uses red keys and the
            // limit-down row uses green keys. DataColor becomes the value colour whenever a value
            // is present. Each title is both the text key for the tile caption and the dictionary
            // key used in RefreshGrid and ShowDefaultContent, so the strings must match exactly.
            limitUpStrength.InitBoard(
                new List<LimitlabelDataModel> {
                    new LimitlabelDataModel()
                    {
                        DataColor = BrushKeys.Red6,
                        BoardTitleColor = BrushKeys.Red2,
                        BoardTitle = "LimitUpAnalyse.RaisingLimit"
                    },
                    new LimitlabelDataModel()
                    {
                        DataColor = BrushKeys.Red6,
                        BoardTitleColor = BrushKeys.Red2,
                        BoardTitle = "LimitUpAnalyse.LimitUpClosureRate"
                    },
                    new LimitlabelDataModel()
                    {
                        DataColor = BrushKeys.Red6,
                        BoardTitleColor = BrushKeys.Red2,
                        BoardTitle = "LimitUpAnalyse.DailyLimitOpen"
                    },
                    new LimitlabelDataModel()
                    {
                        DataColor = BrushKeys.Green6,
                        BoardTitleColor = BrushKeys.Green2,
                        BoardTitle = "LimitUpAnalyse.LimitDown"
                    },
                    new LimitlabelDataModel()
                    {
                        DataColor = BrushKeys.Green6,
                        BoardTitleColor = BrushKeys.Green2,
                        BoardTitle = "LimitUpAnalyse.LimitDownClosureRate"
                    },
                    new LimitlabelDataModel()
                    {
                        DataColor = BrushKeys.Green6,
                        BoardTitleColor = BrushKeys.Green2,
                        BoardTitle = "LimitUpAnalyse.DropLimitOpen"
                    },
                    
                },2, 3);
            ModuleBlock blockControl = new ModuleBlock("", border);
            blockControl.Set_Ui_Text("LimitUpAnalyse.LimitUpStrength");
            Border borderTop = new Border()
            {
                BorderThickness = new Thickness(1, 1, 1, 1),
            };
            borderTop.SetBorderBrushKey(BrushKeys.L2);
            borderTop.Child = blockControl;
            this.Child = borderTop;
        }
        public override void StartDataFeed()
        {
            // Registers this object for TimerElapedCallBack with an interval argument of 180.
            // StopDataFeed unregisters it.
            GlobalTimers.Instance.Registry(this, 180);
            SelectedDate = TradeDayCalendar.DatePickerSelectDate.Value;
            // The filter is a comma-joined code list such as "HS,ST,GEM2STAR", built from the
            // static selection in MarketSelection.
            SelectedMarket = MarketSelection.GetLimtUpFocusStrMarket();
            RefreshGrid(false);
        }

        public override void StopDataFeed()
        {
            GlobalTimers.Instance.UnRegistry(this);
            _cookieManager.UnRegisterCookieUpdateExecution(_afterUpdateCookieAction);
            
        }

        public async void TimerElapedCallBack()
        {
            // Past dates are not polled: a timer tick triggers a new request only when
            // requestDateIsToday is true.
            if (requestDateIsToday)
            {
                await RefreshGrid(false);
            }
            
        }       

        public override async Task RefreshGrid(bool needSetDefaultSelectItem = false, bool needReRequest = true)
        {
            // Resets all twelve values to "--" and repaints first. A failed request, an empty
            // reply, a status other than "0", or a rate that won't parse therefore leaves "--" on
            // screen instead of old numbers.
            ShowDefaultContent();
            string requestUrl = string.Empty;
            // DateTime.MinValue means no date is set. In that case no request is made and the
            // tiles stay at "--".
            if (SelectedDate != DateTime.MinValue)
            {
                var cookie = _cookieManager.OfficialSiteCookies;
                requestUrl = _requestPrefix + "date=" + SelectedDate.ToString("yyyyMMdd") + "&filter=" + SelectedMarket;
                // Sends the site cookies plus a Referer header. A null or empty body ends the
                // refresh with the defaults still shown.
                var res = await WeldalioContextHelper.DataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(requestUrl, cookie, new Dictionary<string, string>() { { "Referer", "PC_Weldalio_FocusLimitUp_LimitUpStrengthWidget" } });
                if (string.IsNullOrEmpty(res))
                {
                    return;
                }
                try
                {
                    using JsonDocument doc = JsonDocument.Parse(res);
                    JsonElement root = doc.RootElement;
                    // JsonElement.ToString returns the raw token text, so both a numeric 0 and a
                    // string "0" match case "0". A missing status_code, or any status other than
                    // "0" or "401", leaves the defaults in place.
                    if (root.TryGetProperty("status_code", out JsonElement statuseCodeNode))
                    {
                        string statuseCode = statuseCodeNode.ToString();
                        switch (statuseCode)
                        {
                            case "0":
                                // GetProperty throws if "data" is missing, and the catch below
                                // reports it.
                                JsonElement node = root.GetProperty("data");
                                if (node.TryGetProperty("limit_up_count", out JsonElement upNode))
                                {
                                    if (upNode.TryGetProperty("yesterday", out JsonElement yesterNode))
                                    {
                                        // The rate arrives as a fraction and is shown as a whole
                                        // percent: "0.8567" becomes 85.67, rounds to 86 and shows
                                        // as "86%". Math.Round sends halves to the even neighbour,
                                        // so 0.125 gives 12.5 and then "12%". Text that does not
                                        // parse as a double leaves the value at "--" from
                                        // ShowDefaultContent.
                                        string colseData = GetLimitUpStrengthProperty(yesterNode, "rate");
                                        if (colseData == "--")
                                        {
                                            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.YesterdayData = colseData;
                                        }
                                        else
                                        {
                                            if (Double.TryParse(colseData, out double result))
                                            {
                                                double res1 = Math.Round(result * 100, 0);
                                                limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.YesterdayData = ((int)res1).ToString() + "%";
                                            }
                                        }

                                        // open_num and num are shown exactly as returned, or as
                                        // "--" when they are missing or JSON null.
                                        limitUpStrength.BoardConfigs["LimitUpAnalyse.DailyLimitOpen"].BoardData.YesterdayData = GetLimitUpStrengthProperty(yesterNode, "open_num");
                                        limitUpStrength.BoardConfigs["LimitUpAnalyse.RaisingLimit"].BoardData.YesterdayData = GetLimitUpStrengthProperty(yesterNode, "num");
                                    }
                                    if (upNode.TryGetProperty("today", out JsonElement toNode))
                                    {
                                        string colseData = GetLimitUpStrengthProperty(toNode, "rate");
                                        if (colseData == "--")
                                        {
                                            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.CurrentData = colseData;
                                        }
                                        else
                                        {
                                            if (Double.TryParse(colseData, out double result))
                                            {
                                                double res1 = Math.Round(result * 100, 0);
                                                limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitUpClosureRate"].BoardData.CurrentData = ((int)res1).ToString() + "%";
                                            }
                                        }

                                        limitUpStrength.BoardConfigs["LimitUpAnalyse.DailyLimitOpen"].BoardData.CurrentData = GetLimitUpStrengthProperty(toNode, "open_num");
                                        limitUpStrength.BoardConfigs["LimitUpAnalyse.RaisingLimit"].BoardData.CurrentData = GetLimitUpStrengthProperty(toNode, "num");
                                    }
                                }
                                // Mirrors the limit-up block, but writes into the limit-down
                                // titles of the second row.
                                if (node.TryGetProperty("limit_down_count", out JsonElement downNode))
                                {
                                    if (downNode.TryGetProperty("yesterday", out JsonElement yesterNode))
                                    {
                                        string colseData = GetLimitUpStrengthProperty(yesterNode, "rate");
                                        if (colseData == "--")
                                        {
                                            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.YesterdayData = colseData;
                                        }
                                        else
                                        {
                                            if (Double.TryParse(colseData, out double result))
                                            {
                                                double res1 = Math.Round(result * 100, 0);
                                                limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.YesterdayData = ((int)res1).ToString() + "%";
                                            }
                                        }

                                        limitUpStrength.BoardConfigs["LimitUpAnalyse.DropLimitOpen"].BoardData.YesterdayData = GetLimitUpStrengthProperty(yesterNode, "open_num");
                                        limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDown"].BoardData.YesterdayData = GetLimitUpStrengthProperty(yesterNode, "num");
                                    }
                                    if (downNode.TryGetProperty("today", out JsonElement toNode))
                                    {
                                        string colseData = GetLimitUpStrengthProperty(toNode, "rate");
                                        if (colseData == "--")
                                        {
                                            limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.CurrentData = colseData;
                                        }
                                        else
                                        {
                                            if (Double.TryParse(GetLimitUpStrengthProperty(toNode, "rate"), out double result))
                                            {
                                                double res1 = Math.Round(result * 100, 0);
                                                limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDownClosureRate"].BoardData.CurrentData = ((int)res1).ToString() + "%";
                                            }
                                        }

                                        limitUpStrength.BoardConfigs["LimitUpAnalyse.DropLimitOpen"].BoardData.CurrentData = GetLimitUpStrengthProperty(toNode, "open_num");
                                        limitUpStrength.BoardConfigs["LimitUpAnalyse.LimitDown"].BoardData.CurrentData = GetLimitUpStrengthProperty(toNode, "num");

                                        // Copies every model in BoardConfigs into the tiles on the
                                        // UI thread, including the limit-up values written above.
                                        limitUpStrength.RefreshData();
                                    }
                                }
                                break;
                            case "401":
                                // Queues the cookie-update callback; when the cookie manager
                                // reports a successful update, that callback restarts the feed.
                                _cookieManager.RegisterCookieUpdateExecution(_afterUpdateCookieAction);
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Parse and lookup errors are reported to APM and logged. The screen keeps
                    // whatever the last RefreshData call pushed.
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo
                    {
                        WidgetName = nameof(LimitUpStrengthWidget),
                        Business = nameof(RefreshGrid),
                        Message = "涨停强度解析异常",
                    }, e);
                    Logger.Info($"{"LimitUpAnalyse-LimitUpStrength-"}{nameof(RefreshGrid)}-{e}", true);
                }
            }
        }

        /// <summary>
        /// Writes "--" into both the yesterday and today values of all six models, then pushes them
        /// to the tiles. Setting CurrentData to "--" also switches each value colour to the no-data
        /// key.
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
        /// Returns a property's raw text, or "--" when the property is missing or JSON null. For
        /// today's date between 9:01 and 9:24 server time, a value that parses as the integer 0
        /// also returns "--". A num of 0 at 9:10 gives "--" but at 9:30 gives "0". A rate such as
        /// "0.0" does not parse as an int, so it is kept.
        /// </summary>
        static string GetLimitUpStrengthProperty(JsonElement node, string propertyName)
        {
            if (node.TryGetProperty(propertyName, out JsonElement properyNode) && properyNode.ValueKind != JsonValueKind.Null)
            {
                DateTime serverTime = DataCenter.Current.ServerTimeV2;
                if (requestDateIsToday && serverTime.Hour == 9 && serverTime.Minute > 0 && serverTime.Minute < 25 && int.TryParse(properyNode.ToString(), out int num) && num == 0)
                {
                    return "--";
                }
                return properyNode.ToString();
            }
            return "--";
        }
    }
}
