/*
 * Shows an analysis text for the current security in one of two modes, chosen with two tag
 * buttons: the limit-up reason for the selected date, or a block of short-term highlights.
 * Choosing a mode, changing Security, a later StartDataFeed or a timer tick calls RefreshContent.
 * RefreshContent first shows a placeholder on the UI thread and then starts Request without
 * awaiting it. Request builds the query, fetches JSON with the site cookie, drops stale responses
 * using a version counter, parses the fields for the current mode and writes the text into
 * _showContent. A 401 status registers a cookie-update callback that restarts the feed. The
 * selected date arrives through an event-aggregator subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Weldalio;
using System.Text.Json;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
namespace Weldalio.Widgets
{
    /// <summary>
    /// Implements ISecuritySettable so the host can assign Security, and ITimerCallBackSettable so
    /// GlobalTimers can call TimerElapedCallBack.
    /// </summary>
    internal class IndividualStockAnalysisWidget : Widget, ISecuritySettable, ITimerCallBackSettable
    {
        /// <summary>
        /// The three text blocks are added without rows or columns, so they share one cell and only
        /// their visibility decides which one shows.
        /// </summary>
        private Grid _contentGrid = new Grid();
        private ScrollViewer _contentViewer = new ScrollViewer();
        /// <summary>
        /// Both tags share a GroupName. The reason tag is checked in the constructor to match the
        /// initial isShowReason = true.
        /// </summary>
        private WeldalioTag _btnLimitUpReason = new WeldalioTag
        {
            ContentKey = "LimitUpAnalyse.LimitUpReason",
            Size = WidgetSize.Small,
            GroupName = "SingleStockAnalyse",
        };

        private WeldalioTag _btnHighLights = new WeldalioTag
        {
            ContentKey = "LimitUpAnalyse.HighLights",
            Size = WidgetSize.Small,
            GroupName = "SingleStockAnalyse"
        };
        /// <summary>
        /// Placeholder for reason mode, shown until a reason response is parsed. Its text comes
        /// from a localization key.
        /// </summary>
        private TextBlock _defaultLimitUpReasonContent = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
        };
        /// <summary>
        /// Placeholder for highlights mode. Request fills it with each label followed by "--".
        /// </summary>
        private TextBlock _defaultShortHightLightContent = new TextBlock
        {
            Margin = new Thickness(8),
            TextWrapping = TextWrapping.Wrap,
        };
        /// <summary>
        /// Read on every access, so the current context's cookie manager is always used.
        /// </summary>
        private static ICookieManager _cookieManager
        {
            get
            {
                return WeldalioContextHelper.WeldalioContext.CookieManager;
            }
        }
        /// <summary>
        /// Only concepts whose concept_code starts with these four characters are listed.
        /// </summary>
        private string _conceptCode = "0003";
        /// <summary>
        /// Lets the first StartDataFeed skip its refresh.
        /// </summary>
        private bool isFirstEnter = true;
        /// <summary>
        /// Kept in a field so the same delegate instance is registered on a 401 and unregistered in
        /// StopDataFeed.
        /// </summary>
        private Action<bool> _afterUpdateCookieAction;
        /// <summary>
        /// Result block shared by both modes. Request sets its text, and ShowLimitUpContent or
        /// ShowShortHighLightContent make it visible.
        /// </summary>
        private TextBlock _showContent = new TextBlock
        {
            Margin = new Thickness(8),
            TextWrapping = TextWrapping.Wrap,
        };
        private const string _limitUpReasonRequestPrefix = "https://dq.quotes.example/telsatix/pc_weldalio_ztjj/focus_limit_up/v1/single_stock_analysis?";
        private const string _highLightsRequestPrefix = "https://dq.quotes.example/telsatix/pc_weldalio_ztjj/focus_limit_up/v1/short-term-highlights?";

        /// <summary>
        /// True for reason mode, false for highlights. Request reads it both to choose the endpoint
        /// and to choose how to parse the response, and the timer callback reads it too.
        /// </summary>
        bool isShowReason = true;
        // Only the response of the most recently started request may update the view.
        private int _requestVersion;

        public IndividualStockAnalysisWidget(ViewableModule parent_module) : base(parent_module)
        {
            _contentGrid.Children.Add(_showContent);
            _contentGrid.Children.Add(_defaultLimitUpReasonContent);
            _contentGrid.Children.Add(_defaultShortHightLightContent);
            // On a successful cookie update the data feed is restarted. A failed update leaves the
            // widget as it is.
            _afterUpdateCookieAction = (getCookieSuccess) =>
            {
                if (getCookieSuccess)
                {
                    RestartDataFeed();
                }
            };
            _contentViewer.Content = _contentGrid;
            // Horizontal scrolling is disabled so the wrapping text blocks are limited to the
            // viewer's width and wrap, while vertical scrolling appears as needed.
            _contentViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _contentViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            _showContent.SetFontSizeKey(FontKeys.Normal);
            _defaultShortHightLightContent.SetFontSizeKey(FontKeys.Normal);
            _defaultShortHightLightContent.SetForegroundKey(BrushKeys.C2);
            _defaultLimitUpReasonContent.SetFontSizeKey(FontKeys.Normal);
            _defaultLimitUpReasonContent.SetForegroundKey(BrushKeys.C3);
            _defaultLimitUpReasonContent.SetTextKey("LimitUpAnalyse.AfterStockLimitUpOrganized");
            var btnLabel1 = new Label
            {
                Content = _btnLimitUpReason,
                Height = 19,
                Margin = new Thickness(0, 3, 8, 3),

            };
            var btnLabel2 = new Label
            {
                Content = _btnHighLights,
                Height = 19,
                Margin = new Thickness(0, 3, 8, 3),
            };
            var moduleBlock = new ModuleBlock("", _contentViewer, new Label[] { btnLabel2, btnLabel1 });
            moduleBlock.Set_Ui_Text("LimitUpAnalyse.StockAnalysis");
            DockPanel.SetDock(btnLabel2, Dock.Right);
            DockPanel.SetDock(btnLabel1, Dock.Right);
            _btnLimitUpReason.Click += ShowLimitUpReason;
            _btnHighLights.Click += ShowLimitUpHighLights;
            _btnLimitUpReason.IsChecked = true;
            CastGroup = WidgetGroups.InLayout;
            // Subscribes to date changes from construction on. SubscribeWhenVisible subscribes
            // again, and UnSubscribeWhenDisvisible removes the handler.
            DateChangedEventSubscriber();
            this.Child = moduleBlock;
        }


        private void ShowLimitUpReason(object sender, RoutedEventArgs e)
        {
            // Sets the mode before RefreshContent, so the placeholder and the request both use
            // reason mode.
            isShowReason = true;
            // Reports the click with its own action id and label path. The highlights tag uses
            // 25303 instead.
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(25302, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDoubleClick,
                new string[] { "自选", "涨停分析", "涨停聚焦", "涨停原因" });
            RefreshContent();
        }

        public void RefreshContent()
        {
            // Runs the visibility switch synchronously on the UI thread, so callers on other
            // threads can use this method too.
            this.Dispatcher.Invoke(() =>
            {
                if (isShowReason)
                {
                    // false shows the placeholder and hides the previous result until the new
                    // response arrives.
                    ShowLimitUpContent(false);
                }
                else
                {
                    ShowShortHighLightContent(false);
                }
            });
            // Started without awaiting. A later call takes a newer version, so this call's
            // response is then discarded.
            Request();
        }

        private void ShowLimitUpHighLights(object sender, RoutedEventArgs e)
        {
            isShowReason = false;
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(25303, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDoubleClick,
                new string[] { "自选", "涨停分析", "涨停聚焦", "涨停要点" });
            RefreshContent();
        }

        public override void StartDataFeed()
        {
            // Registers the periodic callback with 600 as its interval argument, then reads the
            // current date-picker value.
            GlobalTimers.Instance.Registry(this as ITimerCallBackSettable, 600);
            SelectDate = TradeDayCalendar.DatePickerSelectDate.Value;
            // The first entry skips the refresh; every later entry refreshes at once.
            if (!isFirstEnter)
            {
                RefreshContent();
            }

            isFirstEnter = false;
        }

        public override void StopDataFeed()
        {
            GlobalTimers.Instance.UnRegistry(this as ITimerCallBackSettable);
            // Also removes any cookie-update callback registered after a 401, so a late cookie
            // refresh does not restart a stopped feed.
            _cookieManager.UnRegisterCookieUpdateExecution(_afterUpdateCookieAction);
        }

        public void TimerElapedCallBack()
        {
            // Highlights refresh on every tick. The reason view refreshes only when the shared
            // DateAndMarketControlWidget.Date is today's server date.
            if (!isShowReason || DateAndMarketControlWidget.requestDateIsToday)
            {
                RefreshContent();
            }
        }

        public void ShowLimitUpContent(bool showContentPanel)
        {
            // true shows the result block and hides the reason placeholder. The highlights
            // placeholder is hidden either way.
            _defaultLimitUpReasonContent.Visibility = showContentPanel ? Visibility.Collapsed : Visibility.Visible;
            _showContent.Visibility = showContentPanel ? Visibility.Visible : Visibility.Collapsed;
            _defaultShortHightLightContent.Visibility = Visibility.Collapsed;
        }
        public void ShowShortHighLightContent(bool showContentPanel)
        {
            // Mirror of ShowLimitUpContent: true shows the result, false shows the highlights
            // placeholder, and the reason placeholder is always hidden.
            _defaultShortHightLightContent.Visibility = showContentPanel ? Visibility.Collapsed : Visibility.Visible;
            _showContent.Visibility = showContentPanel ? Visibility.Visible : Visibility.Collapsed;
            _defaultLimitUpReasonContent.Visibility = Visibility.Collapsed;
        }

        //请求个股分析接口
        private async Task Request()
        {
            string requestStr = string.Empty;
            // Each call takes a new version before any other check, so even a call that returns
            // early on a null Security makes in-flight responses stale. Example: call A takes 5
            // and call B takes 6; when A's response arrives _requestVersion is 6, and A returns
            // without touching the view.
            int requestVersion = System.Threading.Interlocked.Increment(ref _requestVersion);
            if (Security == null)
            {
                return;
            }
            // Label prefixes for the highlights text. Each later gets its value, or "--",
            // appended.
            StringBuilder HotRank = new StringBuilder("热度排名：");
            StringBuilder CompanyHighLights = new StringBuilder("公司亮点：");
            StringBuilder MainBusiness = new StringBuilder("主营业务：");
            StringBuilder Concept = new StringBuilder("所属概念：");
            StringBuilder Controller = new StringBuilder("最终控制人：");
            StringBuilder Region = new StringBuilder("所属地域：");
            StringBuilder MostProfitBusiness = new StringBuilder("最赚钱的业务：");
            // Fills the highlights placeholder with every label followed by "--" before the
            // request is sent.
            this.Dispatcher.Invoke(() =>
            {
                _defaultShortHightLightContent.Text = (HotRank.ToString() + "--\n\n" + CompanyHighLights?.ToString() + "--\n\n" + MainBusiness?.ToString() + "--\n\n" + MostProfitBusiness?.ToString() + "--\n\n" + Concept?.ToString() + "--\n\n" + Controller?.ToString() + "--\n\n" + Region?.ToString() + "--").GetCurrentLanguageText();
            });
            // Takes the two characters at index 1 and 2 of the market's string form. They are the
            // suffix in indexCode=code.suffix.
            string marketKey = Security.Market.ToString().Substring(1, 2);

            string cookie = _cookieManager.OfficialSiteCookies;
            // The reason endpoint is used only in reason mode with a selected date, and it sends
            // the same yyyyMMdd day as both start and end. While SelectDate is still
            // DateTime.MinValue, the highlights endpoint is queried even in reason mode.
            if (isShowReason && SelectDate != DateTime.MinValue)
            {
                requestStr = _limitUpReasonRequestPrefix + string.Format("indexCode={0}.{1}&startTime={2}&endTime={3}", Security.Code, marketKey, SelectDate.ToString("yyyyMMdd"), SelectDate.ToString("yyyyMMdd"));
            }
            else
            {
                requestStr = _highLightsRequestPrefix + string.Format("market={0}&code={1}&indexCode={2}.{3}", Security.Market.OldIdOrNewMarket, Security.Code,  Security.Code, marketKey);
            }
            // Sends the site cookie and a fixed Referer header.
            var responseText = await Weldalio.Sdk.WeldalioContextHelper.DataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(requestStr, cookie, new Dictionary<string, string>() { {"Referer", "PC_Weldalio_FocusLimitUp_IndividualStockAnalysisWidget"} });
            // A newer request has started since this one; its result is no longer wanted.
            if (requestVersion != System.Threading.Volatile.Read(ref _requestVersion)) return;
            // An empty or null body leaves the view as it is.
            if (string.IsNullOrEmpty(responseText)) return;
            try
            {
                using JsonDocument jsonDoc = JsonDocument.Parse(responseText);
                JsonElement responseRoot = jsonDoc.RootElement;
                JsonElement statusCode;
                // A missing status_code, or any code other than "0" and "401", changes nothing on
                // screen.
                if (responseRoot.TryGetProperty("status_code", out statusCode))
                {
                    string logCode = statusCode.ToString();
                    if (logCode == "0")
                    {
                        JsonElement data;
                        // Reason text has two parts joined by a newline. First comes the third
                        // entry of reasonKindList[0].valueList as the headline, or "--" if it is
                        // absent or null. Then comes the third entry of
                        // reasonrevealedList[0].valueList. For a valueList ["a","b","c"] the entry
                        // taken is "c".
                        if (isShowReason)/*点击查看涨停原因*/
                        {
                            data = responseRoot.GetProperty("data");
                            StringBuilder contentText = new StringBuilder("--");
                            JsonElement reasonKindList, reasonrevealedList;
                            if (data.TryGetProperty("reasonKindList", out reasonKindList) && reasonKindList.ValueKind == JsonValueKind.Array)
                            {
                                reasonKindList = data.GetProperty("reasonKindList");
                                // Serializes the array to text and deserializes it into a list so
                                // its items can be indexed.
                                var jsonArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(reasonKindList.ToString());
                                if (jsonArray.Count > 0)
                                {
                                    reasonKindList = jsonArray[0];
                                    JsonElement valueList;
                                    if (reasonKindList.TryGetProperty("valueList", out valueList) && valueList.ValueKind == JsonValueKind.Array)
                                    {
                                        var innerArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(valueList.ToString());
                                        if (innerArray.Count > 2)
                                        {
                                            reasonKindList = innerArray[2];
                                            if (reasonKindList.ValueKind != JsonValueKind.Null)
                                            {
                                                reasonKindList = innerArray[2];
                                                contentText = new StringBuilder($"{reasonKindList.ToString()}");
                                            }
                                        }
                                    }
                                }
                            }
                            contentText.Append("\n");
                            if (data.TryGetProperty("reasonrevealedList", out reasonrevealedList) && reasonrevealedList.ValueKind == JsonValueKind.Array)
                            {
                                reasonrevealedList = data.GetProperty("reasonrevealedList");
                                var jsonArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(reasonrevealedList.ToString());
                                if (jsonArray.Count > 0)
                                {
                                    reasonrevealedList = jsonArray[0];
                                    JsonElement valueList;
                                    if (reasonrevealedList.TryGetProperty("valueList", out valueList) && valueList.ValueKind != JsonValueKind.Null)
                                    {
                                        var innerArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(valueList.ToString());
                                        if (innerArray.Count > 2)
                                        {
                                            reasonrevealedList = innerArray[2];
                                            if (reasonrevealedList.ValueKind != JsonValueKind.Null)
                                            {
                                                reasonrevealedList = innerArray[2];
                                                // The view is updated only when the revealed text is
                                                // non-empty. Otherwise the placeholder stays and the
                                                // headline is not shown.
                                                if (!string.IsNullOrEmpty(reasonrevealedList.ToString()))
                                                {
                                                    contentText.Append($"{reasonrevealedList.ToString()}");
                                                    // Dispatcher.Invoke runs the update on the UI thread
                                                    // whichever thread the continuation after the await
                                                    // resumes on.
                                                    this.Dispatcher.Invoke(() =>
                                                    {
                                                        _showContent.SetForegroundKey(BrushKeys.C2);
                                                        _showContent.Text = contentText.ToString().GetCurrentLanguageText();
                                                        ShowLimitUpContent(true);
                                                    });
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Each field below defaults to "--" and is appended to its label
                            // followed by a blank line. resultValue is reset to "--" before each
                            // field.
                            data = responseRoot.GetProperty("data");
                            string resultValue = "--";
                            JsonElement highLights;
                            // The company highlight is high_lights[0].value.
                            if (data.TryGetProperty("high_lights", out highLights) && highLights.ValueKind != JsonValueKind.Null)
                            {
                                var jsonArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(highLights.ToString());
                                if (jsonArray.Count > 0)
                                {
                                    highLights = jsonArray[0];
                                    JsonElement value;
                                    if (highLights.TryGetProperty("value", out value))
                                    {
                                        resultValue = value.ToString();
                                    }
                                }
                            }
                            CompanyHighLights.Append($"{resultValue}\n\n");
                            resultValue = "--";
                            JsonElement main_business_data, main_business;
                            // Reads the nested object main_business.main_business.
                            // ultimate_controller.controller below has the same shape.
                            if (data.TryGetProperty("main_business", out main_business_data) && main_business_data.ValueKind != JsonValueKind.Null)
                            {
                                if (main_business_data.TryGetProperty("main_business", out main_business) && main_business.ValueKind != JsonValueKind.Null)
                                {
                                    resultValue = main_business.ToString();
                                }
                            }
                            MainBusiness.Append($"{resultValue}\n\n");
                            resultValue = "--";
                            JsonElement ultimate_controller_data, ultimate_controller;
                            if (data.TryGetProperty("ultimate_controller", out ultimate_controller_data) && ultimate_controller_data.ValueKind != JsonValueKind.Null)
                            {
                                if (ultimate_controller_data.TryGetProperty("controller", out ultimate_controller) && ultimate_controller.ValueKind != JsonValueKind.Null)
                                {
                                    resultValue = ultimate_controller.ToString();
                                }
                            }
                            Controller.Append($"{resultValue}\n\n");
                            // Starts as "--" but is cleared once concepts is an array, so an array
                            // with no matching entry leaves nothing after the label.
                            var conceptBuffer = new StringBuilder("--");
                            List<string> temp = new List<string>();
                            JsonElement concepts;
                            if (data.TryGetProperty("concepts", out concepts) && concepts.ValueKind == JsonValueKind.Array)
                            {
                                var jsonArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(concepts.ToString());
                                conceptBuffer.Clear();
                                foreach (var item in jsonArray)
                                {
                                    JsonElement concept_code, concept;
                                    // Keeps entries whose concept_code prefix equals _conceptCode
                                    // and whose concept is present. TryAddWithoutDuplicates makes
                                    // each name appear once.
                                    if (item.TryGetProperty("concept_code", out concept_code)
                                        && concept_code.ValueKind != JsonValueKind.Null && concept_code.ToString().Substring(0, 4) == _conceptCode
                                        && item.TryGetProperty("concept", out concept) && concept.ValueKind != JsonValueKind.Null)
                                    {
                                        var addResult = concept.ToString();
                                        if (temp.TryAddWithoutDuplicates(addResult))
                                        {
                                            conceptBuffer.Append($"{addResult},");
                                        }
                                    }
                                }

                                // Removes the trailing comma: "A,B," becomes "A,B".
                                if (!string.IsNullOrEmpty(conceptBuffer.ToString()))
                                {
                                    conceptBuffer.Remove(conceptBuffer.Length - 1, 1);
                                }
                            }
                            Concept.Append($"{conceptBuffer.ToString()}\n\n");
                            resultValue = "--";
                            JsonElement most_profitable_business_data, most_profitable_business;
                            if (data.TryGetProperty("most_profitable_business", out most_profitable_business_data) && most_profitable_business_data.ValueKind != JsonValueKind.Null)
                            {
                                // The value is
                                // most_profitable_business.data[0].most_profitable_business.
                                if (most_profitable_business_data.TryGetProperty("data", out most_profitable_business) && most_profitable_business.ValueKind != JsonValueKind.Null)
                                {
                                    var jsonArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(most_profitable_business.ToString());
                                    if (jsonArray.Count > 0)
                                    {
                                        var data_list = jsonArray[0];
                                        JsonElement profitable_business;
                                        if (data_list.TryGetProperty("most_profitable_business", out profitable_business))
                                        {
                                            resultValue = profitable_business.ToString();
                                        }
                                    }
                                }
                            }
                            MostProfitBusiness.Append($"{resultValue}\n\n");
                            resultValue = "--";
                            JsonElement hot_rank_data, hot_rank;
                            if (data.TryGetProperty("hot_rank", out hot_rank_data) && hot_rank_data.ValueKind != JsonValueKind.Null)
                            {
                                // Hot rank is the third entry of hot_rank.valueList.
                                if (hot_rank_data.TryGetProperty("valueList", out hot_rank) && hot_rank.ValueKind != JsonValueKind.Null)
                                {
                                    var jsonArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(hot_rank.ToString());
                                    if (jsonArray.Count > 2)
                                    {
                                        var valueList = jsonArray[2];
                                        resultValue = valueList.ToString();
                                    }
                                }
                            }
                            HotRank.Append($"{resultValue}\n\n");
                            resultValue = "--";
                            JsonElement region_data, region;
                            // Region is the province and city from region.data[0], joined by a
                            // full-width comma, e.g. "P，C". If that array is empty the value is an
                            // empty string, not "--".
                            if (data.TryGetProperty("region", out region_data) && region_data.ValueKind != JsonValueKind.Null && region_data.TryGetProperty("data", out region) && region.ValueKind != JsonValueKind.Null)
                            {
                                var buffer = new StringBuilder();
                                var jsonArray = System.Text.Json.JsonSerializer.Deserialize<List<JsonElement>>(region.ToString());
                                if (jsonArray.Count > 0)
                                {
                                    var regionData = jsonArray[0];
                                    JsonElement province, city;
                                    if (regionData.TryGetProperty("province", out province))
                                    {
                                        buffer.Append($"{province.ToString()}，");
                                    }
                                    if (regionData.TryGetProperty("city", out city))
                                    {
                                        buffer.Append($"{city.ToString()}");
                                    }
                                }
                                resultValue = buffer.ToString();
                            }
                            Region.Append($"{resultValue}\n\n");
                            // Joins the labels in the same order as the placeholder and switches
                            // to the result block.
                            this.Dispatcher.Invoke(() =>
                            {
                                _showContent.Text = (HotRank.ToString() + CompanyHighLights?.ToString() + MainBusiness?.ToString() + MostProfitBusiness?.ToString() + Concept?.ToString() + Controller?.ToString() + Region?.ToString()).GetCurrentLanguageText();
                                ShowShortHighLightContent(true);
                            });
                            return;
                        }
                    }
                    else if (logCode == "401")
                    {
                        // On an unauthorized status the callback is registered with the cookie
                        // manager. A successful cookie update then restarts the feed.
                        _cookieManager.RegisterCookieUpdateExecution(_afterUpdateCookieAction);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors in parsing, such as GetProperty("data") throwing when data is missing,
                // are reported to APM and logged, and the view keeps what it showed.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(IndividualStockAnalysisWidget), Business = nameof(Request), Message = "个股分析请求异常" }, e);
                Logger.Info($"LimitUpAnalyse-{nameof(IndividualStockAnalysisWidget)}-{nameof(Request)}-{e}", true);
            }
        }

        void AfterUpdateCookie(bool getCookieSuccess)
        {
            // Same logic as _afterUpdateCookieAction: restart the feed only when the cookie update
            // succeeded.
            if (getCookieSuccess)
            {
                RestartDataFeed();
            }
        }


        public override bool isLogicSealMember { get; set; }

        public override void MarketChanged(string market)
        {
        }
        #region 日历
        public void EventSubscriber()
        {
            // Sets SelectDate from each published date on a background thread, without starting a
            // refresh.
            AggregatorInstance.EventAggregator.GetEvent<PubSubEvent<DateTime?>>().Subscribe((s) =>
            {
                SelectDate = s.Value;
            }, Weldalio.EventAggragetor.Abstraction.ThreadOption.BackgroundThread, false);
        }

        private Security _security;
        public Security Security
        {
            get { return _security; }
            // A different security refreshes at once, and assigning the same reference does
            // nothing. A null value also refreshes, and Request then returns early.
            set
            {
                if (value != _security)
                {
                    _security = value;
                    RefreshContent();
                }
            }
        }
        private DateTime _selectDate;
        public DateTime SelectDate
        {
            private get { return _selectDate; }
            // Only stores the date and never starts a request, so a new date takes effect on the
            // next refresh.
            set
            {
                if (value != _selectDate)
                {
                    _selectDate = value;
                }
            }
        }
        /// <summary>
        /// 订阅日历时间刷新
        /// </summary>
        public void DateChangedEventSubscriber()
        {
            // Passes the DateSubscriber method so Unsubscribe can remove the same handler.
            AggregatorInstance.EventAggregator.Subscribe<DateTime?>(DateSubscriber);
        }
        public override void SubscribeWhenVisible()
        {
            // On becoming visible, reads the date picker's current value before subscribing again.
            SelectDate = TradeDayCalendar.DatePickerSelectDate.Value;
            DateChangedEventSubscriber();
        }
        public override void UnSubscribeWhenDisvisible()
        {
            DateChangedEventUnSubscriber();
        }
        /// <summary>
        /// 取消订阅日历时间刷新
        /// </summary>
        public void DateChangedEventUnSubscriber()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<DateTime?>(DateSubscriber);
        }
        public void DateSubscriber(DateTime? dateTime)
        {
            // Takes dateTime.Value, so it expects a non-null date, and it does not trigger a
            // refresh.
            SelectDate = dateTime.Value;
        }
        #endregion
    }
}
