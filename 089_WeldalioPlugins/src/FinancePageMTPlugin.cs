/*
 * Shows a listed security's latest financial report figures and a list of diagnosis notes in a
 * plugin panel, and opens a web chart dialog for that report. Setting Security, or receiving a
 * security message, stores the new security and restarts the data feed. While the board is
 * visible, a global timer calls StartDataFeed, which runs DoRequest. DoRequest first awaits
 * GainFinanceDataAsync, which also stores the report date in time, and then fills the board's
 * cells and rebuilds the diagnosis panels. The MCP methods make no requests; they read the values
 * back out of those same controls, so they return only what the last refresh rendered.
 */
#pragma warning disable CS8632,CS8602,CS8618,CS8629

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Text.Json;
using Weldalio.Core;
using System.Windows.Documents;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using Newtonsoft.Json.Linq;

using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using Weldalio.UI;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using Logger = Weldalio.Core.Protocols.Logger;
namespace Weldalio.Plugins
{
    /// <summary>
    /// FinancePageMTPlugin control class.
    /// </summary>
    public partial class FinancePageMTPlugin : MTPluginBase<FinancePageMTOptions, FinancePageMTGeneralSettings, FinancePageMTSecureSettings>, ISecuritySettable, ITimerCallBackSettable, Weldalio.Context.Interface.MCP.IMcpComponentInstance, Weldalio.Context.Interface.MCP.IMcpGetDataInterface, IClawContext
    {
        /// <summary>
        /// Refers to the browser created by the latest on_show_web_dialog call; that window's
        /// Closed handler disposes whichever browser the field refers to when it closes and then
        /// sets it to null.
        /// </summary>
        private Weldalio.Sdk.WebIntegration.CefWinformBrowser cefWinform;

        /// <summary>
        /// Stays null until ExecuteSwitchView creates it. The Security setter passes the security
        /// to its charts only when it exists, and ExecuteGetStatus reports the chart view only when
        /// it is non-null.
        /// </summary>
        private Weldalio.Sdk.ModuleModel.Widget chartwidget;

        /// <summary>
        /// Grid of financial rows. Its column-2 TextBlocks carry in Tag the key looked up in the
        /// data dictionary, Runs carry the report-period label, and Indexes hold the row bounds
        /// used to choose colours and formats.
        /// </summary>
        private FinanceBoard boardElement;

        private Label iconButton;

        /// <summary>
        /// Holds one panel per diagnosis item. StopDataFeed clears it and DoRequest rebuilds it;
        /// the MCP readers walk its children afterwards.
        /// </summary>
        private StackPanel showWordsPanel;

        /// <summary>
        /// Collapsed by DoRequest when the diagnosis list comes back empty, so the section is
        /// hidden rather than shown blank.
        /// </summary>
        private Border finaceInterpretationBorder; //财务解读Border

        /// <summary>
        /// Opens the report chart dialog when clicked. The Security setter hides it for markets
        /// where IsOneOfStockB is true.
        /// </summary>
        private Weldalio.UI.Controls.WeldalioSecondaryBorderButton tujieButton;

        /// <summary>
        /// 定时更新数据
        /// </summary>
        private const int _timeInterval = 60;

        /// <summary>
        /// The setter never stores a null or bad value, so once it is set it stays valid; before
        /// the first set it is null.
        /// </summary>
        private Weldalio.Core.Security _security;
        /// <summary>
        /// 获取MCP组件实例唯一标识
        /// </summary>
        private string _componentId;

        /// <summary>
        /// Report date parsed in GainFinanceDataAsync, and DateTime.MinValue until the first parse
        /// succeeds. Every report-period label is derived from Month / 4: months 1–3 give 0, 4–7
        /// give 1, 8–11 give 2 and 12 gives 3.
        /// </summary>
        private DateTime time 
        {
            get; 
            set; 
        }

        /// <summary>
        /// Runs only once. A null DockingLayout means the plugin is hosted as a floating window, so
        /// its title-bar menu is removed.
        /// </summary>
        private void FinancePageMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            // 悬浮窗不需要添加菜单
            if (this.DockingLayout == null)
            {
                this.MTPluginTitleBar.PluginMenu = null;
            }

            // Unsubscribing here means a later reload of the control does not run this setup
            // again.
            this.Loaded -= FinancePageMTPlugin_Loaded;
        }

