/*
 * Builds a diagnostic page for sending raw test requests to QuoteService, visible only to accounts
 * listed in RuntimeMonitor.ListUsers. The user types an '&'-separated key=value string into
 * Input_box. GetMessagePack splits it into a dictionary and pulls out the id, and
 * Request_capability_test then gets the raw text, that id, the dictionary and the IsResponse flag.
 * The send button repeats this a given number of times at once, while the timer group repeats the
 * same send on every DispatcherTimer tick. Other buttons run a trade command and show five sample
 * notification popups, and InitDataGrid with GetSendString builds a key/value grid and reads it
 * back into the same string format.
 */
namespace Weldalio.Sdk;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

using Weldalio.Core;
using Weldalio.Sdk.Controls;

public class monitor_function_page : UserControl
{
    /// <summary>
    /// Key labels for the rows InitDataGrid builds, in the order GetSendString reads them back.
    /// </summary>
    private readonly string IdStr = "type_id";
    private readonly string CodeListStr = "code/codelist";
    private readonly string DataTypeStr = "datatype";
    private readonly string MarketStr = "market";
    private readonly string StartStr = "start";
    private readonly string EndStr = "end";
    /// <summary>
    /// Passed to every request. The checkbox keeps it in step with its checked state, and it starts
    /// true to match IsChecked.
    /// </summary>
    private bool IsResponse = true;
    private TextBox textime_box;
    private TextBox textime_countbox;
    private TextBox Input_box;
    private DataGrid _test_request_list_view;
    /// <summary>
    /// Created by InitTimer in the constructor, so it exists before either timer button can be
    /// clicked.
    /// </summary>
    private DispatcherTimer timer;
    /// <summary>
    /// Initial text of Input_box; GetMessagePack turns it into id "1" and four dictionary entries.
    /// </summary>
    private readonly string senddata = "id=1&codelist=300033&market=USZA&datatype=5,6,7";

    public monitor_function_page()
    {
        Focusable = true;
        // Hidden by default and shown only when the signed-in account is in
        // RuntimeMonitor.ListUsers.
        Visibility = Visibility.Collapsed;
        string UserAccount = DataService.Current.auth_info.UserAccount;
        if (RuntimeMonitor.ListUsers.Contains(UserAccount))
        {
            Visibility = Visibility.Visible;
        }
        var SendData = new DockPanel { LastChildFill = true, Margin = new Thickness(0, 5, 0, 0) };
        var btnPanel = new StackPanel { Orientation = Orientation.Horizontal };
        var directService = new Label { Content = "参数设置:" };
        btnPanel.Children.Add(directService);

        CheckBox checkbox = new CheckBox { Content = "解析返回数据", Margin = new Thickness(10, 0, 0, 0), Padding = new Thickness(0), IsChecked = true };
        checkbox.Unchecked += (sender, e) =>
        {
            IsResponse = false;
        };
        checkbox.Checked += (sender, e) =>
        {
            IsResponse = true;
        };
        btnPanel.Children.Add(checkbox);
        Button _xingushengou = new Button { Content = "新股申购1", Margin = new Thickness(10, 0, 0, 0) };
        _xingushengou.Click += (sender, e) =>
        {
            // Sends a fixed set of arguments to the trade command; nothing typed on the page is
            // used.
            trade_commands.instance.RentetiaGuShengGou("button_clicked=41", "zyy_btnclicked", "");
        };
        Button T1exchange = new Button { Content = "弹窗测试", Margin = new Thickness(10, 0, 0, 0) };
        T1exchange.Click += (sender, e) =>
        {

            NotifyData SharesData = new NotifyData(NotificationType.TradeChance, "申购提醒", "今日新股：【彩讯股份300634】年后三剑齐发，快来一键搞定！", "", "", "1002", "", "", "");
            NotifyData PushData = new NotifyData(NotificationType.RealtimeAnalysis, "独家资金：今日主力买进前10股", "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低", "http://news.example/field/20180315/603428775.shtml#code=1A0001", "", "none", "", "", "");
            NotifyData StockData = new NotifyData(NotificationType.SelfStockInfo, "【午间自选股公告】", "您的自选股龙津药业(002750)有新公告发布，快来看！", "http://news.example/field/20180315/603428775.shtml#code=1A0001", "", "none", "", "", "");
            NotifyData WeldalioPushData = new NotifyData(NotificationType.WeldalioPush, "独家资金：今日主力买进前10股", "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低", "http://news.example/field/20180315/603428775.shtml#code=1A0001", "", "none", "", "", "");
            NotifyData MustReadData = new NotifyData(NotificationType.MustRead, "独家资金：今日主力买进前10股", "证监会昨日晚间表示次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低开9%、南都物业、华菱精工低开8%,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低,次新股积聚市场风险和泡沫。次新股今日早盘开盘大幅杀跌，泰永长征、中科信低", "http://news.example/field/20180315/603428775.shtml#code=1A0001", "", "none", "", "", "");

            // Each sample goes into its own NotificationPopu, so one click opens five popups, each
            // with a different NotificationType.
            NotificationPopu pop = new NotificationPopu();
            pop.StartPopu(SharesData, false);
            NotificationPopu pop2 = new NotificationPopu();
            pop2.StartPopu(PushData, false);
            NotificationPopu pop3 = new NotificationPopu();
            pop3.StartPopu(StockData, false);
            NotificationPopu pop4 = new NotificationPopu();
            pop4.StartPopu(WeldalioPushData, false);
            NotificationPopu pop5 = new NotificationPopu();
            pop5.StartPopu(MustReadData, false);
        };
        btnPanel.Children.Add(_xingushengou);
        btnPanel.Children.Add(T1exchange);

        var label = new Label { Margin = new Thickness(10, 0, 0, 0) };
        label.SetForegroundKey("Brush.Macro");
        // Shows the signed-in user id as it was at construction; the label is not refreshed.
        label.Content = $"UserId={DataService.Current.auth_info.UserID}";
        btnPanel.Children.Add(label);

        DockPanel.SetDock(btnPanel, Dock.Top);
        SendData.Children.Add(btnPanel);

        Input_box = new TextBox { MinWidth = 500, MinHeight = 300, Text = senddata };

        DockPanel.SetDock(Input_box, Dock.Top);
        var sendPanel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Left, Orientation = Orientation.Horizontal };
        Button _sendButton = new Button { Content = "发送", Margin = new Thickness(5, 0, 0, 0), Width = 80, VerticalAlignment = VerticalAlignment.Center, };

