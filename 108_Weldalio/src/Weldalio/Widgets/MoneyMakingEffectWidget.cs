/*
 * Shows a money-making-effect panel: a rating word driven by LastPrice, plus limit-up statistics
 * gathered from two sources. The constructor builds the layout into the shared border and sets up
 * a 30-second timer without starting it. StartDataFeed makes one immediate request and starts the
 * timer only while the widget is visible. Each request or timer tick runs do_request, which
 * downloads a JSON summary, deserializes it into LimitUpper and pushes it to the text blocks
 * through the dispatcher. Afterwards, whether or not the download worked, do_request calls
 * GetLimitUpperCount, which asks the realtime data center for rise and fall limit counts of two
 * fixed securities, sums them and writes today's counts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;
using System.Collections.Generic;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using System.Timers;
using Weldalio.DataModel.Business;
using System.Text.Json;
using Weldalio.Sdk.Apm;
using Weldalio.Core.Extension;
using System.Text.Json.Serialization;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    public class MoneyMakingEffectWidget : Widget, ISecuritySettable, ISetLastPrice
    {
        /// <summary>
        /// Backing field for LastPrice; the rating label is recomputed on every assignment through
        /// the setter.
        /// </summary>
        private double _LastPrice = 0;
        /// <summary>
        /// Created in InitMoneyPanel, which the constructor runs, so it exists before any LastPrice
        /// assignment reaches SetContinueData.
        /// </summary>
        private TextBlock makeMoneyData = null;
        private TextBlock ContinuitySumData = null;
        public Widget m_chart = Weldalio.Sdk.Helpers.MakeChartNumber01(ChartGroupBarTypes.MoneyMakingEffect);
        public Security Security { get; set; } = Security.BadSecurity;
        private Border border = new Border() { Padding = new Thickness(3, 0, 0, 0) };
        /// <summary>
        /// The value blocks are created at field initialization so InitMoneyPanel places the same
        /// instances that UpdateMoneyData and GetLimitUpperCount later write to.
        /// </summary>
        private TextBlock TodayPercentCountData = new TextBlock();
        private TextBlock TodayPercentCountLowerData = new TextBlock();
        private TextBlock TodayPercentCountGang = new TextBlock() { Text = "/" };
        private TextBlock yestodayPercentCountData = new TextBlock();
        private TextBlock yestodayPercentCountLowerData = new TextBlock();
        private TextBlock yestodayPercentCountgang = new TextBlock() { Text = "/" };
        private TextBlock TodayUpperSuccessData = new TextBlock();
        private TextBlock YestodaySuccessData = new TextBlock();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why every UI update
        /// below goes through Dispatcher.Invoke.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer();
        public MoneyMakingEffectWidget(ViewableModule parent_module) : base(parent_module)
        {
            // CreateDefaultLayout must run first because it puts the border into the control;
            // InitMoneyPanel then fills border.Child. The timer is only configured here and starts
            // in StartDataFeed.
            Child = CreateDefaultLayout();
            InitMoneyPanel();
            _timer.Interval = 30000;
            _timer.Elapsed += _timer_elapsed;
        }

        /// <summary>
        /// Always reports true; assignments are discarded by the empty setter.
        /// </summary>
        public override bool isLogicSealMember
        {
            get => true;
            set { }
        }

        /// <summary>
        /// Setting this re-rates immediately, even when the value is unchanged.
        /// </summary>
        public double LastPrice
        {
            get { return _LastPrice; }
            set
            {
                _LastPrice = value;
                SetContinueData(_LastPrice);
            }
        }

        /// <summary>
        /// Wraps the shared border in a UserControl with the default font settings; the rows
        /// themselves are added later by InitMoneyPanel.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl u = new UserControl();
            u.Content = border;
            u.SetDefaultFontConfig();           
           
            return u;
        }

        /// <summary>
        /// 初始化赚钱效应面板
        /// </summary>
        private void InitMoneyPanel()
        {
            // Rows are stacked top to bottom: rating, continuity sum, today's counts, yesterday's
            // counts, today's seal success rate, yesterday's seal success rate.
            StackPanel parentPanel = new StackPanel();           
            border.SetBorderBrushKey(BrushKeys.L2);
            TextBlock yestodayPercentCount = new TextBlock();
            yestodayPercentCount.set_ui_text("MoneyMakingEffect.YestodayPercentCount");
            TextBlock TodayUpperSuccess = new TextBlock() { Text = "今日封板成功率" ,ToolTip="今日涨停板个股数/触及涨停板个股数（一字板个股数除外）" };
            TodayUpperSuccess.set_ui_text("MoneyMakingEffect.TodayUpperSuccess");
            TodayUpperSuccess.set_text_tooltip("MoneyMakingEffect.TodayUpperSuccessTooltip");
            TextBlock YestodaySuccess = new TextBlock() { Text = "昨日封板成功率" , ToolTip = "昨日涨停板个股数/触及涨停板个股数（一字板个股数除外）" };
            YestodaySuccess.set_ui_text("MoneyMakingEffect.YestodaySuccess");
            YestodaySuccess.set_text_tooltip("MoneyMakingEffect.YestodaySuccessTooltip");
           
            yestodayPercentCount.SetForegroundKey(BrushKeys.C2);
            TodayUpperSuccess.SetForegroundKey(BrushKeys.C2);
            YestodaySuccess.SetForegroundKey(BrushKeys.C2);
            TodayPercentCountData.SetForegroundKey(BrushKeys.DataRise);
            TodayPercentCountGang.SetForegroundKey(BrushKeys.C2);
            TodayPercentCountLowerData.SetForegroundKey(BrushKeys.DataFall);
            TodayUpperSuccessData.SetForegroundKey(BrushKeys.DataFieldValue);
            YestodaySuccessData.SetForegroundKey(BrushKeys.DataFieldValue);
            yestodayPercentCountData.SetForegroundKey(BrushKeys.DataRise);
            yestodayPercentCountgang.SetForegroundKey(BrushKeys.C2);
            yestodayPercentCountLowerData.SetForegroundKey(BrushKeys.DataFall);          
            
            // Labels dock left and values dock right; the attached Dock value only takes effect
            // once each block is added to a DockPanel.
            DockPanel.SetDock(yestodayPercentCount, Dock.Left);
            DockPanel.SetDock(TodayUpperSuccess, Dock.Left);
            DockPanel.SetDock(YestodaySuccess, Dock.Left);
            DockPanel.SetDock(TodayPercentCountData, Dock.Right);
            DockPanel.SetDock(TodayPercentCountGang, Dock.Right);
            DockPanel.SetDock(TodayPercentCountLowerData, Dock.Right);
            DockPanel.SetDock(yestodayPercentCountData, Dock.Right);
            DockPanel.SetDock(yestodayPercentCountLowerData, Dock.Right);
            DockPanel.SetDock(yestodayPercentCountgang, Dock.Right);
            DockPanel.SetDock(TodayUpperSuccessData, Dock.Right);
            DockPanel.SetDock(YestodaySuccessData, Dock.Right);

            // LastChildFill is false so the last right-docked value does not stretch into the
            // middle, keeping labels and values at opposite edges.
            DockPanel dockPanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            DockPanel continuity_row = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            DockPanel today_percent_row = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            DockPanel yesterday_percent_row = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            DockPanel today_success_row = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            DockPanel yesterday_success_row = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };

            dockPanel.Children.Add(CreateTextBlock("MoneyMakingEffect.MakeMoney", BrushKeys.C2, Dock.Left));
            // Left empty until LastPrice is first assigned.
            makeMoneyData = CreateTextBlock(string.Empty, BrushKeys.C2, Dock.Right);
            dockPanel.Children.Add(makeMoneyData);

            var lbzs = CreateTextBlock("MoneyMakingEffect.ContinuitySum", BrushKeys.C2, Dock.Left);
            lbzs.set_text_tooltip("MoneyMakingEffect.ContinuitySumTooltip");
            continuity_row.Children.Add(lbzs);
            // Filled from lbgs by UpdateMoneyData.
            ContinuitySumData = CreateTextBlock(string.Empty, BrushKeys.DataRise, Dock.Right);
            continuity_row.Children.Add(ContinuitySumData);

            today_percent_row.Children.Add(CreateTextBlock("MoneyMakingEffect.TodayPercentCount", BrushKeys.C2, Dock.Left));
            // Right-docked children stack inward from the right edge in insertion order, so the
            // fall count ends up rightmost, the slash next to it and the rise count left of that,
            // reading "rise / fall"; changing the add order swaps them visually.
            today_percent_row.Children.Add(TodayPercentCountLowerData);
            today_percent_row.Children.Add(TodayPercentCountGang);
            today_percent_row.Children.Add(TodayPercentCountData);

            yesterday_percent_row.Children.Add(yestodayPercentCount);
            yesterday_percent_row.Children.Add(yestodayPercentCountLowerData);
            yesterday_percent_row.Children.Add(yestodayPercentCountgang);
            yesterday_percent_row.Children.Add(yestodayPercentCountData);

            today_success_row.Children.Add(TodayUpperSuccess);
            today_success_row.Children.Add(TodayUpperSuccessData);

            yesterday_success_row.Children.Add(YestodaySuccess);
            yesterday_success_row.Children.Add(YestodaySuccessData);       

            parentPanel.Children.Add(dockPanel);
            parentPanel.Children.Add(continuity_row);
            parentPanel.Children.Add(today_percent_row);
            parentPanel.Children.Add(yesterday_percent_row);
            parentPanel.Children.Add(today_success_row);
            parentPanel.Children.Add(yesterday_success_row);

            border.Child = parentPanel;
        }

        /// <summary>
        /// An empty key skips set_ui_text, leaving a blank block that is filled in later by code.
        /// </summary>
        private TextBlock CreateTextBlock(string ContentKey, string ForegroundKey, Dock docktype)
        {           
            TextBlock textBlock = new TextBlock();
          
            if (!string.IsNullOrEmpty(ContentKey))
            {
                textBlock.set_ui_text(ContentKey);
            }
            textBlock.SetForegroundKey(ForegroundKey);
            DockPanel.SetDock(textBlock, docktype);
            return textBlock;
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. Any exception, such as a null data member
        /// when the JSON has no "data" object, is swallowed, so fields set before the failure keep
        /// their new text and the rest keep the old. Example: jrfb 0.8523 shows "85.23%", while a
        /// non-numeric jrfb shows "--".
        /// </summary>
        private void UpdateMoneyData(LimitUpper data)
        {
            try
            {
                // lbgs is written without the NaN check that the next two fields use.
                ContinuitySumData.Text = data.data.lbgs.ToString();              
                // NaN counts are shown as "--" instead of "NaN".
                yestodayPercentCountData.Text = (!double.IsNaN(data.data.zrztgs)) ? data.data.zrztgs.ToString() : "--";
                yestodayPercentCountLowerData.Text = (!double.IsNaN(data.data.zrdtgs)) ? data.data.zrdtgs.ToString() : "--";
                TodayUpperSuccessData.Text = data.data.IsJrfbValid ? (data.data.Jrfb * 100).ToString("F2") + "%" : "--";
                YestodaySuccessData.Text = data.data.IsZrfbValid ? (data.data.Zrfb * 100).ToString("F2") + "%" : "--";
            }
            catch
            {

            }

        }

        /// <summary>
        /// Called on a timer thread every 30 seconds while the timer runs; the timer repeats
        /// because AutoReset defaults to true.
        /// </summary>
        private void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            do_request();
        }

        /// <summary>
        /// 根据最新价设置赚钱效应评级
        /// </summary>
        private void SetContinueData(double lastPrice)
        {
            // Bands are inclusive at the top: up to 0.5, up to 1.5, up to 2.5, up to 4, then
            // anything above. The two best ratings use the DataRise brush and the rest use
            // DataFieldValue. Example: 3.0 falls in the fourth band; NaN fails every comparison
            // and lands in the last branch.
            if (lastPrice <= 0.5)
            {
                makeMoneyData.Text = "差";
                makeMoneyData.SetForegroundKey(BrushKeys.DataFieldValue);
            }
            else if (0.5 < lastPrice && lastPrice <= 1.5)
            {
                makeMoneyData.Text = "较差";
                makeMoneyData.SetForegroundKey(BrushKeys.DataFieldValue);
            }
            else if (1.5 < lastPrice && lastPrice <= 2.5)
            {
                makeMoneyData.Text = "一般";
                makeMoneyData.SetForegroundKey(BrushKeys.DataFieldValue);
            }
            else if (2.5 < lastPrice && lastPrice <= 4)
            {
                makeMoneyData.Text = "较好";
                makeMoneyData.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                makeMoneyData.Text = "好";
                makeMoneyData.SetForegroundKey(BrushKeys.DataRise);
            }
        }

        public override void MarketChanged(string market)
        {
            // Only two-character market codes are considered, and the feed restarts when that code
            // appears at index 1 of the security's market text; for instance, market text "USHI"
            // would match "SH".
            if (market.Length == 2)
            {
                if (!Security.IsNullOrBad(Security) && Security.Market.ToString().IndexOf(market) == 1)
                {
                    RestartDataFeed();
                }
            }
        }

        public override void StartDataFeed()
        {
            // Nothing starts without a usable security; do_request repeats the same check for
            // timer calls.
            if (Security.IsNullOrBad(Security))
            {
                return;
            }
            try
            {

                // Any running timer is halted before the fresh request, so the timer's next tick
                // counts from the restart.
                StopDataFeed();
                do_request();
                // A hidden widget gets one immediate fetch but no periodic refresh.
                if (!IsVisible) return;

                _timer.Start();
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()                {
                    WidgetName = "MoneyMakingEffectWidget",
                    Business = "StartDataFeed"
                }, ex);
            }
        }
        /// <summary>
        /// Fetches rise and fall limit counts for two fixed securities and shows their sums as
        /// today's counts. If the request itself throws, the error is logged and the displayed
        /// counts are left untouched.
        /// </summary>
        private async void GetLimitUpperCount()
        {
            List<QuoteField> fields = new List<QuoteField>()
            {
                 QuoteFields.rise_limit_count,
                 QuoteFields.fall_limit_count,
            };

            List<Security> securitys = new List<Security>()
            {
                 new Security("USHI", new Code("1A0001")),
                 new Security("USZI", new Code("399001"))
            };

            RealtimeReplyData updateData;
            try
            {
                updateData = new RealtimeReplyData(
                   await NewProtocol.DataCenter.RequestRealtimeV2(securitys, fields));
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MoneyMakingEffectWidget",
                    Business = "GetLimitUpperCount"
                }, ex);
                return;
            }
            // An empty reply also leaves the displayed counts unchanged.
            if(updateData!=null&& updateData.data.Count > 0)
            {
                double rise = 0;
                double fall = 0;
                foreach (KeyValuePair<Security, Dictionary<Field, object>> updatedata in updateData.data)
                {
                    // Entries keyed by an unusable security are skipped entirely.
                    if(Security.IsNullOrBad(updatedata.Key) == false)
                    {
                        foreach (KeyValuePair<Field, object> data in updatedata.Value)
                        {

                            if (data.Key.FieldID == QuoteFields.rise_limit_count.FieldID)
                            {
                                object value = data.Value;
                                // Bad values are skipped, and values that fail to convert are
                                // logged and skipped, so the sum covers only values that
                                // converted; for example, rise counts of 30 and 25 display as 55.
                                if (value.IsBad() == false)
                                {
                                    try
                                    {
                                        double lianban = value.ValueAsDouble();
                                        rise = rise + lianban;
                                    }
                                    catch (Exception ex)
                                    {
                                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()                                        {
                                            WidgetName = "MoneyMakingEffectWidget",
                                            Business = "GetLimitUpperCount"
                                        }, ex);
                                    }
                                }
                            }
                            else if (data.Key.FieldID == QuoteFields.fall_limit_count.FieldID)
                            {
                                object value = data.Value;
                                if (value.IsBad() == false)
                                {
                                    try
                                    {
                                        double lianban = value.ValueAsDouble();
                                        fall = fall + lianban;
                                    }
                                    catch (Exception ex)
                                    {
                                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()                                        {
                                            WidgetName = "MoneyMakingEffectWidget",
                                            Business = "GetLimitUpperCount"
                                        }, ex);
                                    }
                                }
                            }
                        }
                    }
                    
                }
                // The typed delegate receives rise and fall as Invoke arguments, so the lambda
                // parameters carry the summed values. Invoke blocks until the UI thread has
                // written both texts.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action<double,double>)((rise,fall) =>
                {
                    TodayPercentCountData.Text = rise.ToString();
                    TodayPercentCountLowerData.Text = fall.ToString();
                }), rise,fall);
            }
        }
        /// <summary>
        /// Downloads the limit-up summary, shows it, then refreshes today's counts. It is started
        /// both from StartDataFeed and from the timer thread.
        /// </summary>
        private async void do_request()
        {
            string url = string.Empty;
            url = "http://hqstats.example/app.php?appname=ztbx";
            LimitUpper UpperObject;
            // With no usable security neither the download nor the GetLimitUpperCount call
            // happens.
            if (Security.IsNullOrBad(Security))
            {
                return;
            }

            try
            {
                string responseBody = await Globals.HttpGetStringAsync(url);
                // System.Text.Json matches property names case-sensitively by default, and the
                // double properties need JSON numbers; a mismatch in type throws and is logged by
                // the catch below.
                UpperObject = System.Text.Json.JsonSerializer.Deserialize<LimitUpper>(responseBody);

                // Invoke runs UpdateMoneyData synchronously on the UI thread before the count
                // refresh starts.
                Dispatcher.Invoke(() =>
                {
                    UpdateMoneyData(UpperObject);
                });
            }
            catch(Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "MoneyMakingEffectWidget",
                    Business = "do_request"
                }, ex);
            }
            // Placed after the try/catch so today's counts are refreshed even when the summary
            // download or parsing failed.
            GetLimitUpperCount();
         }

        /// <summary>
        /// Only the timer is halted; a request already in flight still completes and updates the
        /// text blocks.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer.Stop();
        }

        /// <summary>
        /// Shape of the JSON root: an update time string and a data object whose property names
        /// must match exactly.
        /// </summary>
        public class LimitUpper
        {
            public string update_time { set; get; }
            public LimitUpperData data { set; get; }
        }

        public class LimitUpperData
        {
            public double lbgs { set; get; }
            public double zrztgs { set; get; }
            public double zrdtgs { set; get; }
            /// <summary>
            /// Typed as object so System.Text.Json stores a JsonElement whose kind can be checked;
            /// a number makes the value valid, while a string, null or any other kind makes it
            /// invalid and reads as 0.0.
            /// </summary>
            [JsonPropertyName("jrfb")]
            public object JrfbInternal { set; get; }
            [JsonPropertyName("zrfb")]
            public object ZrfbInternal { set; get; }
            public bool IsJrfbValid => isValidNumber(JrfbInternal);
            public double Jrfb => toNumber(JrfbInternal);
            public bool IsZrfbValid => isValidNumber(ZrfbInternal);
            public double Zrfb => toNumber(ZrfbInternal);
            private bool isValidNumber(object obj) => obj is JsonElement && ((JsonElement)obj).ValueKind == JsonValueKind.Number;
            /// <summary>
            /// Returns the element's double only for a JSON number element; any other object or
            /// kind yields 0.0.
            /// </summary>
            private double toNumber(object obj) => obj is not JsonElement ? 0.0 : ((JsonElement)obj).ValueKind == JsonValueKind.Number ? ((JsonElement)obj).GetDouble() : 0.0;
        }
    }
}
