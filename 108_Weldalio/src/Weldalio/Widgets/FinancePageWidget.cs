/*
 * Shows a security's finance summary inside a module block. The summary is a grid of finance
 * figures that can be swapped for a chart widget built on first use, plus a list of diagnosis
 * entries and two buttons that open report pages in an embedded browser window. Setting Security
 * stores a valid new security and restarts the data feed, and StartDataFeed runs DoRequest only
 * while the widget is visible. DoRequest fetches indicator values over HTTP, merges realtime quote
 * fields into the same dictionary, and writes each value into the board's column-2 text blocks by
 * their Tag, formatting by grid row. It then fetches diagnosis entries and rebuilds the
 * interpretation panel. The report date parsed by GainFinanceDataAsync is kept in time and picks
 * the period label for the board and for both report links.
 */
namespace Weldalio.Widgets;

using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk.Apm;
using Weldalio.DataModel.Business;

public class FinancePageWidget : Widget, ISecuritySettable, IWeekEventLanguage
{
    /// <summary>
    /// Browser of the most recently opened report window; it is replaced each time a window opens,
    /// and disposed and cleared when that window closes.
    /// </summary>
    private CefWinformBrowser cefWinform;
    /// <summary>
    /// Null until the first switch to chart view, then reused for every later switch.
    /// </summary>
    private Widget chartwidget;
    private FinanceBoard boardElement;
    private Label iconButton = new Label() { Margin = new Thickness(0, 2, 4, 2) };
    private StackPanel showWordsPanel = new StackPanel { Orientation = Orientation.Vertical };
    /// <summary>
    /// Stays collapsed until DoRequest receives at least one diagnosis entry.
    /// </summary>
    private Border finaceInterpretationBorder = new Border { BorderThickness = new Thickness(0, 0, 0, 1), Visibility = Visibility.Collapsed };
    /// <summary>
    /// Report date from the last finance response that parsed; until one does it keeps its default
    /// of year 1, January, which selects the first period label.
    /// </summary>
    private DateTime time { get; set; }
    private ContextMenu contextMenu = new ContextMenu();
    private WeldalioIcon element = new WeldalioIcon("System.NewMenu") { Margin = new Thickness(0, 0, 4, 0), Visibility = Visibility.Collapsed };
    private WindowButton tujieButton = new WindowButton("FinancePage.Graphic") { Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };

    public FinancePageWidget(ViewableModule parent_module) : base(parent_module)
    {
        this.Loaded += (sender, e) =>
        {
            // Runs every time Loaded is raised, so re-adding the widget to the visual tree reports
            // the action again.
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24914, BratenorInputDevice.Mouse, BratenorUserInput.NormalUserInput, BratenorBurying.Burying, "财务", "盘口");
        };
        TextBlock Interpretationblock = new TextBlock() { Margin = new Thickness(4,2,0,2) };
        Interpretationblock.set_ui_text("FinancePage.Interpretation");
        Interpretationblock.SetFontSizeKey(FontKeys.Normal);
        // The diagnosis list scrolls vertically once its content grows past 168 pixels.
        var scroll_inter = new ScrollViewerNonSpace() { HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,MaxHeight= 168 };
        scroll_inter.Content = showWordsPanel;
        var interpretation = new StackPanel()
        {
            Orientation = Orientation.Vertical
        };
        interpretation.Children.Add(Interpretationblock);
        interpretation.Children.Add(scroll_inter);

        finaceInterpretationBorder.SetBorderBrushKey(BrushKeys.L2);
        finaceInterpretationBorder.Child = interpretation;
        
        var head = new DockPanel { LastChildFill = false };
        iconButton.Content = new WeldalioIcon("DrawingGroup.Chart");
        iconButton.VerticalAlignment = VerticalAlignment.Center;
        var DownloadButton = new WeldalioIcon("DrawingGroup.FinancialDownload") { VerticalAlignment = VerticalAlignment.Center };
        DownloadButton.PreviewMouseLeftButtonDown += DownloadButton_PreviewMouseLeftButtonDown;
        var title = new TextBlock() { Margin = new Thickness(4, 2, 0, 2) };
        title.set_ui_text("FinancePage.Data");
        title.SetFontSizeKey(FontKeys.Normal);
        head.AddChild(title, Dock.Left);
        head.AddChild(iconButton, Dock.Right);
        head.AddChild(DownloadButton, Dock.Right);
        var panel = new DockPanel();
        // Every child docks to the top in the order added: interpretation, header, board, then
        // chart area.
        panel.AddChild(finaceInterpretationBorder, Dock.Top);
        panel.AddChild(head, Dock.Top);

