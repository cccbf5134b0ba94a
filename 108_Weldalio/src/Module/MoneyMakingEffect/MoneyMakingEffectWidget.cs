/*
 * Shows a six-row market sentiment panel with three kinds of value. A rating is derived from
 * LastPrice. The ContinuitySum value and yesterday's counts and rates come as JSON over HTTP.
 * Today's limit counts are summed from a realtime quote request for two securities. StartDataFeed
 * fetches once at once and, when the widget is visible, starts a 30-second timer whose ticks
 * repeat the fetch. Each fetch runs do_request, which posts UpdateMoneyData to the UI thread and
 * then calls GetLimitUpperCount. Both fetch paths can run off the UI thread, so each fetched value
 * is written through the Dispatcher, while the rating is written directly from the LastPrice
 * setter.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.Timers;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Module.MoneyMakingEffect
{
    public class MoneyMakingEffectWidget : Widget, ISecuritySettable, ISetLastPrice
    {
        /// <summary>
        /// Built during field initialization, before the constructor body runs, by asking the
        /// module host for the chart-group module and creating its widget.
        /// </summary>
        public Widget m_chart = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
        private Security _security;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread rather than the UI thread,
        /// which is why the fetch paths post their text updates through the Dispatcher.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Backing value for LastPrice; it feeds the rating shown in makeMoneyData through
        /// SetContinueData.
        /// </summary>
        private double _LastPrice;

        /// <summary>
        /// Builds the panel before the timer exists, so the text blocks are in place before any
        /// fetch can write to them; the timer is only configured here and is started by
        /// StartDataFeed.
        /// </summary>
        public MoneyMakingEffectWidget(ViewableModule parent_module) : base(parent_module)
        {
            InitMoneyPanel();
        
            _timer = new Timer();
            // 30 * 1000 ms gives a 30-second period; AutoReset keeps its default of true, so
            // Elapsed repeats until StopDataFeed stops it.
            _timer.Interval = 30 * 1000;
            _timer.Elapsed += _timer_elapsed;
        }

        #region panel
    
        /// <summary>
        /// Always reports true, and values assigned to it are discarded.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {
          
            }
        }

        /// <summary>
        /// Root element of the widget: InitMoneyPanel fills it and CreateDefaultLayout hands it out
        /// as the layout content.
        /// </summary>
        private Border border = new Border() { Padding = new Thickness(3, 0, 0, 0) };
        /// <summary>
        /// Shows the rating chosen by SetContinueData; its text and brush change on every LastPrice
        /// assignment.
        /// </summary>
        private TextBlock makeMoneyData = new TextBlock();//赚钱效应

        TextBlock ContinuitySumData = new TextBlock();//连板高度数据
        TextBlock TodayPercentCountData = new TextBlock();//今日涨停家数
        TextBlock TodayPercentCountLowerData = new TextBlock();//跌停
        TextBlock TodayPercentCountGang = new TextBlock() { Text = "/" };//分隔符
        TextBlock yestodayPercentCountData = new TextBlock();//昨日涨停家数
        TextBlock yestodayPercentCountLowerData = new TextBlock();//昨日跌停
        TextBlock yestodayPercentCountgang = new TextBlock() { Text = "/" };//分隔符
        TextBlock TodayUpperSuccessData = new TextBlock();//今日涨停板成功率
        TextBlock YestodaySuccessData = new TextBlock();//昨日涨停板封板率

        /// <summary>
        /// Builds six rows, each a DockPanel holding a label docked left and one or more value
        /// blocks docked right, stacked top to bottom in a StackPanel inside border. Labels use the
        /// Text brush and values use rise, fall or macro brushes; LastChildFill is false so the
        /// last added value keeps its docked position instead of stretching across the gap.
        /// </summary>
        private void InitMoneyPanel()
        {
            var t = new StackPanel();

            border.SetBorderBrushKey(BrushKeys.Border);

            var MakeMoney = new TextBlock();
            MakeMoney.set_ui_text("MoneyMakingEffect.MakeMoney");

            var ContinuitySum = new TextBlock();
            ContinuitySum.set_ui_text("MoneyMakingEffect.ContinuitySum");
            ContinuitySum.set_text_tooltip("MoneyMakingEffect.ContinuitySumTooltip");

            var TodayPercentCount = new TextBlock();
            TodayPercentCount.set_ui_text("MoneyMakingEffect.TodayPercentCount");

            var YestodayPercentCount = new TextBlock();
            YestodayPercentCount.set_ui_text("MoneyMakingEffect.YestodayPercentCount");

            var TodayUpperSuccess = new TextBlock() { Text = "今日封板成功率", ToolTip = "今日涨停板个股数/触及涨停板个股数（一字板个股数除外）" };
            TodayUpperSuccess.set_ui_text("MoneyMakingEffect.TodayUpperSuccess");
            TodayUpperSuccess.set_text_tooltip("MoneyMakingEffect.TodayUpperSuccessTooltip");

            var YestodaySuccess = new TextBlock() { Text = "昨日封板成功率", ToolTip = "昨日涨停板个股数/触及涨停板个股数（一字板个股数除外）" };
            YestodaySuccess.set_ui_text("MoneyMakingEffect.YestodaySuccess");
            YestodaySuccess.set_text_tooltip("MoneyMakingEffect.YestodaySuccessTooltip");


            MakeMoney.SetForegroundKey(BrushKeys.Text);
            ContinuitySum.SetForegroundKey(BrushKeys.Text);
            TodayPercentCount.SetForegroundKey(BrushKeys.Text);
            YestodayPercentCount.SetForegroundKey(BrushKeys.Text);
            TodayUpperSuccess.SetForegroundKey(BrushKeys.Text);
            YestodaySuccess.SetForegroundKey(BrushKeys.Text);

            makeMoneyData.SetForegroundKey(BrushKeys.Text);
            ContinuitySumData.SetForegroundKey(BrushKeys.DataRise);
            TodayPercentCountData.SetForegroundKey(BrushKeys.DataRise);
            TodayPercentCountGang.SetForegroundKey(BrushKeys.Text);
            TodayPercentCountLowerData.SetForegroundKey(BrushKeys.DataFall);
            TodayUpperSuccessData.SetForegroundKey(BrushKeys.DataMacro);
            YestodaySuccessData.SetForegroundKey(BrushKeys.DataMacro);
            yestodayPercentCountData.SetForegroundKey(BrushKeys.DataRise);
            yestodayPercentCountgang.SetForegroundKey(BrushKeys.Text);
            yestodayPercentCountLowerData.SetForegroundKey(BrushKeys.DataFall);
        

            DockPanel.SetDock(MakeMoney, Dock.Left); //赚钱效应
            DockPanel.SetDock(ContinuitySum, Dock.Left);  //连板高度
            DockPanel.SetDock(TodayPercentCount, Dock.Left);//今日涨跌停
            DockPanel.SetDock(YestodayPercentCount, Dock.Left);//昨日涨跌停
            DockPanel.SetDock(TodayUpperSuccess, Dock.Left);//今日涨停板封板率
            DockPanel.SetDock(YestodaySuccess, Dock.Left);//昨日涨停板封板成功率

            // DockPanel places right-docked children from the right edge inward in the order they
            // are added, so the Add order further down decides their visual order.
            DockPanel.SetDock(makeMoneyData, Dock.Right);      
            DockPanel.SetDock(ContinuitySumData, Dock.Right);
            DockPanel.SetDock(TodayPercentCountData, Dock.Right);
            DockPanel.SetDock(TodayPercentCountGang, Dock.Right);
            DockPanel.SetDock(TodayPercentCountLowerData, Dock.Right);
            DockPanel.SetDock(yestodayPercentCountData, Dock.Right);
            DockPanel.SetDock(yestodayPercentCountLowerData, Dock.Right);
            DockPanel.SetDock(yestodayPercentCountgang, Dock.Right);
            DockPanel.SetDock(TodayUpperSuccessData, Dock.Right);
            DockPanel.SetDock(YestodaySuccessData, Dock.Right);

            var dockpanel_1 = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            var dockpanel_2 = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            var dockpanel_3 = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            var dockpanel_4 = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            var dockpanel_5 = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };
            var dockpanel_6 = new DockPanel() { LastChildFill = false, Margin = new Thickness(3, 2, 4, 2) };

            dockpanel_1.Children.Add(MakeMoney);
            dockpanel_1.Children.Add(makeMoneyData);
            dockpanel_2.Children.Add(ContinuitySum);
            dockpanel_2.Children.Add(ContinuitySumData);
            dockpanel_3.Children.Add(TodayPercentCount);
            // Added first, the fall count sits at the far right, then the separator, then the rise
            // count, so the row reads rise / fall after its label; row four uses the same order.
            dockpanel_3.Children.Add(TodayPercentCountLowerData);
            dockpanel_3.Children.Add(TodayPercentCountGang);
            dockpanel_3.Children.Add(TodayPercentCountData);
            dockpanel_4.Children.Add(YestodayPercentCount);
            dockpanel_4.Children.Add(yestodayPercentCountLowerData);
            dockpanel_4.Children.Add(yestodayPercentCountgang);
            dockpanel_4.Children.Add(yestodayPercentCountData);
            dockpanel_5.Children.Add(TodayUpperSuccess);
            dockpanel_5.Children.Add(TodayUpperSuccessData);
            dockpanel_6.Children.Add(YestodaySuccess);
            dockpanel_6.Children.Add(YestodaySuccessData);

            // Top-to-bottom row order: rating, ContinuitySum, today's counts, yesterday's counts,
            // today's rate, yesterday's rate.
            t.Children.Add(dockpanel_1);
            t.Children.Add(dockpanel_2);
            t.Children.Add(dockpanel_3);
            t.Children.Add(dockpanel_4);
            t.Children.Add(dockpanel_5);
            t.Children.Add(dockpanel_6);

            border.Child = t;

        }
        #endregion
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        /// <summary>
        /// MarketChanged reads this security's market, and StartDataFeed and do_request stop early
        /// when it is null or bad.
        /// </summary>
        public Security security { get { return _security; } set { _security = value; } }

        /// <summary>
        /// Setting stores the value and at once recomputes the rating text and brush, on the
        /// caller's thread.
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
        /// Shape of the JSON returned by do_request's HTTP call; Json.NET fills it by matching
        /// property names, and a response without a data object leaves data null.
        /// </summary>
        public class LimitUpper
        {
            public string update_time
            {
                get;
                set;
            }

            public LimitUpperData data
            {
                get;
                set;
            }
         
        }
        /// <summary>
        /// All values arrive as strings: lbgs goes to ContinuitySumData, zrztgs and zrdtgs to
        /// yesterday's counts, and jrfb and zrfb are parsed as numbers for the two rates.
        /// </summary>
        public class LimitUpperData
        {
            public string lbgs
            {
                get;
                set;
            }
            public string zrztgs
            {
                get;
                set;
            }
            public string zrdtgs
            {
                get;
                set;
            }
            public string jrfb
            {
                get;
                set;
            }
            public string zrfb
            {
                get;
                set;
            }

        }

        /// <summary>
        /// Returns the same border instance on every call, so the panel built in the constructor is
        /// what gets shown.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout() { Content = border };
        }

        /// <summary>
        /// Copies one parsed response into the text blocks and must run on the UI thread, which is
        /// why do_request calls it through the Dispatcher. lbgs goes in unchanged, the two
        /// yesterday counts show "--" when empty, and the rates become percentages. Any exception,
        /// such as a null data object or an unparsable rate, is swallowed, so blocks assigned
        /// before the failure keep their new text and the rest keep their old text.
        /// </summary>
        private void UpdateMoneyData(LimitUpper data)
        {
            try
            {
                ContinuitySumData.Text = data.data.lbgs;
                yestodayPercentCountData.Text = !string.IsNullOrEmpty(data.data.zrztgs) ? data.data.zrztgs : "--";
                yestodayPercentCountLowerData.Text = !string.IsNullOrEmpty(data.data.zrdtgs) ? data.data.zrdtgs : "--";
                // A null or empty jrfb shows "--" in place of a rate.
                if (!string.IsNullOrEmpty(data.data.jrfb) && data.data.jrfb != ("--"))
                {
                    // Rounds to four decimals through a string, then scales: "0.73456" gives
                    // 0.7346, times 100 is 73.46, shown as "73.46%"; a value of 1 shows "100.00%".
                    TodayUpperSuccessData.Text = (Convert.ToDouble(Convert.ToDouble(data.data.jrfb).ToString("F4")) * 100).ToString("F2") + "%";
                }
                else
                {
                    TodayUpperSuccessData.Text = "--";
                }

                // Same rule as the jrfb branch, applied to zrfb for yesterday's rate.
                if (!string.IsNullOrEmpty(data.data.zrfb) && data.data.zrfb != "--")
                {
                    YestodaySuccessData.Text = (Convert.ToDouble(Convert.ToDouble(data.data.zrfb).ToString("F4")) * 100).ToString("F2") + "%";
                }
                else
                {
                    YestodaySuccessData.Text = "--";
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Runs on a thread-pool thread on each 30-second tick; do_request handles posting the
        /// results back to the UI thread.
        /// </summary>
        private void _timer_elapsed(object sender, ElapsedEventArgs e)
        {

            do_request();

        }

        /// <summary>
        /// Maps the value onto five rating labels from lowest to highest using bands with inclusive
        /// upper bounds: up to 0.5, up to 1.5, up to 2.5, up to 4, and above 4. The three lower
        /// ratings use the macro brush and the two higher ones the rise brush. For example 2.0
        /// lands in the third band and 3.0 in the fourth; a NaN fails every comparison and lands in
        /// the top band.
        /// </summary>
        private void SetContinueData(double lastPrice)
        {
            if (lastPrice <= 0.5)
            {
                makeMoneyData.Text = "差";
                makeMoneyData.SetForegroundKey(BrushKeys.DataMacro);
                return;
            }
            else if (lastPrice > 0.5 && lastPrice <= 1.5)
            {
                makeMoneyData.Text = "较差";
                makeMoneyData.SetForegroundKey(BrushKeys.DataMacro);
                return;
            }
            else if (lastPrice > 1.5 && lastPrice <= 2.5)
            {
                makeMoneyData.Text = "一般";
                makeMoneyData.SetForegroundKey(BrushKeys.DataMacro);
                return;
            }
            else if (lastPrice > 2.5 && lastPrice <= 4)
            {
                makeMoneyData.Text = "较好";
                makeMoneyData.SetForegroundKey(BrushKeys.DataRise);
                return;
            }
            else
            {
                makeMoneyData.Text = "好";
                makeMoneyData.SetForegroundKey(BrushKeys.DataRise);
                return;
            }

        }

 
  
       

        /// <summary>
        /// Reacts only to two-character market codes, and only when the current security's market
        /// string contains that code starting at index 1. For a market string such as "USHI", the
        /// code "SH" matches and "SZ" does not, so only a matching widget restarts its feed.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                if (!Security.IsNullOrBad(_security))
                {
                    var _mk = _security.Market;
                    if (_mk.ToString().IndexOf(market) == 1)
                    {
                        RestartDataFeed();//立即更新数据
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a valid security. Stops the timer first so a repeated start
        /// restarts the 30-second interval from now, fetches once right away whether or not the
        /// widget is visible, and starts the timer only when it is visible.
        /// </summary>
        public override void StartDataFeed()
        {
            if (Security.IsNullOrBad(_security)) { return; }
            try
            {
                StopDataFeed();//先结束
                               //立刻刷新

                do_request();


                if (!IsVisible) { return; }//不可见时无需再刷新
                _timer.Start();
            }
            catch (Exception e) { }
        }

     

        /// <summary>
        /// 获取涨跌停数据
        /// </summary>
        private async void GetLimitUpperCount()
        {
            // Requests the rise-limit and fall-limit count fields for two fixed securities and
            // adds each field across both, so rise counts of 30 and 25 give 55. Bad securities,
            // bad values and failed conversions are skipped and add nothing to the totals.
            var fields = new List<QuoteField>()
            {
                QuoteFields.rise_limit_count,
                QuoteFields.fall_limit_count,
            };
            List<Security> quoteList = new List<Security>()
            {
                new Security("USHI", new Code("1A0001")),
                new Security("USZI", new Code("399001")),
            };
            RealtimeReplyData reply;
            try
            {
                reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(quoteList, fields));
            }
            catch (Exception e)
            {
                // A failed request returns before touching the UI, so the previously shown counts
                // stay.
                return;
            }
            // An empty reply also leaves the displayed counts unchanged.
            if (reply != null && reply.data.Count > 0)
            {
                double risecout = 0, fallcout = 0;
                #region 
                foreach (var quote in reply.data)
                {
                    if (!Security.IsNullOrBad(quote.Key))
                    {
                        foreach (var q in quote.Value)
                        {
                            if (q.Key.FieldID == QuoteFields.rise_limit_count.FieldID)
                            {
                                if (!q.Value.IsBad())
                                {
                                    try
                                    {
                                        var count = Convert.ToDouble(q.Value.ValueAsDouble());
                                        risecout += count;

                                    }
                                    catch (Exception e)
                                    { }

                                }
                            }
                            else if (q.Key.FieldID == QuoteFields.fall_limit_count.FieldID)
                            {
                                if (!q.Value.IsBad())
                                {
                                    try
                                    {
                                        var count = Convert.ToDouble(q.Value.ValueAsDouble());
                                        fallcout += count;

                                    }
                                    catch (Exception e)
                                    { }

                                }
                            }
                        }
                    }
                }
                #endregion

                // The totals are passed as delegate arguments and posted to the UI thread, since
                // this continuation may run on a pool thread when the call began on a timer tick;
                // a whole total such as 55 prints as "55".
                await Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<double, double>((rise, fall) =>
                {
                    TodayPercentCountData.Text = rise.ToString();
                    TodayPercentCountLowerData.Text = fall.ToString();

                }), risecout, fallcout);
            }
        }

        /// <summary>
        /// Fetches the JSON with an async HTTP GET, deserializes it and posts UpdateMoneyData to
        /// the UI thread; a failed request or deserialization is swallowed and the panel keeps its
        /// old values. GetLimitUpperCount runs afterwards in either case, so today's counts still
        /// refresh when the HTTP part fails, and it is not awaited. Returns early when there is no
        /// valid security.
        /// </summary>
        private async void do_request()
        {
            if (Security.IsNullOrBad(_security)) { return; }
            string path = String.Empty;
            path = "http://hqstats.example/app.php?appname=ztbx";

            try
            {
                var result = await Globals.HttpGetStringAsync(path);
                LimitUpper UpperObject = JsonConvert.DeserializeObject<LimitUpper>(result);
                await Dispatcher.BeginInvoke(new Action(() =>
                {

                    UpdateMoneyData(UpperObject);//更新涨停板数据
                }));


            }
            catch (Exception e)
            {

            }
            //获取涨跌停家数
            GetLimitUpperCount();
        }


        /// <summary>
        /// Only stops the timer; a request already in flight still completes and updates the panel.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer.Stop();
        }


    }


}