        var msgright = new Label
        {
            Content = "发送次数:",
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(10, 0, 0, 0)
        };
        var count_box = new TextBox { Width = 100, Text = "1", VerticalAlignment = VerticalAlignment.Center };
        sendPanel.Children.Add(msgright);

        sendPanel.Children.Add(count_box);
        sendPanel.Children.Add(_sendButton);
        _sendButton.Click += (s, e) =>
        {
            // A count that is not a number leaves sendcount at 1. A zero or negative count skips
            // the loop, but the text is still parsed and can still throw.
            var sendcount = 1;
            var textcount = 1;
            if (int.TryParse(count_box.Text, out textcount))
            {
                sendcount = textcount;
            }

            // Moves keyboard focus from the text boxes onto this page, which is Focusable.
            Focus();

            try
            {
                var id = "1";
                // Parsing runs once per click, and every request in the loop reuses the same id
                // and dictionary.
                var items = GetMessagePack(Input_box.Text, ref id);
                var quoteserver = DataService.Current.FindService<QuoteService>();
                for (int i = 0; i < sendcount; i++)
                {
                    quoteserver.Request_capability_test(Input_box.Text, id, items, IsResponse);
                }
            }
            catch (Exception ex)
            {
                // Parse errors and request errors both end here, stop the remaining sends, and are
                // shown in full.
                MessageBox.Show(ex.ToString());
            }
        };

        var sendgroup = new GroupBox
        {
            Header = "普通发送",
            Height = 50,
            VerticalAlignment = VerticalAlignment.Top,
        };
        sendgroup.SetForegroundKey("Brush.Text");
        sendgroup.SetBorderBrushKey("Brush.Border");

        var tongbupanel = new DockPanel { Height = 300 };

        sendgroup.Content = sendPanel;
        DockPanel.SetDock(sendgroup, Dock.Left);
        tongbupanel.Children.Add(sendgroup);

