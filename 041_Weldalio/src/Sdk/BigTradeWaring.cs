/*
 * Shows a small window listing large trades in the USHA and USZA markets, fed by a full reload and
 * by live pushes. DoSubScibe subscribes to both markets, and each push handler filters trades by
 * class and amount into table_class rows. It passes them to SetDataAsync, which fetches name and
 * rise and hands off to BeginInvokeShowDataAsync. The first time, that method builds the window on
 * the UI thread and reloads the whole list through RefreshDataAsync, Refresh_DataAsync and
 * market_cash_replyAsync. Otherwise it inserts the rows at the top of list_data, the grid's
 * source. While is_init_data is set during a reload, pushed batches are dropped; closing the
 * window cancels both subscriptions.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Service;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Timer = System.Timers.Timer;
using TabHeaderClass = Weldalio.Widgets.TabHeaderClass;
using mini_color_convert = Weldalio.Widgets.mini_color_convert;
using color_type = Weldalio.Widgets.color_type;
using PageNames = Weldalio.Context.Misc.PageNames;
using Markets = Weldalio.DataModel.Business.Markets;
using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;

namespace Weldalio.Sdk
{
    /// <summary>
    /// User control whose main_panel becomes the content of a separate window. It also receives the
    /// language-changed weak event through ForwardWeakEvent.
    /// </summary>
    public class BigTradeWaring : WeakEventUserControl, IWeekEventListenerNode
    {
        #region Field

        /// <summary>
        /// True only while RefreshDataAsync runs. The push handlers return early while it is set,
        /// and BeginInvokeShowDataAsync skips window creation so reloaded rows go straight into the
        /// list.
        /// </summary>
        bool is_init_data = false;

        /// <summary>
        /// The open window, or null. The Closed and Unloaded handlers set it back to null, so the
        /// next batch that arrives builds a new window.
        /// </summary>
        WeldalioWindow showwindow;

        DataGrid data_grid = new DataGrid() { BorderThickness = new Thickness(1) };

        /// <summary>
        /// Subscription for USHA big-trade pushes. It is null when not subscribed, and
        /// CancelSubScibe stops it and detaches DoSubScribeReplySH.
        /// </summary>
        DataPushJob sh_push_jobs;

        DataPushJob sz_push_jobs;

        /// <summary>
        /// Minimum transaction amount a pushed trade must reach to be listed. It is also sent as
        /// the threshold when subscribing. For example, 10470000 passes and 9999999 is dropped.
        /// </summary>
        int money_limit = 10000000;

        StackPanel main_panel = new StackPanel();

        /// <summary>
        /// Header row of four text blocks above the grid. The grid's own headers are hidden, so
        /// these are the only visible column titles.
        /// </summary>
        DockPanel panel_title = new DockPanel()
        {
            LastChildFill = false
        };

        TextBlock tb_time = new TextBlock()
        {
            Text = Theme.GetCurrentLanguageText("时间"),
            Width = 60,
            Margin = new Thickness(12, 0, 0, 0)
        };

        TextBlock tb_name = new TextBlock()
        {
            Text = Theme.GetCurrentLanguageText("名称"),
            Width = 64

        };

        TextBlock tb_je = new TextBlock()
        {
            Text = Theme.GetCurrentLanguageText("资金净额"),
            Width = 90,
            Margin = new Thickness(16, 0, 0, 0),
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right
        };

        TextBlock tb_zf = new TextBlock()
        {
            Text = Theme.GetCurrentLanguageText("涨幅"),
            Width = 64,
            Margin = new Thickness(2, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Right
        };

        /// <summary>
        /// Timer field; nothing in this class creates or starts it.
        /// </summary>
        Timer request_data_timer;

        /// <summary>
        /// One accepted trade, holding the security, traded amount, trade time and its "HH:mm:ss"
        /// text. It is built by the push handlers and market_cash_replyAsync, sorted by
        /// data_compare, and turned into a grid row by AddData.
        /// </summary>
        public class table_class
        {
            public Security sec;

            public double total = 0;

            public string time;

            public DateTime datetime;

            public table_class(DateTime datetime, string time, Security sec, double to)
            {
                this.datetime = datetime;
                this.time = time;
                this.sec = sec;
                this.total = to;
            }
        }

        /// <summary>
        /// Name and rise percentage fetched for one security in SetDataAsync. AddData uses it to
        /// fill the name and rise cells.
        /// </summary>
        public class Security_class
        {

            public string name;

            public double rise;

            public Security_class(string na, double ri)
            {
                this.name = na;
                this.rise = ri;
            }
        }

        ObservableCollection<TabHeaderClass> list_data = new ObservableCollection<TabHeaderClass>();

        #endregion

        /// <summary>
        /// Builds the layout: the title row above a 205-high scroll viewer that wraps the grid.
        /// InitGrid runs first so the grid is bound to list_data before it is placed.
        /// </summary>
        public BigTradeWaring()
        {
            InitGrid();
            ScrollViewerNonSpace SV = new ScrollViewerNonSpace();
            SV.Content = data_grid;
            SV.Height = 205;

            this.main_panel.Children.Add(this.panel_title);
            this.main_panel.Children.Add(SV);

            this.panel_title.Children.Add(this.tb_time);
            this.panel_title.Children.Add(this.tb_name);
            this.panel_title.Children.Add(this.tb_je);
            this.panel_title.Children.Add(this.tb_zf);
            // Re-raises a copy of each wheel event as a bubbling MouseWheel event from the scroll
            // viewer itself, with the scroll viewer as source. The preview event is not marked
            // handled, so normal scrolling still happens.
            SV.PreviewMouseWheel += (s, e) =>
            {
                MouseWheelEventArgs a = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                a.RoutedEvent = MouseWheelEvent;
                a.Source = s;
                SV.RaiseEvent(a);
            };
        }

        /// <summary>
        /// Relabels the title row in the new language. It then reloads the list, because AddData
        /// stores names and the amount unit as text already translated.
        /// </summary>
        void handle_language_changed()
        {
            tb_time.Text = Theme.GetCurrentLanguageText("时间");
            tb_name.Text = Theme.GetCurrentLanguageText("名称");
            tb_je.Text = Theme.GetCurrentLanguageText("资金净额");
            tb_zf.Text = Theme.GetCurrentLanguageText("涨幅");
            // Not awaited, so the reload runs on after this method returns. Its exceptions are not
            // observed here.
            RefreshDataAsync();
        }

        /// <summary>
        /// Reacts only to ThemeLanguageEventManager, but returns true for every manager type.
        /// </summary>
        bool IWeekEventListenerNode.ForwardWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ThemeLanguageEventManager))
            {
                this.handle_language_changed();
            }
            return true;
        }

        /// <summary>
        /// Sets is_init_data for the length of the refresh, so pushed batches arriving meanwhile
        /// are dropped by DoSubScribeReplySH and DoSubScribeReplySZ instead of mixing with the
        /// reloaded list.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            is_init_data = true;
            try
            {
                await this.Refresh_DataAsync();
            }
            finally
            {
                is_init_data = false;
            }
        }

        /// <summary>
        /// Turns trade rows into grid rows. It collects the distinct securities, asks the data
        /// center for full code, name and rise percentage, and keys the results by security. Any
        /// exception in these steps is swallowed, so that batch simply shows nothing.
        /// </summary>
        private async Task SetDataAsync(List<table_class> list_tabclass)
        {
            WriteLog("SetDataAsync begin  list_tabclass count:" + list_tabclass.Count);
            try
            {
                // The set removes duplicates, so a security with several trades in one batch is
                // requested only once.
                HashSet<Security> hash_sec = new HashSet<Security>();

                foreach (var item in list_tabclass)
                {
                    hash_sec.Add(item.sec);
                }
                var all_fields = new HashSet<QuoteField>();
                all_fields.Add(QuoteFields.full_code);
                all_fields.Add(QuoteFields.security_name);
                all_fields.Add(QuoteFields.rise_percentage);

                WriteLog("SetDataAsync begin  RequestRealtimeV2");
                RealtimeReplyData reply = new RealtimeReplyData(
                                 await NewProtocol.DataCenter.RequestRealtimeV2(
                                 hash_sec,
                                 all_fields),
                                 all_fields);
                    
                    WriteLog("SetDataAsync end  RequestRealtimeV2");
                Dictionary<Security, Security_class> dic_sec = new Dictionary<Security, Security_class>();
                // Only securities that came back in the reply get an entry. AddData later skips
                // rows whose security is missing here.
                foreach (var item in reply.data)
                {
                    Security sec = item.Key;
                    string name = reply.data[sec][QuoteFields.security_name].ValueAsString();
                    double rise = reply.data[sec][QuoteFields.rise_percentage].ValueAsDouble();
                    dic_sec[sec] = new Security_class(name, rise);
                }
                WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync");
                // Started without awaiting, since the method is async void. SetDataAsync can
                // therefore return before the rows reach the grid.
                BeginInvokeShowDataAsync(list_tabclass, dic_sec);
                WriteLog("SetDataAsync end  BeginInvokeShowDataAsync");
            }
            catch (Exception error)
            {

            }
            WriteLog("SetDataAsync end");
        }

        /// <summary>
        /// Decides whether a batch needs a window first. If no window exists and no reload is
        /// running, it creates one on the UI thread and then reloads the full list instead of
        /// adding this batch. In every other case it adds the batch directly through AddData on the
        /// UI thread.
        /// </summary>
        private async void BeginInvokeShowDataAsync(List<table_class> list_tabclass, Dictionary<Security, Security_class> dic_sec)
        {
            WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 1");
            // During a reload this is false, so the reloaded rows skip window creation and go
            // straight to AddData.
            if (!this.is_init_data)
            {
                WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 2");
                if (showwindow == null)
                {
                    WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 3");
                    bool created = false;
                    // Invoke with Send priority runs the block synchronously on the UI thread. So
                    // created and showwindow are set before the code after it runs.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                    {
                        WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 4");
                        // Checked again on the UI thread, because batches from both push jobs can
                        // pass the first check before a window exists.
                        if (showwindow == null)
                        {
                            WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 5");
                            WeldalioWindow module_window = new WeldalioWindow(false, false);
                            module_window.Content = main_panel;
                            module_window.Width = 350;
                            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            module_window.Focus();
                            module_window.Height = 236;
                            module_window.Owner = Application.Current.MainWindow;
                            module_window.HideMaxBtn();
                            module_window.Loaded += (sender, e) =>
                            {
                                module_window.SetResourceReference(Window.TitleProperty, "Charting.FullMarketPush");
                                module_window.SetTitleContentByKey("Charting.FullMarketPush");
                                module_window.CaptionBar.Title.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                            };
                            // Detaching main_panel lets the next window take it as content. A WPF
                            // element can have only one logical parent.
                            module_window.Unloaded += (s, e) =>
                            {
                                module_window.Content = null;
                                showwindow = null;
                            };
                            // Closing ends the whole feature: both subscriptions stop, a tip is
                            // shown, the shared instance's open flag is cleared, and the rows are
                            // removed. The next DoSubScibe must start things again.
                            module_window.Closed += (s, e) =>
                            {
                                WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 10");
                                this.CancelSubScibe();
                                TippBox.Show("Common.TipBox.TipOpenEntry", Application.Current.MainWindow,
                                   System.Windows.Controls.Primitives.PlacementMode.Center, 3);
                                BigTradeWaring_instance.get_instance().IsOpenBigTradePush = false;
                                module_window = null;
                                showwindow = null;
                                list_data.Clear();
                            };
                            WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 6");
                            showwindow = module_window;
                            created = true;
                            module_window.Show();
                            WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 7");
                        }
                    }));
                    WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 8");
                    // Only the call that built the window reloads, then returns. Its own batch is
                    // not added, because the reload brings in the current list from the server.
                    if (created)
                    {
                        try
                        {
                            await this.RefreshDataAsync();
                        }
                        catch (Exception)
                        {
                        }
                        WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 9");
                        return;
                    }
                }
            }
            // Reached when a window already exists, during a reload, or when another call built
            // the window first. It runs synchronously on the UI thread, because list_data feeds
            // the grid.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 11");
                this.AddData(list_tabclass, dic_sec);
                WriteLog("SetDataAsync begin  BeginInvokeShowDataAsync 12");
            }));
        }

        /// <summary>
        /// Each matched row is inserted at index 0, so the newest rows end up on top. A reload
        /// sorted oldest first therefore shows latest first: 09:30 goes in, then 09:31 goes in
        /// above it.
        /// </summary>
        private void AddData(List<table_class> list_tabclass, Dictionary<Security, Security_class> dic_sec)
        {
            WriteLog("SetDataAsync begin  AddData  list_tabclass count:" + list_tabclass.Count + "  dic_sec count: " + dic_sec.Count);
            foreach (var item in list_tabclass)
            {
                Security_class sec_;
                if (dic_sec.TryGetValue(item.sec, out sec_))
                {
                    var rise = sec_.rise;
                    // Two decimals plus a percent sign, with "+" only for positive values. For
                    // example, 1.234 becomes "+1.23%", -0.5 becomes "-0.50%", and 0 becomes
                    // "0.00%".
                    string str_fcxw = rise.ToString("F2") + "%";

                    if (rise > 0)
                    {
                        str_fcxw = "+" + str_fcxw;
                    }
                    // The amount is divided by 10000 and shown with two decimals before the unit
                    // text. For example, 12345678 becomes "1234.57" followed by the translated
                    // unit.
                    list_data.Insert(0, new TabHeaderClass(item.time, Theme.GetCurrentLanguageText(sec_.name), (item.total / 10000).ToString("F2") + Theme.GetCurrentLanguageText("万元"), str_fcxw, item.sec, item.datetime));
                }
            }


        }

        private void WriteLog(string str_log)
        {
        }

        /// <summary>
        /// Sets up a read-only, single-select grid without headers or grid lines, bound to
        /// list_data. Column sorting is cancelled. Columns are built by hand in
        /// AutoGeneratingColumn, one per property of the row type.
        /// </summary>
        private void InitGrid()
        {
            data_grid.HeadersVisibility = DataGridHeadersVisibility.None;
            data_grid.RowHeight = 24;
            data_grid.IsReadOnly = true;
            data_grid.ItemsSource = list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            data_grid.BorderThickness = new Thickness(0, 1, 1, 1);
            data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            data_grid.CanUserReorderColumns = false;
            data_grid.CanUserResizeColumns = false;
            data_grid.PreviewMouseDoubleClick += Data_grid_PreviewMouseDoubleClick;
            data_grid.Sorting += (sender, e) =>
            {
                e.Handled = true;
            };
            data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                var propertyName = e.PropertyName;
                // When the property carries a DisplayAttribute, its Name becomes the header text.
                // Otherwise the property name is used.
                var property = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties()
                    .FirstOrDefault(x => x.Name == e.PropertyName);
                if (property != null)
                {
                    var att = property.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
                    if (att != null)
                        propertyName = att.Name;
                }

                var header = new System.Windows.Controls.Primitives.DataGridColumnHeader()
                {
                    Content = propertyName
                };
                header.SetValue(HorizontalContentAlignmentProperty, HorizontalAlignment.Right);

                header.SetValue(TextBlock.FontSizeProperty, Theme.GetFontSize(FontKeys.Smaller));
                header.BorderThickness = new Thickness(0);
                DataGridTextColumn column = new DataGridTextColumn() { Header = header };
                Style style = Theme.MakeCellStyleCopy();
                Style TextStyle = new Style(typeof(TextBlock));
                TextStyle.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Center));
                TextStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, Theme.GetFontSize(FontKeys.Smaller)));
                TextStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Right));
                TextStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0, 0, 4, 0)));
                var bind = new System.Windows.Data.Binding(e.PropertyName);
                column.Binding = bind;
                column.Width = 80;

                // The same property is bound a second time for the foreground colour.
                // mini_color_convert picks the colour according to the type_id chosen below.
                var colorBinding = new System.Windows.Data.Binding(e.PropertyName);
                var convert = new mini_color_convert();
                if (e.PropertyName == "time")
                {
                    convert.type_id = color_type.text;
                    column.Width = 60;
                    header.Padding = new Thickness(12, 0, 0, 0);
                    header.SetValue(HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                }
                else if (e.PropertyName == "code" || e.PropertyName.Contains("int"))
                {
                    convert.type_id = color_type.text;
                    column.Visibility = System.Windows.Visibility.Collapsed;
                    column.Width = 0;
                }
                else if (e.PropertyName == "name")
                {
                    convert.type_id = color_type.text;
                    header.SetValue(HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                    TextStyle.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Left));
                    TextStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(12, 0, 0, 0)));
                    column.Width = 64;
                    header.Padding = new Thickness(12, 0, 0, 0);
                }
                else if (e.PropertyName == "XiaDan")
                {
                    convert.type_id = color_type.QuickBuy;
                    column.Width = 58;
                }
                else
                {
                    // Every column not matched above, "total" and "rise_percent" included, is
                    // coloured by rise or fall. Only the width differs for these two.
                    if (e.PropertyName == "total")
                    {
                        column.Width = 90;
                    }
                    convert.type_id = color_type.rise_fall;
                    if (e.PropertyName == "rise_percent")
                    {
                        column.Width = 64;
                    }
                }
                column.ElementStyle = TextStyle;
                colorBinding.Converter = convert;
                style.Setters.Add(new Setter(TextBlock.ForegroundProperty, colorBinding));
                column.CellStyle = style;
                e.Column = column;
            };
        }

        /// <summary>
        /// 执行快速下单
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="security"></param>
        public void QuickXiaDan(string cmd, Security security)
        {
            trade_commands.instance.DoPKXiadan(cmd, security, QuoteFields.bid_price_1.FieldID);
        }

        /// <summary>
        /// 双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Data_grid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var temp = this.data_grid.SelectedItem;
            if (temp is TabHeaderClass)
            {
                Security sec = (temp as TabHeaderClass).sec;
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs()
                {
                    new_security = sec
                };
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionAnywhere(25141, PageNames.QuotationPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, "个股.click_全市场大单推送_异动");
            }
            // Matches by the shown text, so it depends on the cell text and the resource string
            // being the same.
            if (e.OriginalSource is TextBlock && (e.OriginalSource as TextBlock).Text == Helpers.TryFindAppStringResource("BigTrade.QuickBuy"))
            {
                if (temp != null)
                {
                    if (temp is TabHeaderClass)
                    {
                        Security sec = (temp as TabHeaderClass).sec;
                        QuickXiaDan("XD_MAIRU", sec);
                        WeldalioBratenor.Current.SendActionAnywhere(25142, PageNames.QuotationPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, "个股.click_全市场大单推送_闪电下单");
                    }
                }
            }
        }

        /// <summary>
        /// 订阅
        /// </summary>
        public void DoSubScibe(bool is_first_sub, bool open_window, bool is_market_change = false)
        {
            this.CancelSubScibe();
            if (open_window)
            {
                SetDataAsync(new List<table_class>());
            }
            sh_push_jobs = NewProtocol.DataCenter.SubscribeBigTradeV3(Markets.USHA, new List<Code>(), "add", money_limit);
            sh_push_jobs.Pushed += DoSubScribeReplySH;
            sz_push_jobs = NewProtocol.DataCenter.SubscribeBigTradeV3(Markets.USZA, new List<Code>(), "add", money_limit);
            sz_push_jobs.Pushed += DoSubScribeReplySZ;
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        public void CancelSubScibe()
        {
            if (this.sh_push_jobs != null)
            {
                this.sh_push_jobs.Stop();
                this.sh_push_jobs.Pushed -= this.DoSubScribeReplySH;
                sh_push_jobs = null;
            }

            if (this.sz_push_jobs != null)
            {
                this.sz_push_jobs.Stop();
                this.sz_push_jobs.Pushed -= this.DoSubScribeReplySZ;
                sz_push_jobs = null;
            }
        }

        /// <summary>
        /// Batches received while a refresh is running are ignored here, as in
        /// DoSubScribeReplySZ.
        /// </summary>
        public void DoSubScribeReplySH(DataPushJob push_job, DataResponse rsp_v2)
        {
            if (is_init_data)
                return;

            SuperCashReplyData reply = new SuperCashReplyData(rsp_v2 as DataResponseV3, 1000);

            if (reply == null || reply.Dic_Code_To_List_Data == null)
                return;

            List<table_class> list_data = new List<table_class>();
            string str_FullCode = "";
            foreach (var item in reply.Dic_Code_To_List_Data)
            {
                if (item.Value.Count > 0)
                {
                    // The try wraps the whole inner loop, so a bad value drops the rest of that
                    // code's trades but not other codes.
                    try
                    {
                        string str_code = item.Key;
                        foreach (var tradeFields in item.Value)
                        {
                            string str_Date_Time = tradeFields[QuoteFields.date_time.FieldID];
                            string str_volclass = tradeFields[QuoteFields.volclass.FieldID];
                            string str_transaction_volume = tradeFields[QuoteFields.transaction_volume.FieldID];
                            string str_transaction_amount = tradeFields[QuoteFields.transaction_amount.FieldID];
                            // converter.to_datetime is given the pushed integer time and a fixed
                            // offset of -28800. The same call appears in the SZ handler and the
                            // reload.
                            var date_t = converter.to_datetime(Convert.ToInt64(str_Date_Time), -28800, false);
                            double amount = Convert.ToDouble(str_transaction_amount);

                            if (Convert.ToInt32(str_volclass) == 1 && amount >= money_limit)
                            {
                                list_data.Add(new table_class(date_t, date_t.ToString("HH:mm:ss"), new Security("USHA", str_code), amount));

                                str_FullCode += (date_t.ToString("HH:mm:ss") + "\t" + str_code + "\t" + amount.ToString() + "\r\n");
                            }
                        }
                    }
                    catch (Exception eee)
                    {
                    }

                }
            }

            SetDataAsync(list_data);
        }

        /// <summary>
        /// Same as DoSubScribeReplySH, but builds USZA securities.
        /// </summary>
        public void DoSubScribeReplySZ(DataPushJob push_job, DataResponse rsp_v2)
        {
            if (is_init_data)
                return;

            SuperCashReplyData reply = new SuperCashReplyData(rsp_v2 as DataResponseV3, 1000);

            if (reply == null || reply.Dic_Code_To_List_Data == null)
                return;

            string str_sec = "";
            List<table_class> list_data = new List<table_class>();
            foreach (var item in reply.Dic_Code_To_List_Data)
            {
                if (item.Value.Count > 0)
                {
                    try
                    {
                        string str_code = item.Key;
                        foreach (var tradeFields in item.Value)
                        {
                            string str_Date_Time = tradeFields[QuoteFields.date_time.FieldID];
                            string str_volclass = tradeFields[QuoteFields.volclass.FieldID];
                            string str_transaction_volume = tradeFields[QuoteFields.transaction_volume.FieldID];
                            string str_transaction_amount = tradeFields[QuoteFields.transaction_amount.FieldID];
                            var date_t = converter.to_datetime(Convert.ToInt64(str_Date_Time), -28800, false);
                            double amount = Convert.ToDouble(str_transaction_amount);

                            if (Convert.ToInt32(str_volclass) == 1 && amount >= money_limit)
                            {
                                list_data.Add(new table_class(date_t, date_t.ToString("HH:mm:ss"), new Security("USZA", str_code), amount));
                                str_sec += (date_t.ToString("HH:mm:ss") + "\t" + str_code + "\t" + amount.ToString() + "\r\n");
                            }
                        }
                    }
                    catch (Exception eee)
                    {

                    }

                }
            }
            SetDataAsync(list_data);
        }

        /// <summary>
        /// For super users only, feeds two fixed 600000 trades through SetDataAsync with the
        /// current time. They take the same path as a pushed batch.
        /// </summary>
        private void DebugPushTest(object obj, ElapsedEventArgs arg)
        {
            if (RuntimeMonitor.Current.IsSuperUsers())
            {
                List<table_class> list_data = new List<table_class>();
                {
                    list_data.Add(new table_class(DateTime.Now, DateTime.Now.ToString("HH:mm:ss"),
                        new Security("USHA", "600000"), 10470000));
                    list_data.Add(new table_class(DateTime.Now, DateTime.Now.ToString("HH:mm:ss"),
                       new Security("USHA", "600000"), 110170000));
                    SetDataAsync(list_data);
                }
            }
        }

        /// <summary>
        /// Clears the grid on the UI thread, then asks each market in turn for its super cash data
        /// with an empty code list and a 10000000 threshold. It merges both replies by code and
        /// passes them to market_cash_replyAsync. Called through RefreshDataAsync, is_init_data
        /// stays set until this finishes.
        /// </summary>
        public async Task Refresh_DataAsync()
        {
            WriteLog("Refresh_DataAsync begin  Refresh_DataAsync");
            Application.Current.Dispatcher.Invoke(new Action(() => list_data.Clear()));
            List<Code> list_code = new List<Code>();

            // 沪市
            WriteLog("Refresh_DataAsync begin  requset sh  1");
            DataResponseV3 responeSH = await NewProtocol.DataCenter.RequestSuperCashV3(Market.Parse("USHA"), list_code, 10000000);
            WriteLog("Refresh_DataAsync begin  requset sh  2");
            SuperCashReplyData shReply = new SuperCashReplyData(responeSH, 1000);
            WriteLog("Refresh_DataAsync begin  parse sh  2");
            // 深市
            WriteLog("Refresh_DataAsync begin  requset sz  1");
            DataResponseV3 responeSZ = await NewProtocol.DataCenter.RequestSuperCashV3(Market.Parse("USZA"), list_code, 10000000);
            WriteLog("Refresh_DataAsync begin  requset sz  2");
            SuperCashReplyData szReply = new SuperCashReplyData(responeSZ, 1000);
            WriteLog("Refresh_DataAsync begin  parse sz  2");

            
            // 合并
            WriteLog("Refresh_DataAsync begin  Refresh_DataAsync Union  begin");
            // Union compares whole key/value pairs, so a code present in both replies with
            // different lists produces two pairs. ToDictionary then throws on the repeated key.
            var data = shReply.Dic_Code_To_List_Data.Union(szReply.Dic_Code_To_List_Data).ToDictionary(kv => kv.Key, kv => kv.Value);
            WriteLog("Refresh_DataAsync begin  Refresh_DataAsync Union  end");

            WriteLog("Refresh_DataAsync begin  market_cash_replyAsync  begin");
            await this.market_cash_replyAsync(data);
            WriteLog("Refresh_DataAsync begin  market_cash_replyAsync  end");
        }

        /// <summary>
        /// Builds sorted rows from the merged reload data. Codes starting with '6' get the USHA
        /// market and every other code gets USZA. Each trade row needs at least four fields,
        /// volclass "1" and an amount of at least 10000000. Rows are sorted oldest first before
        /// SetDataAsync, and errors are swallowed.
        /// </summary>
        private async Task market_cash_replyAsync(Dictionary<string, List<Dictionary<uint, string>>> list_Data)
        {
            try
            {
                WriteLog("market_cash_replyAsync begin   1");
                List<table_class> list_data = new List<table_class>();
                foreach (var item in list_Data)
                {
                    string str_code = item.Key;
                    Security sec = new Security(Market.Parse("USZA"), new Code(str_code));
                    if (str_code[0] == '6')
                    {
                        sec = new Security(Market.Parse("USHA"), new Code(str_code));
                    }
                    var tradeRows = item.Value;

                    List<big_trade_detail_class> list_detail = new List<big_trade_detail_class>();

                    foreach (var tradeFields in tradeRows)
                    {
                        try
                        {
                        // Rows with fewer than four fields are skipped. A missing field in a
                        // longer row throws, and the per-row catch drops only that row.
                        if (tradeFields.Count >= 4)
                        {
                            string str_Date_Time = tradeFields[QuoteFields.date_time.FieldID];
                            string str_volclass = tradeFields[QuoteFields.volclass.FieldID];
                            string str_transaction_volume = tradeFields[QuoteFields.transaction_volume.FieldID];
                            string str_transaction_amount = tradeFields[QuoteFields.transaction_amount.FieldID];
                            DateTime date_t = converter.to_datetime(Convert.ToInt64(str_Date_Time), -28800, false);
                            double amount = Convert.ToDouble(str_transaction_amount);
                            double volume = Convert.ToDouble(str_transaction_volume);

                            double avg;
                            avg = amount / volume;
                            // The threshold is written here as a literal. Changing money_limit
                            // therefore does not change the reload filter.
                            if (str_volclass == "1" && amount >= 10000000)
                            {
                                list_data.Add(new table_class(date_t, date_t.ToString("HH:mm:ss"), sec, amount));
                            }
                        }
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
                WriteLog("market_cash_replyAsync begin  2");
                // Oldest first, because AddData inserts each row at the top. The final grid then
                // shows newest first.
                list_data.Sort(new data_compare());

                WriteLog("market_cash_replyAsync begin   3");
                await this.SetDataAsync(list_data);
                WriteLog("market_cash_replyAsync begin   4");
            }
            catch (Exception error)
            {
            }
            WriteLog("market_cash_replyAsync begin   5");
        }

        /// <summary>
        /// Orders rows by trade time ticks, earlier first. Equal times compare as 0, and List.Sort
        /// does not guarantee their relative order.
        /// </summary>
        public class data_compare : IComparer<table_class>
        {
            public int Compare(table_class x, table_class y)
            {
                var xTicks = x.datetime.Ticks;
                var yTicks = y.datetime.Ticks;
                if (xTicks > yTicks)
                {
                    return 1;
                }
                else if (xTicks < yTicks)
                {
                    return -1;
                }
                return 0;
            }
        }
    }
}