        /// <summary>
        /// Unregistering first means a repeated true never registers the plugin twice. On false it
        /// stays unregistered, so timed refreshes stop while the board is hidden.
        /// </summary>
        private void BoardElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GlobalTimers.Instance.UnRegistry(this);
            if ((bool)e.NewValue)
            {
                GlobalTimers.Instance.Registry(this, _timeInterval);
            }
        }

        /// <summary>
        /// Invoked by GlobalTimers at the interval given at registration. StartDataFeed still
        /// checks visibility and the security before it requests anything.
        /// </summary>
        public void TimerElapedCallBack()
        {
            this.StartDataFeed();
        }

        /// <summary>
        /// Builds the chart page address from the security code, the report year and a period
        /// keyword. For example, a report date in month 9 gives 9 / 4 = 2, which selects "third",
        /// so the type part is "&lt;year&gt;-third".
        /// </summary>
        private void TujieButton_Click(object sender, RoutedEventArgs e)
        {
            string url = "https://visual.quotes-portal.example/gateway/visual/searchResult#code={0}&type={1}-{2}&source=tssy&jump=search_page&ok=1";
            string reportPeriod = string.Empty; // 报告期
            // Quarter-end report months map cleanly: 3 → 0 "first", 6 → 1 "half", 9 → 2 "third"
            // and 12 → 3 "year". While time is still MinValue, month 1 gives "first" with year 1.
            int month = this.time.Month / 4;
            switch (month)
            {
                case 0: reportPeriod = "first"; break;
                case 1: reportPeriod = "half"; break;
                case 2: reportPeriod = "third"; break;
                case 3: reportPeriod = "year"; break;
            }
            // Records the click with the platform's action tracker; the text arguments are labels
            // for the event.
            WeldalioBratenor.Current.SendActionInPage(24914, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "图解", "财务", "盘口");
            //限制在股票页面
            string url1 = string.Format(url, _security.Code, time.Year, reportPeriod);
            // The dialog opens only when a real security is bound.
            if (_security != Weldalio.Core.Security.BadSecurity)
            {
                this.on_show_web_dialog(string.Empty, url1);
            }

        }

        /// <summary>
        /// Each call creates a new window and a new embedded browser. The window size is fixed, and
        /// the browser is docked left in the window's child container.
        /// </summary>
        private void on_show_web_dialog(string content, string url)
        {
            WeldalioWindow web_window = null;
            web_window = new WeldalioWindow(title: this.ComponentName)
            {
                Width = 1225,
                Height = 680
            };
            cefWinform = new Weldalio.Sdk.WebIntegration.CefWinformBrowser();
            this.cefWinform.Url = url;
            web_window.Child.AddChild(this.cefWinform, Dock.Left);
            // Disposing the embedded browser on close releases its native resources. Clearing the
            // references lets the window and browser be collected.
            web_window.Closed += (sender2, e2) => 
            {
                /* 容器关闭释放CefWinformBrowser资源 */
                this.cefWinform?.CefDisposed();
                this.cefWinform = null;
                web_window = null;
            };
            // The title and the minimize button are adjusted once the window has loaded, replacing
            // the component-name title given at construction with a fixed title.
            web_window.Loaded += (sender2, e2) =>
            {
                web_window.SetTitleContent(string.Empty);
                web_window.Title = "财报";  //标题设置
                web_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            web_window.Show();
        }

        /// <summary>
        /// 设置或获取信息的给定信息
        /// </summary>
        public Weldalio.Core.Security Security
        {
            get => _security;
            set
            {
                // Ignoring null, bad and unchanged securities stops repeated broadcasts of the
                // same security from triggering a new fetch or chart update.
                if (Weldalio.Core.Security.IsNullOrBad(value) || value.Equals(this._security))
                {
                    return;
                }

                this._security = value;

                //字母股盘口隐藏图解
                this.tujieButton.Visibility = _security.Market.IsOneOfStockB() ? Visibility.Collapsed : Visibility.Visible;

                // Charts exist only after the chart view has been created. Each chart is cast to
                // ISecuritySettable so it follows the new security.
                if (this.chartwidget != null)
                {
                    foreach (GalvoLin.Abstractions.Chart chart in (this.chartwidget as Weldalio.Sdk.IDataAnalysisConfigurable).Charts)
                    {
                        (chart as ISecuritySettable).Security = _security;
                    }
                }
                // Restarts the feed through the base class. The name lookup after it is started
                // without being awaited.
                this.RestartDataFeed();
                IDockingWidgetExtension.DefaultGetNameAsync(this);
            }
        }

        /// <summary>
        /// 获取或设置组合逻辑模块是否有并应用过模型
        /// </summary>
        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// 市场切换需要重新请求数据
        /// </summary>
        /// <param name="market">市场的唯一标识</param>
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// 开始数据请求并将数据显示在界面上
        /// </summary>
        public override void StartDataFeed()
        {
            // Requests only while the control is visible and a valid security is set. The
            // DoRequest task is not awaited, so this method returns before any data arrives.
            if (!Weldalio.Core.Security.IsNullOrBad(this._security) && this.IsVisible)
            {
                this.DoRequest();
            }
        }

        /// <summary>
        /// 停止刷新数据
        /// </summary>
        public override void StopDataFeed()
        {
            // Clears only the diagnosis panels and scrolls every ScrollViewerNonSpace inside this
            // plugin back to the top. The board cells keep their last values.
            this.showWordsPanel.Children.Clear();
            this.FindLogicChildren<Weldalio.UI.Controls.ScrollViewerNonSpace>().ToList().ForEach(it => { it.ScrollToHome(); });
        }

        /// <summary>
        /// 创建请求获取财务信息
        /// </summary>
        /// <returns></returns>
        private async Task DoRequest()
        {
            // Checked again because DoRequest can be reached on a path where the security was
            // never set.
            if (Weldalio.Core.Security.IsNullOrBad(this._security))
            {
                return;
            }
            // This call must finish first: it updates time, which the report-period label below is
            // built from.
            var FinanceDataDic = await this.GainFinanceDataAsync();
            this.boardElement.Runs.ForEach(it =>
                    {
                        string lanName;
                        // Same month-to-report mapping as the chart button. For example, month 12
                        // gives 3, which falls to the default "年报", so the label becomes
                        // "<year>年年报" before translation.
                        switch (time.Month / 4)
                        {
                            case 0: lanName = "一季报"; break;
                            case 1: lanName = "半年报"; break;
                            case 2: lanName = "三季报"; break;
                            default: lanName = "年报"; break;
                        }
                        it.Text = Theme.Languages.GetCurrentLanguageText(time.Year + "年" + lanName);
                    });
            foreach (var item in this.boardElement.Children)
            {
                // Only column-2 cells hold values; their Tag string is the key into the dictionary
                // built by GainFinanceDataAsync.
                if (item is TextBlock it && Grid.GetColumn(it) == 2)
                {
                    // A key absent from both responses falls to the else branch below and shows a
                    // grey "--".
                    if (FinanceDataDic.TryGetValue(it.Tag.ToString(), out string val))
                    {
                        var index = Grid.GetRow(it);
                        // Rows 1 and 2 display the value as text, translated and cyan, with no
                        // number parsing.
                        if (index == 1 || index == 2)
                        {
                            it.Text = Theme.Languages.GetCurrentLanguageText(val);
                            it.SetForegroundKey(BrushKeys.Cyan6);
                        }
                        else if (!string.IsNullOrEmpty(val))
                        {
                            var numx = Convert.ToDouble(val);
                            // Because && binds tighter than ||, rows strictly inside (Indexes[0],
                            // Indexes[1]) or (Indexes[2], Indexes[3]) are always cyan. All other
                            // rows are coloured by sign: positive red, negative green, zero grey.
                            if (index > this.boardElement.Indexes[0] && index < this.boardElement.Indexes[1] ||
                                index > this.boardElement.Indexes[2] && index < this.boardElement.Indexes[3])
                                it.SetForegroundKey(BrushKeys.Cyan6);
                            else if (numx > 0)
                                it.SetForegroundKey(BrushKeys.Red6);
                            else if (numx < 0)
                                it.SetForegroundKey(BrushKeys.Green6);
                            else
                                it.SetForegroundKey(BrushKeys.Gray8);
                            // The first matching rule sets the format. Rows 3–4 use three decimals
                            // plus 元, so 0.1234 becomes "0.123元". Rows 12, 14 and 16, and rows
                            // past Indexes[2], use get_volume. Remaining rows from 5 up become
                            // percentages, so 12.5 becomes "12.50%". Lower rows use two decimals.
                            // Row 12 matches the volume rule before it can reach the percent rule.
                            if (index == 3 || index == 4)
                                it.Text = numx.ToString("F3") + Theme.Languages.GetCurrentLanguageText("元");
                            else if (index == 12 || index == 14 || index == 16 || index > this.boardElement.Indexes[2])
                                it.Text = Weldalio.Sdk.ModuleModel.FieldTextConverter.get_volume(numx, 1U);
                            else if ((index >= 5))
                                it.Text = numx.ToString("F2") + "%";
                            else
                                it.Text = numx.ToString("F2");
                        }
                        else
                        {
                            // A key present with a null or empty value, such as a quote field that
                            // returned null, is shown as grey "--".
                            it.Text = "--";
                            it.SetForegroundKey(BrushKeys.Gray8);
                        }
                    }
                    else
                    {
                        it.Text = "--";
                        it.SetForegroundKey(BrushKeys.Gray8);
                    }
                }
            }
            //财务诊断
            var ShowWordslist = await this.GainFinancialDiagnosisAsync();
            // The interpretation section is hidden when no diagnosis items came back, whether the
            // request failed or the list was empty.
            this.finaceInterpretationBorder.Visibility = ShowWordslist.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            // The panel is cleared again here because StopDataFeed may not have run between two
            // refreshes.
            this.showWordsPanel.Children.Clear();
            // OrderByDescending on a bool puts Is_red items first. The sort is stable, so the
            // response order is kept within each group.
            foreach (var it in ShowWordslist.OrderByDescending(it => it.Is_red))
            {
                // The panel width is taken from the plugin's current ActualWidth when it is built.
                var panel = it.CreatePanel(this.ActualWidth);
                this.showWordsPanel.Children.Add(panel);
            }
        }

        //创建请求获取财务数据项
        private async Task<Dictionary<string, string>> GainFinanceDataAsync()
        {
            // Starts empty, so if the first request fails the dictionary still receives the quote
            // fields below.
            Dictionary<string, string> val = new();
            //先获取报告期及财务指标项
            string resp1 = await Globals.HttpGetStringAsync("http://gateway.quotes-portal.example/proxy/f10/arsenal/finance/stock/index/list/?code=" + Security.Code.ToString(), false);
            try
            {
                // Any missing property, an unparsable date or a duplicate index_name makes
                // ToDictionary throw. The catch then keeps whatever was already assigned: time may
                // already be updated while val is still empty.
                using var doc1 = System.Text.Json.JsonDocument.Parse(resp1);
                var root1 = doc1.RootElement;
                // The date must match yyyy-MM-dd exactly, or ParseExact throws.
                this.time = DateTime.ParseExact(root1.GetProperty("data").GetProperty("report_data").GetProperty("report").ToString(), "yyyy-MM-dd", CultureInfo.CurrentCulture);
                val = root1.GetProperty("data").GetProperty("index_list").EnumerateArray().ToDictionary(it => it.GetProperty("index_name").ToString(), it => it.GetProperty("value").ToString());
            }
            catch (Exception ex)
            {
                // The error is logged and reported but not rethrown, so execution continues to the
                // quote request.
                Logger.Error("GainFinanceDataAsyncRequestError", true);
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = nameof(FinancePageMTPlugin), Business = nameof(GainFinanceDataAsync), }, ex);
            }
            //再获取行情中的财务字段
            var fields = new QuoteField[] {
                    QuoteFields.price_earnings_ttm,
                    QuoteFields.price_to_book_ratio,
                    QuoteFields.business_total,
                    QuoteFields.ZYZZL,
                    QuoteFields.JLR,
                    QuoteFields.JLRZZL,
                    QuoteFields.ZCFZB,
                    QuoteFields.business_volume,
                    QuoteFields.ZCZJ,
                    QuoteFields.FZHJ,
                    QuoteFields.total_shareholders_equity,
                    QuoteFields.JYJE,
                    QuoteFields.TZXJLJE,
                    QuoteFields.CZXJLJE,
                };
            // Requests live values for the fourteen quote fields above for the current security.
            var communicationData = await Core.DataCenter.Current.RequestRealtimeV2(Security, fields);
            var SecurityDataV2 = new RealtimeReplyData(communicationData, fields, null);
            // When the reply carries no data for this security, the dictionary holds only the
            // first response's entries.
            if (SecurityDataV2.data[Security] != null)
                foreach (var item in SecurityDataV2.data[Security])
                {
                    // P/E and P/B get special text: 0 becomes "--", negative or NaN becomes "亏损",
                    // and anything else gets two decimals (15.678 → "15.68"). Keys are display
                    // names, so a quote field overwrites any same-named entry from the first
                    // response.
                    if (item.Key.Equals(QuoteFields.price_earnings_ttm))
                        val[item.Key.GetFieldDisplayName()] = Convert.ToDouble(item.Value) == 0 ? "--" : Convert.ToDouble(item.Value) < 0 || double.IsNaN(Convert.ToDouble(item.Value)) ? "亏损" : Convert.ToDouble(item.Value).ToString("F2");
                    else if (item.Key.Equals(QuoteFields.price_to_book_ratio))
                        val[item.Key.GetFieldDisplayName()] = Convert.ToDouble(item.Value) == 0 ? "--" : Convert.ToDouble(item.Value) < 0 || double.IsNaN(Convert.ToDouble(item.Value)) ? "亏损" : Convert.ToDouble(item.Value).ToString("F2");
                    else
                        val[item.Key.GetFieldDisplayName()] = item.Value?.ToString();
                }
            return val;
        }

        /// <summary>
        /// 获取财务诊断数据
        /// </summary>
        /// <returns></returns>
        private async Task<List<ShowWords>> GainFinancialDiagnosisAsync()
        {
            // Returns an empty list when the response is empty, has the wrong shape or fails to
            // parse.
            List<ShowWords> ShowWordsList = new();
            string resp1 = await Weldalio.Core.Globals.HttpGetStringAsync($"http://analysis.quotes-portal.example/java-extended-api/stockanalysis/get_stock_finance_by_code?stock_code={Security.Code}", false);
            if (!string.IsNullOrEmpty(resp1))
            {
                try
                {
                    using var doc1 = System.Text.Json.JsonDocument.Parse(resp1);
                    var root1 = doc1.RootElement;
                    // Items are read only when the response's code is "0" and data is an array.
                    if (root1.TryGetProperty("code", out var code) && code.ToString() == "0" &&
                        root1.TryGetProperty("data", out var data) && data.ValueKind == JsonValueKind.Array)
                    {
                        foreach (var item in data.EnumerateArray())
                        {
                            // Each item needs module, properties and value. If an item lacks one,
                            // GetProperty throws, but the items added before it remain in the
                            // returned list.
                            ShowWordsList.Add(new ShowWords(item.GetProperty("module").ToString(), item.GetProperty("properties").ToString(), item.GetProperty("value").ToString()));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse failures are logged at Info level and reported, and the partial list
                    // is still returned.
                    Logger.Info("gain_financial_diagnosisAsync 数据解析异常", true);
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = nameof(FinancePageMTPlugin), Business = nameof(GainFinancialDiagnosisAsync), Message = "获取财务诊断数据" }, ex);
                }
            }

            return ShowWordsList;
        }

        /// <summary>
        /// 语言发生改变
        /// </summary>
        public override bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // Forwards language changes to the board and always reports them as handled.
            this.boardElement.LanguageChanged(sender, e);
            return true;
        }

        /// <summary>
        /// 发送特别消息
        /// </summary>
        /// <param name="args"></param>
        public override void CastMessage(PluginMessageArgs args)
        {
        }

        /// <summary>
        /// 收到消息响应
        /// </summary>
        /// <param name="args"></param>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // Only security messages are handled; any other message type is ignored.
            var pluginArgs = args as PluginSecurityArgs;
            if (pluginArgs != null)
            {
                // Assigned through the setter, so an unchanged or bad security does not trigger a
                // refresh.
                this.Security = pluginArgs.CastSecurity;
            }
        }

        #region MCP GetData 数据获取接口

        /// <summary>
        /// Builds its JSON from what the controls currently display and does not fetch anything.
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            var dataArray = new JArray();
            
            try
            {
                // 1. 获取报告期信息
                string reportPeriod = string.Empty;
                if (this.boardElement?.Runs != null && this.boardElement.Runs.Count > 0)
                {
                    // The first Run holds the period label written by DoRequest, such as
                    // "<year>年半年报".
                    reportPeriod = this.boardElement.Runs[0].Text;
                }
                
                if (!string.IsNullOrEmpty(reportPeriod))
                {
                    dataArray.Add(new JObject
                    {
                        ["type"] = "report_info",
                        ["fieldName"] = "report_display",
                        ["displayName"] = "报告期",
                        ["value"] = reportPeriod
                    });
                }
                
                // 2. 获取财务指标数据
                if (this.boardElement != null)
                {
                    foreach (var item in this.boardElement.Children)
                    {
                        if (item is TextBlock tb && Grid.GetColumn(tb) == 2)
                        {
                            // A cell without a Tag is reported under "Unknown" rather than
                            // skipped.
                            string fieldName = tb.Tag?.ToString() ?? "Unknown";
                            string value = tb.Text ?? "--";
                            
                            // 过滤掉空值或无效数据
                            if (!string.IsNullOrEmpty(fieldName) && value != "--")
                            {
                                dataArray.Add(new JObject
                                {
                                    ["type"] = "financial_metric",
                                    ["fieldName"] = fieldName,
                                    ["displayName"] = fieldName,
                                    ["value"] = value
                                });
                            }
                        }
                    }
                }
                
                // 3. 获取财务诊断解读数据
                if (this.showWordsPanel != null)
                {
                    foreach (var item in this.showWordsPanel.Children)
                    {
                        if (item is StackPanel panel && panel.Children.Count >= 2)
                        {
                            // It assumes each diagnosis panel's first child is a Hevoborder and
                            // its second a TextBlock. If either cast fails, that field is read as
                            // empty.
                            var moduleText = panel.Children[0] as Weldalio.Sdk.Controls.Hevoborder;
                            var contentText = panel.Children[1] as TextBlock;
                            
                            string module = moduleText?.Text ?? "";
                            string content = contentText?.Text ?? "";
                            // An item is flagged red when the border brush's string form contains
                            // "DataRise".
                            bool isRed = moduleText?.BorderBrush?.ToString()?.Contains("DataRise") == true;
                            
                            // 过滤掉空值
                            if (!string.IsNullOrEmpty(module) || !string.IsNullOrEmpty(content))
                            {
                                dataArray.Add(new JObject
                                {
                                    ["type"] = "financial_diagnosis",
                                    ["module"] = module,
                                    ["displayText"] = content,
                                    ["isRed"] = isRed
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, the entries collected so far are still returned after logging and
                // reporting.
                LoggerAi.Error($"GetDataToMcpServiceAsync Exception:  {ex.Message}");
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new Weldalio.Sdk.Apm.WidgetStatisticInfo
                    {
                        WidgetName = nameof(FinancePageMTPlugin),
                        Business = nameof(GetDataToMcpServiceAsync)
                    }, ex);
            }
            
            return dataArray;
        }

        #endregion

        #region MCP 组件元数据接口注入

        /// <summary>
        /// 获取组件名称
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// 获取组件唯一标识（每次组合恢复都会生成新的ID，不可持久化）
        /// </summary>
        public string ComponentId
        {
            get
            {
                // Created lazily on first read and then stable for the lifetime of this instance.
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool IsCanVisble
        {
            get
            {
                return this.IsVisible;
            }
        }

        /// <summary>
        /// 获取组件支持的操作列表
        /// </summary>
        public List<string> GetSupportedActions()
        {
            // These names must match the cases handled in GetActionSchema and ExecuteMcpAction.
            return new List<string>
            {
                    "get_component_data",
                    "get_status",
                    "switch_view"
            };
        }

        /// <summary>
        /// 获取操作的参数格式
        /// </summary>
        public Weldalio.Context.Interface.MCP.ActionSchema? GetActionSchema(string action)
        {
            // An unknown action name returns null rather than an empty schema.
            return action switch
            {
                "get_component_data" => new Weldalio.Context.Interface.MCP.ActionSchema
                {
                    Action = "get_component_data",
                    Description = "获取财务解读插件的完整渲染数据，包括财务指标和财务诊断解读信息",
                    Parameters = new Dictionary<string, Weldalio.Context.Interface.MCP.ParameterSchema>(),
                    Required = new List<string>()
                },

                "get_status" => new Weldalio.Context.Interface.MCP.ActionSchema
                {
                    Action = "get_status",
                    Description = "获取财务解读插件的当前状态，包括当前绑定的股票、视图模式、弹窗状态等信息",
                    Parameters = new Dictionary<string, Weldalio.Context.Interface.MCP.ParameterSchema>(),
                    Required = new List<string>()
                },

                "switch_view" => new Weldalio.Context.Interface.MCP.ActionSchema
                {
                    Action = "switch_view",
                    Description = "切换财务解读插件的视图模式，在数据表视图和图表视图之间切换",
                    Parameters = new Dictionary<string, Weldalio.Context.Interface.MCP.ParameterSchema>
                    {
                        ["targetView"] = new Weldalio.Context.Interface.MCP.ParameterSchema
                        {
                            Type = "string",
                            Description = "目标视图模式: data(数据表视图) / chart(图表视图)",
                            Enum = new List<string> { "data", "chart" },
                            Default = "data"
                        }
                    },
                    Required = new List<string> { "targetView" }
                },
                _ => null
            };
        }

        /// <summary>
        /// 执行MCP操作
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ExecuteMcpAction(string action, Newtonsoft.Json.Linq.JObject parameters)
        {
            // An unknown action returns a failure object instead of throwing.
            return action switch
            {
                "get_component_data" => ExecuteGetComponentData(),
                "get_status" => ExecuteGetStatus(),
                "switch_view" => ExecuteSwitchView(parameters),
                _ => new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = false,
                    ["error"] = $"未知操作: {action}"
                }
            };
        }

        #region MCP 操作实现

        /// <summary>
        /// 获取组件完整渲染数据
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ExecuteGetComponentData()
        {
            try
            {
                var resultObj = new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["data"] = new Newtonsoft.Json.Linq.JObject()
                };

                // 1. 获取报告期（当前标题右侧的报告期信息）
                string reportPeriod = string.Empty;
                string reportType = string.Empty;
                // MinValue means no report date has been parsed yet, so both period fields are
                // returned as empty strings.
                if (this.time != DateTime.MinValue)
                {
                    // Same month-to-report mapping as DoRequest. For example, month 6 gives 1, so
                    // the result is "半年报".
                    reportType = (this.time.Month / 4) switch
                    {
                        0 => "一季报",
                        1 => "半年报",
                        2 => "三季报",
                        _ => "年报"
                    };
                    reportPeriod = $"{this.time.Year}年{reportType}";
                }
                resultObj["data"]["reportPeriod"] = reportPeriod;
                resultObj["data"]["reportType"] = reportType;

                // 2. 获取财务指标数据
                var financialIndicators = new Newtonsoft.Json.Linq.JArray();
                if (this.boardElement != null)
                {
                    foreach (var item in this.boardElement.Children)
                    {
                        if (item is TextBlock tb && Grid.GetColumn(tb) == 2)
                        {
                            string fieldName = tb.Tag?.ToString() ?? "";
                            string value = tb.Text ?? "";

                            // Cells without a Tag or still showing "--" are left out.
                            if (!string.IsNullOrEmpty(fieldName) && value != "--")
                            {
                                financialIndicators.Add(new Newtonsoft.Json.Linq.JObject
                                {
                                    ["name"] = fieldName,
                                    ["value"] = value
                                });
                            }
                        }
                    }
                }
                resultObj["data"]["financialIndicators"] = financialIndicators;

                // 3. 获取财务诊断解读
                var financialDiagnosis = new Newtonsoft.Json.Linq.JArray();
                if (this.showWordsPanel != null)
                {
                    foreach (var item in this.showWordsPanel.Children)
                    {
                        if (item is StackPanel panel && panel.Children.Count >= 2)
                        {
                            string module = (panel.Children[0] as Weldalio.Sdk.Controls.Hevoborder)?.Text ?? "";
                            string summary = (panel.Children[1] as TextBlock)?.Text ?? "";

                            // Items without summary text are skipped.
                            if (!string.IsNullOrEmpty(summary))
                            {
                                if (string.IsNullOrEmpty(module) && string.IsNullOrEmpty(summary))
                                {
                                    continue;
                                }
                                financialDiagnosis.Add(new Newtonsoft.Json.Linq.JObject
                                {
                                    ["title"] = module,
                                    ["content"] = summary,
                                });
                            }
                        }
                    }
                }
                resultObj["data"]["financialDiagnosis"] = financialDiagnosis;

                return resultObj;
            }
            catch (Exception ex)
            {
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        /// <summary>
        /// 获取组件当前状态
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ExecuteGetStatus()
        {
            try
            {
                // Defaults to "data". It reports "chart" only when both controls exist, the board
                // is collapsed and the chart widget is visible.
                string viewMode = "data";
                bool isChartVisible = false;

                if (this.boardElement != null && this.chartwidget != null)
                {
                    // 数据面板可见且图表不可见 = 数据表视图
                    // 图表面板可见且数据面板不可见 = 图表视图
                    if (this.boardElement.Visibility == Visibility.Collapsed && this.chartwidget.Visibility == Visibility.Visible)
                    {
                        viewMode = "chart";
                        isChartVisible = true;
                    }
                }

                // 获取是否显示了图解按钮
                bool tujieButtonVisible = this.tujieButton?.Visibility == Visibility.Visible;

                var resultObj = new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["security"] = Weldalio.Core.Security.IsNullOrBad(_security) ? null : new Newtonsoft.Json.Linq.JObject
                    {
                        ["code"] = _security.Code?.ToString() ?? "",
                        ["market"] = _security.Market?.ToString() ?? "",
                    },
                    ["viewMode"] = viewMode,
                    ["isChartVisible"] = isChartVisible,
                    ["tujieButtonVisible"] = tujieButtonVisible
                };

                return resultObj;
            }
            catch (Exception ex)
            {
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        /// <summary>
        /// 切换视图模式
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ExecuteSwitchView(Newtonsoft.Json.Linq.JObject parameters)
        {
            try
            {
                // A null parameters object throws here and becomes a failure result through the
                // catch.
                string targetView = parameters["targetView"]?.ToString();

                if (string.IsNullOrEmpty(targetView))
                {
                    return new Newtonsoft.Json.Linq.JObject
                    {
                        ["success"] = false,
                        ["error"] = "缺少必填参数: targetView"
                    };
                }

                if (targetView != "data" && targetView != "chart")
                {
                    return new Newtonsoft.Json.Linq.JObject
                    {
                        ["success"] = false,
                        ["error"] = "targetView 必须为 data 或 chart"
                    };
                }

                if (this.boardElement == null)
                {
                    return new Newtonsoft.Json.Linq.JObject
                    {
                        ["success"] = false,
                        ["error"] = "财务数据面板未初始化"
                    };
                }

                // 判断当前视图状态
                bool isCurrentlyDataView = this.boardElement.Visibility == Visibility.Collapsed && this.chartwidget?.Visibility == Visibility.Visible;
                // 目标视图与当前视图不同时切换
                if (targetView == "chart" && isCurrentlyDataView == false || targetView == "data" && isCurrentlyDataView == true)
                {
                    // 切换到图表视图
                    if (this.boardElement.Visibility == Visibility.Visible)
                    {
                        this.boardElement.Visibility = Visibility.Collapsed;
                        if (this.chartwidget == null)
                        {
                            // The chart widget is created only on the first switch; its height and
                            // alignment are set only at creation.
                            this.chartwidget = CreateChartWidget();
                            this.chartwidget.Height = 525;
                            this.chartwidget.VerticalAlignment = VerticalAlignment.Top;
                        }
                    }
                    // 切换到数据表视图
                    else
                    {
                        this.boardElement.Visibility = Visibility.Visible;
                    }
                }
                // 如果目标视图已经是当前视图，直接返回成功
                string resultViewMode = targetView == "chart" ? "chart" : "data";
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = true,
                    ["viewMode"] = resultViewMode
                };
            }
            catch (Exception ex)
            {
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        #endregion

        /// <summary>
        /// 获取当前插件上下文信息
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            // Nothing is awaited, so the task completes synchronously with a fixed display name,
            // not the ComponentName property.
            return new Dictionary<string, object>
            {
                ["ComponentId"] = this.ComponentId,
                ["ComponentName"] = "财务解读"
            };
        }

        #endregion
    }
}
