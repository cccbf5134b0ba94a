/*
 * Collects tick data for one security, merges ticks into trades, and draws a 20-row chart of buy
 * and sell amounts. It also builds a remarks column for a DataGrid. A reply from OnHandleReply
 * fills the shared dictionary dic_index_to_price_volume under lock_obj, then calls request_next on
 * the UI thread. request_next rebuilds the merged trade list with deal_data_to_every_trade, calls
 * out_put_data, sets the slider bounds, subscribes to live pushes when today is selected, and
 * redraws the chart with out_put_trade_map. Push ticks go into the same dictionary under the same
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Sdk;
using System.ComponentModel.Composition;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using System.Timers;
using Weldalio.Core;
using Weldalio.UI.Controls;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.TransactionDetails
{
    /// <summary>
    /// BigTradeAnlysis.xaml 的交互逻辑
    /// </summary>
    public partial class BigTradeAnlysis : UserControl, IWeakEventListener
    {
        void BindTemplateColumnWithCount(DataGridAutoGeneratingColumnEventArgs e)
        {
            System.Windows.Controls.Primitives.DataGridColumnHeader header = new System.Windows.Controls.Primitives.DataGridColumnHeader();
            // Any earlier panel_beizhu is emptied and dropped each time this runs, so its old
            // children are released before the new header is built.
            if (panel_beizhu != null)
            {
                panel_beizhu.Children.Clear();
                panel_beizhu = null;
            }
            //新建主列的第一行
            menu_button = new Button
            {
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                Content = "备注▼",
                Width = 142,
                FontSize = 14,
            };
            // Each call makes a new button with its own handler, which anchors DisplayMenu below
            // that button and opens it.
            menu_button.Click += (sender, e1) =>
            {
                DisplayMenu.PlacementTarget = menu_button;
                DisplayMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                DisplayMenu.IsOpen = true;
            };
            header.Content = menu_button;
            header.SetValue(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);

            DataGridTemplateColumn column = new DataGridTemplateColumn
            {
                Header = header,
            };
            DataTemplate dataTemplate = new DataTemplate();
            // The factory creates a Label for every cell, each built with the property values set
            // below.
            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(Label));
            textBlockFactory.SetValue(Label.VerticalAlignmentProperty, VerticalAlignment.Top);
            textBlockFactory.SetValue(Label.VerticalContentAlignmentProperty, VerticalAlignment.Top);
            textBlockFactory.SetValue(Label.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            textBlockFactory.SetValue(Label.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            textBlockFactory.SetValue(Label.PaddingProperty, new Thickness(0));
            textBlockFactory.SetValue(Label.MarginProperty, new Thickness(0));
            SpecialConvert convert = new SpecialConvert();
            Binding binding = new Binding(e.PropertyName)
            {
                Converter = convert,
            };
            // Giving the factory a Binding binds each cell's Content to its own row item, rather
            // than storing the Binding object as content.
            textBlockFactory.SetValue(Label.ContentProperty, binding);
            dataTemplate.VisualTree = textBlockFactory;
            column.CellTemplate = dataTemplate;
            // SetResourceReference makes the header background follow the resource key, so it
            // changes if that resource is replaced.
            if (Bratenor.Current.is_enable_blur == true)
            {
                header.SetResourceReference(ContentControl.BackgroundProperty, "Brush.NotificationCenterWin10");
            }
            // Assigning e.Column makes the grid use this column instead of the one it generated.
            e.Column = column;
        }

        /// <summary>
        /// 处理请求得到的数据
        /// </summary>
        public void OnHandleReply(Requestor requestor, ReplyData data)
        {
            // Each failed check below shows the same message through request_next, which resets
            // the view. Any exception is swallowed, leaving the view as it was.
            try
            {
                m_timer_time_out.Stop();
                // The requestor is handed to GC_Timer_Instance, and request_next later releases
                // such requests through ClearNow.
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                transaction_detail_ReplyData detailReply = data as transaction_detail_ReplyData;
                // A reply for a different security is handled the same way as an empty reply.
                if (detailReply.code != _security)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        request_next("该日期暂无交易数据，请重新选择日期");
                    }));
                    return;
                }
                Weldalio.Sdk.RequestArgs requestargs = requestor.request_args;
                if (requestargs == null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        request_next("该日期暂无交易数据，请重新选择日期");
                    }));
                    return;
                }
                if (detailReply.data.Count <= 0)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        request_next("该日期暂无交易数据，请重新选择日期");
                    }));
                    return;
                }
                // This lock is shared with the push handler and deal_data_to_every_trade. Each
                // tick is keyed by its date_time field, so a repeated key overwrites the earlier
                // tick. The fourth slot of data_struct receives Item1.
                lock (lock_obj)
                {
                    foreach (var item in detailReply.data)
                    {
                        double time = item.Item2[QuoteField.date_time].ValueAs<double>();
                        double price = item.Item2[QuoteField.latest].ValueAs<double>();
                        double vol = item.Item2[QuoteField.transaction_volume].ValueAs<double>();
                        double volclass = item.Item2[QuoteField.volclass].ValueAs<double>();
                        int index = item.Item1;
                        dic_index_to_price_volume[time] = new data_struct(price, vol, volclass, index);
                    }
                }
                System.GC.Collect();
                // Invoke waits until the UI thread has run request_next with empty text, which
                // takes the data-processing path.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    request_next("");
                }));
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Non-empty text is the failure path: it shows the text, re-enables the controls and
        /// clears the chart. Empty text rebuilds everything from the stored ticks.
        /// </summary>
        public void request_next(string show_text)
        {
            if (string.IsNullOrEmpty(show_text) == false)
            {
                list_data.Clear();
                list_show_data.Clear();
                tb_total.Text = show_text;
                btn_cal.IsEnabled = true;
                slider.IsEnabled = true;
                btn_clear.IsEnabled = true;
                tb1.IsEnabled = true;
                main_textbox.IsEnabled = true;
                picker.IsEnabled = true;
                // The 21 new slots are all null, so out_put_trade_map finds no nonzero amount and
                // collapses all 20 rows.
                list_every_trade = new every_trade_struct[21];
                out_put_trade_map();
                return;
            }
            // Trades must be rebuilt before out_put_data runs, because they are cleared and
            // refilled here.
            deal_data_to_every_trade();
            out_put_data(false);
            if (newest_datetime > 0)
            {
                DateTime newestTime = converter.to_datetime(newest_datetime, -28800, false);
                // A last tick at 14:59 is moved to 15:00, so the slider's right end reaches the
                // close instead of stopping one minute short.
                if (newestTime.Hour == 14 && newestTime.Minute == 59)
                {
                    newestTime = newestTime.AddMinutes(1);
                }
                slider.right_value = newestTime;
                slider.right_value_max = newestTime;
            }
            else
            {
                // With no tick seen yet, only the upper bound is set to 15:00 today and the
                // current right value is left unchanged.
                slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            }
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            // Live pushes are requested only when today's date is picked. Any earlier subscription
            // is cancelled first, so only one push handler feeds the dictionary.
            if (picker.SelectedDate.Value == DateTime.Today)
            {
                TraderDetailSubscriptionArgs args = new TraderDetailSubscriptionArgs("BigTradeAnlysis.subscribe", _security, request_fileds);
                if (data_subscriptor != null)
                {
                    data_subscriptor.Cancel();
                }
                data_subscriptor = DataService.Current.Provider.SendSubscription(args);
                // The handler runs on the UI thread. Each tick is written both to the shared
                // dictionary and to temp_dic, which holds only this push sorted by key.
                // deal_push_data therefore receives just the new ticks, and errors while applying
                // them are swallowed.
                data_subscriptor.SetPushHandlerByUiThread((sender, data) =>
                {
                    TraderDetailPushdata detailPush = data as TraderDetailPushdata;
                    if (detailPush.code != _security)
                    {
                        return;
                    }
                    SortedList<double, data_struct> temp_dic = new SortedList<double, data_struct>();
                    lock (lock_obj)
                    {
                        foreach (var item in detailPush.data)
                        {
                            double time = item.Item2[QuoteField.date_time].ValueAs<double>();
                            double price = item.Item2[QuoteField.latest].ValueAs<double>();
                            double vol = item.Item2[QuoteField.transaction_volume].ValueAs<double>();
                            double volclass = item.Item2[QuoteField.volclass].ValueAs<double>();
                            int index = item.Item1;
                            dic_index_to_price_volume[time] = new data_struct(price, vol, volclass, index);
                            temp_dic[time] = new data_struct(price, vol, volclass, index);
                        }
                    }
                    try
                    {
                        deal_push_data(temp_dic);
                        out_put_trade_map();
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
            // The chart is redrawn on both paths, whether or not a subscription was made.
            out_put_trade_map();
            //这边一定要调用，否则会内存溢出
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GC_Timer_Instance.GetInstance().ClearNow();
            }));
            System.GC.Collect();
        }

        /// <summary>
        /// Slots 1 to 20 of list_every_trade are drawn into list_labei row 20-i, so slot 20 lands
        /// in row 0 and slot 1 in row 19. Slot 0 is never drawn.
        /// </summary>
        void out_put_trade_map()
        {
            // The maximum is taken over every slot, slot 0 included, so an undrawn slot 0 can
            // still set the scale.
            double max_money = 0;
            bool is_all_0 = true;
            foreach (every_trade_struct every in list_every_trade)
            {
                if (every != null)
                {
                    if (every.buy_money > 0 || every.sell_money > 0)
                    {
                        if (every.buy_money + every.sell_money > max_money)
                        {
                            max_money = every.buy_money + every.sell_money;
                            is_all_0 = false;
                        }
                    }
                }
            }
            // is_all_0 stays true only when no slot has a positive amount, and then every row is
            // hidden.
            if (is_all_0 == true)
            {
                for (int i = 0; i < 20; i++)
                {
                    list_labei[i].Visibility = Visibility.Collapsed;
                }
                return;
            }
            double[] vol = new double[20];
            // Bars scale so that the largest buy plus sell total spans the full 100 units.
            double total_width = 100;
            for (int i = 1; i < 21; i++)
            {
                if (list_every_trade[i] != null)
                {
                    foreach (object obj in list_labei[20 - i].Children)
                    {
                        if (obj is TextBlock)   //成交额
                        {
                            (obj as TextBlock).SetForegroundKey("Brush.Text");
                            (obj as TextBlock).Text = ((list_every_trade[i].buy_money + list_every_trade[i].sell_money) / 10000.0).ToString("F0") + "万";
                            // The row's total is kept for the visibility pass below. Rows with a
                            // null slot keep a total of 0.
                            vol[20 - i] = list_every_trade[i].buy_money + list_every_trade[i].sell_money;
                        }
                        else if (obj is Rectangle)   //每一档的数据
                        {
                            (obj as Rectangle).ToolTip = "主买" + (list_every_trade[i].buy_money / 10000.0).ToString("F0") + "万元," +
                                "主卖" + (list_every_trade[i].sell_money / 10000.0).ToString("F0") + "万元";

                            ToolTipService.SetShowDuration(obj as Rectangle, 15000);  //弹出窗口停留15秒
                            ToolTipService.SetInitialShowDelay(obj as Rectangle, 100);//设置出现延迟0.1秒
                            // The Tag selects which side a rectangle shows. For example, with
                            // max_money 500000, buy 200000 and sell 100000, the buy bar gets 40,
                            // the sell bar 20 and the Border the remaining 40.
                            if ((obj as Rectangle).Tag.ToString() == "主买")
                            {
                                (obj as Rectangle).Width = list_every_trade[i].buy_money / max_money * total_width;
                            }
                            else
                            {
                                (obj as Rectangle).Width = list_every_trade[i].sell_money / max_money * total_width;
                            }
                        }
                        else if (obj is Border) //底色
                        {
                            (obj as Border).Width = (total_width - (list_every_trade[i].buy_money + list_every_trade[i].sell_money) / max_money * total_width) > 0 ?
                                (total_width - (list_every_trade[i].buy_money + list_every_trade[i].sell_money) / max_money * total_width) : 0;
                        }
                    }
                }
            }
            // Rows from the first nonzero row to the last one are shown, inclusive. For example,
            // with totals only in rows 3 and 7, rows 3 through 7 are visible, including empty rows
            // 4 to 6.
            int first_no_nonzero = -1;
            int last_no_nonzero = -1;
            bool isok = true;
            for (int i = 0; i < 20; i++)
            {
                if (vol[i] > 0)
                {
                    if (isok == true)
                    {
                        first_no_nonzero = i;
                        last_no_nonzero = i;
                        isok = false;
                    }
                    else
                    {
                        if (i > last_no_nonzero)
                        {
                            last_no_nonzero = i;
                        }
                    }
                }
            }
            for (int i = 0; i < 20; i++)
            {
                if (first_no_nonzero >= 0 && last_no_nonzero >= 0 && i >= first_no_nonzero && i <= last_no_nonzero)
                {
                    list_labei[i].Visibility = Visibility.Visible;
                }
                else
                {
                    list_labei[i].Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Rebuilds list_all_trade_data from the stored ticks and recomputes the limit-price
        /// totals. For example, buy ticks keyed 100 and 101 followed by a sell tick keyed 105 give
        /// two trades: ticks 100 and 101 merged, and tick 105 alone. An empty dictionary yields no
        /// trades.
        /// </summary>
        void deal_data_to_every_trade()
        {
            list_all_trade_data.Clear();
            list_show_data.Clear();
            int index = 0;  //序号
            double total_money = 0;   //每一笔交易总额
            double total_trade_vol = 0;   //每一笔交易总量
            double com_time = -1;   //比较时间
            int com_volclass = -1;  //比较买卖类型
            double back_time = -1;   //通过上一笔回溯上笔
            // The big_trade totals are only reset here. This method adds nothing to them.
            trade_on_upper_limit = 0;
            trade_on_lowwer_limit = 0;
            big_trade_on_upper_limit = 0;
            big_trade_on_lowwer_limit = 0;
            // Holds the ticks of the trade currently being built.
            List<data_struct> list_single_trade_data = new List<data_struct>();
            lock (lock_obj)
            {
                // Merging compares each tick only with the one just before it, so the result
                // depends on the order in which the dictionary enumerates its keys.
                foreach (var item in dic_index_to_price_volume)
                {
                    double time = item.Key;
                    // A tick's amount is its price times its volume.
                    double money = item.Value.price * item.Value.vol;
                    double vol = item.Value.vol;
                    int volclass = (int)item.Value.volclass;
                    double every_time = item.Value.time;
                    double every_price = item.Value.price;
                    if (index == 0)
                    {
                        total_money = money;
                        total_trade_vol = vol;
                        com_time = time;
                        com_volclass = volclass;
                        back_time = every_time;
                        list_single_trade_data.Add(new data_struct(every_price, vol, volclass, every_time));
                        // newest_datetime is never reset here, so it only grows across calls. It
                        // is compared against the value's time field, not the key.
                        if (every_time > newest_datetime)
                        {
                            newest_datetime = (long)every_time;
                        }
                        if (dic_index_to_price_volume.Count == 1)
                        {
                            list_all_trade_data.Add(new per_trade_data_struct(total_money, every_price, total_trade_vol, com_volclass, back_time, list_single_trade_data));
                        }
                        // Limit-price amounts are added per tick, whatever the grouping, using an
                        // exact equality test on price.
                        if (every_price == _uplimit_price)
                        {
                            trade_on_upper_limit += money;
                        }
                        else if (every_price == _lowerlimit_price)
                        {
                            trade_on_lowwer_limit += money;
                        }
                    }
                    else
                    {
                        // A tick joins the open trade only if its key is exactly one more than the
                        // previous key and its buy/sell class matches.
                        if (com_time + 1 == item.Key && com_volclass == volclass)    //说明这两笔看成一笔交易
                        {
                            total_money += money;
                            total_trade_vol += vol;
                            list_single_trade_data.Add(new data_struct(every_price, vol, volclass, every_time));
                            if (every_price == _uplimit_price)
                            {
                                trade_on_upper_limit += money;
                            }
                            else if (every_price == _lowerlimit_price)
                            {
                                trade_on_lowwer_limit += money;
                            }
                        }
                        else  //说明是两笔不同的交易
                        {
                            // Closing the previous trade uses the last price of the trade being
                            // closed, and time, side and volume are the closed trade's own values.
                            list_all_trade_data.Add(new per_trade_data_struct(total_money, list_single_trade_data[list_single_trade_data.Count - 1].price, total_trade_vol, com_volclass, back_time, list_single_trade_data));
                            // A new list is started after closing, so the trade just added keeps
                            // its own tick list.
                            total_money = money;
                            total_trade_vol = vol;
                            list_single_trade_data = new List<data_struct>();
                            list_single_trade_data.Add(new data_struct(every_price, vol, volclass, every_time));
                            if (every_price == _uplimit_price)
                            {
                                trade_on_upper_limit += money;
                            }
                            else if (every_price == _lowerlimit_price)
                            {
                                trade_on_lowwer_limit += money;
                            }
                        }
                        // On both branches the comparison base moves to the current tick, so the
                        // next tick is tested against this one.
                        com_time = time;
                        com_volclass = volclass;
                        back_time = every_time;
                        if (every_time > newest_datetime)
                        {
                            newest_datetime = (long)every_time;
                        }
                        // The last tick is flushed here because the loop has no trailing step
                        // after it. With a single tick the index == 0 branch runs instead and
                        // flushes that lone trade itself.
                        if (index == dic_index_to_price_volume.Count - 1)
                        {
                            list_all_trade_data.Add(new per_trade_data_struct(total_money, every_price, total_trade_vol, com_volclass, back_time, list_single_trade_data));
                        }
                    }
                    index++;
                }
            }
        }
    }
}