        boardElement = new FinanceBoard() { Visibility = Visibility.Visible };
        var scroll_board = new ScrollViewerNonSpace
        {
            Content = boardElement,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        };

        panel.AddChild(scroll_board, Dock.Top);

        var scroll_data = new ScrollViewerNonSpace
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        };

        panel.AddChild(scroll_data, Dock.Top);

        // A visible board means the data view is showing, so the click switches to charts;
        // otherwise it switches back. The else branch relies on chartwidget existing, which holds
        // because the board starts visible and the first click always takes the chart branch.
        iconButton.PreviewMouseLeftButtonDown += (sender, e) =>
        {
            if (boardElement.Visibility == Visibility.Visible)
            {
                if (chartwidget == null)
                {
                    chartwidget = this.CreateChartWidget();
                    chartwidget.Height = 525;
                    chartwidget.VerticalAlignment = VerticalAlignment.Top;
                    scroll_data.Content = chartwidget;
                }
                boardElement.Visibility = Visibility.Collapsed;
                chartwidget.Visibility = Visibility.Visible;
                // Needed on the first switch because the Security setter only updates charts that
                // already exist; later switches repeat it harmlessly.
                foreach (var chart in (chartwidget as IDataAnalysisConfigurable).Charts)
                {
                    (chart as ISecuritySettable).Security = _security;
                }
                iconButton.Content = new WeldalioIcon("DrawingGroup.List");
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24914, BratenorInputDevice.Mouse, BratenorUserInput.NormalUserInput, BratenorBurying.Burying, "可视化", "财务", "盘口");
            }
            else
            {
                boardElement.Visibility = Visibility.Visible;
                chartwidget.Visibility = Visibility.Collapsed;
                iconButton.Content = new WeldalioIcon("DrawingGroup.Chart");
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24914, BratenorInputDevice.Mouse, BratenorUserInput.NormalUserInput, BratenorBurying.Burying, "数据", "财务", "盘口");
            }
        };

        this.SizeChanged += (sender, e) =>
        {
            ShowWords.Trigger(e.NewSize.Width);
        };
        this.PreviewMouseWheel += (sender, e) =>
        {
            // Wheel events tunnel through the widget first; marking them handled stops them unless
            // the pointer is over the board, the chart area or the diagnosis list, so only those
            // regions scroll.
            e.Handled = !boardElement.IsMouseOver && !scroll_data.IsMouseOver && !scroll_inter.IsMouseOver;
        };
        var block = new ModuleBlock("财务解读", panel);
        block.dock_header.AddChild(element, Dock.Right);
        tujieButton.Click += TujieButton_Click;
        block.dock_header.AddChild(tujieButton, Dock.Right);
        this.Child = block;
    }

    private void DownloadButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        string header = "{0}/{1}/finance.html";
        var currnet = string.Empty;
        // Month / 4 maps the usual report months to periods: March gives 0, June 1, September 2,
        // December 3.
        switch (time.Month / 4)
        {
            case 0:
                currnet = "第一";
                break;
            case 1:
                currnet = "半年";
                break;
            case 2:
                currnet = "第三";
                break;
            case 3:
                currnet = "年";
                break;
        }

        var string_url = string.Format(header, "http://basic.stockdata.example", _security.Code);
        Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24914, BratenorInputDevice.Mouse, BratenorUserInput.NormalUserInput, BratenorBurying.Burying, "财报下载", "财务", "盘口");
        // The usage action is reported on every click, but the dialog opens only for a valid
        // security.
        if (_security != Security.BadSecurity)
        {
            on_show_web_dialog(time.Year + "年" + currnet, string_url);
        }
    }

    private void TujieButton_Click(object sender, RoutedEventArgs e)
    {
        string header = "https://board.stockdata.example/gateway/visual/searchResult#code={0}&type={1}-{2}&source=tssy&jump=search_page&ok=1";
        var currnet = string.Empty;
        // Same month-to-period mapping as the download handler, here giving the period word placed
        // after the year in the link's type parameter.
        switch (time.Month / 4)
        {
            case 0:
                currnet = "first";
                break;
            case 1:
                currnet = "half";
                break;
            case 2:
                currnet = "third";
                break;
            case 3:
                currnet = "year";
                break;
        }
        Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24914, BratenorInputDevice.Mouse, BratenorUserInput.NormalUserInput, BratenorBurying.Burying, "图解", "财务", "盘口");
        var string_url = string.Format(header, _security.Code, time.Year.ToString(),currnet);
        // Like the download button, no window opens while the security is still the bad
        // placeholder.
        if (_security != Security.BadSecurity)
        {
            on_show_web_dialog(String.Empty, string_url);
        }
    }

    private void on_show_web_dialog(string content, string url)
    {
        // A new window is created on each call and owned by the main window.
        var web_window = new WeldalioWindow { Owner = Application.Current.MainWindow };

        cefWinform = new CefWinformBrowser();
        cefWinform.Url = url;

        web_window.Loaded += (sender2, e2) =>
        {
            web_window.SetTitleContent("");
            web_window.Title = "财报";
            web_window.MinimizeButton.Visibility = Visibility.Collapsed;
        };
        // Disposing the browser and clearing the field on close means the next dialog starts with
        // a fresh browser.
        web_window.Closed += (sender3, e3) =>
        {
            cefWinform?.CefDisposed();
            cefWinform = null;
            web_window = null;
        };

        web_window.Child.AddChild(cefWinform, Dock.Left);
        web_window.Show();
    }

    /// <summary>The finance chart: the data-analysis widget showing the finance data (the charts get the security from the caller).</summary>
    private Widget CreateChartWidget()
    {
        // The analysis widget is restricted to the finance data type only; the caller sets its
        // security afterwards.
        var widget = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
        ((IDataAnalysisConfigurable)widget).DataAnalysisTypes = new[] { DataAnalysis.FinanceData };
        return widget;
    }

    public Action<string> ChangePaneTitle { get; set; }

    private Security _security = Security.BadSecurity;

    public Security Security
    {
        get
        {
            return _security;
        }
        set
        {
            // An unchanged security returns early, so no redundant restart of the feed happens.
            if (value.Equals(_security))
            {
                return;
            }
            // Null or bad values are ignored, so the previous valid security and its displayed
            // data stay in place.
            if (Security.IsNullOrBad(value))
            {
                return;
            }
            _security = value;
            // The graphic button is hidden for markets that IsOneOfStockB reports as B-share
            // markets.
            tujieButton.Visibility = _security.Market.IsOneOfStockB() ? Visibility.Collapsed : Visibility.Visible;
            if (chartwidget != null)
            {
                foreach (var chart in (chartwidget as IDataAnalysisConfigurable).Charts)
                {
                    (chart as ISecuritySettable).Security = _security;
                }
            }
            // The feed is restarted only after the chart widgets have the new security.
            RestartDataFeed();
        }
    }

    public override bool isLogicSealMember { get; set; }

    public override void MarketChanged(string market) { }

    public override void StartDataFeed()
    {
        // Nothing is requested until both a valid security is set and the widget is visible.
        if (!Security.IsNullOrBad(_security) && this.IsVisible)
        {
            DoRequest();
        }
    }

    public override void StopDataFeed()
    {
        showWordsPanel.Children.Clear();
        // Every ScrollViewerNonSpace under the widget scrolls back to the top, so the next
        // security's data starts at the beginning.
        Helpers.find_logic_children<ScrollViewerNonSpace>(this).ToList().ForEach(it => it.ScrollToHome());
    }

    private async Task DoRequest()
    {
        if (!Security.IsNullOrBad(_security))
        {
            // The dictionary may hold only realtime quote values, or nothing, when the finance
            // response failed to parse.
            var dic = await GainFinanceDataAsync();
            boardElement.Runs.ForEach((it) =>
            {
                var currnet = string.Empty;
                // Same month mapping as the buttons, except that default also catches any other
                // result; with the default time this yields the first-quarter label.
                switch (time.Month / 4)
                {
                    case 0:
                        currnet = "一季报";
                        break;
                    case 1:
                        currnet = "半年报";
                        break;
                    case 2:
                        currnet = "三季报";
                        break;
                    default:
                        currnet = "年报";
                        break;
                }
                it.Text = Theme.Languages.GetCurrentLanguageText(time.Year + "年" + currnet);
            });
            // Only column 2 of the board holds values; each block's Tag is the dictionary key it
            // displays.
            foreach (TextBlock finance_textBlock in boardElement.Children)
            {
                if (Grid.GetColumn(finance_textBlock) == 2)
                {
                    if (dic.TryGetValue(finance_textBlock.Tag.ToString(), out string fin_value))
                    {
                        var info_index = Grid.GetRow(finance_textBlock);
                        // Rows 1 and 2 are shown as received, without parsing, so text values such
                        // as "--" or the loss marker from GainFinanceDataAsync pass straight
                        // through.
                        if (info_index == 1 || info_index == 2)
                        {
                            finance_textBlock.Text = Theme.Languages.GetCurrentLanguageText(fin_value);
                            finance_textBlock.SetForegroundKey(BrushKeys.Cyan6);
                            continue;
                        }
                        // A quote field whose value was null reaches this point and is shown as
                        // "--".
                        if (string.IsNullOrEmpty(fin_value))
                        {
                            finance_textBlock.Text = "--";
                            finance_textBlock.SetForegroundKey(BrushKeys.Gray8);
                            continue;
                        }

                        double value_double = Convert.ToDouble(fin_value);
                        // Rows 5 and 6 are always cyan; other rows are colored by sign, for
                        // example 4.1 red, -3.2 green, 0 gray.
                        if (info_index is > 6 or < 5)
                        {
                            if (value_double > 0)
                            {
                                finance_textBlock.SetForegroundKey(BrushKeys.Red6);
                            }
                            else if (value_double < 0)
                            {
                                finance_textBlock.SetForegroundKey(BrushKeys.Green6);
                            }
                            else
                            {
                                finance_textBlock.SetForegroundKey(BrushKeys.Gray8);
                            }
                        }
                        else
                        {
                            finance_textBlock.SetForegroundKey(BrushKeys.Cyan6);
                        }

                        // Rows 3 and 4 get three decimals plus the currency unit, for example
                        // 1.23456 becomes "1.235元".
                        if (info_index is 3 or 4)
                        {
                            finance_textBlock.Text = value_double.ToString("F3") + Theme.Languages.GetCurrentLanguageText("元");
                            continue;
                        }

                        // Every row above 8 is formatted by FieldTextConverter.get_volume, so the
                        // rows left for the next step are 0 and 5 to 8.
                        if (info_index is 12 or 14 or 16 || info_index > 8)
                        {
                            finance_textBlock.Text = FieldTextConverter.get_volume(value_double, 1U);
                            continue;
                        }

                        // Rows 5 to 8 get two decimals and a percent sign, for example 12.3
                        // becomes "12.30%"; row 0 gets two decimals alone.
                        if (info_index >= 5)
                        {
                            finance_textBlock.Text = value_double.ToString("F2") + "%";
                        }
                        else
                        {
                            finance_textBlock.Text = value_double.ToString("F2");
                        }
                    }
                    else
                    {
                        // A Tag with no matching key shows "--" in gray.
                        finance_textBlock.Text = "--";
                        finance_textBlock.SetForegroundKey(BrushKeys.Gray8);
                    }
                }

            }
            var list = await GainFinancialDiagnosisAsync();
            // The interpretation border is visible only when at least one entry came back.
            this.finaceInterpretationBorder.Visibility = list.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            showWordsPanel.Children.Clear();
            // Ordering descending by Is_red puts entries with Is_red true first.
            foreach (var showword in list.OrderByDescending((it) => it.Is_red))
            {
                // Each panel is sized from the widget's current width; later resizes pass the new
                // width to ShowWords.Trigger in the SizeChanged handler.
                var panel = showword.CreatePanel(this.ActualWidth);
                showWordsPanel.Children.Add(panel);

            }

        }
    }

    private async Task<Dictionary<string, string>> GainFinanceDataAsync()
    {
        var dic = new Dictionary<string, string>();
        var string_temp = await Globals.HttpGetStringAsync("http://apigate.stockdata.example/proxy/f10/arsenal/finance/stock/index/list/?code=" + Security.Code);
        try
        {
            using var doc = JsonDocument.Parse(string_temp);
            var root = doc.RootElement;
            var data = root.GetProperty("data");
            var temp = data.GetProperty("report_data");
            var report = temp.GetProperty("report");
            // The report date must be in yyyy-MM-dd form. Any failure in this block, including a
            // duplicate index_name making ToDictionary throw, is logged and leaves dic empty and
            // time unchanged.
            time = DateTime.ParseExact(report.ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture);
            data = root.GetProperty("data");
            temp = data.GetProperty("index_list");
            // Maps each index_name to its value text; these names are the keys matched against
            // board Tags.
            Dictionary<string, string> datas = temp.EnumerateArray().ToDictionary(it => it.GetProperty("index_name").ToString(), it => it.GetProperty("value").ToString());
            dic = datas;
        }
        catch (Exception e)
        {
            Logger.Error("GainFinanceDataAsyncRequestError", true);
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() {WidgetName = nameof(FinancePageWidget), Business = nameof(GainFinanceDataAsync)}, e);
        }

        // These realtime fields are added after the HTTP values, so a field whose display name
        // equals an index_name overwrites that value.
        var quoteFields = new QuoteField[]
        {
            QuoteFields.price_earnings_ttm,QuoteFields.price_to_book_ratio,QuoteFields.business_total,QuoteFields.ZYZZL,QuoteFields.JLR,QuoteFields.JLRZZL,
            QuoteFields.ZCFZB,QuoteFields.business_volume,QuoteFields.ZCZJ,QuoteFields.FZHJ,QuoteFields.total_shareholders_equity,QuoteFields.JYJE,
            QuoteFields.TZXJLJE,QuoteFields.CZXJLJE
        };
        var reply = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(Security, quoteFields), quoteFields);
        // When the reply has no entry for the security, only the HTTP values are returned.
        if (reply.data[Security] != null)
        {
            foreach (var q in reply.data[Security])
            {
                // Price-earnings and price-to-book share one rule: 0 becomes "--", a negative or
                // NaN value becomes the loss marker, anything else gets two decimals, for example
                // 15.678 becomes "15.68".
                if (q.Key.Equals(QuoteFields.price_earnings_ttm))
                {
                    var temp_double = Convert.ToDouble(q.Value);
                    if (temp_double == 0)
                    {
                        dic[q.Key.GetFieldDisplayName()] =  "--";
                    }
                    else if (temp_double < 0 || double.IsNaN(temp_double))
                    {
                        dic[q.Key.GetFieldDisplayName()] =  "亏损";
                    }
                    else
                    {
                        dic[q.Key.GetFieldDisplayName()] =  temp_double.ToString("F2");
                    }
                }
                else if (q.Key.Equals(QuoteFields.price_to_book_ratio))
                {
                    var temp_double = Convert.ToDouble(q.Value);
                    if (temp_double == 0)
                    {
                        dic[q.Key.GetFieldDisplayName()] =  "--";
                    }
                    else if (temp_double < 0 || double.IsNaN(temp_double))
                    {
                        dic[q.Key.GetFieldDisplayName()] =  "亏损";
                    }
                    else
                    {
                        dic[q.Key.GetFieldDisplayName()] =  temp_double.ToString("F2");
                    }
                }
                else
                {
                    // Other fields keep their raw text; a null value stays null and the board
                    // later shows it as "--".
                    dic[q.Key.GetFieldDisplayName()] = q.Value?.ToString();
                }
            }
        }

        return dic;
    }

    private async Task<List<ShowWords>> GainFinancialDiagnosisAsync()
    {
        var ShowWordsList = new List<ShowWords>();
        var string_temp = await Globals.HttpGetStringAsync(string.Format("http://ai.stockdata.example/java-extended-api/stockanalysis/get_stock_finance_by_code?stock_code={0}", _security.Code));

        // An empty or null response yields an empty list, which collapses the interpretation
        // border.
        if (!string.IsNullOrEmpty(string_temp))
        {
            try
            {
                using var doc = JsonDocument.Parse(string_temp);
                var root = doc.RootElement;
                // Entries are read only when code is "0" and data is an array. An element missing
                // module, properties or value throws, and after logging the list keeps the
                // elements added before it.
                if (root.TryGetProperty("code", out var code_temp) && code_temp.ToString() == "0")
                {
                    if (root.TryGetProperty("data", out var data_temp) && data_temp.ValueKind == JsonValueKind.Array)
                    {
                        foreach (var it in data_temp.EnumerateArray())
                        {
                            ShowWordsList.Add(new ShowWords(it.GetProperty("module").ToString(), it.GetProperty("properties").ToString(), it.GetProperty("value").ToString()));
                        }

                    }
                }

            }
            catch (Exception e)
            {
                Logger.Info("gain_financial_diagnosisAsync 数据解析异常", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() {WidgetName = nameof(FinancePageWidget), Business = nameof(GainFinancialDiagnosisAsync), Message = "获取财务诊断数据"}, e);
            }
        }
        return ShowWordsList;
    }

    public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
    {
        // Only the board is refreshed for the new language, and the event is always reported as
        // handled by returning true.
        boardElement.LanguageChangedEvent();
        return true;
    }
}
