/*
 * Runs a big-trade analysis for one stock and trading day. It derives price limits from daily
 * bars, fetches that day's trade details, groups trades into blocks and lists those whose money
 * reaches a threshold. The calculate button's Click handler is the single entry point; reset,
 * Enter, picking a search result, setting security and first showing all end by raising it.
 * Control then flows through handle_preclose_data, OnHandleReply, request_next,
 * deal_data_to_every_trade and out_put_data, and for today later pushed batches go through
 * deal_push_data. Inputs stay disabled from the click until a result or a failure re-enables them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel.DataAnnotations;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows.Data;
using System.Globalization;
using Weldalio.Sdk.Controls;
using System.ComponentModel;
using Weldalio.UI.Controls;
using ReplyData = Weldalio.Sdk.ReplyData;
using WarnTag = Weldalio.Sdk.Warn.WarnTag;
using Weldalio.DataModel.Business;

namespace Module.TransactionDetails
{
    public partial class BigTradeAnlysisList : UserControl
    {
        /// <summary>
        /// Static, so every instance of the control locks on the same object whenever it touches
        /// its trade list.
        /// </summary>
        static object lock_obj = new object();
        Label lb;
        Button btn_cal;
        Button btn_clear;
        NumberOnlyTextBox tb1;
        DatePicker picker = new DatePicker();
        /// <summary>
        /// Time window for the grid; out_put_data and deal_push_data keep only blocks whose hour
        /// and minute fall between the two handles.
        /// </summary>
        DoubleSlider slider = new DoubleSlider("09:30", "15:00");
        bool _is_filter_time;
        bool _is_to_end_when_push = true;
        bool _is_watch_scroll_change;
        /// <summary>
        /// Start values only; the calculate handler replaces both with 09:25 and 15:00 of the
        /// picked date before the detail request is sent.
        /// </summary>
        System.DateTime end_time = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 15, 0, 0);
        System.DateTime start_time = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 14, 57, 0);
        List<DockPanel> list_labei = new List<DockPanel>();
        List<Requestor> list_req = new List<Requestor>();
        /// <summary>
        /// A value of -1 means the price is not known yet. The limit checks in out_put_data and
        /// deal_push_data apply only when the limit is above zero.
        /// </summary>
        double _uplimit_price = -1, _lowerlimit_price = -1, _prev_close_price = -1;
        Security last_security;
        System.DateTime last_datetime = System.DateTime.Today;
        double last_limit = 30d;
        int last_sel_index;
        int cur_index;
        List<Security> list_all_code = new List<Security>();
        TextBox tb_security = new TextBox();
        Security _security;
        DataGrid data_grid = new DataGrid { IsReadOnly = true, CanUserSortColumns = true };
        ObservableCollection<BigTradeTableClass> list_data = new ObservableCollection<BigTradeTableClass>();
        ContextMenu DisplayMenu;
        public Weldalio.Sdk.ModuleModel.ViewableModule _ParentModule;
        /// <summary>
        /// Trades of the current calculation, keyed by their date_time value and kept sorted so
        /// that neighbouring keys can be grouped. The reply and push handlers write it and
        /// deal_data_to_every_trade reads it, all under lock_obj.
        /// </summary>
        SortedList<double, data_struct> dic_index_to_price_volume = new SortedList<double, data_struct>();
        /// <summary>
        /// Largest stored time of any grouped trade, or -1 before any. request_next uses it to set
        /// the right end of the slider.
        /// </summary>
        long newest_datetime = -1;
        /// <summary>
        /// Recreated with 21 zeroed entries on every render.
        /// </summary>
        every_trade_struct[] list_every_trade = new every_trade_struct[21];
        /// <summary>
        /// The four fields asked for by both the day's detail request and the live subscription.
        /// </summary>
        List<Field> request_fileds = new List<Field>() { QuoteField.trade_time, QuoteField.latest, QuoteField.volclass, QuoteField.transaction_volume };
        List<Subscriptor> list_sub = new List<Subscriptor>();
        /// <summary>
        /// Money traded exactly at the upper or lower limit price, summed per trade in
        /// deal_data_to_every_trade. The big_ variants below add up only single trades at or above
        /// the threshold, in out_put_data.
        /// </summary>
        double trade_on_upper_limit;
        double trade_on_lowwer_limit;
        double big_trade_on_upper_limit;
        double big_trade_on_lowwer_limit;
        /// <summary>
        /// Blocks built from the full trade list. out_put_data renders from this list, so slider
        /// moves and menu toggles redraw without a new request.
        /// </summary>
        List<per_trade_data_struct> list_all_trade_data = new List<per_trade_data_struct>();
        /// <summary>
        /// Threshold in ten-thousands: a block needs money of at least limit × 10,000, so the
        /// default 30 means 300,000.
        /// </summary>
        double limit = 30d;
        double total_Sel;
        double total_buy;
        List<struct_time_to_value> dic_time_to_money = new List<struct_time_to_value>();
        /// <summary>
        /// Replaced by InitIputMainTextBox before the constructor sizes or docks it, so this first
        /// instance is not the one on screen.
        /// </summary>
        public TextBox main_textbox = new TextBox();
        public Field[] list_fields = new Field[] { QuoteField.security_name };
        public WeldalioWindow parent_window;
        Label no_resule_label = new Label { Content = "没有匹配到合适的股票" };
        Label tip_lab = new Label { Content = "输入代码/名称/拼音" };
        /// <summary>
        /// Suggestion popup under the search box. Its child is the option list, and a failed query
        /// replaces it with the no-match label.
        /// </summary>
        TopMostPopup pop_up = new TopMostPopup { Focusable = true, IsActiovePop = false, Topmost = false };
        ListBox option_listbox = new ListBox { MaxHeight = 210, BorderThickness = new Thickness(1) };
        DockPanel panel_beizhu;
        TextBlock tb_title = new TextBlock();
        TextBlock tb_btn = new TextBlock { Text = "▼", Width = 17 };

        public BigTradeAnlysisList()
        {
            var panel_main = new DockPanel();
            Content = panel_main;
            var panel_input = new DockPanel { Margin = new Thickness(6, 4, 6, 4) };
            var panel_list = new DockPanel { Margin = new Thickness(6, 0, 6, 4) };
            var panel_buttons = new DockPanel();
            var panel_header = new DockPanel { Height = 40, Margin = new Thickness(10, 0, 10, 0) };
            var panel_grid = new DockPanel();
            DockPanel.SetDock(panel_input, Dock.Top);
            DockPanel.SetDock(panel_list, Dock.Bottom);
            DockPanel.SetDock(panel_grid, Dock.Bottom);
            DockPanel.SetDock(panel_buttons, Dock.Bottom);
            // Header with the buttons and a bordered area holding the input row and the list;
            // panel_grid with the slider and the grid sits inside that list area.
            var border = new Border
            {
                BorderBrush = QuickBrushes.ModuleBorder,
                BorderThickness = new Thickness(1),
                Child = new DockPanel
                {
                    Children =
                    {
                        panel_input,
                        panel_list,
                    }
                }
            };
            DockPanel.SetDock(border, Dock.Top);
            panel_main.Children.Add(panel_header);
            panel_main.Children.Add(border);

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.Children.Add(panel_grid);
            panel_header.Children.Add(panel_buttons);
            DockPanel.SetDock(panel_header, Dock.Bottom);
            DockPanel.SetDock(panel_buttons, Dock.Top);

            slider.Margin=new Thickness(10,0,10,0);
            // Moving either handle turns the time filter on and redraws from the blocks already
            // built, without a new request.
            slider.LeftValueChanged+=(()=>
            {
                _is_filter_time=true;
                slider.is_filter=true;
                out_put_data();
            });
            slider.RightValueChanged+=(()=>
            {
                _is_filter_time=true;
                slider.is_filter=true;
                out_put_data();
            });

            DockPanel panel_slider=new DockPanel{Height=36};
            slider.VerticalAlignment=VerticalAlignment.Bottom;
            panel_slider.Children.Add(slider);
            DockPanel.SetDock(slider,Dock.Left);
            panel_grid.Children.Add(panel_slider);
            DockPanel.SetDock(panel_slider,Dock.Top);
            DockPanel fds=new DockPanel{LastChildFill=false};
            panel_grid.Children.Add(fds);
            panel_grid.Children.Add(data_grid);
            DockPanel.SetDock(fds,Dock.Bottom);
            DockPanel.SetDock(data_grid,Dock.Top);
            InitGrid();

            panel_buttons.Children.Add(new TextBlock{HorizontalAlignment=HorizontalAlignment.Center,Height=18});
            lb=new Label();
            panel_buttons.Children.Add(lb);
            panel_list.Children.Add(grid);
            lb.VerticalAlignment=VerticalAlignment.Center;

            btn_clear=new Button
            {
                Content="重置",
                Width=80,
                Height=30,
            };
            // Puts every input back to its default: today's date, a threshold of 30, the full
            // 09:30 to 15:00 window and no time filter. It then runs a fresh calculation.
            btn_clear.Click+=new RoutedEventHandler((sender,e)=>
            {
                list_data.Clear();
                lb.Content = "";
                picker.SelectedDate = System.DateTime.Today;
                tb1.Text = "30";
                _is_filter_time = false;
                slider.is_filter = false;
                slider.left_value_min = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 9, 30, 0);
                slider.left_value = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 9, 30, 0);
                slider.right_value_max = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 15, 0, 0);
                slider.right_value = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 15, 0, 0);
                slider.reset();
                _is_watch_scroll_change = false;
                btn_cal_click();
            });
            btn_cal=new Button()
            {
                Content="计算",
                Width=80,
                Height=30,
                Margin=new Thickness(0,0,14,0),
            };
            btn_cal.SetBackgroundKey("Brush.HighLight");
            panel_buttons.Children.Add(btn_clear);
            panel_buttons.Children.Add(btn_cal);
            DockPanel.SetDock(btn_clear,Dock.Right);
            DockPanel.SetDock(btn_cal,Dock.Right);
            panel_buttons.LastChildFill=false;
            btn_cal.VerticalAlignment=VerticalAlignment.Center;
            btn_clear.VerticalAlignment=VerticalAlignment.Center;

            InitIputMainTextBox();
            DockPanel.SetDock(main_textbox, Dock.Left);
            main_textbox.Width = 120;
            main_textbox.Height = 26;
            main_textbox.Margin = new Thickness(0, 0, 10, 0);
            picker.Width = 140;
            picker.Height = 26;
            picker.SelectedDate = System.DateTime.Today;
            picker.Margin = new Thickness(0, 0, 16, 0);

            ToggleButton che=new ToggleButton
            {
                Content=" 时间筛选 ",
                Margin=new Thickness(3,0,0,0),
                Padding=new Thickness(7,0,7,0),
                FontSize=13,
            };
            DockPanel.SetDock(che,Dock.Right);
            // When filtering starts, the slider's upper bound becomes the stored time of the last
            // block, so the window cannot extend past the newest data.
            che.Checked+=new RoutedEventHandler((sender,e)=>
            {
                if(list_all_trade_data.Count>0)
                {
                    System.DateTime lastt=Weldalio.Sdk.Misc.converter.to_datetime((long)list_all_trade_data[list_all_trade_data.Count-1].time, -28800, false);
                    slider.right_value_max=lastt;
                }
                panel_slider.Visibility=System.Windows.Visibility.Visible;
            });

            // Turning the filter off restores the full session window, follows new rows to the
            // grid end again and redraws.
            che.Unchecked+=new RoutedEventHandler((sender,e)=>
            {
                panel_slider.Visibility=System.Windows.Visibility.Collapsed;
                _is_filter_time=false;
                slider.is_filter=false;
                _is_to_end_when_push=true;
                _is_watch_scroll_change = false;
                slider.left_value_min=new System.DateTime(System.DateTime.Today.Year,System.DateTime.Today.Month,System.DateTime.Today.Day,9,30,0);
                slider.right_value_max=new System.DateTime(System.DateTime.Today.Year,System.DateTime.Today.Month,System.DateTime.Today.Day,15,0,0);
                slider.left_value=slider.left_value_min;
                slider.right_value=slider.right_value_max;
                slider.reset();
                out_put_data();
            });

            che.IsChecked=false;
            panel_slider.Visibility=System.Windows.Visibility.Collapsed;

            var lb_limit = new Label
            {
                Content="计算大于",
                Margin=new Thickness(0,0,5,0),
            };
            panel_input.LastChildFill=false;

            // Threshold input; its text is read again by the calculate handler and by
            // deal_push_data.
            tb1=new NumberOnlyTextBox(9999,0)
            {
                Text="30",
                Width=45,
                VerticalContentAlignment=VerticalAlignment.Center,
                HorizontalContentAlignment=HorizontalAlignment.Center,
            };
            // Any edit of the threshold empties the grid and cancels live subscriptions. Pushes
            // then stop until the next calculation applies the new value.
            tb1.TextChanged+=new TextChangedEventHandler((s1,e1)=>
            {
                list_data.Clear();
                lb.Content = "";
                reset_state();
                foreach(var sub in list_sub)
                {
                    if(sub != null)
                    {
                        sub.Cancel();
                    }
                }
                list_sub.Clear();
            });
            panel_input.Children.Add(lb_limit);
            panel_input.Children.Add(tb1);

            // Local flag captured by the Loaded handler, so the mouse hook is attached once even
            // if Loaded fires again when the control re-enters the tree.
            bool is_first_loaded = true;
      
            this.Loaded+=new RoutedEventHandler((sender,e)=>
            {
                if(is_first_loaded)            
                {
                     PreviewMouseDown+=new MouseButtonEventHandler((sender1,e1)=>
                    {
                        // Any mouse press inside the control rewrites the search box from its
                        // WarnTag as code plus name, replacing a cleared or half-typed query.
                        var Tag=main_textbox.Tag as WarnTag;
                        if(Tag != null)
                        {     
                            main_textbox.Text=Tag.WarnSecurity.Code+" "+Tag.Name;                           
                        }
                    });                              
                    is_first_loaded=false;
                }             
            });      

            // Leaving the tree cancels every live subscription, so no pushes reach a control that
            // is no longer shown.
            this.Unloaded+=new RoutedEventHandler((sender,e)=>
            {
                 foreach(var sub in list_sub)
                {
                    if(sub != null)
                    {
                        sub.Cancel();
                    }
                }
                list_sub.Clear();
            });


            this.PreviewKeyDown+=new KeyEventHandler((sender,e)=>
            {
              // Enter anywhere outside the search box runs a calculation. Enter in the search box
              // is left to that box's own handler, which picks a suggestion.
              if (e.Key == Key.Return ||  e.ImeProcessedKey==Key.Return)
              {  
                  if(e.OriginalSource==main_textbox)
                    return;  

                    btn_cal_click();
              }               
            });      

            bool is_first_init = true;

            // Becoming visible inside a module resets the view. The first time it also loads the
            // trade-day list; after that it only reloads the current security.
            this.IsVisibleChanged+=new DependencyPropertyChangedEventHandler((s1,e1)=>
            {
                        
                        if((bool)e1.NewValue==true && _ParentModule != null)
                         {
                              reset_state();
                              change_menu_title_name();
                             if(is_first_init)
                            {
                                var request_args = new Weldalio.Sdk.Quotes.http_RequestArgs("http://tradeday.example/api/tradeday/get/");
                                DataService.Current.Provider.SendRequest(request_args).DoneUI((s,e) =>
                                {
                                    var reply = (e as Weldalio.Sdk.Quotes.http_ReplyData);
                                    GC_Timer_Instance.GetInstance().AddNewRequest(s);
                                    // Any parse error is swallowed, leaving the picker date and
                                    // is_first_init unchanged.
                                    try
                                    {
                                        var all_str = reply.data;
                                        // The first date follows the marker. The marker is 11
                                        // characters long, so idx + 11 is the first digit and the
                                        // next 8 characters are read as yyyyMMdd. A marker at
                                        // position 0, or no marker, is ignored.
                                        var idx = all_str.IndexOf("\"result\":[\"");
                                        if (idx > 0)
                                        {
                                            var date_str = all_str.Substring(idx + 11, 8);
                                            if (date_str.Length == 8)
                                            {
                                                var first_day = System.DateTime.ParseExact(date_str, "yyyyMMdd", CultureInfo.CurrentCulture);
                                                picker.SelectedDate = first_day;
                                                // Loading the security name through
                                                // InitAddDialogData ends in a calculation for the
                                                // newly picked date.
                                                var realtime_args = new Weldalio.Sdk.Quotes.RealtimeRequestArgs(new List<Security>() { _security }, list_fields);
                                                DataService.Current.Provider.SendRequest(realtime_args).DoneUI((_1, data) =>
                                                {
                                                    var replay = (data as Weldalio.Sdk.Quotes.RealtimeReplyData);
                                                    InitAddDialogData(replay, _security);
                                                    GC_Timer_Instance.GetInstance().AddNewRequest(_1);
                                                });

                                                // Cleared only after a date was parsed, so a failed
                                                // reply is tried again the next time the control is
                                                // shown.
                                                is_first_init = false;
                                            }
                                        }
                                    }
                                    catch (System.Exception)
                                    {

                                    }
                                });
                            }
                            else
                            {
                                    var request_args = new Weldalio.Sdk.Quotes.RealtimeRequestArgs(new List<Security>() { _security }, list_fields);
                                        DataService.Current.Provider.SendRequest(request_args).DoneUI((_1, data) =>
                                            {
                                            var replay = (data as Weldalio.Sdk.Quotes.RealtimeReplyData);
                                            InitAddDialogData(replay, _security);
                                            GC_Timer_Instance.GetInstance().AddNewRequest(_1);
                                            });
                            }
                        }
            });
           
            // Main calculation handler; every other trigger reaches it through btn_cal_click.
            btn_cal.Click+=new RoutedEventHandler((se1,e1)=>
            { 
                Bratenor.Current.SendAction("", "", "超级资金.计算", Bratenor.input_mode_type.none, "");
                _is_to_end_when_push = true;
                _is_watch_scroll_change = false;

                // Sort arrows are stripped from every text header so that a new result does not
                // show the old sort mark. A header holding a Button is left as it is.
                for (int i = 0; i < data_grid.Columns.Count; i++)
                {
                    var ob =data_grid.Columns[i].Header;
                    if (ob is DataGridColumnHeader)
                    {
                        var tmp_cont = (ob as DataGridColumnHeader).Content;
                        if (tmp_cont is Button)
                        {
                            continue;
                        }
                        else
                        {
                            var tmp= (ob as DataGridColumnHeader).Content.ToString();
                            tmp = tmp.Replace("↑", "");
                            tmp = tmp.Replace("↓", "");
                            (ob as DataGridColumnHeader).Content = tmp;
                        }
                    }
                  
                }

                slider.left_value_min=new System.DateTime(System.DateTime.Today.Year,System.DateTime.Today.Month,System.DateTime.Today.Day,9,30,0);
                slider.right_value_max=new System.DateTime(System.DateTime.Today.Year,System.DateTime.Today.Month,System.DateTime.Today.Day,15,0,0);

                // Before anything is requested, view state is reset and the limits return to -1,
                // so prices from the previous day or stock cannot mark this one's blocks.
                reset_state(); 
              
                newest_datetime = -1;
                last_security=security;
                last_datetime=picker.SelectedDate.Value;
                last_limit=limit;
                _uplimit_price = -1;
                _lowerlimit_price = -1;

                // Old subscriptions are cancelled before new data is requested, so pushes from the
                // previous security or day do not mix into the new list.
                foreach(var sub in list_sub)
                {
                    if(sub != null)
                    {
                        sub.Cancel();
                    }
                }
                list_sub.Clear();

                lock (lock_obj)
                {
                     dic_index_to_price_volume.Clear();
                }
               
                lb.Content = "";
              
               // Only Shanghai and Shenzhen A shares and the QuitArrange market go on. Others
               // return before any input is disabled or any request is sent.
               if(!(security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market==Markets.QuitArrange))
                {                   
                    return;
                }

                // These stay disabled until request_next reports a failure or out_put_data
                // finishes.
                slider.IsEnabled=false;
                (btn_cal).IsEnabled=false;
                  btn_clear.IsEnabled=false;
                tb1.IsEnabled = false;
                main_textbox.IsEnabled=false;
                picker.IsEnabled=false;
             
                // A value outside 0 to 9999 falls back to 30. Text that does not parse, such as an
                // empty box, throws and keeps the previous limit.
                try
                { 
                 limit=System.Convert.ToDouble(tb1.Text);
                 if(limit<0 || limit>9999)
                 {
                    limit=30d;
                 }
                }
                catch(System.Exception)
                {
                }
                var date= picker.SelectedDate.Value;
                end_time = new System.DateTime(date.Year,date.Month,date.Day,15,0,0);
                // The detail window is 09:25 to 15:00 of the picked day. out_put_data later drops
                // blocks stamped before 09:30 or at 15:00.
                start_time = new System.DateTime(date.Year, date.Month, date.Day, 9, 25, 0);
                var fileds = new HashSet<Field>() { QuoteField.prev_close };
                var day = picker.SelectedDate.Value.ToString("yyyyMMdd");
                // Asks for two forward-adjusted daily bars ending on the picked day, with
                // prev_close among the fields. handle_preclose_data takes the earlier bar's close
                // to derive the limits.
                var req = new Weldalio.Sdk.Quotes.CandleRequestArgs(security, Periods.day, day
                , 2, new RightArgs { Status = RightStatus.Forward }, fileds, false);
                // On failure the requestor is released to GC_Timer_Instance and request_next
                // re-enables the inputs.
                DataService.Current.Provider.SendRequest(req).DoneUI(handle_preclose_data).FailUI((fail_req, fail_data) =>
                {
                    GC_Timer_Instance.GetInstance().AddNewRequest(fail_req);
                    request_next("该日期暂无交易数据，请重新选择日期");
                });
            });
        }

        /// <summary>
        /// Finds the bar whose date_time equals the request's end time and derives the limits from
        /// the close of a bar seen before it. It then requests that day's trade details with
        /// OnHandleReply as the handler. Without a matching bar, request_next re-enables the
        /// inputs. Only a bar that comes before the match in the reply can supply prev_close.
        /// </summary>
        void handle_preclose_data(Requestor pre_req, ReplyData data)
        {
            var req_args = pre_req.request_args as Weldalio.Sdk.Quotes.CandleRequestArgs;
            var reply = data as Weldalio.Sdk.Quotes.CandleReplyData;
          
            bool is_sent = false;
            if (reply.data.Count > 0)
            {
                double prev_close = 0;
                foreach (var row_data in reply.data)
                {
                    string time = row_data[QuoteField.date_time].ValueAs<string>();
                    var one = row_data;                  
                    if(one.ContainsKey(QuoteField.close))
                    {
                        if(time==req_args.end_time)
                        {
                            if (prev_close > 0)
                            {
                                _prev_close_price = prev_close;
                                // Limits are ±10% of the previous close, rounded to cents by
                                // adding 0.005 and truncating. A close of 12.34 gives 13.574 +
                                // 0.005 = 13.579, ×100 = 1357.9, truncated to 1357, so 13.57. The
                                // lower side gives 11.106 + 0.005 = 11.111, so 11.11.
                                _uplimit_price = ((int)(((_prev_close_price * 1.1) + 0.005) * 100)) / 100d;
                                _lowerlimit_price = ((int)(((_prev_close_price * 0.9) + 0.005) * 100)) / 100d;
                            }
                            else
                            {
                                // No earlier close: the day's own close stands in for both the
                                // previous close and the upper limit, and the lower limit stays
                                // -1.
                                _prev_close_price = one[QuoteField.close].ValueAs<double>();
                                _uplimit_price = _prev_close_price;
                            }

                            var request_args = new Weldalio.Sdk.Quotes.transaction_detail_RequestArgs(_security, end_time, start_time, request_fileds);
                            DataService.Current.Provider.SendRequest(request_args).RequestReplied(new RequestRepliedEventHandler(OnHandleReply));
                            is_sent = true;
                        }
                        else
                        {
                            prev_close = one[QuoteField.close].ValueAs<double>();
                        }
                    }
                }
            }
            if (!is_sent)
            {
                request_next("该日期暂无交易数据，请重新选择日期");
            }
            // The candle requestor is released to GC_Timer_Instance on every path through this
            // method.
            GC_Timer_Instance.GetInstance().AddNewRequest(pre_req);
        }

        /// <summary>
        /// Returns view state to its defaults: time filter off, slider at its current bounds and
        /// all three note options on. The grid is detached and reattached to list_data, and the
        /// menu title is rebuilt.
        /// </summary>
        public void reset_state()
        {
            _is_filter_time=false;
            slider.is_filter=false;
            _is_to_end_when_push = true;
            _is_watch_scroll_change = false;      
            slider.left_value=slider.left_value_min;
            slider.right_value = slider.right_value_max;
            slider.left_value_min=slider.left_value_min;
            slider.right_value_max=slider.right_value_max;
            slider.reset();
            check_menu_instance.get_instance().Option_DaBan = true;
            check_menu_instance.get_instance().Option_Sell = true;
            check_menu_instance.get_instance().Option_Buy = true;
            data_grid.ItemsSource = null;
            data_grid.ItemsSource = list_data;
            change_menu_title_name();
        }
      
        /// <summary>
        /// Setting a security stores it and then loads its name; InitAddDialogData then starts a
        /// calculation, so assigning this property runs the whole pipeline. A null value throws at
        /// ToString.
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                tb_security.Text = value.ToString();
                _security = value;
                var request_args = new Weldalio.Sdk.Quotes.RealtimeRequestArgs(new List<Security>() { _security }, list_fields);
                DataService.Current.Provider.SendRequest(request_args).DoneUI((_1, data) =>
                    {
                        var replay = (data as Weldalio.Sdk.Quotes.RealtimeReplyData);
                        InitAddDialogData(replay, _security);
                        GC_Timer_Instance.GetInstance().AddNewRequest(_1);
                    });
            }
        }

        private void InitGrid()
        {
           
            data_grid.ItemsSource = list_data;
            data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            // Each generated column gets a DataGridColumnHeader whose content is its property's
            // Display name, or the property name if it has none. The sort and calculate handlers
            // later edit this header's Content to add or strip arrows.
            data_grid.AutoGeneratingColumn+=new EventHandler<DataGridAutoGeneratingColumnEventArgs>((sender, e) =>
            {
                var header_name = e.PropertyName;
                PropertyInfo pro = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);
                if (pro != null)
                {
                    var classatt = pro.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
                    if (classatt != null)
                    {
                        header_name = classatt.Name;
                    }
                }
                var lab = new DataGridColumnHeader
                {
                    Content = header_name,
                };
                lab.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                e.Column.Header = lab;
            });
            // Widths for the three columns generated from BigTradeTableClass, in property order.
            data_grid.AutoGeneratedColumns += new EventHandler((sender, e) =>
            {
                (data_grid).Columns[0].Width = 70;
                data_grid.Columns[1].Width = 28;
                (data_grid).Columns[2].Width = 73;        
            });         
            DataGridColumn last_column = null;
           
            // Presses on a cell's text, or on a bordered presenter, that belong to a row or carry
            // a binding group are marked handled, so row cells do not react to mouse presses. All
            // other presses pass on.
            data_grid.PreviewMouseDown+=new MouseButtonEventHandler((sender,e)=>
            {
                    if(e.OriginalSource is TextBlock)
                    {
                        var tmp = e.OriginalSource as TextBlock;                           
                        if(tmp.DataContext is BigTradeTableClass)
                        {
                            e.Handled = true;
                            return;
                        }
                        else if(tmp.BindingGroup != null )
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                    else if(e.OriginalSource is Border)
                    {
                       var tmp = (e.OriginalSource as Border).Child;
                        if(tmp is ContentPresenter)
                        {
                           
                            if((tmp as ContentPresenter).DataContext is BigTradeTableClass)
                            {
                                e.Handled = true;
                                return;
                            }
                            else if((tmp as ContentPresenter).BindingGroup != null )
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                    }

                e.Handled = false;                           
            });

            // Keeps a sort arrow only on the column being sorted. The event fires before the grid
            // changes the direction, so a column that is Ascending now is about to sort descending
            // and gets ↓; an unsorted or Descending column gets ↑.
            data_grid.Sorting += new DataGridSortingEventHandler((sender, e) =>
            {
                if (last_column != null)
                {
                    if (last_column.Header is DataGridColumnHeader)
                    {
                        var tmp = (last_column.Header as DataGridColumnHeader).Content.ToString();
                        tmp = tmp.Replace("↑", "");
                        tmp = tmp.Replace("↓", "");
                        (last_column.Header as DataGridColumnHeader).Content = tmp;
                    }
                }
                last_column = e.Column;
                if (last_column.Header is DataGridColumnHeader)
                {
                    var tmp = (last_column.Header as DataGridColumnHeader).Content;
                    string symbel = "↑";
                    if( last_column.SortDirection==System.ComponentModel.ListSortDirection.Ascending )
                    {
                        symbel = "↓";
                    }
                    (last_column.Header as DataGridColumnHeader).Content = tmp.ToString() + symbel;
                }

                data_grid.SelectedIndex = -1;
              
            });           

            // The menu is built once per control, and the title is then set to match the shared
            // options.
            if (DisplayMenu == null)
            {
                DisplayMenu = MakeDisplayMenu();
                change_menu_title_name();
            }

            // Rows whose direction text contains the sell character get the fall brush; all others
            // get the rise brush.
            data_grid.LoadingRow+=new EventHandler<DataGridRowEventArgs>((sender,e)=>
            {
                var row = e.Row;
                var data_row = row.DataContext as BigTradeTableClass;
                if (data_row == null)
                    return;
                if (data_row.fang_xiang.IndexOf("卖") >= 0)
                {
                    row.Foreground = QuickBrushes.DataFall;
                }
                else
                {
                    row.Foreground = QuickBrushes.DataRise;
                }         
            });
        }
        /// <summary>
        /// Depth-first search that returns the first descendant of type T. Each child is tested,
        /// and then its whole subtree is searched before the next sibling is looked at. If the
        /// first child holds no T and the second child is a T, the second child is returned. If no
        /// T exists anywhere, the result is null.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child =default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Stores the day's detail records and continues on the UI thread through request_next. A
        /// reply for another security, an empty reply or missing request arguments all end as a
        /// failure that re-enables the inputs.
        /// </summary>
        public void OnHandleReply(Requestor requestor, ReplyData data)
        {         
            var reply = (data as Weldalio.Sdk.Quotes.transaction_detail_ReplyData);
            if (reply.code != _security)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {                                       
                    request_next("该日期暂无交易数据，请重新选择日期");
                }));
                return;
            }
            var argR = requestor.request_args;
            if (argR != null)
            {
                var count = reply.data.Count;
                if (count <= 0)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        request_next("该日期暂无交易数据，请重新选择日期");
                    }));
                  
                }
                else
                {
                    lock (lock_obj)
                    {
                        foreach (var one in reply.data)
                        {
                            double time = one.Item2[QuoteField.date_time].ValueAs<double>();
                            double price = one.Item2[QuoteField.latest].ValueAs<double>();
                            double vol = one.Item2[QuoteField.transaction_volume].ValueAs<double>();
                            double volclass = one.Item2[QuoteField.volclass].ValueAs<double>();
                            int index = (int)one.Item1;
                            // A later record with the same date_time value replaces the earlier
                            // one. The fourth argument puts Item1 into the data_struct time slot.
                            dic_index_to_price_volume[time] = new data_struct(price, vol, volclass, index);
                        }
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                                           {                                               
                                               request_next("");
                                        
                                           }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {              
                    request_next("该日期暂无交易数据，请重新选择日期");
                }));
            }
        }

        /// <summary>
        /// A non-empty text marks failure: the grid is emptied and the inputs are re-enabled, and
        /// the text itself is not shown by this method. An empty text builds the blocks, renders
        /// them, sets the slider bounds and, for today, starts the live subscription.
        /// </summary>
        public void request_next(string show_text)
        {
            if (!string.IsNullOrEmpty(show_text))
            {        
                list_data.Clear();
                (btn_cal).IsEnabled = true;
                slider.IsEnabled = true;
                btn_clear.IsEnabled = true;
                tb1.IsEnabled = true;
                main_textbox.IsEnabled = true;
                picker.IsEnabled =true;
            }
            else
            {
               
                deal_data_to_every_trade();
                out_put_data();
                if (newest_datetime > 0)
                {
                    var last_time = Weldalio.Sdk.Misc.converter.to_datetime(newest_datetime, -28800, false);
                    // A last trade in minute 14:59 moves the bound to 15:00; otherwise the bound
                    // is the newest trade's time.
                    if (last_time.Hour == 14 && last_time.Minute == 59)
                    {
                        last_time = last_time.AddMinutes(1);
                    }
                    slider.right_value = last_time;
                    slider.right_value_max = last_time;

                }
                else
                {
                    slider.right_value_max = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 15, 0, 0); ;
                }
                slider.left_value_min = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, System.DateTime.Today.Day, 9, 30, 0);

                // Live pushes are subscribed only when the picked date equals today.
                if (picker.SelectedDate.Value == System.DateTime.Today)
                {
                    var subscript_args = new Weldalio.Sdk.Quotes.TraderDetailSubscriptionArgs("BigTradeAnlysisList.subscribe", _security, request_fileds);
                    Subscriptor subcribe = DataService.Current.Provider.SendSubscription(subscript_args);
                    // Kept in list_sub so that Unloaded, the threshold box and the next
                    // calculation can cancel it.
                    list_sub.Add(subcribe);
                    // Pushes arrive on the UI thread. Each batch goes into the full sorted list
                    // and also into tmp_dic, so deal_push_data groups and appends only the new
                    // trades.
                    subcribe.SetPushHandlerByUiThread(new subscribe_push_handler((sender, data) =>
                    {
                        var tmp = (data as Weldalio.Sdk.Quotes.TraderDetailPushdata);

                                 if (tmp.code != _security)                                        
                                        return;

                                    var tmp_dic = new SortedList<double, data_struct>();
                                    lock (lock_obj)
                                    {

                                        foreach (var one in tmp.data)
                                        {
                                            double time = one.Item2[QuoteField.date_time].ValueAs<double>();
                                            double price = one.Item2[QuoteField.latest].ValueAs<double>();
                                            double vol = one.Item2[QuoteField.transaction_volume].ValueAs<double>();
                                            double volclass = one.Item2[QuoteField.volclass].ValueAs<double>();
                                            int index = (int)one.Item1;
                                            dic_index_to_price_volume[time] = new data_struct(price, vol, volclass, index);
                                            tmp_dic[time] = new data_struct(price, vol, volclass, index);
                                        }
                                    }
                                  
                        deal_push_data(tmp_dic);
                    }));
                }
            }
        }

        /// <summary>
        /// Walks the sorted trades once and cuts them into blocks. A trade joins the open block
        /// when its key is exactly one more than the previous key and its class matches; otherwise
        /// the open block is closed. Keys 100, 101, 103 with classes 1, 1, 2 give one block of 100
        /// and 101 with summed money, then a block of 103 flushed by the last-item check. The pass
        /// also resets and refills the limit totals and newest_datetime.
        /// </summary>
        void deal_data_to_every_trade()
        {
            list_all_trade_data.Clear();
            int index_count = 0;
            double total_money = 0;
            double total_vol = 0;
            double index_tmp=-1;
            int volclass_tmp = -1;
            double trade_time_tmp = -1;
            double price_tmp = -1;
            trade_on_upper_limit = 0;
            trade_on_lowwer_limit = 0;
            big_trade_on_upper_limit = 0;
            big_trade_on_lowwer_limit = 0;
      
            List<data_struct> tmp_list = new List<data_struct>();
            lock (lock_obj)
            {
                foreach (var one in dic_index_to_price_volume)
                {
                    double index = one.Key;
                    double tmpmoney = one.Value.price * one.Value.vol;
                    double tmpvolume = one.Value.vol;
                    int volclass = (int)(one.Value.volclass);
                    double trade_time = one.Value.time;
                    double price= one.Value.price;

                    if (index_count == 0)
                    {
                        total_money = tmpmoney;
                        total_vol = tmpvolume;
                        index_tmp = index;
                        volclass_tmp = volclass;
                        trade_time_tmp = trade_time;
                        price_tmp = price;
                        tmp_list.Add(new data_struct(price, tmpvolume, volclass, trade_time));
                        if (dic_index_to_price_volume.Count == 1)
                        {
                            list_all_trade_data.Add(new per_trade_data_struct(total_money, price, total_vol, volclass_tmp, trade_time_tmp, tmp_list));
                        }
                        if (trade_time > newest_datetime)
                        {
                            newest_datetime = (long)trade_time;
                        }

                        // Plain equality against the derived limits; a trade at any other price
                        // adds to neither total.
                        if(price==_uplimit_price)
                        {
                            trade_on_upper_limit += tmpmoney;
                        }
                        else if(price==_lowerlimit_price)
                        {
                            trade_on_lowwer_limit += tmpmoney;
                        }
                    }
                    else
                    {
                        if (index_tmp + 1 == one.Key)
                        {
                            if (volclass_tmp == volclass)
                            {
                                total_money += tmpmoney;
                                total_vol += tmpvolume;
                                tmp_list.Add(new data_struct(price, tmpvolume, volclass, trade_time));

                                if(price==_uplimit_price)
                                {
                                     trade_on_upper_limit += tmpmoney;
                                }
                                else if(price==_lowerlimit_price)
                                {
                                    trade_on_lowwer_limit += tmpmoney;
                                }
                            }
                            else
                            {
                                // The closed block is stored with its own last price. Limit flags
                                // downstream compare against this stored price.
                                list_all_trade_data.Add(new per_trade_data_struct(total_money, price_tmp, total_vol, volclass_tmp, trade_time_tmp, tmp_list));
                                total_money = tmpmoney;
                                total_vol = tmpvolume;
                                tmp_list = new List<data_struct>();
                                tmp_list.Add(new data_struct(price, tmpvolume, volclass, trade_time));
                                if(price==_uplimit_price)
                                {
                                     trade_on_upper_limit += tmpmoney;
                                }
                                else if(price==_lowerlimit_price)
                                {
                                    trade_on_lowwer_limit += tmpmoney;
                                }
                            }
                        }
                        else
                        {
                            list_all_trade_data.Add(new per_trade_data_struct(total_money, price_tmp, total_vol, volclass_tmp, trade_time_tmp, tmp_list));
                            total_money = tmpmoney;
                            total_vol = tmpvolume;
                            tmp_list = new List<data_struct>();
                            tmp_list.Add(new data_struct(price, tmpvolume, volclass, trade_time));
                            if(price==_uplimit_price)
                            {
                                 trade_on_upper_limit += tmpmoney;
                            }
                            else if(price==_lowerlimit_price)
                            {
                                trade_on_lowwer_limit += tmpmoney;
                            }
                        }

                        index_tmp = index;
                        volclass_tmp = volclass;
                        trade_time_tmp = trade_time;
                        price_tmp = price;
                        if (trade_time > newest_datetime)
                        {
                            newest_datetime = (long)trade_time;
                        }
                        // The final block is flushed here; a single trade is flushed in the first
                        // branch. Its money was already added to the limit totals above.
                        if (index_count == dic_index_to_price_volume.Count - 1)
                        {
                            list_all_trade_data.Add(new per_trade_data_struct(total_money, price, total_vol, volclass_tmp,  trade_time_tmp, tmp_list));
                        }
                    }
                    index_count++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid from list_all_trade_data. It keeps blocks whose money reaches limit ×
        /// 10,000, drops those stamped at 15:00, before 09:30 or outside the slider window, and
        /// adds one buy or sell row per kept block. The inputs are re-enabled at the end in every
        /// case.
        /// </summary>
        void out_put_data()
        {
            bool is_first = true;
            total_Sel = 0;
            total_buy = 0;
            list_every_trade = new every_trade_struct[21];
            for (var i = 0; i < 21; i++)
            {
                list_every_trade[i] = new every_trade_struct();
            }
            foreach (var one in list_all_trade_data)
            {
                // With limit 30, a block of 12.00 × 30,000 = 360,000 passes and shows as 36 in
                // ten-thousands.
                if (one.money >= limit * 10000)
                {
                    // The grid is emptied only when the first block passes the threshold. If no
                    // block passes, the clear after the loop empties it.
                    if (is_first)
                    {
                        list_data.Clear();                        
                        is_first = false;
                    }

                    var formate_time = Weldalio.Sdk.Misc.converter.to_datetime((long)one.time, -28800, false);
                    if (formate_time.Hour == 15 && formate_time.Minute == 0)
                    {
                        continue;
                    }

                    if (formate_time.Hour == 9 && formate_time.Minute < 30)
                    {
                        continue;
                    }

                    // The window compares hour and minute only. With the left handle at 10:15, a
                    // block at 10:14:59 is skipped; with the right at 10:45, one at 10:45:40 is
                    // kept because minute 45 is not greater than 45.
                    if (formate_time.Hour < slider.left_value.Hour || (formate_time.Hour == slider.left_value.Hour && formate_time.Minute < slider.left_value.Minute))
                    {
                        continue;
                    }
                    if (formate_time.Hour > slider.right_value.Hour || (formate_time.Hour == slider.right_value.Hour && formate_time.Minute > slider.right_value.Minute))
                    {
                        continue;
                    }
                    
                    expand_info expand_in_format = new expand_info();
                    List<KeyValuePair<double, int>> tmp_class_list = new List<KeyValuePair<double, int>>();
                    // Pieces are sorted largest first, so the pieces list in expand_info, and the
                    // converter's first entry, start with the biggest single trade.
                    one.list_money.Sort(new double_max_to_min_comparer());
                    foreach (var data in one.list_money)
                    {
                        if (data.vol *data.price>= limit * 10000)
                        {
                            tmp_class_list.Add(new KeyValuePair<double, int>( data.vol*data.price, (int)one.volclass));

                            if (_uplimit_price > 0 && one.price == _uplimit_price)
                            {
                                big_trade_on_upper_limit += (data.vol * data.price);
                            }
                            else if (_lowerlimit_price > 0 && one.price == _lowerlimit_price)
                            {
                                big_trade_on_lowwer_limit += (data.vol * data.price);
                            }
                        }

                        if (_uplimit_price > 0 && one.price == _uplimit_price)
                        {
                            expand_in_format.is_upper_limit = true;
                        }
                        else if (_lowerlimit_price > 0 && one.price == _lowerlimit_price)
                        {
                            expand_in_format.is_lower_limit = true;
                        }

                        
                        // Overwritten on every piece, so after sorting it reflects the last and
                        // smallest piece.
                        if(data.volclass==1)
                        {
                            expand_in_format.is_sell = true;
                        }
                        else
                        {
                            expand_in_format.is_sell = false;
                        }
                    }

                    expand_in_format.list_moneys_to_class = tmp_class_list;
                   
                    
                    // Class 1 blocks become sell rows and add to total_Sel; every other class
                    // becomes a buy row.
                    if (one.volclass == 1)
                    {
                        total_Sel += one.money;                        
                        list_data.Add(new BigTradeTableClass(formate_time.ToString("HH:mm:ss"), "卖", "  " + (one.money / 10000.0).ToString("F0") + "万元", "  " + (one.money / one.vol).ToString("F2"), expand_in_format));
                    }
                    else
                    {
                        total_buy += one.money;                        
                        list_data.Add(new BigTradeTableClass(formate_time.ToString("HH:mm:ss"), "买", "  " + (one.money / 10000.0).ToString("F0") + "万元", "  " + (one.money / one.vol).ToString("F2"),expand_in_format));
                    }
                }
            }

            if (is_first)
            {
                list_data.Clear();
               (btn_cal).IsEnabled =true;
                btn_clear.IsEnabled = true;
                slider.IsEnabled = true;
                tb1.IsEnabled = true;
                main_textbox.IsEnabled = true;
                picker.IsEnabled = true;
            }
            else
            {
                // Scrolls to the newest row only while following new data and only with the grid
                // shown; _is_watch_scroll_change is set afterwards either way.
                if (_is_to_end_when_push && data_grid.IsVisible == true && data_grid.Items.Count > 0)
                {
                    data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);
                }
                _is_watch_scroll_change = true;
                ((btn_cal)).IsEnabled = true;
                tb1.IsEnabled = true;
                slider.IsEnabled = true;          
                main_textbox.IsEnabled = true;
                picker.IsEnabled = true;
                btn_clear.IsEnabled = true;
            }
        }

        /// <summary>
        /// Groups one pushed batch and appends its qualifying blocks to the grid without clearing
        /// it. Unlike deal_data_to_every_trade, only key continuity is checked, so a block takes
        /// the class of its last trade. Unless the time filter is on, the slider's right bound
        /// follows the batch's last stored time.
        /// </summary>
        void deal_push_data(SortedList<double, data_struct> dic_price_volume)
        {           
            List<per_trade_data_struct>list_all_trade_data_new = new List<per_trade_data_struct>();
            list_all_trade_data_new.Clear();
            int index_count = 0;
            double total_money = 0;
            double total_vol = 0;
            double index_tmp = -1;
            int volclass_tmp = -1;
            double trade_time_tmp = -1;
            List<data_struct> tmp_list = new List<data_struct>();            
            foreach (var one in dic_price_volume)
            {
                double index = one.Key;
                double tmpmoney = one.Value.price * one.Value.vol;
                double tmpvolume = one.Value.vol;
                int volclass = (int)(one.Value.volclass);
                double trade_time = one.Value.time;
                double price=one.Value.price;
                if (index_count == 0)
                {
                    total_money = tmpmoney;
                    total_vol = tmpvolume;
                    index_tmp = index;
                    volclass_tmp = volclass;
                    trade_time_tmp = trade_time;
                    tmp_list.Add(new data_struct(price, tmpvolume, volclass, trade_time));
                    if (dic_price_volume.Count == 1)
                    {
                        list_all_trade_data_new.Add(new per_trade_data_struct(total_money, price, total_vol, volclass_tmp, trade_time_tmp, tmp_list));
                    }
                    // A one-trade batch also moves the right bound to that trade unless filtering
                    // is on, with 14:59 moved to 15:00 as in request_next.
                    if(dic_price_volume.Count==1&& _is_filter_time==false)
                    {
                        var last_time = Weldalio.Sdk.Misc.converter.to_datetime((long)trade_time, -28800, false);
                        if(_is_filter_time==false)
                        {
                            if (last_time.Hour == 14 && last_time.Minute == 59)
                            {

                                last_time = last_time.AddMinutes(1);
                            }
                            slider.right_value = last_time;
                            slider.right_value_max = last_time;
                        }
                    }
                }
                else
                {
                    if (index_tmp + 1 == one.Key)
                    {
                        total_money += tmpmoney;
                        total_vol += tmpvolume;
                        tmp_list.Add(new data_struct(price, tmpvolume, volclass, trade_time));
                    }
                    else
                    {
                        // A gap in keys closes the open block, priced at the last entry of its
                        // piece list.
                        list_all_trade_data_new.Add(new per_trade_data_struct(total_money, tmp_list[tmp_list.Count - 1].price, total_vol, volclass_tmp, trade_time_tmp, tmp_list));
                        total_money = tmpmoney;
                        total_vol = tmpvolume;
                        tmp_list = new List<data_struct>();
                        tmp_list.Add(new data_struct(price, tmpvolume, volclass, trade_time));
                    }
                    index_tmp = index;
                    volclass_tmp = volclass;
                    trade_time_tmp = trade_time;

                    // The last block of a batch is flushed here. A one-trade batch is flushed in
                    // the first branch instead.
                    if (index_count == dic_price_volume.Count - 1)
                    {
                        list_all_trade_data_new.Add(new per_trade_data_struct(total_money, price, total_vol, volclass_tmp, trade_time_tmp, tmp_list));
                        var last_time = Weldalio.Sdk.Misc.converter.to_datetime((long)trade_time, -28800, false);
                        if (_is_filter_time == false)
                        {
                            if (last_time.Hour == 14 && last_time.Minute == 59)
                            {
                                last_time = last_time.AddMinutes(1);
                            }
                            slider.right_value = last_time;
                            slider.right_value_max = last_time;
                        }
                    }
                }
                index_count++;
            }
                   
            // The threshold is read again for each batch, with the same fallback to 30 and the
            // same keep-on-error rule as the calculate handler.
            try
            {
                limit = System.Convert.ToDouble(tb1.Text);
                if (limit < 0 || limit > 9999)
                {
                    limit=30d;
                }
            }
            catch(System.Exception)
            {

            }

            // Same threshold, session-edge and slider filters as out_put_data. Here the rows are
            // appended, and neither the big-trade limit totals nor is_sell are set.
            foreach (var one in list_all_trade_data_new)
            {
                if (one.money >= limit * 10000)
                {

                    var formate_time = Weldalio.Sdk.Misc.converter.to_datetime((long)one.time, -28800, false);

                    if (formate_time.Hour == 15 && formate_time.Minute == 0)
                    {
                        continue;
                    }

                    if (formate_time.Hour == 9 && formate_time.Minute < 30)
                    {
                        continue;
                    }

                    if (formate_time.Hour < slider.left_value.Hour || (formate_time.Hour == slider.left_value.Hour && formate_time.Minute < slider.left_value.Minute))
                    {
                        continue;
                    }
                    if (formate_time.Hour > slider.right_value.Hour || (formate_time.Hour == slider.right_value.Hour && formate_time.Minute > slider.right_value.Minute))
                    {
                        continue;
                    }

                    expand_info expand_in_format = new expand_info();
                    List<KeyValuePair<double, int>> tmp_class_list = new List<KeyValuePair<double, int>>();
                    one.list_money.Sort(new double_max_to_min_comparer());
                    foreach (var data in one.list_money)
                    {
                        if (data.vol * data.price >= limit * 10000)
                        {
                            tmp_class_list.Add(new KeyValuePair<double, int>(data.vol * data.price, (int)one.volclass));
                        }

                        if (_uplimit_price > 0 && one.price == _uplimit_price)
                        {
                            expand_in_format.is_upper_limit = true;
                        }
                        else if (_lowerlimit_price > 0 && one.price == _lowerlimit_price)
                        {
                            expand_in_format.is_lower_limit = true;
                        }
                    }
                    expand_in_format.list_moneys_to_class = tmp_class_list;
                    

                    if (one.volclass == 1)
                    {
                        total_Sel += one.money;
                        list_data.Add(new BigTradeTableClass(formate_time.ToString("HH:mm:ss"), "卖", "  " + (one.money / 10000.0).ToString("F0") + "万元", "  " + (one.money / one.vol).ToString("F2"), expand_in_format));
                    }
                    else
                    {
                        total_buy += one.money;
                        list_data.Add(new BigTradeTableClass(formate_time.ToString("HH:mm:ss"), "买", "  " + (one.money / 10000.0).ToString("F0") + "万元", "  " + (one.money / one.vol).ToString("F2"), expand_in_format));
                    }
                }
            }

            // As after a full render, the grid follows new rows only while _is_to_end_when_push is
            // set and the grid is visible.
            if (_is_to_end_when_push && data_grid.IsVisible == true && data_grid.Items.Count > 0)
            {
                data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);
            }            
        }

        /// <summary>
        /// Replaces main_textbox with a new box and wires it to the suggestion popup. The
        /// constructor calls this before it sizes and docks main_textbox, so those settings land on
        /// the new box. Typed text is upper-cased, and each change starts a code-list query.
        /// </summary>
        private void InitIputMainTextBox()
        {
            main_textbox = new TextBox
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = 150,
                VerticalAlignment = VerticalAlignment.Center,
            };
            main_textbox.CharacterCasing = CharacterCasing.Upper;
            main_textbox.TextWrapping = TextWrapping.Wrap;
            main_textbox.PreviewKeyDown += new KeyEventHandler(on_key_down);
            main_textbox.TextChanged += new TextChangedEventHandler(on_text_change);
            main_textbox.LostFocus += new RoutedEventHandler(on_lose_focus);
            main_textbox.GotFocus += new RoutedEventHandler(on_got_focus);
            // The popup opens below the search box and closes when focus or a click goes
            // elsewhere, since StaysOpen is false.
            pop_up.Placement = PlacementMode.Bottom;
            pop_up.StaysOpen = false;
            pop_up.Child = option_listbox;
            ControlExtension.SetForegroundKey(option_listbox, "Brush.Text");
            pop_up.PlacementTarget = main_textbox;
            // On open, the first suggestion is painted red as the default choice.
            pop_up.Opened += new EventHandler((sender, e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    (option_listbox.Items[0] as ListBoxItem).Background = Brushes.Red;
                }
            });
            ControlExtension.SetBorderBrushKey(option_listbox, "Brush.Notify");
            option_listbox.Loaded += new RoutedEventHandler((sender, e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    option_listbox.SelectedIndex = 0;
                }
            });
            // Enter inside the list picks the selected row.
            option_listbox.KeyDown += new KeyEventHandler((sender, e) =>
            {
                if (e.Key == Key.Return)
                {
                    var selected = option_listbox.SelectedItem;
                    if (selected == null)
                        return;
                    var list_item = selected as ListBoxItem;
                    on_result_item_click(list_item.Content as WarnKeyboardElfItem);
                }
            });
            // Enter in the box takes the first suggestion when the list is showing, then marks the
            // key handled so it goes no further.
            main_textbox.PreviewKeyDown += new KeyEventHandler((sender, e) =>
            {
                if (e.Key == Key.Return)
                {
                    if (option_listbox.IsVisible && option_listbox.Items.Count > 0)
                    {
                        try
                        {
                            var first_item = option_listbox.Items[0] as ListBoxItem;
                            if (first_item != null && first_item.Content is WarnKeyboardElfItem)
                            {
                                on_result_item_click(first_item.Content as WarnKeyboardElfItem);
                                first_item.Focus();
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    e.Handled = true;
                    return;
                }
                // Letters, digits, Backspace, Return and Delete, whether typed directly or through
                // an IME, put focus back on the box.
                if (e.Key == Key.ImeProcessed)
                {
                    var ime_key = e.ImeProcessedKey;
                    if ((ime_key >= Key.A && ime_key <= Key.Z) || (ime_key >= Key.D0 && ime_key <= Key.D9) || Weldalio.UI.Controls.KeyExtension.IsNumPad(ime_key) || ime_key == Key.Back || ime_key == Key.Return || ime_key == Key.Delete)
                    {
                        main_textbox.Focus();
                    }
                }
                else if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Delete)
                {
                    main_textbox.Focus();
                }
            });
        }

        /// <summary>
        /// Down arrow in the box moves focus into the list. The red default highlight is cleared,
        /// and a synthetic Down KeyDown is raised on the list so its selection moves as if the key
        /// had been pressed there.
        /// </summary>
        private void on_key_down(object sender, KeyEventArgs e)
        {
            if (main_textbox.IsFocused && e.Key == Key.Down && option_listbox.Items.Count > 0)
            {
                (option_listbox.Items[0] as ListBoxItem).Background = null;
                option_listbox.Focus();
                var down_args = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down)
                {
                    RoutedEvent = UIElement.KeyDownEvent
                };
                option_listbox.RaiseEvent(down_args);
            }
        }

        private void on_lose_focus(object obj, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Focusing the box swaps the search icon resource for the close icon and empties the text
        /// for a new query. The empty text does not start a search.
        /// </summary>
        private void on_got_focus(object obj, RoutedEventArgs e)
        {
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            main_textbox.Text = "";
        }

        /// <summary>
        /// Shows the placeholder and the search icon again; on_text_change ignores this exact
        /// placeholder text.
        /// </summary>
        private void set_default_input_box()
        {
            main_textbox.Text = "输入代码/名称/拼音";
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Visible;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Collapsed;
        }

        private void on_double_click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Blank text and the placeholder text are not sent as queries.
        /// </summary>
        private void on_text_change(object obj, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(main_textbox.Text) && main_textbox.Text != "输入代码/名称/拼音")
            {
                var query_key = main_textbox.Text;
                query_and_fill_options(query_key);
            }
        }

        private void on_text_input()
        {
        }

        /// <summary>
        /// Sends the text as a code-list query. On success the options are refilled; on failure the
        /// popup's content becomes the no-match label.
        /// </summary>
        private void query_and_fill_options(string query_key)
        {
            DataService.Current.Provider.SendRequest(new Weldalio.Sdk.Quotes.CodeListRequestArgs(query_key, "")).DoneUI((requestor, data) =>
            {
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                fill_options_from_code_list_items(data as Weldalio.Sdk.Quotes.CodeListReplyData, query_key);
            }).FailUI((requestor, data) =>
            {
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                pop_up.Child = no_resule_label;
            });
        }

        /// <summary>
        /// Raises Click on the calculate button, so every trigger runs the same handler.
        /// </summary>
        private void btn_cal_click()
        {
            var click_args = new RoutedEventArgs(ButtonBase.ClickEvent);
            btn_cal.RaiseEvent(click_args);
        }

        /// <summary>
        /// Refills the list with one row per matching code, highlights the first row and opens the
        /// popup if it is closed. An empty result leaves the list cleared and the popup as it was.
        /// </summary>
        private void fill_options_from_code_list_items(Weldalio.Sdk.Quotes.CodeListReplyData reply, string query_key)
        {
            option_listbox.Items.Clear();
            if (reply.data.Count == 0)
                return;
            int index = 0;
            foreach (var code_item in reply.data)
            {
                var elf_item = new WarnKeyboardElfItem(this) { code_item = code_item };
                var list_item = new ListBoxItem { Content = elf_item };
                option_listbox.Items.Add(list_item);
                if (index == 0)
                {
                    ListBoxItemExtension.SetBackgroundKey(list_item, "Brush.HighLight");
                }
                index++;
            }
            if (!pop_up.IsOpen)
            {
                pop_up.IsOpen = true;
            }
        }

        /// <summary>
        /// Closes the popup and loads the chosen security's name; InitAddDialogData then starts a
        /// calculation for it.
        /// </summary>
        public void on_result_item_click(WarnKeyboardElfItem option_item)
        {
            pop_up.IsOpen = false;
            var sec = new Security(option_item.code_item.market, option_item.code_item.code);
            var request_args = new Weldalio.Sdk.Quotes.RealtimeRequestArgs(new List<Security>() { sec }, list_fields);
            DataService.Current.Provider.SendRequest(request_args).DoneUI((requestor, data) =>
            {
                var replay = (data as Weldalio.Sdk.Quotes.RealtimeReplyData);
                InitAddDialogData(replay, sec);
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
            });
        }

        /// <summary>
        /// Only a reply that contains the requested security changes anything. The box then shows
        /// code and name, the tag is kept so mouse presses can restore that text, and a calculation
        /// starts.
        /// </summary>
        private void InitAddDialogData(Weldalio.Sdk.Quotes.RealtimeReplyData replay, Security sec)
        {
            if (replay.data.ContainsKey(sec))
            {
                var row = replay.data[sec];
                string name = string.Empty;
                name = row[QuoteField.security_name].ValueAs<string>();
                main_textbox.Text = sec.Code.ToString() + " " + name;
                main_textbox.Tag = new WarnTag(sec, name);
                _security = sec;
                list_data.Clear();
                btn_cal.Focus();
                btn_cal_click();
            }
        }

        /// <summary>
        /// Builds the menu title from the enabled note options. No options or all three give the
        /// generic title; otherwise the enabled names are joined with &amp;, so sell and buy alone
        /// give their two names with &amp; between.
        /// </summary>
        private void change_menu_title_name()
        {
            var names = new List<string>();
            if (check_menu_instance.get_instance().Option_DaBan)
            {
                names.Add("打板资金");
            }
            if (check_menu_instance.get_instance().Option_Sell)
            {
                names.Add("被动卖出");
            }
            if (check_menu_instance.get_instance().Option_Buy)
            {
                names.Add("被动买入");
            }
            string title = "";
            if (names.Count == 0 || names.Count == 3)
            {
                title = "备注";
            }
            else
            {
                for (int i = 0; i < names.Count; i++)
                {
                    if (i > 0)
                    {
                        title += "&";
                    }
                    title += names[i];
                }
            }
            tb_title.Text = title;
        }

        /// <summary>
        /// Builds the menu that switches the three note options shared through check_menu_instance.
        /// Each click redraws the grid and rebuilds the title.
        /// </summary>
        private ContextMenu MakeDisplayMenu()
        {
            var display_menu = new ContextMenu();

            var item_all = new MenuItem();
            display_menu.Items.Add(item_all);
            item_all.Header = "全选";
            // Select-all turns every option on if any is off, and turns them all off when all
            // three are already on.
            item_all.Click += new RoutedEventHandler((sender, e) =>
            {
                var options = check_menu_instance.get_instance();
                if (!options.Option_Buy || !options.Option_DaBan || !options.Option_Sell)
                {
                    options.Option_DaBan = true;
                    options.Option_Sell = true;
                    options.Option_Buy = true;
                }
                else
                {
                    options.Option_DaBan = false;
                    options.Option_Sell = false;
                    options.Option_Buy = false;
                }
                change_menu_title_name();
                out_put_data();
            });

            var item_daban = new MenuItem();
            display_menu.Items.Add(item_daban);
            item_daban.Header = "打板资金";
            item_daban.Click += new RoutedEventHandler((sender, e) =>
            {
                check_menu_instance.get_instance().Option_DaBan = !check_menu_instance.get_instance().Option_DaBan;
                out_put_data();
                change_menu_title_name();
            });

            var item_sell = new MenuItem();
            display_menu.Items.Add(item_sell);
            item_sell.Header = "被动卖出";
            item_sell.Click += new RoutedEventHandler((sender, e) =>
            {
                check_menu_instance.get_instance().Option_Sell = !check_menu_instance.get_instance().Option_Sell;
                out_put_data();
                change_menu_title_name();
            });

            var item_buy = new MenuItem();
            display_menu.Items.Add(item_buy);
            item_buy.Header = "被动买入";
            item_buy.Click += new RoutedEventHandler((sender, e) =>
            {
                check_menu_instance.get_instance().Option_Buy = !check_menu_instance.get_instance().Option_Buy;
                out_put_data();
                change_menu_title_name();
            });

            // Checkmarks are synced each time the menu opens by matching each item's header text,
            // so the headers set above and the strings compared here must stay identical.
            display_menu.IsVisibleChanged += new DependencyPropertyChangedEventHandler((sender, e) =>
            {
                if (!(bool)e.NewValue)
                    return;
                var options = check_menu_instance.get_instance();
                foreach (var item in display_menu.Items)
                {
                    var menu_item = item as MenuItem;
                    if (menu_item == null)
                        continue;
                    var header = menu_item.Header.ToString();
                    if (header == "全选")
                    {
                        menu_item.IsChecked = options.Option_Buy && options.Option_DaBan && options.Option_Sell;
                    }
                    else if (header == "打板资金")
                    {
                        menu_item.IsChecked = options.Option_DaBan;
                    }
                    else if (header == "被动卖出")
                    {
                        menu_item.IsChecked = options.Option_Sell;
                    }
                    else if (header == "被动买入")
                    {
                        menu_item.IsChecked = options.Option_Buy;
                    }
                }
            });
            return display_menu;
        }
    }
}