        var imeright = new Label { Content = "间隔(ms):", VerticalAlignment = VerticalAlignment.Center };
        textime_box = new TextBox { Text = "1000", Width = 100, VerticalAlignment = VerticalAlignment.Center };
        var countright = new Label
        {
            Content = "次数:",
            Margin = new Thickness(5, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        textime_countbox = new TextBox { Text = "10", Width = 100, Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        Button _starBtn = new Button { Content = "开始发送", Width = 80, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
        Button _stopBtn = new Button { Content = "停止发送", Width = 80, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed, Margin = new Thickness(5, 0, 0, 0) };
        _starBtn.Click += (s, e) =>
        {
            Focus();
            // A running timer is stopped before its interval changes, so Start always begins a
            // fresh cycle.
            if (timer.IsEnabled)
            {
                timer.Stop();
            }
            var max = 1000;
            var sendcount = 1;
            // Interval in milliseconds; text that is not a number, or a negative number, gives 1000.
            if (int.TryParse(textime_box.Text, out sendcount) && sendcount >= 0)
            {
                max = sendcount;
            }
            // Text "250" gives a tick every 250 ms; "0" passes the check and gives a zero
            // interval.
            timer.Interval = TimeSpan.FromMilliseconds(max);
            timer.Start();
            // Only one of the two buttons is visible at a time; this handler and the stop handler
            // swap them.
            _starBtn.Visibility = Visibility.Collapsed;
            _stopBtn.Visibility = Visibility.Visible;
        };
        _stopBtn.Click += (s, e) =>
        {
            Focus();
            timer.Stop();
            _starBtn.Visibility = Visibility.Visible;
            _stopBtn.Visibility = Visibility.Collapsed;
        };
        var realtimepanel = new StackPanel { Orientation = Orientation.Horizontal };
        realtimepanel.Children.Add(imeright);
        realtimepanel.Children.Add(textime_box);
        realtimepanel.Children.Add(countright);
        realtimepanel.Children.Add(textime_countbox);
        realtimepanel.Children.Add(_starBtn);
        realtimepanel.Children.Add(_stopBtn);

        var realtimegro = new GroupBox
        {
            Header = "定时发送",
            Height = 50,
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Right
        };

        realtimegro.SetForegroundKey("Brush.Text");
        realtimegro.SetBorderBrushKey("Brush.Border");

        realtimegro.Content = realtimepanel;
        DockPanel.SetDock(realtimegro, Dock.Right);
        tongbupanel.Children.Add(realtimegro);

        // The order of Children.Add matters here. The button row docks top and the group row docks
        // bottom. Input_box is added last, so with LastChildFill on it fills the space left over
        // and its Top dock has no effect.
        DockPanel.SetDock(tongbupanel, Dock.Bottom);
        SendData.Children.Add(tongbupanel);
        SendData.Children.Add(Input_box);
        InitTimer();
        Content = SendData;
    }

    /// <summary>
    /// Splits on '&amp;' and then on '=', keeping the first two parts of each pair. For example,
    /// "id=1&amp;market=USZA" gives {id:1, market:USZA} and sets id to "1", and the id pair stays
    /// in the dictionary. A pair without '=' throws IndexOutOfRangeException, a repeated key makes
    /// Dictionary.Add throw ArgumentException, and "a=b=c" keeps only "b"; callers catch these.
    /// Without an id pair, id keeps the caller's value.
    /// </summary>
    private Dictionary<string, string> GetMessagePack(string requsetstr, ref string id)
    {
        var Rows = requsetstr.Split('&');
        var items = new Dictionary<string, string>();
        foreach (var item in Rows)
        {
            var temps = item.Split('=');
            if (temps[0] == "id")
            {
                id = temps[1];
            }
            items.Add(temps[0], temps[1]);
        }
        return items;
    }

    /// <summary>
    /// Builds a four-row table with Key, Value and a reference column. GetSendString reads the
    /// Value column by row index, so the row order id, codelist, datatype, market must stay as it
    /// is.
    /// </summary>
    void InitDataGrid()
    {
        _test_request_list_view = new DataGrid
        {
            Margin = new Thickness(0, 0, 0, 0),
            IsReadOnly = false,
            MinColumnWidth = 120,
            HeadersVisibility = DataGridHeadersVisibility.None,
            CanUserAddRows = false,
            CanUserSortColumns = false,
            CanUserDeleteRows = false,
            SelectionMode = DataGridSelectionMode.Single,
        };

        _test_request_list_view.PreviewMouseDown += (sender, e) =>
        {
        };

        _test_request_list_view.Loaded += (sender, e) =>
        {
        };

        DataTable dt = new DataTable();
        dt.Columns.Add("Key");
        dt.Columns.Add("Value");
        dt.Columns.Add("参考值");

        // 数据集添加行
        DataRow dr = dt.Rows.Add();
        dr["Key"] = IdStr;
        dr["Value"] = "";

        DataRow dr1 = dt.Rows.Add();
        dr1["Key"] = CodeListStr;
        dr1["Value"] = "";

        DataRow dr2 = dt.Rows.Add();
        dr2["Key"] = DataTypeStr;
        dr2["Value"] = "";

        DataRow dr3 = dt.Rows.Add();
        dr3["Key"] = MarketStr;
        dr3["Value"] = "";

        _test_request_list_view.HeadersVisibility = DataGridHeadersVisibility.All;
        dt.Rows[0]["参考值"] = "5（日K线数据）;7（板块排名）;1601（问才选股接口）......";
        dt.Rows[1]["参考值"] = "300030,600000,000960......";
        dt.Rows[2]["参考值"] = "1(时间),5（代码）,6（左收）,7（开盘）......";
        // Lists sample Markets values as hints, joined by ';'.
        dt.Rows[3]["参考值"] = Markets.ShanghaiStockA.ToString() + ";" + Markets.ShanghaiStockB.ToString() + ";" +
            Markets.ShenzhenStockA.ToString() + ";" + Markets.ShenzhenStockB.ToString() + ";" + Markets.HongkongStock.ToString() + "......";

        this._test_request_list_view.ItemsSource = dt.DefaultView;




        // Widens only the Value column, the one the user fills in.
        this._test_request_list_view.AutoGeneratingColumn += (sender, e) =>
        {
            var nodeName = e.PropertyName;
            if (nodeName == "Value")
            {
                e.Column.Width = 300;
            }
        };

    }

    /// <summary>
    /// 得到datagrid的请求数据
    /// </summary>
    private string GetSendString(DataGrid grid)
    {
        var data = new StringBuilder();
        // Reads column 1 (Value) of rows 0 to 3 through their displayed TextBlocks, so the rows
        // must be generated and not in edit mode. Otherwise GetCellContent or the cast gives null
        // and reading .Text throws.
        var id = (grid.Columns[1].GetCellContent(grid.Items[0]) as TextBlock).Text;
        var codelist = (grid.Columns[1].GetCellContent(grid.Items[1]) as TextBlock).Text;
        var datatype = (grid.Columns[1].GetCellContent(grid.Items[2]) as TextBlock).Text;
        var market = (grid.Columns[1].GetCellContent(grid.Items[3]) as TextBlock).Text;
        var codes = codelist.Split(',');
        data.Append("id=").Append(id).Append('&');
        data.Append("zipversion=3&");
        // Two or more comma-separated codes use the key code, and a single code uses codelist. For
        // example, "300030,600000" gives code=300030,600000& and "300030" gives codelist=300030&.
        if (codes.Length >= 2)
        {
            data.Append("code=").Append(codelist).Append('&');
        }
        else
        {
            data.Append("codelist=").Append(codelist).Append('&');
        }
        data.Append("datatype=").Append(datatype).Append('&');
        // The market is upper-cased and comes last with no trailing '&'; zipversion=3 is always
        // included before the codes.
        data.Append("market=").Append(market.ToUpper());

        return data.ToString();
    }

    private void InitTimer()
    {
        // The default interval matches the Start handler's fallback of 1000 ms.
        timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
        timer.Tick += new EventHandler(timer_Tick);

    }

    void timer_Tick(object sender, EventArgs e)
    {

        // The count is read again from textime_countbox on every tick, so edits take effect while
        // the timer runs. Text that is not a number gives 1, and zero or a negative count sends
        // nothing on that tick.
        var sendcount = 1;
        var textcount = 1;
        if (int.TryParse(textime_countbox.Text, out textcount))
        {
            sendcount = textcount;
        }

        Focus();

        try
        {
            var id = "1";
            // Input_box is parsed again on each tick, so edits to the request apply from the next
            // tick.
            var items = GetMessagePack(Input_box.Text, ref id);
            var quoteserver = DataService.Current.FindService<QuoteService>();
            for (int i = 0; i < sendcount; i++)
            {
                quoteserver.Request_capability_test(Input_box.Text, id, items, IsResponse);
            }
        }
        catch (Exception ex)
        {
            // The timer is stopped before the message box opens, so no further ticks send while
            // the error is on screen.
            timer.Stop();
            MessageBox.Show(ex.ToString());
        }
    }




}
