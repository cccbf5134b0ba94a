/*
 * Analyses a security's level-2 trade detail for a WPF widget. OnHandleReply counts distinct buy
 * and sell order ids from a detail reply, recording each id's first trade time, and hands a
 * summary string to request_next on the UI thread. HistoryPushJobr_Pushed stores pushed trade
 * records in dic_index_to_price_volume under lock_obj, and deal_data_to_every_trade later groups
 * those records into per-trade entries. request_next has two modes: given text, it shows the text,
 * re-enables the inputs and resets the bar rows; given an empty string, it regroups the data and
 * calls out_put_data, which calls request_next back with a slider-filtered summary, and then it
 * sets the slider bounds and resubscribes for today. out_put_trade_map draws list_every_trade as
 * proportional bars, and AppendTradeData writes list_show_data to XML.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using NewControl.Controls;
using NewControl.Model.Stroke;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Xml;
using Weldalio.Sdk.Misc;

namespace Weldalio.Widgets
{
    public partial class NewBigTradeAnlysis : UserControl, INewThemeColorChangedInterface
    {

        #region UI模板区域

        #region 重绘

        /// <summary>
        /// 弹窗显示帮助提示
        /// </summary>
        private void ShowHelpDialog()
        {
            // Builds a modal help window around a help UserControl. The fixed 353x472 size
            // together with NoResize keeps the content layout as designed, and ShowDialog at the
            // end blocks the caller until the window closes.
            Level2BigTradeHelpers addSelfHelpDialog = new Level2BigTradeHelpers();//帮助说明自定义的UserControl
            WeldalioWindow module_window = new(false, false);
            module_window.Content = addSelfHelpDialog;
            module_window.Owner = WeldalioWindow.GetParentWindow(this);
            module_window.Width = 353;
            module_window.Height = 472;

            module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            module_window.Focus();
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.ShowInTaskbar = false;
            module_window.HideMaxAndMinBtn();
            // Title text and caption margin are set in the Loaded handler, which fires once
            // ShowDialog starts displaying the window.
            module_window.Loaded += (sender2, e2) =>
            {
                module_window.SetTitleContent("远航超级资金使用说明");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };
            module_window.ShowDialog();
        }

        #endregion

        #region 输出数组

        // 输出Trade数组
        private void AppendTradeData(XmlDocument xml_doc, XmlElement node)
        {
            // The count attribute carries the full size of list_show_data, while the loop emits at
            // most 200 item elements, so a list of 350 trades gives count 350 with 200 items. Each
            // item holds the trade's own string in trade and its component records joined with "|"
            // in moneys.
            node.SetAttribute("count", list_show_data.Count.ToString());
            int index = 0;
            foreach (per_trade_data_struct per_trade in list_show_data)
            {
                XmlElement item = xml_doc.CreateElement("item");
                string trade_string = per_trade.ToHuaCodeString();
                item.SetAttribute("trade", trade_string);
                var s = new List<string>();
                foreach (data_struct temp in per_trade.list_money)
                {
                    s.Add(temp.ToHuaCodeString());
                }

                item.SetAttribute("moneys", String.Join("|", s));
                node.AppendChild(item);
                index++;
                // 最多输出200条记录，否则来回传输的数据会巨大
                if (index >= 200)
                {
                    break;
                }
            }
        }
        #endregion

        #region 图片颜色改变
        private void SetImageColorChanged(Image image, string key)
        {
            // Clone gives an editable copy of the drawing group, so the brush swap does not modify
            // a possibly frozen original. Every child must be a GeometryDrawing, or the cast
            // throws.
            DrawingGroup group = (image.Source as DrawingImage).Drawing.Clone() as DrawingGroup;
            Brush b = Theme.Brushes[key];
            foreach (var d in group.Children)
            {
                GeometryDrawing drawing = (GeometryDrawing)d;
                // Tag is overwritten for each child, so after the loop it holds only the previous
                // brush of the last child.
                image.Tag = drawing.Brush;
                drawing.Brush = b;

            }
            (image.Source as DrawingImage).Drawing = group;

        }
        #endregion

        #region 绑定表格备注

        // 绑定表格上备注按钮
        private void BindTemplateColumnWithCount(DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridColumnHeader h = new DataGridColumnHeader();        // 备注那一栏
            // 移除之后添加
            if (panel_beizhu != null)         // 备注页面用了多次同一个对象，所以添加的时候需要先脱离
            {
                panel_beizhu.Children.Clear();
                panel_beizhu = null;
            }

            // menu_button is re-created on every call, so the field always points at the button in
            // the newest column header, which is also the popup's placement target.
            menu_button = new() { BorderThickness = ThickNessHelper.zero, Content = "备注▼", Width = 85 };
            menu_button.Click += (sender, e1) =>
            {
                DisplayMenu.PlacementTarget = menu_button;
                DisplayMenu.Placement = PlacementMode.Bottom;
                DisplayMenu.IsOpen = true;
            };


            h.Content = menu_button;
            h.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Left);

            DataGridTemplateColumn col = new DataGridTemplateColumn
            {
                Header = h
            };

            DataTemplate template = new System.Windows.DataTemplate();
            FrameworkElementFactory labelFactory = new FrameworkElementFactory(typeof(Label));
            labelFactory.SetValue(Label.VerticalAlignmentProperty, VerticalAlignment.Center);
            labelFactory.SetValue(Label.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            labelFactory.SetValue(Label.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left);
            labelFactory.SetValue(Label.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Left);
            labelFactory.SetValue(Label.PaddingProperty, ThickNessHelper.zero);
            labelFactory.SetValue(Label.MarginProperty, ThickNessHelper.zero);
            SpecialConvert converter = new SpecialConvert();
            // Binding to e.PropertyName keeps each cell showing the property the generated column
            // would have shown, formatted by SpecialConvert.
            Binding dataBink = new Binding(e.PropertyName) { Converter = converter };
            labelFactory.SetValue(Label.ContentProperty, dataBink);

            template.VisualTree = labelFactory;
            col.CellTemplate = template;

            // Assigning e.Column makes the DataGrid use this column in place of its generated one.
            e.Column = col;
        }
        #endregion

        #endregion

        #region Level2 回调函数

        // level2基准取数完了，调用此函数
        public void OnHandleReply(TransactionDetailReplyData reply)
        {
            try
            {
                // Both maps are rebuilt for every reply, so the counts reflect only this reply's
                // rows. The timeout timer is stopped because a reply has arrived.
                DicBuyOrderToCount = new Dictionary<int, int>();
                DicSellOrderToCount = new Dictionary<int, int>();
                m_timer_time_out.Stop();
                lock (lock_obj)
                {
                    foreach (var temp in reply.data)
                    {
                        double h_date_time = temp.field_values[QuoteFields.date_time].ValueAsDouble(); // 日期
                        double vol_new = temp.field_values[QuoteFields.latest].ValueAsDouble();// 最新价格
                        double vol = temp.field_values[QuoteFields.transaction_volume].ValueAsDouble();         //成交量
                        double volclass = temp.field_values[QuoteFields.volclass].ValueAsDouble();                   //B，S 0 1
                        double datetime = temp.field_values[QuoteFields.trade_time].ValueAsDouble();                 //成交时间
                        int buy = temp.field_values[QuoteFields.QZXCJL].ValueAsInt32();                              // 买方
                        int Sell = temp.field_values[QuoteFields.QZXCCBHL].ValueAsInt32();                                // 卖方
                        // Only the first occurrence of an order id is kept, with that row's trade
                        // time truncated to int; later rows with the same id change nothing. For
                        // buy ids 5, 5, 7 and sell ids 9, 9, 9, the maps end with 2 and 1 entries,
                        // a difference of 1.
                        if (!DicBuyOrderToCount.TryGetValue(buy, out int buycount))// 保存唯一编号
                        {
                            DicBuyOrderToCount[buy] = (int)datetime;
                        }
                        if (!DicSellOrderToCount.TryGetValue(Sell, out int sellcount))
                        {
                            DicSellOrderToCount[Sell] = (int)datetime;
                        }
                    }

                    int BuyCount = 0;
                    int SelCount = 0;
                    foreach (var kvp in DicBuyOrderToCount)
                    {
                        BuyCount = BuyCount + kvp.Value;
                    }
                    foreach (var kvp in DicSellOrderToCount)
                    {
                        SelCount = SelCount + kvp.Value;
                    }
                    string stringoutput = string.Format("买单笔数{0}, 卖单笔数{1},差值【{2}】", DicBuyOrderToCount.Count, DicSellOrderToCount.Count, DicBuyOrderToCount.Count - DicSellOrderToCount.Count);

                    // Ties take the first branch: equal counts of distinct buy and sell ids append
                    // the bearish text.
                    if (DicBuyOrderToCount.Count >= DicSellOrderToCount.Count)
                    {
                        stringoutput += "买方筹码更分散，利空";
                    }
                    else
                    {
                        stringoutput += "买方筹码更集中，利好";
                    }

                    // Invoke blocks until request_next finishes on the UI thread, and lock_obj
                    // stays held meanwhile. The formatted string is never empty, so request_next
                    // takes its display branch.
                    this.Dispatcher.Invoke(() =>
                    {
                        request_next(stringoutput);
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to the APM centre and otherwise swallowed, which can leave
                // the maps partly filled.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBigTradeAnlysis), Business = nameof(OnHandleReply) }, ex);
            }
        }


        // 历史取数完成的回调
        private void HistoryPushJobr_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            // 解析数据
            TradeHistoryReplyData reply = new TradeHistoryReplyData(data_response as Weldalio.Core.Protocols.DataResponseV2);
            // new_push_data collects only this push's records, keyed like the shared map, and is
            // what deal_push_data receives.
            SortedList<double, data_struct> new_push_data = new SortedList<double, data_struct>();
            lock (lock_obj)
            {
                foreach (var temp in reply.data)
                {
                    // The date_time field value serves as the record key. A later record with the
                    // same key replaces the earlier one in both maps.
                    double index = temp.values[QuoteFields.date_time].ValueAsDouble();   // 日期
                    double vol_new = temp.values[QuoteFields.latest].ValueAsDouble();// 最新价格
                    double vol = temp.values[QuoteFields.transaction_volume].ValueAsDouble();         //成交量
                    double volclass = temp.values[QuoteFields.volclass].ValueAsDouble();                   //B，S 0 1
                    long time = WeldalioHelper.DateTimeToUnixTimeStamp(temp.date_time);               //日期 时间

                    // Writes to the shared map happen under lock_obj because
                    // deal_data_to_every_trade reads the map under the same lock.
                    dic_index_to_price_volume[index] = new data_struct(vol_new, vol, volclass, time);
                    new_push_data[index] = new data_struct(vol_new, vol, volclass, time);
                }
            }

            // 计算出每一笔成交量          
            try
            {
                // Parsing sits outside the try, so only failures in processing and redraw are
                // reported to APM.
                deal_push_data(new_push_data);
                out_put_trade_map();
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBigTradeAnlysis), Business = nameof(HistoryPushJobr_Pushed) }, ex);
            }
        }

        #endregion

        #region 逻辑代码

        #region 取数 && 处理

        /// <summary>
        /// 读取数据
        /// </summary>
        public async void request_next(string show_text)
        {
            // 展示数据了
            if (!string.IsNullOrEmpty(show_text))
            {
                // Non-empty text means a summary is ready. The displayed lists are cleared, the
                // status text is shown in br_total, and the inputs are re-enabled.
                // list_every_trade is replaced by 21 empty slots, so the out_put_trade_map call
                // below collapses every bar row.
                list_data.Clear();
                list_show_data.Clear();
                br_total.Child = tb_state;
                tb_state.Text = show_text; ;

                btn_cal.IsEnabled = true;
                slider.IsEnabled = true;

                btn_clear.IsEnabled = true;
                tb1.IsEnabled = true;
                tb2.IsEnabled = true;
                main_textbox.IsEnabled = true;
                picker.IsEnabled = true;
                list_every_trade = new every_trade_struct[21];
                out_put_trade_map();
                return;
            }
            // Empty text starts a refresh. The shared records are regrouped first; then
            // out_put_data computes the slider-filtered summary and re-enters this method with it
            // before the slider bounds below are set.
            deal_data_to_every_trade();
            out_put_data(); // 点击取数的时候刷新数据                                    
            // 插入数据的逻辑是在pushed的时候插入，为了避免timer的多线程，所以这里不取最新数据
            if (newest_datetime > 0)
            {
                // The newest trade time, converted with the same offset that out_put_data uses,
                // sets the slider's right end and its cap. A time of 14:59 becomes 15:00; other
                // times are used as they are. With no data yet, the cap is 15:00 today.
                DateTime dt = converter.to_datetime(newest_datetime, -28800);
                if (dt.Hour == 14 && dt.Minute == 59)       // 如果是数据截止15点前，那么注入1分钟，否则数据停留在最后2位数
                {
                    dt = dt.AddMinutes(1);
                }
                slider.right_value = dt;
                slider.right_value_max = dt;
            }
            else
            {
                slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            }

            // The left bound's minimum is 9:30 today, whichever date the picker shows.
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            //  请求最新的数据
            if (picker.SelectedDate.Value == DateTime.Today)
            {
                // The push subscription is rebuilt only when today is picked. Old jobs are stopped
                // and cleared, and a new one is added only while the control is visible, with
                // HistoryPushJobr_Pushed attached to it.
                HistoryPushJob?.Stop();
                HistoryPushJob.Clear();
                if (IsVisible == true)
                {
                    HistoryPushJob.Add(NewProtocol.DataCenter.SubscribeTraderDetailV2(this._security,
                        request_fileds
                    ));
                    this.HistoryPushJob.Last().Pushed += HistoryPushJobr_Pushed;
                }

            }
            // Redraws the bars from list_every_trade as it stands after the steps above.
            out_put_trade_map();
        }

        // 取数完成后调用，初始化数据map
        private void out_put_trade_map()
        {
            // Finds the largest buy-plus-sell total among slots that hold some positive money.
            // is_inited stays true when no slot qualifies.
            double total_max = 0;
            bool is_inited = true;
            // 确认当前最大值
            foreach (var trade in list_every_trade)
            {
                if (trade == null)
                {
                    continue;
                }
                if (trade.buy_money <= 0 && trade.sell_money <= 0)
                {
                    continue;
                }
                if (trade.buy_money + trade.sell_money > total_max)
                {
                    total_max = trade.buy_money + trade.sell_money;
                    is_inited = false;
                }
            }
            // 当前没有值，设置为不可显示
            if (is_inited)
            {
                // With nothing to draw, all 21 rows, indices 0 to 20, are collapsed.
                for (int i = 0; i <= 20; i++)
                {
                    list_labei[i].Visibility = System.Windows.Visibility.Collapsed;
                }
                return;
            }
            double[] list_total = new double[20];
            // 处理所有的值
            double width = 60;
            // Slot i is drawn into row 20 - i, so slot 1 fills row 19 and slot 20 fills row 0;
            // slot 0 is never drawn. All bars share a 60-unit width scaled against total_max.
            for (int i = 1; i < 21; i++)
            {
                if (list_every_trade[i] != null)
                {
                    //文本框
                    foreach (var temp1 in list_labei[20 - i].Children)
                    {
                        if (temp1 is TextBlock)
                        {
                            (temp1 as TextBlock).SetForegroundKey(BrushKeys.C2);      // 设置颜色改变的属性
                            (temp1 as TextBlock).Text = ((list_every_trade[i].buy_money + list_every_trade[i].sell_money) / 10000).ToString("F0") + "万";
                            // list_total records each drawn row's total so that row visibility can
                            // be decided below.
                            list_total[20 - i] = (list_every_trade[i].buy_money + list_every_trade[i].sell_money);
                        }
                        else if (temp1 is Border)
                        {
                            // A Border holding a DockPanel carries the two bars. Any other Border
                            // is a spacer sized to 60 minus the scaled total, floored at 0, so the
                            // bar and spacer together span 60.
                            if ((temp1 as Border).Child is DockPanel)
                            {
                                foreach (var temp2 in (((temp1 as Border).Child as DockPanel)).Children)
                                {
                                    if (temp2 is System.Windows.Shapes.Rectangle)
                                    {
                                        (temp2 as System.Windows.Shapes.Rectangle).ToolTip = "主买" + (list_every_trade[i].buy_money / 10000).ToString("F0") + "万元,主卖" + (list_every_trade[i].sell_money / 10000).ToString("F0") + "万元";
                                        // Tooltips stay up for 15 seconds and open after 100 ms.
                                        ToolTipService.SetShowDuration(temp2 as System.Windows.Shapes.Rectangle, 15 * 1000);
                                        ToolTipService.SetInitialShowDelay(temp2 as System.Windows.Shapes.Rectangle, 100);

                                        // A rectangle tagged 主买 gets the buy share, and any other
                                        // rectangle gets the sell share. With total_max 2,000,000,
                                        // buy 500,000 and sell 300,000, the widths are 15 and 9,
                                        // the spacer is 36 and the label reads 80万.
                                        if ((temp2 as System.Windows.Shapes.Rectangle).Tag.ToString() == "主买")
                                        {
                                            (temp2 as System.Windows.Shapes.Rectangle).Width = (list_every_trade[i].buy_money / total_max) * width;
                                        }
                                        else
                                        {
                                            (temp2 as System.Windows.Shapes.Rectangle).Width = (list_every_trade[i].sell_money / total_max) * width;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                (temp1 as Border).Width = (width - (list_every_trade[i].buy_money + list_every_trade[i].sell_money) / total_max * width) >= 0 ? (width - (list_every_trade[i].buy_money + list_every_trade[i].sell_money) / total_max * width) : 0;
                            }
                        }

                    }
                }
            }

            // 总体赋值，并且有值的第一项和最后一项
            int first_index = -1;
            // Scans rows 0 to 19 for the first and last rows with a positive total. Rows between
            // them stay visible even when their own total is zero. All other rows are collapsed,
            // including row 20.
            int last_index = -1;
            bool need_first = true;
            for (int i = 0; i < 20; i++)
            {
                if (list_total[i] > 0)
                {
                    if (need_first)
                    {
                        first_index = i;
                        last_index = i;
                        need_first = false;
                    }
                    else
                    {
                        if (i > last_index)
                        {
                            last_index = i;
                        }
                    }
                }

            }
            for (int i = 0; i <= 20; i++)
            {
                if (first_index >= 0 && last_index >= 0 && i >= first_index && i <= last_index)
                {
                    list_labei[i].Visibility = Visibility.Visible;
                }
                else
                {
                    list_labei[i].Visibility = Visibility.Collapsed;
                }
            }
        }

        // 把获得成交量转化为一笔一笔的
        private void deal_data_to_every_trade()
        {
            // 每次清空
            list_all_trade_data.Clear();
            // Rebuilds list_all_trade_data from every stored record. The derived lists and
            // limit-price totals are cleared first, so repeated calls do not accumulate.
            list_show_data.Clear();

            int index = 0;
            double last_money = 0;
            double last_vol = 0;
            double last_indx = -1;
            int last_volclass = -1;
            double last_datetime = -1;
            trade_on_upper_limit = 0;
            trade_on_lowwer_limit = 0;
            big_trade_on_upper_limit = 0;
            big_trade_on_lowwer_limit = 0;
            List<data_struct> list_temp = new List<data_struct>();
            lock (lock_obj)
            {
                // Walks the shared map in its enumeration order under lock_obj. A record joins the
                // open trade only when its key is exactly the previous key plus one and its
                // direction matches. Keys 100, 101 and 103, all with direction 0, give one trade
                // of two records and one trade of a single record.
                foreach (var iter in dic_index_to_price_volume)
                {
                    double index_new = iter.Key;
                    // vol_new is the record's money, price times volume. In every branch, money
                    // traded at exactly the upper or lower limit price is added to the matching
                    // limit total.
                    double vol_new = iter.Value.vol * iter.Value.price;
                    double vol = iter.Value.vol;
                    int volclass = (int)iter.Value.volclass;
                    double datetime = iter.Value.time;                                // 时间
                    double BuyPrice = iter.Value.price;
                    if (index == 0)
                    {
                        // The first record opens the first trade and seeds all the running values.
                        last_money = vol_new;
                        last_vol = vol;
                        last_indx = index_new;
                        last_volclass = volclass;
                        last_datetime = datetime;
                        list_temp.Add(new data_struct(BuyPrice, vol, volclass, datetime));
                        if (datetime > newest_datetime)
                        {
                            newest_datetime = (long)datetime;
                        }

                        if (BuyPrice == _uplimit_price)
                        {
                            trade_on_upper_limit += vol_new;
                        }
                        else if (BuyPrice == _lowerlimit_price)
                        {
                            trade_on_lowwer_limit += vol_new;

                        }
                    }
                    else
                    {
                        // In the merge branch only money, volume and the record list grow; the
                        // trade's price and time come from its latest record.
                        if (last_indx + 1 == iter.Key && last_volclass == volclass)
                        {
                            last_money += vol_new;
                            last_vol += vol;
                            list_temp.Add(new data_struct(BuyPrice, vol, volclass, datetime));
                            if (BuyPrice == _uplimit_price)
                            {
                                trade_on_upper_limit += vol_new;
                            }
                            else if (BuyPrice == _lowerlimit_price)
                            {
                                trade_on_lowwer_limit += vol_new;

                            }
                        }
                        else
                        {
                            // In the closing branch the finished trade takes the price of its last
                            // record. list_temp is replaced rather than cleared, so the closed
                            // trade keeps its own list.
                            list_all_trade_data.Add(new per_trade_data_struct(last_money, list_temp[list_temp.Count - 1].price, last_vol, last_volclass, last_datetime, list_temp));
                            last_money = vol_new;
                            last_vol = vol;
                            list_temp = new List<data_struct>();
                            list_temp.Add(new data_struct(BuyPrice, vol, volclass, datetime));
                            if (BuyPrice == _uplimit_price)
                            {
                                trade_on_upper_limit += vol_new;
                            }
                            else if (BuyPrice == _lowerlimit_price)
                            {
                                trade_on_lowwer_limit += vol_new;

                            }
                        }
                        // These updates run after both branches, so last_datetime is always the
                        // time of the latest record in the open trade.
                        last_indx = index_new;
                        last_volclass = volclass;
                        last_datetime = datetime;

                        if (datetime > newest_datetime)
                        {
                            newest_datetime = (long)datetime;
                        }
                    }

                    // The open trade is flushed on the last record. An empty map adds no trades.
                    if (index == dic_index_to_price_volume.Count - 1)
                    {
                        // 添加最后一个
                        list_all_trade_data.Add(new per_trade_data_struct(last_money, BuyPrice, last_vol, last_volclass, last_datetime, list_temp));
                    }

                    index++;
                }
            }
        }

        // 统计时间区间内的买卖单笔数
        private void out_put_data(bool isHuaCode = false)
        {
            // Counts ids from both order maps whose first trade time lies in the slider range,
            // comparing hour and minute only and inclusive at both ends. With a range of 9:30 to
            // 10:00, times of 9:45 and 10:00 count but 10:01 does not; the date part is ignored.
            int countbuy = 0;
            int countSel = 0;
            foreach (var kvp in DicBuyOrderToCount)
            {
                DateTime tttt = converter.to_datetime((long)kvp.Value, -28800);
                if (tttt.Hour > slider.left_value.Hour || (tttt.Hour == slider.left_value.Hour && tttt.Minute >= slider.left_value.Minute))
                {
                    if (tttt.Hour < slider.right_value.Hour || (tttt.Hour == slider.right_value.Hour && tttt.Minute <= slider.right_value.Minute))
                    {
                        countbuy++;
                    }
                }
            }
            foreach (var kvp in DicSellOrderToCount)
            {
                DateTime tttt = converter.to_datetime((long)kvp.Value, -28800);
                if (tttt.Hour > slider.left_value.Hour || (tttt.Hour == slider.left_value.Hour && tttt.Minute >= slider.left_value.Minute))
                {
                    if (tttt.Hour < slider.right_value.Hour || (tttt.Hour == slider.right_value.Hour && tttt.Minute <= slider.right_value.Minute))
                    {
                        countSel++;
                    }
                }
            }

            // The summary follows the same tie rule as OnHandleReply. It is passed to
            // request_next, which takes its display branch because the text is never empty.
            string stringoutput = string.Format("买单笔数{0}, 卖单笔数{1},差值【{2}】", countbuy, countSel, countbuy - countSel);

            if (countbuy >= countSel)
            {
                stringoutput += "说明买方筹码更分散，利空";
            }
            else
            {
                stringoutput += "说明买方筹码更集中，利好";
            }

            this.Dispatcher.Invoke(() =>
            {
                request_next(stringoutput);
            });
        }
        #endregion

        #endregion
    }
}
