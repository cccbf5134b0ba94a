/*
 * Turns transaction-detail replies and pushes for one security into grouped trades and a 21-row
 * money bar chart, and also builds the remark column of the grid. OnHandleReply stores each reply
 * record in dic_index_to_price_volume under lock_obj. It then calls request_next on the UI thread,
 * which either resets the view with a message or aggregates the records through
 * deal_data_to_every_trade. On the aggregation path it also sets the slider's time range and, for
 * today's date, subscribes to pushes that merge more records into the same dictionary.
 * out_put_trade_map draws list_every_trade into the rows of list_labei, scaling every bar against
 * the largest buy-plus-sell total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using System.Collections;
using System.Timers;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;



using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;
using Label = System.Windows.Controls.Label;
using Weldalio.UI.Controls;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis3 : UserControl,IWeakEventListener
    {
        private void BindTemplateColumnWithCount(DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridColumnHeader columnHeader = new DataGridColumnHeader();
            // Any panel_beizhu left from an earlier call is emptied and released before the header
            // is rebuilt.
            if (panel_beizhu != null)
            {
                panel_beizhu.Children.Clear();
                panel_beizhu = null;
            }
            menu_button = new Button()
            {
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                Content = "备注▼",
                Width = 75,
                FontSize = 14
            };

            // The handler reads the menu_button field when clicked, so the menu opens below
            // whatever button the field holds at that moment.
            menu_button.Click += (sender, e1) =>
            {
                DisplayMenu.PlacementTarget = menu_button;
                DisplayMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                DisplayMenu.IsOpen = true;
            };

            columnHeader.Content = menu_button;
            columnHeader.SetValue(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Left);

            DataGridTemplateColumn templateColumn = new DataGridTemplateColumn();
            templateColumn.Header = columnHeader;
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory textFactory = new FrameworkElementFactory(typeof(Label));
            textFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
            textFactory.SetValue(System.Windows.Controls.Control.VerticalContentAlignmentProperty, VerticalAlignment.Top);
            textFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left);
            textFactory.SetValue(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Left);
            textFactory.SetValue(Control.PaddingProperty, new Thickness(0));
            textFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0));
            SpecialConvert converter = new SpecialConvert();
            // The binding path is the generated column's property name, so each row's value for
            // that property passes through SpecialConvert before it is displayed.
            Binding binding = new Binding(e.PropertyName);
            binding.Converter = converter;
            textFactory.SetValue(ContentControl.ContentProperty, binding);
            template.VisualTree = textFactory;
            templateColumn.CellTemplate = template;
            if (Bratenor.Current.is_enable_blur) 
            {
                columnHeader.SetBackgroundKey("Brush.NotificationCenterWin10");
            }
            // Assigning e.Column makes the grid use this template column in place of the one it
            // generated.
            e.Column = templateColumn;
            
        }
     

      
      
        /// <summary>
        /// Receives a transaction-detail reply, merges its records into the shared dictionary, and
        /// hands the rest of the work to request_next on the UI thread.
        /// </summary>
        public void OnHandleReply(Requestor requestor, ReplyData data)
        {
            // Any exception thrown in the body is caught and discarded, and request_next is not
            // called for that reply.
            try
            {
                // The timeout timer is stopped before any check, so a reply that is later rejected
                // still cancels it.
                m_timer_time_out.Stop();
                transaction_detail_ReplyData rdata = data as transaction_detail_ReplyData;
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                // A reply for another code, a requestor without request args, or a reply with no
                // records all end the same way. Each calls request_next with the no-data message,
                // which clears the lists and re-enables the inputs.
                if (rdata.code != _security)
                {
                    this.Dispatcher.Invoke((System.Action)delegate
                    {
                        request_next("  该日期暂无交易数据");
                    });
                    return;
                }

                RequestArgs request_args = requestor.request_args;
                if (request_args == null)
                {
                    this.Dispatcher.Invoke((System.Action)delegate
                    {
                        request_next("  该日期暂无交易数据");
                    });
                    return;
                }
                
                if (rdata.data.Count < 1)
                {
                    this.Dispatcher.Invoke((System.Action)delegate 
                    {
                        request_next("  该日期暂无交易数据");
                    });
                    return;
                }
                // Records are keyed by their date_time value, so a repeated key overwrites the
                // earlier record. lock_obj is shared with the push handler and
                // deal_data_to_every_trade.
                lock (lock_obj)
                {
                    foreach (var per_data in rdata.data) 
                    {
                        double timestamp = per_data.Item2[QuoteField.date_time].ValueAs<double>();
                        double price = per_data.Item2[QuoteField.latest].ValueAs<double>();
                        double volum = per_data.Item2[QuoteField.transaction_volume].ValueAs<double>();
                        double volclass = per_data.Item2[QuoteField.volclass].ValueAs<double>();
                        // Item1 is passed as the fourth data_struct argument.
                        int numb = per_data.Item1;
                        dic_index_to_price_volume[timestamp] = 
                            new data_struct(
                                price, 
                                volum, 
                                volclass, 
                                numb);
                    }
                }

                GC.Collect();
                // Empty text selects the aggregation path of request_next. Invoke blocks this
                // thread until that UI work is done.
                this.Dispatcher.Invoke((System.Action)delegate
                {
                    request_next("");
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Non-empty text is shown as a state message and resets the view and inputs. Empty text
        /// renders the stored records and, for today, starts the push subscription.
        /// </summary>
        public void request_next(string show_text)
        {
            if (!string.IsNullOrEmpty(show_text))
            {
                list_data.Clear();
                list_show_data.Clear();
               
                tb_state.Text = show_text;
                btn_cal.IsEnabled = true;
                slider.IsEnabled = true;
                btn_clear.IsEnabled = true;
                tb1.IsEnabled = true;
                tb2.IsEnabled = true;
                main_textbox.IsEnabled = true;
                picker.IsEnabled = true;
                // A fresh array of 21 null entries makes out_put_trade_map find no positive total,
                // so it collapses every row.
                list_every_trade = new every_trade_struct[21] ;
                out_put_trade_map();
                return;
            }
            // deal_data_to_every_trade raises newest_datetime, and the slider bounds below depend
            // on that value.
            deal_data_to_every_trade();
            out_put_data(false);
            if (newest_datetime > 0)
            {
                DateTime newest_date_time_check = converter.to_datetime(newest_datetime, -28800);
                // A latest time of 14:59 is moved to 15:00 so the slider's right end reaches
                // 15:00.
                if (newest_date_time_check.Hour == 14 && newest_date_time_check.Minute == 59)
                {
                    newest_date_time_check = newest_date_time_check.AddMinutes(1);
                }
                slider.right_value = newest_date_time_check;
                slider.right_value_max = newest_date_time_check;
            }
            else 
            {
                // With no record time, only the right maximum is set to 15:00 today, and
                // slider.right_value keeps its current value.
                slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0); 
            }
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30,0);
            // Only today's date subscribes to pushes; for other dates the single reply is final.
            if (picker.SelectedDate.Value == DateTime.Today) 
            {
                TraderDetailSubscriptionArgs subargs = new TraderDetailSubscriptionArgs("BigTradeAnlysis.subscribe", _security, request_fileds);

                // The previous subscription is cancelled first, so only one push handler feeds the
                // dictionary.
                if (data_subscriptor != null)
                {
                    data_subscriptor.Cancel();
                }
                data_subscriptor = DataService.Current.Provider.SendSubscription(subargs);
                
                // Each push is handled on the UI thread. Its records go into the shared dictionary
                // under lock_obj and into a per-push SortedList ordered by key, and only that
                // SortedList is passed to deal_push_data.
                data_subscriptor.SetPushHandlerByUiThread((sender, data) =>
                {
                    TraderDetailPushdata per_data = data as TraderDetailPushdata;
                    if (per_data.code != _security)
                        return;

                    SortedList<double, data_struct> single_push_list = new SortedList<double, data_struct>();
                    lock (lock_obj) 
                    {
                        foreach (var single_data_to_push in per_data.data) 
                        {
                            double timestamp = single_data_to_push.Item2[QuoteField.date_time].ValueAs<double>();
                            double price =single_data_to_push.Item2[QuoteField.latest].ValueAs<double>();
                            double volum = single_data_to_push.Item2[QuoteField.transaction_volume].ValueAs<double>();
                            double volclass = single_data_to_push.Item2[QuoteField.volclass].ValueAs<double>();
                            int numb = single_data_to_push.Item1;
                            dic_index_to_price_volume[timestamp] =
                                new data_struct(
                                    price,
                                    volum,
                                    volclass,
                                    numb);
                            single_push_list[timestamp] = new data_struct(price, volum, volclass, numb);
                        }
                    }
                    // An exception while applying one push is discarded, and the handler stays
                    // attached for later pushes.
                    try
                    {
                        deal_push_data(single_push_list);
                        out_put_trade_map();
                    }
                    catch (Exception)
                    {
                    }
                });
            }

            out_put_trade_map();
            // BeginInvoke queues the clear after the current UI work instead of running it inline.
            Dispatcher.BeginInvoke((System.Action)delegate
                {
                    GC_Timer_Instance.GetInstance().ClearNow();
                });
            GC.Collect();

        }

        /// <summary>
        /// Entry i from 1 to 20 of list_every_trade is drawn into row 20 - i, so entry 20 becomes
        /// row 0. Entry 0 counts toward the maximum but is never drawn.
        /// </summary>
        private void out_put_trade_map()
        {
            // max ends as the largest buy-plus-sell total among entries that have any positive
            // money. If no entry qualifies, is_need_clear stays true.
            double max = 0;
            bool is_need_clear = true;
            foreach (var per_map_data in list_every_trade)
            {
                if (per_map_data == null)
                    continue;
                if (per_map_data.buy_money <= 0 && per_map_data.sell_money <= 0)
                    continue;
                if (per_map_data.buy_money + per_map_data.sell_money > max)
                {
                    max = per_map_data.buy_money + per_map_data.sell_money;
                    is_need_clear = false;
                }
            }
            if (is_need_clear)
            {

                for (int j = 0; j <= 20; j++)
                {
                    list_labei[j].Visibility = Visibility.Collapsed;
                }
                return;
            }
            double[] dou = new double[20];
            // Bars are scaled so the largest total spans max_width. Example: with max 1,000,000,
            // buy 300,000 and sell 200,000, the buy rectangle is 18 wide, the sell rectangle 12,
            // and the filler border 60 - 30 = 30.
            double max_width = 60;
            for (int i = 1; i < 21; i++)
            {
                if (list_every_trade[i] == null)
                    continue;

                foreach (object obj_sub in list_labei[20 - i].Children)
                {
                    if (obj_sub is TextBlock)
                    {
                        (obj_sub as TextBlock).SetResourceReference(Control.ForegroundProperty, "Brush.Text");
                        (obj_sub as TextBlock).Text = 
                            ((list_every_trade[i].buy_money + list_every_trade[i].sell_money) / 10000.0).ToString("F0") + "万";
                        // dou keeps each drawn row's total so the visible row range can be
                        // computed after the loop.
                        dou[20 - i] = list_every_trade[i].buy_money + list_every_trade[i].sell_money;

                    }
                    // A Border whose child is a DockPanel holds the two bars. Any other Border is
                    // filler, sized to the width left after the total and never below zero.
                    if (obj_sub is Border)
                    {
                        if ((obj_sub as Border).Child is DockPanel)
                        {
                            DockPanel docpan = (obj_sub as Border).Child as DockPanel;
                            foreach (var sub_map_item in docpan.Children)
                            {
                                if (sub_map_item is Rectangle)
                                {
                                    (sub_map_item as Rectangle).ToolTip = "主买" + (list_every_trade[i].buy_money / 10000.0).ToString("F0") + "万元,主卖" + (list_every_trade[i].sell_money / 10000.0).ToString("F0") + "万元";
                                    ToolTipService.SetShowDuration(sub_map_item as Rectangle, 15000);
                                    ToolTipService.SetInitialShowDelay(sub_map_item as Rectangle, 100);
                                    // A rectangle tagged with the buy string gets the buy width; a
                                    // rectangle with any other tag gets the sell width.
                                    if ((sub_map_item as Rectangle).Tag.ToString() == "主买")
                                        (sub_map_item as Rectangle).Width = (list_every_trade[i].buy_money) / max * max_width;

                                    else
                                        (sub_map_item as Rectangle).Width = (list_every_trade[i].sell_money) / max * max_width;
                                }
                            }
                        }
                        else
                        {
                            (obj_sub as Border).Width = (max_width - (list_every_trade[i].buy_money + list_every_trade[i].sell_money) / max * max_width) > 0 ? (max_width - (list_every_trade[i].buy_money + list_every_trade[i].sell_money) / max * max_width) : 0;
                        }
                    }
                }
            }
            // first and last mark the lowest and highest rows with a positive total. Rows between
            // them stay visible even with a zero total, so gaps keep their place. Row 20 is never
            // written to dou, so it is always collapsed here.
            int first = -1;
            int last = -1;
            bool is_first = true;
            for (int i = 0; i < 20; i++)
            {
                if (dou[i] > 0)
                {
                    if (is_first)
                    {
                        first = i;
                        last = i;
                        is_first = false;
                    }
                    else
                    {
                        if (i > last)
                        {
                            last = i;
                        }
                    }
                }
            }
            for (int j = 0; j <= 20; j++)
            {
                if (first >= 0 && last >= 0 && j >= first && j <= last)
                {
                    list_labei[j].Visibility = Visibility.Visible;
                }
                else
                    list_labei[j].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Groups the stored records into trades. A record joins the current group only when its
        /// key is exactly the previous key plus one and its volclass matches; otherwise the group
        /// is closed into list_all_trade_data. Example: keys 100 and 101 with class 1 merge, key
        /// 103 starts a new group, and both groups are emitted.
        /// </summary>
        private void deal_data_to_every_trade()
        {
            list_all_trade_data.Clear();
            list_show_data.Clear();
            int count = 0;
            double price_multip_volume = 0;//每笔成交的价格成交金额
            double volume = 0;//每笔成交成交量
            double last_time = -1;//上笔成交索引
            int last_volclass = -1;
            double last_volclass_start_time = -1;
            // The limit-price totals restart on every run. The big-trade totals are also zeroed,
            // but this method never adds to them.
            trade_on_upper_limit = 0;
            trade_on_lowwer_limit = 0;
            big_trade_on_upper_limit = 0;
            big_trade_on_lowwer_limit = 0;

            List<data_struct> list_per_trade_detail = new List<data_struct>();
            lock (lock_obj) 
            {
                foreach (var item in dic_index_to_price_volume)
                {
                    double cur_time = item.Key; //时间
                    // Money is price times volume; for example, 10.5 × 2000 = 21000.
                    double cur_total_money = item.Value.price * item.Value.vol;//这次交易金额
                    double cur_volume = item.Value.vol;//这次交易股数
                    int cur_volclass = (int)item.Value.volclass;//这次成交类型
                    double cur_cur_time = item.Value.time;
                    double cur_price = item.Value.price;
                    if (count == 0)//第一笔成交
                    {
                        price_multip_volume = cur_total_money;
                        volume = cur_volume;
                        last_time = cur_time;
                        last_volclass = cur_volclass;
                        last_volclass_start_time = cur_cur_time;
                        list_per_trade_detail.Add(new data_struct(cur_price, cur_volume, cur_volclass, cur_cur_time));
                        // newest_datetime is only ever raised here, never reset, so it keeps the
                        // largest time field seen across calls.
                        if (cur_cur_time > newest_datetime)
                            newest_datetime = (long)cur_cur_time;
                        // Money counts toward a limit total only when the price equals that limit
                        // price exactly.
                        if (cur_price == _uplimit_price)
                            trade_on_upper_limit += cur_total_money;
                        else if (cur_price == _lowerlimit_price)
                            trade_on_lowwer_limit += cur_total_money;
                    }
                    else
                    {
                        if (last_time + 1 == item.Key && last_volclass == cur_volclass)//两次成交连续
                        {
                            price_multip_volume += cur_total_money;
                            volume += cur_volume;
                            list_per_trade_detail.Add(new data_struct(cur_price, cur_volume, cur_volclass, cur_cur_time));
                            if (cur_price == _uplimit_price)
                                trade_on_upper_limit += cur_total_money;
                            else if (cur_price == _lowerlimit_price)
                                trade_on_lowwer_limit += cur_total_money;
                        }
                        else//不连续
                        {
                            // The closed group takes the price of its last detail and
                            // last_volclass_start_time. Because that value is updated after every
                            // record, it holds the time of the group's last record, not its first.
                            list_all_trade_data.Add(
                                new per_trade_data_struct(price_multip_volume,
                                                          list_per_trade_detail[list_per_trade_detail.Count - 1].price,
                                                          volume,
                                                          last_volclass,
                                                          last_volclass_start_time,
                                                          list_per_trade_detail));

                            price_multip_volume = cur_total_money;
                            volume = cur_volume;
                            // A new list is created so the closed group keeps its own detail list.
                            list_per_trade_detail = new List<data_struct>();
                            list_per_trade_detail.Add(new data_struct(cur_price, cur_volume, cur_volclass, cur_cur_time));
                            if (cur_price == _uplimit_price)
                                trade_on_upper_limit += cur_total_money;
                            else if (cur_price == _lowerlimit_price)
                                trade_on_lowwer_limit += cur_total_money;
                        }

                        last_time = cur_time;
                        last_volclass = cur_volclass;
                        last_volclass_start_time = cur_cur_time;
                        if (cur_cur_time > newest_datetime)
                            newest_datetime = (long)cur_cur_time;
                    }
                    // The last record always closes the final group. One record yields one group,
                    // and an empty dictionary leaves list_all_trade_data empty.
                    if (count == dic_index_to_price_volume.Count - 1)
                    {
                        list_all_trade_data.Add(
                            new per_trade_data_struct(
                                price_multip_volume,
                                cur_price,
                                volume,
                                last_volclass,
                                last_volclass_start_time,
                                list_per_trade_detail));
                    }


                    count++;
                }
            }
            
        }
    }
}
