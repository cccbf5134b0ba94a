/*
 * Drives the auction-phase parts of the bid/ask board. A hidden bidding widget is stacked over
 * Level2Dock, and for Shenzhen A shares the two are swapped based on the first two characters of
 * the stop_brand quote field. Hand-built rows of TextBlocks are filled with level 1, 2 and 3
 * bid/ask counts and prices, and the data center is asked for price-volume distribution and
 * realtime wencai results. get_current_fields builds the quote field list, dropping levels 6 to 10
 * unless Level-2 rights are present. SetJjHelayoiut does nothing until InitLevel2BiddingWidget has
 * set BiddingWidget, and the tb_* blocks exist only after the first UpdateJingJiaZhuanrangData
 * call; resultDic is written under the _syc lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using System.Windows.Controls;
using System.Timers;
using Weldalio.Core.Protocols;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Shapes;
using Weldalio.Sdk.Controls;

namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget : Widget,ISecuritySettable,ISetFields,IItemsCountSettable,ITradeInterface, IResizeWidth,IWeekEventListenerNode
    {
        /// <summary>
        /// Creates the bidding widget from the module host and places it in the same Grid as
        /// Level2Dock, so the two overlap and only their Visibility decides which is seen. It then
        /// appends a board widget for avg_buy_price and all_buy_count below, keeping its
        /// ISecuritySettable view in bid_security.
        /// </summary>
        private void InitLevel2BiddingWidget()
        {
            BiddingWidget = ModuleHost.GetViewableModule(InternalKeys.Level2Bidding).CreateWidget();
            // Hidden rather than Collapsed, so the widget keeps its layout space in the shared
            // cell and swapping visibility later does not resize the grid.
            BiddingWidget.Visibility = Visibility.Hidden;
            BiddingWidget.CastGroup = WidgetGroups.InLayout;
            // With no row or column definitions, both children share one cell; the later child,
            // BiddingWidget, draws on top of Level2Dock.
            Grid level2Grid = new Grid();
            level2Grid.Children.Add(Level2Dock);
            level2Grid.Children.Add(BiddingWidget);
            main_panel.Children.Add(level2Grid);

            var tObj = create_board_Widget(new List<Field> { QuoteFields.avg_buy_price, QuoteFields.all_buy_count });
            this.bid_security = tObj as ISecuritySettable;
            // A 1-pixel top border only, drawing a line between the level-2 area and this board.
            tObj.BorderThickness = new Thickness(0, 1, 0, 0);
            main_panel.Children.Add(tObj);
        }


        /// <summary>
        /// For Shenzhen A shares with a populated Level2Dock, shows the bidding widget and hides
        /// the dock only when the stop_brand prefix is "O0"; any other prefix shows the dock
        /// instead. Other markets, or an empty dock, always get the dock. When stop_brand is
        /// absent, a warning is logged and visibility is left as it was. Example: "O0X" is cut to
        /// "O0", so the bidding widget becomes visible.
        /// </summary>
        public void SetJjHelayoiut(Dictionary<Field, FieldValue> data)
        {
            // Returning here before reading security means calls made before
            // InitLevel2BiddingWidget change nothing.
            if (BiddingWidget == null)
            {
                return;
            }

            var market = security.Market;

            if (market.IsOneOf(Markets.ShenzhenStockA) && Level2Dock.Children.Count > 0)
            {
                if (data.ContainsKey(QuoteFields.stop_brand))
                {
                    var stopBrandStr = data[QuoteFields.stop_brand].ValueAsString();
                    // Guards Substring against strings shorter than two characters; a
                    // one-character value is compared whole and so never equals "O0".
                    if (stopBrandStr.Length >= 2)
                    {
                        stopBrandStr = stopBrandStr.Substring(0, 2);
                    }

                    if (stopBrandStr == "O0")
                    {
                        this.BiddingWidget.Visibility = Visibility.Visible;
                        this.Level2Dock.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.BiddingWidget.Visibility = Visibility.Hidden;
                        this.Level2Dock.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    Logger.Warning("have no stop_brand", true);
                }
            }
            else
            {
                this.BiddingWidget.Visibility = Visibility.Hidden;
                this.Level2Dock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Stores the two-character stop_brand prefix in StopBrandStr for Shenzhen A shares and
        /// passes it on to WeiTuoDetail_Widget. Other markets, or data without stop_brand, leave
        /// StopBrandStr unchanged.
        /// </summary>
        public void SetJWeiTuoJiHeStr(Dictionary<Field, FieldValue> data)
        {
            var market = security.Market;

            if (market.IsOneOf(Markets.ShenzhenStockA) && data.ContainsKey(QuoteFields.stop_brand))
            {
                var stopBrandStr = data[QuoteFields.stop_brand].ValueAsString();
                if (stopBrandStr.Length >= 2)
                {
                    stopBrandStr = stopBrandStr.Substring(0, 2);
                }
                this.StopBrandStr = stopBrandStr;

                // A hidden or absent detail widget gets nothing from this call; the value is still
                // kept in StopBrandStr.
                if (WeiTuoDetail_Widget != null && WeiTuoDetail_Widget.IsVisible)
                {
                    (WeiTuoDetail_Widget as IWeiTuoDetailSetJiHeable).StopBrand = stopBrandStr;
                }
            }
        }

        /// <summary>
        /// Sends the price-volume distribution request for _security with four fields; nothing in
        /// this method handles the reply, and being async void it gives callers nothing to await.
        /// </summary>
        public async void request_price_distribution_data()
        {
            await NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(_security,
                  new QuoteField[] { QuoteFields.date_time, QuoteFields.transaction_volume, QuoteFields.out_volume, QuoteFields.transaction_count });
        }

        /// <summary>
        /// Turns the UI text into an IwencaiField, kept in retry_iwencai_field, and requests
        /// realtime wencai data for _security only. An empty reply shows "--" in
        /// lbl_First_Three_Tip. Otherwise the value of the first reply entry whose key contains the
        /// matching phrase is shown in lbl_First_Three_Tip or Bidlbl_First_Tip. In every reply case
        /// time_try_count is set and _iwencai_timer is started. Exceptions raised after the reply
        /// arrives are caught and ignored.
        /// </summary>
        public async void request_Iwencai_UpperOrLimitResult_distribution(string text)
        {
            // Set before the request, so the field for the latest text stays stored even when the
            // request itself throws.
            retry_iwencai_field = IwencaiField.from_ui_text(text);
            var results = await NewProtocol.DataCenter.RequestWencaiRealtime(new List<Security>() { _security }, new List<IwencaiField>() { retry_iwencai_field as IwencaiField });
            try
            {
                var reply = new WencaiRealtimeReplyData(results);

                var UpperResultDic = reply.data.FirstOrDefault();
                if (reply.data.Count == 0)
                {
                    // Label text is set through the Dispatcher so the TextBlock is only touched on
                    // the thread that owns it.
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lbl_First_Three_Tip.Text = "--";
                    }));

                    time_try_count = 1;
                    _iwencai_timer.Start();
                    return;
                }

                // An empty reply and a partly answered reply (notReplyedFields not empty) both set
                // 1; only a fully answered reply sets 5.
                if (reply.notReplyedFields.Count > 0)
                {
                    time_try_count = 1;
                }
                else
                {
                    time_try_count = 5;
                }
                _iwencai_timer.Start();
                // The phrase in text picks both the key searched for in the reply entry and which
                // label receives the value.
                if (text.Contains("涨停原因"))
                {
                    var upperResult = UpperResultDic.Value.FirstOrDefault(q => q.Key.ToString().Contains("涨停原因"));
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                    lbl_First_Three_Tip.Text = upperResult.Value.ToString();
                    }));
                }
                else
                {
                    var upperResult = UpperResultDic.Value.FirstOrDefault(q => q.Key.ToString().Contains("跌停原因"));
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                    Bidlbl_First_Tip.Text = upperResult.Value.ToString();
                    }));
                }

                
            }
            catch 
            {

            }
        }

        /// <summary>
        /// Sets resultDic to the first row of reply.data whose queryField value, as text, equals
        /// queryValue as text. It becomes null when no row matches or reply.data is null. A null
        /// queryField together with a queryValue of "--" clears resultDic without searching.
        /// Matching uses ToString text, not numeric value, so two values match only if their texts
        /// are identical.
        /// </summary>
        public void done_realy_data(PriceVolumeStatusReplyData reply, Field queryField, FieldValue queryValue)
        {
            // Both the clear and the search-and-assign happen while holding _syc.
            lock (_syc)
            {
                var data = reply.data;
                if (queryField == null && queryValue.ToString().Equals("--"))
                {
                    resultDic = null;
                    return;
                }

                this.resultDic = reply.data?.FirstOrDefault(q => q[queryField].ToString() == queryValue.ToString());
            }
            
        }

        /// <summary>
        /// Applies operatype to the two values as doubles. It returns "--" when either input is
        /// "--" or NaN, when the result is NaN, or when the FieldValue built from the result
        /// reports IsBad. Example: Division of 10 by 4 gives 2.5. Division of 0 by 0 gives NaN and
        /// so "--". Division of 1 by 0 gives infinity, which reaches the IsBad check.
        /// </summary>
        public FieldValue CalSpecificValue(FieldValue numerator, FieldValue denominator, operaType operatype)
        {
            if (numerator.ToString().Equals("--") || denominator.ToString().Equals("--") || double.IsNaN(numerator.ValueAsDouble()) || double.IsNaN(denominator.ValueAsDouble()))
            {
                return new FieldValue("--");
            }
            // Starting at NaN means any operaType the switch does not handle comes out as "--".
            double ossShare = double.NaN;
            switch (operatype)
            {
                case operaType.Division:
                    ossShare = numerator.ValueAsDouble() / denominator.ValueAsDouble();
                    break;
                case operaType.Add:
                    ossShare = numerator.ValueAsDouble() + denominator.ValueAsDouble();
                    break;
                case operaType.Minus:
                    ossShare = numerator.ValueAsDouble() - denominator.ValueAsDouble();
                    break;
                case operaType.Ride:
                    ossShare = numerator.ValueAsDouble() * denominator.ValueAsDouble();
                    break;
            }
            if (double.IsNaN(ossShare))
            {
                return new FieldValue("--");
            }
            FieldValue result = new FieldValue(ossShare);
            if (result.IsBad)
            {
                return new FieldValue("--");
            }

            return result;
        }

        /// <summary>
        /// Shows the first value bid rows and the last value ask rows. Both loops run over
        /// bid_list_box.Items.Count, so ask_list_box must hold at least that many items. Example:
        /// with 10 items and value 5, bid rows 0 to 4 are visible and 5 to 9 collapsed, while ask
        /// rows 0 to 4 are collapsed and 5 to 9 visible.
        /// </summary>
        public void ResetItemsShow(int value)
        {
            for (int i = 0; i < bid_list_box.Items.Count; i++)
            {
                (bid_list_box.Items[i] as ListBoxItem).Visibility = i > value - 1 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                (ask_list_box.Items[i] as ListBoxItem).Visibility = (i <= bid_list_box.Items.Count - value - 1) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible; ;
            }

            // Takes the row height from the first visible bid row that has been measured and sets
            // both boxes to value rows plus 2. Example: 20-pixel rows with value 5 give 102. If no
            // row has an ActualHeight yet, both heights stay as they were.
            foreach (ListBoxItem bid_item in bid_list_box.Items)
            {
                if (bid_item.IsVisible && bid_item.ActualHeight > 0)
                {
                    bid_list_box.Height = bid_item.ActualHeight * value + 2;
                    ask_list_box.Height = bid_item.ActualHeight * value + 2;
                    return;
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list, in this order: prev_close, bid counts, ask counts, bid
        /// prices, ask prices, then every LimitUpperAndLowerFiledId entry. Without Level-2 rights
        /// (the passport flag or the Hong Kong Level-2 helper), any count or price field whose
        /// FieldID lies between the level-6 and level-10 IDs inclusive is skipped. Example: without
        /// Level-2, bid_count_1 to 5 are added and bid_count_6 to 10 are not.
        /// </summary>
        private void get_current_fields(ref List<QuoteField> current_fields)
        {
            bool is_level2 = NewProtocol.CurrentToken.Passport.IsLevel2 || Helpers.IsHongKongLevel2(); //判断主行情权限

            current_fields.Add(QuoteFields.prev_close);

            foreach (var _field in bid_count_filed_id)
            {
                if (is_level2
                    || _field.FieldID < QuoteFields.bid_count_6.FieldID
                    || _field.FieldID > QuoteFields.bid_count_10.FieldID)
                {
                    current_fields.Add(_field);
                }
            }

            foreach (var _field in ask_count_filed_id)
            {
                if (is_level2
                    || _field.FieldID < QuoteFields.ask_count_6.FieldID
                    || _field.FieldID > QuoteFields.ask_count_10.FieldID)
                {
                    current_fields.Add(_field);
                }
            }

            foreach (var _field in bid_price_filed_id)
            {
                if (is_level2
                    || _field.FieldID < QuoteFields.bid_price_6.FieldID
                    || _field.FieldID > QuoteFields.bid_price_10.FieldID)
                {
                    current_fields.Add(_field);
                }
            }

            foreach (var _field in ask_price_filed_id)
            {
                if (is_level2
                    || _field.FieldID < QuoteFields.ask_price_6.FieldID
                    || _field.FieldID > QuoteFields.ask_price_10.FieldID)
                {
                    current_fields.Add(_field);
                }
            }

            foreach (var _field in LimitUpperAndLowerFiledId)
            {
                current_fields.Add(_field);
            }
        }
        

        /// <summary>
        /// On the first call, builds three ask rows and three bid rows of TextBlocks. On every
        /// call, it fills them from data: level 1 counts and prices in the rows labelled "参考价",
        /// level 3 in the "最优价" rows, and level 2 counts in the "未匹配" rows. It colours prices
        /// against prev_close. It returns a new dictionary holding only bid_count_1 as the text
        /// "参考价"; data itself is not changed.
        /// </summary>
        Dictionary<Field, FieldValue> UpdateJingJiaZhuanrangData(Dictionary<Field, FieldValue> data)
        {
            Dictionary<Field, FieldValue> finalData = new Dictionary<Field, FieldValue>();

            finalData[QuoteFields.bid_count_1] = new FieldValue("参考价");

            // is_first_init ensures the rows are built once; the tb_* fields keep references to
            // them for later calls. The placeholder Text values never show after this call
            // returns, since the code below clears or sets all ten value blocks.
            if (is_first_init)
            {
                DockPanel ask_row1_panel = new DockPanel()
                {
                    Margin = new System.Windows.Thickness(4, 2, 4, 0)
                };
                ask_row1_panel.Children.Add(new System.Windows.Controls.TextBlock()
                {
                    Text = "最优价",
                    Width = 70,
                });
                tb_zuiyou_price_ask = new System.Windows.Controls.TextBlock()
                {
                    Text = "19.60",
                    Width = 105,
                };
                ask_row1_panel.Children.Add(tb_zuiyou_price_ask);
                tb_zuiyou_vol_ask = new System.Windows.Controls.TextBlock()
                {
                    Text = "10",
                };
                ask_row1_panel.Children.Add(tb_zuiyou_vol_ask);
                // The attached Dock value can be set after Add. As the last child, this block also
                // takes the remaining width under DockPanel's default LastChildFill.
                DockPanel.SetDock(tb_zuiyou_vol_ask, Dock.Right);

                DockPanel ask_row2_panel = new DockPanel()
                {
                    Margin = new System.Windows.Thickness(4, 0, 4, 0)
                };
                // The left margin of 105 equals the width of the price block in rows 1 and 3.
                // After the 70-wide label, the unmatched volume therefore starts at the same x
                // position as the volumes in those rows.
                tb_weipipei_vol_ask = new System.Windows.Controls.TextBlock()
                {
                    Text = "1000",
                    Margin = new Thickness(105, 0, 0, 0)
                };
                ask_row2_panel.Children.Add(new System.Windows.Controls.TextBlock()
                {
                    Text = "未匹配",
                    Width = 70,
                });
                DockPanel.SetDock(tb_weipipei_vol_ask, Dock.Right);
                ask_row2_panel.Children.Add(tb_weipipei_vol_ask);

                DockPanel ask_row3_panel = new DockPanel()
                {
                    Margin = new System.Windows.Thickness(4, 0, 4, 2)
                };
                tb_chenjiao_price_ask = new System.Windows.Controls.TextBlock()
                {
                    Text = "10.00",
                    Width = 105,
                };
                tb_chenjiao_vol_ask = new System.Windows.Controls.TextBlock()
                {
                    Text = "1000",
                };
                ask_row3_panel.Children.Add(new System.Windows.Controls.TextBlock()
                {
                    Text = "参考价",
                    Width = 70,
                });
                DockPanel.SetDock(tb_chenjiao_vol_ask, Dock.Right);
                ask_row3_panel.Children.Add(tb_chenjiao_price_ask);
                ask_row3_panel.Children.Add(tb_chenjiao_vol_ask);

                // The ask panel runs: separator, two "--" labels, rows 1, 2 and 3, separator. The
                // bid panel below adds the same rows in reverse order.
                ask_panel_jingjia.Children.Add(new Rectangle() { Height = 1, Fill = QuickBrushes.ModuleBorder });
                ask_panel_jingjia.Children.Add(new System.Windows.Controls.Label() { Content = "--" });
                ask_panel_jingjia.Children.Add(new System.Windows.Controls.Label() { Content = "--" });
                ask_panel_jingjia.Children.Add(ask_row1_panel);
                ask_panel_jingjia.Children.Add(ask_row2_panel);
                ask_panel_jingjia.Children.Add(ask_row3_panel);
                ask_panel_jingjia.Children.Add(new Rectangle() { Height = 1, Fill = QuickBrushes.ModuleBorder });

                DockPanel bid_row1_panel = new DockPanel()
                {
                    Margin = new System.Windows.Thickness(4, 2, 4, 0)
                };
                bid_row1_panel.Children.Add(new System.Windows.Controls.TextBlock()
                {
                    Text = "最优价",
                    Width = 70,
                });
                tb_zuiyou_price_bid = new System.Windows.Controls.TextBlock()
                {
                    Text = "19.60",
                    Width = 105,
                };
                bid_row1_panel.Children.Add(tb_zuiyou_price_bid);
                tb_zuiyou_vol_bid = new System.Windows.Controls.TextBlock()
                {
                    Text = "10",
                };
                bid_row1_panel.Children.Add(tb_zuiyou_vol_bid);
                DockPanel.SetDock(tb_zuiyou_vol_bid, Dock.Right);

                DockPanel bid_row2_panel = new DockPanel()
                {
                    Margin = new System.Windows.Thickness(4, 0, 4, 0)
                };
                tb_weipipei_vol_bid = new System.Windows.Controls.TextBlock()
                {
                    Text = "1000",
                    Margin = new Thickness(105, 0, 0, 0)
                };
                bid_row2_panel.Children.Add(new System.Windows.Controls.TextBlock()
                {
                    Text = "未匹配",
                    Width = 70,
                });
                DockPanel.SetDock(tb_weipipei_vol_bid, Dock.Right);
                bid_row2_panel.Children.Add(tb_weipipei_vol_bid);

                DockPanel bid_row3_panel = new DockPanel()
                {
                    Margin = new System.Windows.Thickness(4, 0, 4, 2)
                };
                tb_chenjiao_price_bid = new System.Windows.Controls.TextBlock()
                {
                    Text = "10.00",
                    Width = 105,
                };
                tb_chenjiao_vol_bid = new System.Windows.Controls.TextBlock()
                {
                    Text = "1000",
                };
                bid_row3_panel.Children.Add(new System.Windows.Controls.TextBlock()
                {
                    Text = "参考价",
                    Width = 70,
                });
                DockPanel.SetDock(tb_chenjiao_vol_bid, Dock.Right);
                bid_row3_panel.Children.Add(tb_chenjiao_price_bid);
                bid_row3_panel.Children.Add(tb_chenjiao_vol_bid);

                // Reverse order mirrors the ask panel, so the two "参考价" rows are the first and
                // last rows of their panels.
                bid_panel_jingjia.Children.Add(bid_row3_panel);
                bid_panel_jingjia.Children.Add(bid_row2_panel);
                bid_panel_jingjia.Children.Add(bid_row1_panel);
                bid_panel_jingjia.Children.Add(new System.Windows.Controls.Label() { Content = "--" });
                bid_panel_jingjia.Children.Add(new System.Windows.Controls.Label() { Content = "--" });

                is_first_init = false;
            }

            // Clearing all eight value blocks first means any field missing from data shows blank
            // rather than the previous call's value.
            tb_chenjiao_vol_ask.Text = "";
            tb_chenjiao_price_ask.Text = "";
            tb_chenjiao_vol_bid.Text = "";
            tb_chenjiao_price_bid.Text = "";
            tb_zuiyou_vol_ask.Text = "";
            tb_zuiyou_price_ask.Text = "";
            tb_zuiyou_vol_bid.Text = "";
            tb_zuiyou_price_bid.Text = "";

            FieldValue fv_ask_count_1;
            if (data.TryGetValue(QuoteFields.ask_count_1, out fv_ask_count_1))
            {
                int _ask_count_1 = fv_ask_count_1.ValueAsInt32();
                // Integer division by 100 truncates: 12345 shows as 123, and any count below 100
                // becomes 0 and is shown blank.
                _ask_count_1 /= 100;

                if (_ask_count_1 == 0)
                {
                    tb_chenjiao_vol_ask.Text = "";
                }
                else
                {
                    tb_chenjiao_vol_ask.Text = _ask_count_1.ToString();
                }
            }

            double _ask_price_1 = double.NaN;
            FieldValue fv_ask_price_1;
            if (data.TryGetValue(QuoteFields.ask_price_1, out fv_ask_price_1))
            {
                _ask_price_1 = fv_ask_price_1.ValueAsDouble();

                // Zero or negative level 1 prices are shown blank; positive ones are formatted
                // with two decimals, e.g. 9.8 becomes "9.80".
                if (_ask_price_1 > 0)
                {
                    tb_chenjiao_price_ask.Text = _ask_price_1.ToString("F2");
                }
                else
                {
                    tb_chenjiao_price_ask.Text = "";
                }
            }

            FieldValue fv_bid_count_1;
            if (data.TryGetValue(QuoteFields.bid_count_1, out fv_bid_count_1))
            {
                int _bid_count_1 = fv_bid_count_1.ValueAsInt32();
                _bid_count_1 /= 100;

                if (_bid_count_1 == 0)
                {
                    tb_chenjiao_vol_bid.Text = "";
                }
                else
                {
                    tb_chenjiao_vol_bid.Text = _bid_count_1.ToString();
                }
            }

            double _bid_price_bid = double.NaN;
            FieldValue fv_bid_price_1;
            if (data.TryGetValue(QuoteFields.bid_price_1, out fv_bid_price_1))
            {
                _bid_price_bid = fv_bid_price_1.ValueAsDouble();

                if (_bid_price_bid > 0)
                {
                    tb_chenjiao_price_bid.Text = _bid_price_bid.ToString("F2");
                }
                else
                {
                    tb_chenjiao_price_bid.Text = "";
                }
            }

            FieldValue fv_ask_count_3;
            if (data.TryGetValue(QuoteFields.ask_count_3, out fv_ask_count_3))
            {
                int _ask_count_3 = fv_ask_count_3.ValueAsInt32();
                _ask_count_3 /= 100;

                if (_ask_count_3 == 0)
                {
                    tb_zuiyou_vol_ask.Text = "";
                }
                else
                {
                    tb_zuiyou_vol_ask.Text = _ask_count_3.ToString();
                }
            }

            double asprice_3 = double.NaN;
            FieldValue fv_ask_price_3;
            if (data.TryGetValue(QuoteFields.ask_price_3, out fv_ask_price_3))
            {
                // Level 3 prices are blanked only when NaN, so a zero price shows as "0.00",
                // unlike the level 1 rows.
                if (double.IsNaN(fv_ask_price_3.ValueAsDouble()))
                {
                    tb_zuiyou_price_ask.Text = "";
                }
                else
                {
                    asprice_3 = fv_ask_price_3.ValueAsDouble();
                    tb_zuiyou_price_ask.Text = asprice_3.ToString("F2");
                }
            }


            FieldValue bid_count_3;
            if (data.TryGetValue(QuoteFields.bid_count_3, out bid_count_3))
            {
                int _bid_count_3 = bid_count_3.ValueAsInt32();
                _bid_count_3 /= 100;

                if (_bid_count_3 == 0)
                {
                    tb_zuiyou_vol_bid.Text = "";
                }
                else
                {
                    tb_zuiyou_vol_bid.Text = _bid_count_3.ToString();
                }
            }

            double bid_price_3 = double.NaN;
            FieldValue fv_bid_price_3;
            if (data.TryGetValue(QuoteFields.bid_price_3, out fv_bid_price_3))
            {
                if (double.IsNaN(fv_bid_price_3.ValueAsDouble()))
                {
                    tb_zuiyou_price_bid.Text = "";
                }
                else
                {
                    bid_price_3 = fv_bid_price_3.ValueAsDouble();
                    tb_zuiyou_price_bid.Text = bid_price_3.ToString("F2");
                }
            }

            FieldValue fv_bid_count_2;
            data.TryGetValue(QuoteFields.bid_count_2, out fv_bid_count_2);
            FieldValue fv_ask_count_2;
            data.TryGetValue(QuoteFields.ask_count_2, out fv_ask_count_2);
            FieldValue fv_latest;
            data.TryGetValue(QuoteFields.latest, out fv_latest);
            FieldValue fv_prev_close;
            data.TryGetValue(QuoteFields.prev_close, out fv_prev_close);

            int bid_count = 0;
            int ask_count = 0;
            // "--" is taken as no value, so the count stays 0; any other text is parsed with
            // Convert.ToInt32.
            if (fv_bid_count_2.ValueAsString() != "--")
            {
                bid_count = Convert.ToInt32(fv_bid_count_2.ValueAsString());
            }
            if (fv_ask_count_2.ValueAsString() != "--")
            {
                ask_count = Convert.ToInt32(fv_ask_count_2.ValueAsString());
            }
            // The unmatched volume always goes to the ask-side row, taken from ask_count when
            // positive, otherwise from bid_count; the bid-side row is always blank. Example:
            // ask_count 0 and bid_count 2500 show 25 in the ask row.
            if (ask_count > 0)
            {
                tb_weipipei_vol_ask.Text = (ask_count/100).ToString();
                tb_weipipei_vol_bid.Text = "";
            }
            else if (bid_count > 0)
            {
                tb_weipipei_vol_ask.Text = (bid_count/100).ToString();
                tb_weipipei_vol_bid.Text = "";
            }
            else
            {
                tb_weipipei_vol_ask.Text = "";
                tb_weipipei_vol_bid.Text = "";
            }
            // Each price that was read is coloured with fall_brush when prev_close is above it and
            // rise_brush when below. Example: prev_close 10.00 and price 9.80 gives fall_brush. An
            // equal price keeps whatever Foreground the block already had, possibly from an
            // earlier call.
            if (fv_prev_close.ValueAsString() != "--")
            {
                var prev_close_price = fv_prev_close.ValueAsDouble();

                if (!double.IsNaN(bid_price_3))
                {
                    if (prev_close_price > bid_price_3)
                    {
                        tb_zuiyou_price_bid.Foreground = fall_brush;
                    }
                    else if (prev_close_price < bid_price_3)
                    {
                        tb_zuiyou_price_bid.Foreground = rise_brush;
                    }
                }

                if (!double.IsNaN(asprice_3))
                {
                    if (prev_close_price > asprice_3)
                    {
                        tb_zuiyou_price_ask.Foreground = fall_brush;
                    }
                    else if (prev_close_price < asprice_3)
                    {
                        tb_zuiyou_price_ask.Foreground = rise_brush;
                    }
                }

                if (!double.IsNaN(_bid_price_bid))
                {
                    if (prev_close_price > _bid_price_bid)
                    {
                        tb_chenjiao_price_bid.Foreground = fall_brush;
                    }
                    else if (prev_close_price < _bid_price_bid)
                    {
                        tb_chenjiao_price_bid.Foreground = rise_brush;
                    }
                }

                if (!double.IsNaN(_ask_price_1))
                {
                    if (prev_close_price > _ask_price_1)
                    {
                        tb_chenjiao_price_ask.Foreground = fall_brush;
                    }
                    else if (prev_close_price < _ask_price_1)
                    {
                        tb_chenjiao_price_ask.Foreground = rise_brush;
                    }
                }
                
            }  
            // Only the bid_count_1 entry set at the start is returned; the values above go
            // straight into the TextBlocks.
            return finalData;
        }

    }
}
