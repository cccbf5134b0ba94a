/*
 * Turns detailed trade records for one security into a table column, a grouped trade list and a
 * 20-bar money chart, and keeps them updated for today's date. A request reply (OnHandleReply) or
 * a live push stores records in the shared map dic_index_to_price_volume under lock_obj.
 * request_next then rebuilds the grouped list, sets the time slider's bounds, subscribes to pushes
 * only when the picked date is today, and redraws the bars with out_put_trade_map. Reply
 * processing runs off the UI thread and marshals into request_next through the Dispatcher. Push
 * handlers already run on the UI thread.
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
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using System.Timers;
using System.Collections;
using Microsoft.Win32;
using Weldalio.Core;
using System.Windows.Threading;
using ReplyData = Weldalio.Sdk.ReplyData;

using Label = System.Windows.Controls.Label;
using Weldalio.UI.Controls;
namespace Module.TransactionDetails
{
    /// <summary>
    /// NewBigTradeAnlysis.xaml 的交互逻辑
    /// </summary>
    public partial class NewBigTradeAnlysis : UserControl, IWeakEventListener
    {
        private void BindTemplateColumnWithCount(System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            // A hand-built header object, so the button can be its content and its background can
            // change with the blur setting.
            System.Windows.Controls.Primitives.DataGridColumnHeader dgch = new System.Windows.Controls.Primitives.DataGridColumnHeader();
            //清空旧工具按钮
            if (panel_beizhu != null)
            {
                // Old tool buttons are removed and the panel reference is dropped before a new
                // header button is made.
                panel_beizhu.Children.Clear();
                panel_beizhu = null;
            }
            menu_button = new Button
            {
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent
                 ,
                Content = "备注▼"
                 ,
                Width = 75
                 ,
                FontSize = 14
            };


            // The menu is anchored to the button at click time, so it opens under whichever header
            // button is current.
            menu_button.Click += (sender, e1) =>
           {
               DisplayMenu.PlacementTarget = menu_button;
               DisplayMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
               DisplayMenu.IsOpen = true;
           };

            dgch.Content = menu_button;
            dgch.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            DataGridTemplateColumn dtc = new DataGridTemplateColumn()
            {
                Header = dgch
            };

            DataTemplate datatemplate = new DataTemplate();
            FrameworkElementFactory contentControl = new FrameworkElementFactory(typeof(Label));

            contentControl.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
            contentControl.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Top);
            contentControl.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            contentControl.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            contentControl.SetValue(Control.PaddingProperty, new Thickness(0));
            contentControl.SetValue(FrameworkElement.MarginProperty, new Thickness(0));

            SpecialConvert convert = new SpecialConvert();
            // The binding path is the name of the property the grid was about to auto-generate, so
            // the cell still shows that property's value after conversion.
            Binding bindPath = new Binding(e.PropertyName);
            bindPath.Converter = convert;
            contentControl.SetValue(ContentControl.ContentProperty, bindPath);
            datatemplate.VisualTree = contentControl;
            dtc.CellTemplate = datatemplate;
            if (Bratenor.Current.is_enable_blur)
            {
                dgch.SetBackgroundKey("Brush.NotificationCenterWin10");
            }
            // Setting e.Column makes the grid use this template column in place of its default
            // one.
            e.Column = dtc;
        }

        //获取订阅数据
        public void OnHandleReply(Requestor requestor, ReplyData data)
        {
            try
            {

                // The timeout timer stops as soon as any reply arrives, before the reply is
                // checked.
                m_timer_time_out.Stop();
                var v = data as transaction_detail_ReplyData;
                // The requestor is handed to GC_Timer_Instance, and its pending work is flushed
                // later by the ClearNow call queued in request_next.
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                // A reply for another security, a missing request_args or an empty record set all
                // end in the same "no data for this date" message. Passing a non-empty text makes
                // request_next reset the view instead of processing data.
                if (v.code != _security)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        request_next("  该日期暂无交易数据");
                    }));
                    return;
                }
                var request_args = requestor.request_args;
                if (request_args == null)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        request_next("  该日期暂无交易数据");
                    }));
                    return;
                }
                if (v.data.Count <= 0)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        request_next("  该日期暂无交易数据");
                    }));
                    return;
                }
                // Records are keyed by their date_time value, so a repeated key overwrites the
                // earlier record instead of adding one. The lock is needed because the same map is
                // written by push handlers and read by deal_data_to_every_trade.
                lock (lock_obj)
                {
                    foreach (var push_record in v.data)
                    {

                        var time = push_record.Item2[QuoteField.date_time].ValueAs<double>();
                        var price = push_record.Item2[QuoteField.latest].ValueAs<double>();
                        var vol = push_record.Item2[QuoteField.transaction_volume].ValueAs<double>();
                        var volclass = push_record.Item2[QuoteField.volclass].ValueAs<double>();
                        var buyorsell_type = push_record.Item1;
                        dic_index_to_price_volume[time] = new data_struct(price, vol, volclass, buyorsell_type);
                    }
                }

                GC.Collect();
                // Invoke blocks this reply thread until request_next has finished on the UI
                // thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    request_next("");
                }));
            }
            catch (Exception)
            {
            }
        }
        //处理数据  
        public void request_next(string show_text)
        {

            // A non-empty text means "nothing to show". Lists are cleared, the input controls are
            // enabled again, and list_every_trade becomes 21 empty slots. With all slots null,
            // out_put_trade_map finds no positive value and hides every bar panel.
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

                list_every_trade = new every_trade_struct[21]; out_put_trade_map();
                return;
            }

            // Empty text means new data: groups are rebuilt from the shared map first, so that
            // newest_datetime is set before the slider bounds below use it.
            deal_data_to_every_trade();
            out_put_data(false);
            if (newest_datetime > 0)
            {
                // A latest trade time of 14:59 is moved to 15:00, so the slider's right edge
                // reaches the 15:00 close. For example, 14:59:30 becomes 15:00:30.
                var temp = (DateTime)converter.to_datetime(newest_datetime, -28800, false);
                if (temp.Hour == 14 && temp.Minute == 59)
                    temp = temp.AddMinutes(1);
                slider.right_value = temp;
                slider.right_value_max = temp;
            }
            else
            {
                // With no trade time known, the right limit falls back to 15:00 today. The left
                // limit is fixed at 9:30 today in both cases.
                slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);

            }
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            //固定日期不订阅
            if (picker.SelectedDate.Value == DateTime.Today)
            {
                // A live subscription is made only when the picked date is today. Any earlier
                // subscription is cancelled first, so only one push handler feeds the map.
                var args = new TraderDetailSubscriptionArgs("BigTradeAnlysis.subscribe", _security, request_fileds);
                if (data_subscriptor != null)
                    data_subscriptor.Cancel();

                data_subscriptor = DataService.Current.Provider.SendSubscription(args);

                data_subscriptor.SetPushHandlerByUiThread((sender, data) =>
                {
                    var push = data as TraderDetailPushdata;
                    if (push.code != _security)
                        return;

                    // tmp collects only this push's records, sorted by time. Each record also goes
                    // into the full map, so the next full rebuild includes it.
                    SortedList<double, data_struct> tmp = new SortedList<double, data_struct>();
                    lock (lock_obj)
                    {
                        foreach (var push_record in push.data)
                        {
                            var time = push_record.Item2[QuoteField.date_time].ValueAs<double>();
                            var price = push_record.Item2[QuoteField.latest].ValueAs<double>();
                            var vol = push_record.Item2[QuoteField.transaction_volume].ValueAs<double>();
                            var volclass = push_record.Item2[QuoteField.volclass].ValueAs<double>();
                            var buyorsell_type = push_record.Item1;
                            dic_index_to_price_volume[time] = new data_struct(price, vol, volclass, buyorsell_type);
                            tmp[time] = new data_struct(price, vol, volclass, buyorsell_type); ;//保存本次推送数据  
                        }
                    }

                    try
                    {
                        // Only the new records go to deal_push_data before the chart is redrawn.
                        // Any exception here is caught, so the handler stays attached.
                        deal_push_data(tmp);
                        out_put_trade_map();
                    }
                    catch (Exception)
                    {
                    }
                });

            }
            out_put_trade_map();
            // BeginInvoke queues ClearNow to run after the current UI work, not inline.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                GC_Timer_Instance.GetInstance().ClearNow();

            }));
            GC.Collect();

        }
        //刷新柱形图
        private void out_put_trade_map()
        {
            // The scale is the largest buy+sell total over all 21 slots, slot 0 included, although
            // only slots 1 to 20 are drawn. is_all_zero changes only when a positive total is
            // found, so it stays true when every slot is null or zero.
            var max_value = 0.0;
            var is_all_zero = true;
            foreach (var per in list_every_trade)
            {
                if (per != null)
                {
                    if (per.buy_money > 0 || per.sell_money > 0)
                    {
                        if (per.buy_money + per.sell_money > max_value)
                        {
                            max_value = per.buy_money + per.sell_money;
                            is_all_zero = false;
                        }
                    }

                }

            }
            if (is_all_zero)
            {
                for (int i = 0; i <= 20; i++)
                {
                    list_labei[i].Visibility = Visibility.Hidden;
                }
                // Every later width is a division by max_value, so returning here avoids dividing
                // by zero.
                return;//防止0值出现，执行以下代买时导致程序奔溃
            }

            double[] list_value = new double[20];
            //界面宽度为60
            double width = 60;
            // Slot i is drawn in panel 20 - i, which reverses the order: slot 20 goes to panel 0
            // and slot 1 to panel 19. The label shows the total in units of 10,000 (万) with no
            // decimals.
            for (int i = 1; i < 21; i++)
            {
                //通过找对应元素
                if (list_every_trade[i] != null)
                {
                    foreach (var item in list_labei[20 - i].Children)
                    {
                        if (item is TextBlock)
                        {
                            (item as TextBlock).SetForegroundKey("Brush.Text");
                            (item as TextBlock).Text = ((list_every_trade[i].buy_money + list_every_trade[i].sell_money) / 10000).ToString("F0") + "万";
                            // list_value remembers each drawn total by panel index, for the
                            // visible-range search below.
                            list_value[20 - i] = list_every_trade[i].buy_money + list_every_trade[i].sell_money;
                        }
                        else if (item is Border)
                        {
                            if ((item as Border).Child is DockPanel)
                            {
                                foreach (var barElement in ((item as Border).Child as DockPanel).Children)
                                {
                                    if (barElement is Rectangle)
                                    {
                                        var tmp = barElement as Rectangle;
                                        tmp.ToolTip = "主买" + (list_every_trade[i].buy_money / 10000).ToString("F0") + "万元,主卖" + (list_every_trade[i].sell_money / 10000).ToString("F0") + "万元";
                                        ToolTipService.SetShowDuration(barElement as Rectangle, 15000);
                                        ToolTipService.SetInitialShowDelay(barElement as Rectangle, 100);
                                        // Bars are scaled against the largest total over a 60-unit
                                        // width. Example: max 2,000,000, buy 600,000 and sell
                                        // 400,000 give a buy bar of 18, a sell bar of 12 and the
                                        // label "100万".
                                        if ((tmp).Tag.ToString() == "主买")
                                        {
                                            tmp.Width = list_every_trade[i].buy_money / max_value * width;
                                        }
                                        else
                                        {
                                            tmp.Width = list_every_trade[i].sell_money / max_value * width;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                (item as Border).Width = (width - ((list_every_trade[i].buy_money + list_every_trade[i].sell_money) / max_value * width)) > 0 ? (width - ((list_every_trade[i].buy_money + list_every_trade[i].sell_money) / max_value * width)) : 0;
                            }

                        }
                    }



                }
            }
            //找第一个与最后一个有数值的图，只显示两者之间的图
            int first_value_index = -1;
            int last_value_index = -1;
            bool is_first_index_valid = true;
            // Finds the first and last panels with a positive total. Panels outside that range are
            // hidden, including empty panels in between the two ends only if they fall outside it.
            // list_value has 20 entries, so panel 20 is always hidden on this path.
            for (int i = 0; i < 20; i++)
            {
                if (list_value[i] > 0)
                {
                    if (is_first_index_valid)
                    {
                        first_value_index = i;
                        last_value_index = i;
                        is_first_index_valid = false;
                    }
                    else
                    {
                        if (i > last_value_index)
                        {
                            last_value_index = i;
                        }
                    }

                }
            }

            for (int i = 0; i <= 20; i++)
            {
                if ((first_value_index >= 0) && (last_value_index >= 0) && (i >= first_value_index && i <= last_value_index))
                {
                    list_labei[i].Visibility = Visibility.Visible;
                }
                else
                {
                    list_labei[i].Visibility = Visibility.Hidden;
                }
            }
        }
        //重新加载历史数据到
        private void deal_data_to_every_trade()
        {
            // Rebuilds list_all_trade_data from the whole shared map. Runs of records with
            // consecutive keys (key = previous key + 1) and the same volclass form one group. The
            // limit-price money totals are reset and summed again.
            list_all_trade_data.Clear();
            list_show_data.Clear();
            long count = 0;//用于表示第几条数据
            double sum = 0;
            double sum_vol = 0;
            // Example: keys 100, 101 and 102 with type 1, then 103 with type 2, give a
            // three-record group followed by a one-record group, which is emitted at the last
            // entry.
            double last_index = -1;
            int last_type = -1;
            double last_time = -1;
            trade_on_upper_limit = 0;
            trade_on_lowwer_limit = 0;
            big_trade_on_upper_limit = 0;
            big_trade_on_lowwer_limit = 0;
            // This local list shadows the list_data field that request_next clears. Each group
            // gets a fresh list, because the finished group keeps a reference to the old one.
            List<data_struct> list_data = new List<data_struct>();
            lock (lock_obj)
            {
                foreach (var per in dic_index_to_price_volume)
                {
                    var key = per.Key;
                    var value = per.Value.price * per.Value.vol;
                    var each_vol = per.Value.vol;
                    var type = (int)per.Value.volclass;
                    var cur_time = per.Value.time;
                    var price = per.Value.price;
                    if (count == 0)
                    {
                        sum = value;
                        sum_vol = each_vol;
                        last_index = key;
                        last_type = type;
                        last_time = cur_time;
                        list_data.Add(new data_struct(price, each_vol, type, cur_time));
                        // newest_datetime is never reset here, so it only grows across rebuilds.
                        if (cur_time > newest_datetime)
                        {
                            newest_datetime = (long)cur_time;
                        }
                        // Money is counted as at the upper or lower limit only on an exact double
                        // match with the limit price.
                        if (price == _uplimit_price)
                        {
                            trade_on_upper_limit += value;

                        }
                        else if (price == _lowerlimit_price)
                        {
                            trade_on_lowwer_limit += value;
                        }
                    }
                    else
                    {
                        if (last_index + 1 == per.Key && last_type == type)
                        {
                            sum += value;
                            sum_vol += each_vol;
                            list_data.Add(new data_struct(price, each_vol, type, cur_time));

                            if (price == _uplimit_price)
                            {
                                trade_on_upper_limit += value;

                            }
                            else if (price == _lowerlimit_price)
                            {
                                trade_on_lowwer_limit += value;
                            }
                        }
                        else
                        {
                            // A break closes the previous group. It stores the group's money, last
                            // record's price, volume, type and time, then starts a new group with
                            // the current record.
                            list_all_trade_data.Add(new per_trade_data_struct(sum, list_data[list_data.Count - 1].price, sum_vol, last_type, last_time, list_data));
                            sum = value;
                            sum_vol = each_vol;
                            list_data = new List<data_struct>();
                            list_data.Add(new data_struct(price, each_vol, type, cur_time));

                            if (price == _uplimit_price)
                            {
                                trade_on_upper_limit += value;

                            }
                            else if (price == _lowerlimit_price)
                            {
                                trade_on_lowwer_limit += value;
                            }
                        }
                        last_index = key;
                        last_type = type;
                        last_time = cur_time;
                        if (cur_time > newest_datetime)
                        {
                            newest_datetime = (long)cur_time;
                        }
                    }
                    //最后一条数据
                    if (count == dic_index_to_price_volume.Count - 1)
                    {
                        list_all_trade_data.Add(new per_trade_data_struct(sum, price, sum_vol, last_type, last_time, list_data));
                    }
                    count++;
                }
            }
        }
    }
}
