/*
 * Drives the auction and agreement-transfer parts of the bid/ask board: whether the bidding panel
 * or the Level-2 dock is shown, the trading-status code passed to the order-detail widget, wencai
 * realtime tip text, and a competitive-transfer panel of best, unmatched and reference rows.
 * get_current_fields builds the quote field list; stop_brand is always in it, and SetJjHelayoiut
 * and SetJWeiTuoJiHeStr read it from incoming quote dictionaries. State is shared through instance
 * fields: resultDic is written under the _syc lock, time_try_count is set just before
 * _iwencai_timer is started, and the tb_* text blocks are created once while is_first_init is true
 * and then reused by every later update.
 */
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using operaType = Module.BidAskBoard.operaType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.DataModel.Business;
using QuickBrushes = Weldalio.UI.QuickBrushes;

namespace Battlefield.Standard.Widgets
{
    public partial class BidAskBoardNewWidget : NewWidget, INewSecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode, IProductTypeSettable
    {
        #region 竞价&协议三五档

        /// <summary>
        /// Shows BiddingWidget instead of Level2Dock only for Shenzhen A-share securities whose
        /// Level2Dock already has children and whose stop_brand starts with "O0". Any other market,
        /// or an empty dock, always shows Level2Dock. If a Shenzhen update has no stop_brand,
        /// visibility is left as it was and only a warning is logged.
        /// </summary>
        public void SetJjHelayoiut(Dictionary<Field, object> data)
        {
            // With no bidding widget there is nothing to swap, so Level2Dock visibility is not
            // touched either.
            if (BiddingWidget == null)
                return;

            if (this.security.Market.IsOneOf(Markets.ShenzhenStockA) && this.Level2Dock.Children.Count > 0)
            {
                if (data.ContainsKey(QuoteFields.stop_brand))
                {
                    String status = data[QuoteFields.stop_brand].ValueAsString();

                    // Only the first two characters are compared, so "O0xyz" becomes "O0". A
                    // status shorter than two characters is kept whole and can never equal "O0".
                    if (status.Length >= 2)
                        status = status.Substring(0, 2);

                    if (status == "O0")
                    {
                        this.BiddingWidget.Visibility = Visibility.Visible;
                        this.Level2Dock.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.BiddingWidget.Visibility = Visibility.Collapsed;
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
                this.BiddingWidget.Visibility = Visibility.Collapsed;
                this.Level2Dock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Stores the two-character stop_brand prefix in StopBrandStr for every market. It is
        /// pushed to the order-detail widget only for Shenzhen A-shares, and only while that widget
        /// is visible. An update without stop_brand leaves StopBrandStr unchanged.
        /// </summary>
        public void SetJWeiTuoJiHeStr(Dictionary<Field, object> data)
        {
            if (data.ContainsKey(QuoteFields.stop_brand))
            {
                String status = data[QuoteFields.stop_brand].ValueAsString();

                if (status.Length >= 2)
                    status = status.Substring(0, 2);

                this.StopBrandStr = status;

                if (this.security.Market.IsOneOf(Markets.ShenzhenStockA))
                {
                    // A hidden detail widget is skipped, so it only receives a status code that
                    // arrives while it is shown.
                    if (this.WeiTuoDetail_Widget != null && this.WeiTuoDetail_Widget.IsVisible == true)
                    {
                        (this.WeiTuoDetail_Widget as IWeiTuoDetailSetJiHeable).StopBrand = status;
                    }
                }
            }
        }

        public async void request_price_distribution_data()
        {
            // Requests the price-volume distribution for the current security with four fields.
            // The method is async void, so callers cannot await it or observe its exceptions.
            var data = await Weldalio.Core.DataCenterExtension.RequestPriceVolumeDistributionV2(NewProtocol.DataCenter,
                this._security,
                new List<QuoteField>()
                {
                    QuoteFields.date_time,
                    QuoteFields.transaction_volume,
                    QuoteFields.out_volume,
                    QuoteFields.transaction_count
                }
            );
        }

        public async void request_Iwencai_UpperOrLimitResult_distribution(String text)
        {
            // The parsed field is stored on the instance rather than in a local, so other members
            // of this class can read the last requested field.
            retry_iwencai_field = IwencaiField.from_ui_text(text);
            var wencai_data = await Weldalio.Core.DataCenterExtension.RequestWencaiRealtime(NewProtocol.DataCenter,
                            new List<Security>() { this._security },
                            new List<IwencaiField>() { retry_iwencai_field as IwencaiField }
            );

            // Any exception raised while wrapping or reading the reply is swallowed by the empty
            // catch below, and the tip labels then keep their previous text.
            try
            {
                var wencaiRealtimeReplyData = new WencaiRealtimeReplyData(wencai_data);

                var data = wencaiRealtimeReplyData.data.FirstOrDefault();
                // The emptiness check comes after FirstOrDefault, and data is dereferenced further
                // down only when at least one row exists. An empty reply shows "--", sets the try
                // count to 1 and starts the timer.
                if (wencaiRealtimeReplyData.data.Count == 0)
                {
                    // After the await, the code may run off the UI thread. Dispatcher.Invoke runs
                    // the label update on the dispatcher thread and blocks until that update
                    // completes.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.lbl_First_Three_Tip.Text = "--";
                    });
                    this.time_try_count = 1;

                    this._iwencai_timer.Start();
                    return;
                }
                // time_try_count becomes 1 when some requested fields got no reply and 5 when
                // every field was answered. The timer is started in both cases.
                if (wencaiRealtimeReplyData.notReplyedFields.Count > 0)
                {
                    this.time_try_count = 1;
                }
                else
                {
                    this.time_try_count = 5;
                }

                this._iwencai_timer.Start();

                // A request whose text contains the limit-up reason label is answered in
                // lbl_First_Three_Tip. Any other text looks up the limit-down reason key and
                // writes it to Bidlbl_First_Tip. In both cases keys are matched by substring of
                // their string form.
                if (text.Contains("涨停原因"))
                {
                    var upperResult = data.Value.FirstOrDefault(q => q.Key.ToString().Contains("涨停原因"));
                    this.Dispatcher.Invoke(() =>
                    {
                        this.lbl_First_Three_Tip.Text = upperResult.Value.ToString(); ;
                    });
                }
                else
                {
                    var upperResult = data.Value.FirstOrDefault(q => q.Key.ToString().Contains("跌停原因"));
                    this.Dispatcher.Invoke(() =>
                    {
                        this.Bidlbl_First_Tip.Text = upperResult.Value.ToString();
                    });
                }
            }
            catch { }
        }

        //按价格匹配数据
        public void done_realy_data(PriceVolumeStatusReplyData reply, Field queryField, Object queryValue)
        {
            // Picks the first row whose value for queryField has the same string form as
            // queryValue, and stores it as an object dictionary in resultDic. A null field
            // together with the value "--" clears resultDic. When no row matches, the previous
            // resultDic is kept. Holding _syc keeps this in step with other code that locks the
            // same object.
            lock (_syc)
            {
                var dataPackage = reply.data;
                if (queryField == null && queryValue.ToString().Equals("--"))
                {
                    resultDic = null;
                    return;
                }
                var _resultDic = reply.data?.FirstOrDefault(q => q[queryField].ToString() == queryValue.ToString());
                if (_resultDic != null)
                {
                    this.resultDic = _resultDic.ConvertToObjectDic();
                }
            }
        }

        /// <summary>
        /// Returns either a double or the string "--". Either operand being bad, "--" or NaN gives
        /// "--". For example, 10 and 4 give 2.5 for Division, 14 for Add, 6 for Minus and 40 for
        /// Ride. An operaType not listed leaves result at NaN, so it also yields "--".
        /// </summary>
        public object CalSpecificValue(Object numerator, Object denominator, operaType operatype)
        {
            if (numerator.IsBad() || denominator.IsBad() || numerator.ToString().Equals("--") || denominator.ToString().Equals("--") ||
                    double.IsNaN(numerator.ValueAsDouble()) || double.IsNaN(denominator.ValueAsDouble()))
            {
                return "--";
            }

            double result = double.NaN;
            switch (operatype)
            {
                case operaType.Division:
                    result = numerator.ValueAsDouble() / denominator.ValueAsDouble();
                    break;
                case operaType.Add:
                    result = numerator.ValueAsDouble() + denominator.ValueAsDouble();
                    break;
                case operaType.Minus:
                    result = numerator.ValueAsDouble() - denominator.ValueAsDouble();
                    break;
                case operaType.Ride:
                    result = numerator.ValueAsDouble() * denominator.ValueAsDouble();
                    break;
                default:
                    break;
            }

            if (double.IsNaN(result))
            {
                return "--";
            }
            else
            {
                double valuedouble = result;
                // After the NaN check, any result that IsBad flags is still turned into "--"
                // rather than being returned as a number.
                if (valuedouble.IsBad())
                {
                    return "--";
                }
                return valuedouble;
            }
        }

        /// <summary>
        /// Shows the first value bid rows and the last value ask rows. For example, with 10 items
        /// and value 5, bid indices 0–4 are visible; ask indices 0–4 are collapsed and 5–9 are
        /// visible. Ask items are indexed with the bid count, so ask_list_box must hold at least as
        /// many items as bid_list_box.
        /// </summary>
        public void ResetItemsShow(int value)
        {
            for (int i = 0; i < bid_list_box.Items.Count; i++)
            {
                (bid_list_box.Items[i] as ListBoxItem).Visibility
                    = i > value - 1 ? Visibility.Collapsed : Visibility.Visible;

                (ask_list_box.Items[i] as ListBoxItem).Visibility
                    = i <= bid_list_box.Items.Count - value - 1 ? Visibility.Collapsed : Visibility.Visible;
            }

            // Both list heights are set from the first visible bid row that has been laid out: row
            // height times value, plus 2. If no row has a height yet, both heights stay as they
            // were.
            foreach (var item in bid_list_box.Items)
            {
                var lbi = item as ListBoxItem;
                if (lbi.IsVisible == true && lbi.ActualHeight > 0)
                {
                    bid_list_box.Height = lbi.ActualHeight * value + 2;
                    ask_list_box.Height = lbi.ActualHeight * value + 2;
                    break;
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list without removing duplicates. Level-2 permission comes
        /// either from the auth passport or from Hong Kong Level-2. Without it, levels 6–10 are
        /// dropped by FieldID range; for example, bid_count_7 falls between bid_count_6 and
        /// bid_count_10 and is skipped. This assumes the IDs of levels 6–10 are contiguous.
        /// </summary>
        private void get_current_fields(ref List<QuoteField> current_fields)
        {
            bool isLevel2Permission = Weldalio.Core.Auth.V1.AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport) || Weldalio.Sdk.Helpers.IsHongKongLevel2();

            current_fields.Add(QuoteFields.prev_close);

            foreach (var bid_count_6_field in bid_count_filed_id)
            {
                if (isLevel2Permission 
                    || bid_count_6_field.FieldID < QuoteFields.bid_count_6.FieldID 
                    || bid_count_6_field.FieldID > QuoteFields.bid_count_10.FieldID)
                {
                    current_fields.Add(bid_count_6_field);
                }
            }

            foreach (var ask_count_6_field in ask_count_filed_id)
            {
                if (isLevel2Permission 
                    || ask_count_6_field.FieldID < QuoteFields.ask_count_6.FieldID 
                    || ask_count_6_field.FieldID > QuoteFields.ask_count_10.FieldID)
                {
                    current_fields.Add(ask_count_6_field);
                }
            }

            foreach (var bid_price_6_field in bid_price_filed_id)
            {
                if (isLevel2Permission 
                    || bid_price_6_field.FieldID < QuoteFields.bid_price_6.FieldID 
                    || bid_price_6_field.FieldID > QuoteFields.bid_price_10.FieldID)
                {
                    current_fields.Add(bid_price_6_field);
                }
            }

            foreach (var bid_price_6_field in ask_price_filed_id)
            {
                if (isLevel2Permission 
                    || bid_price_6_field.FieldID < QuoteFields.ask_price_6.FieldID 
                    || bid_price_6_field.FieldID > QuoteFields.ask_price_10.FieldID)
                {
                    current_fields.Add(bid_price_6_field);
                }
            }

            // Limit-up/down fields, stop_brand and open are added whatever the permission.
            // stop_brand is the field that SetJjHelayoiut and SetJWeiTuoJiHeStr look for.
            foreach (var limitUpAndDownField in LimitUpperAndLowerFiledId)
            {
                current_fields.Add(limitUpAndDownField);
            }
            current_fields.Add(QuoteFields.stop_brand);
            current_fields.Add(QuoteFields.open);
        }
        #endregion

        /// <summary>
        /// 更新竞价转让数据
        /// </summary>
        /// <param name="data"></param>
        private Dictionary<Field, object> UpdateJingJiaZhuanrangData(Dictionary<Field, object> data)
        {
            // The returned map never depends on data. It always holds one entry, which maps
            // bid_count_1 to the reference-price label.
            var return_val = new Dictionary<Field, object>()
            {
                { QuoteFields.bid_count_1, "参考价" }
            };

            // The rows are built only on the first call; is_first_init is cleared at the end of
            // this block. Every later call just refills the same tb_* blocks, which are assigned
            // only here.
            if (is_first_init)
            {
                // The ask panel stacks a separator, two "--" labels, the best-price row, the
                // unmatched row, the reference row and a separator. The bid panel repeats these
                // rows in mirrored order.
                var chengjiao_dp1 = new DockPanel()
                {
                    Margin = new Thickness(4, 2, 4, 0)
                };

                chengjiao_dp1.Children.Add(new TextBlock()
                {
                    Text = "最优价",
                    Width = 70
                });

                tb_zuiyou_price_ask = new TextBlock()
                {
                    Text = "19.60",
                    Width = 105
                };

                chengjiao_dp1.Children.Add(tb_zuiyou_price_ask);

                tb_zuiyou_vol_ask = new TextBlock()
                {
                    Text = "10"
                };

                chengjiao_dp1.Children.Add(tb_zuiyou_vol_ask);

                // Dock is an attached property that is read at layout time, so setting it after
                // the child is added (here) or before (in the reference rows) gives the same
                // result.
                DockPanel.SetDock(tb_zuiyou_vol_ask, Dock.Right);

                var weipipei_dp1 = new DockPanel()
                {
                    Margin = new Thickness(4, 0, 4, 0)
                };

                tb_weipipei_vol_ask = new TextBlock()
                {
                    Text = "1000",
                    Margin = new Thickness(105, 0, 0, 0)
                };

                weipipei_dp1.Children.Add(new TextBlock()
                {
                    Text = "未匹配",
                    Width = 70
                });

                weipipei_dp1.Children.Add(tb_weipipei_vol_ask);

                DockPanel.SetDock(tb_weipipei_vol_ask, Dock.Right);

                // ask
                var dp3_1 = new DockPanel()
                {
                    Margin = new Thickness(4, 0, 4, 2)
                };

                tb_chenjiao_price_ask = new TextBlock()
                {
                    Text = "10.00",
                    Width = 105
                };

                tb_chenjiao_vol_ask = new TextBlock()
                {
                    Text = "1000"
                };

                dp3_1.Children.Add(new TextBlock()
                {
                    Text = "参考价",
                    Width = 70
                });

                DockPanel.SetDock(tb_chenjiao_vol_ask, Dock.Right);
                dp3_1.Children.Add(tb_chenjiao_price_ask);
                dp3_1.Children.Add(tb_chenjiao_vol_ask);

                //加到控件
                ask_panel_jingjia.Children.Add(new Rectangle()
                {
                    Height = 1,
                    Fill = QuickBrushes.ModuleBorder
                });
                ask_panel_jingjia.Children.Add(new Label()
                {
                    Content = "--"
                });
                ask_panel_jingjia.Children.Add(new Label()
                {
                    Content = "--"
                });

                ask_panel_jingjia.Children.Add(chengjiao_dp1);
                ask_panel_jingjia.Children.Add(weipipei_dp1);
                ask_panel_jingjia.Children.Add(dp3_1);
                ask_panel_jingjia.Children.Add(new Rectangle()
                {
                    Height = 1,
                    Fill = QuickBrushes.ModuleBorder
                });

                // bid
                chengjiao_dp1 = new DockPanel()
                {
                    Margin = new Thickness(4, 2, 4, 0)
                };

                chengjiao_dp1.Children.Add(new TextBlock()
                {
                    Text = "最优价",
                    Width = 70
                });

                tb_zuiyou_price_bid = new TextBlock()
                {
                    Text = "19.60",
                    Width = 105
                };

                chengjiao_dp1.Children.Add(tb_zuiyou_price_bid);

                tb_zuiyou_vol_bid = new TextBlock()
                {
                    Text = "10"
                };

                chengjiao_dp1.Children.Add(tb_zuiyou_vol_bid);

                DockPanel.SetDock(tb_zuiyou_vol_bid, Dock.Right);

                weipipei_dp1 = new DockPanel()
                {
                    Margin = new Thickness(4, 0, 4, 0)
                };

                tb_weipipei_vol_bid = new TextBlock()
                {
                    Text = "1000",
                    Margin = new Thickness(105, 0, 0, 0)
                };

                weipipei_dp1.Children.Add(new TextBlock()
                {
                    Text = "未匹配",
                    Width = 70
                });

                DockPanel.SetDock(tb_weipipei_vol_bid, Dock.Right);
                weipipei_dp1.Children.Add(tb_weipipei_vol_bid);

                dp3_1 = new DockPanel()
                {
                    Margin = new Thickness(4, 0, 4, 2)
                };

                tb_chenjiao_price_bid = new TextBlock()
                {
                    Text = "10.00",
                    Width = 105
                };

                tb_chenjiao_vol_bid = new TextBlock()
                {
                    Text = "1000"
                };

                dp3_1.Children.Add(new TextBlock()
                {
                    Text = "参考价",
                    Width = 70
                });

                DockPanel.SetDock(tb_chenjiao_vol_bid, Dock.Right);
                dp3_1.Children.Add(tb_chenjiao_price_bid);
                dp3_1.Children.Add(tb_chenjiao_vol_bid);

                //加到控件
                bid_panel_jingjia.Children.Add(dp3_1);
                bid_panel_jingjia.Children.Add(weipipei_dp1);
                bid_panel_jingjia.Children.Add(chengjiao_dp1);
                bid_panel_jingjia.Children.Add(new Label()
                {
                    Content = "--"
                });
                bid_panel_jingjia.Children.Add(new Label()
                {
                    Content = "--"
                });

                is_first_init = false;
            }

            // All eight price and volume texts are cleared first, so a field missing from this
            // update shows blank rather than a stale value. The unmatched texts are not cleared
            // here because every branch below sets both of them.
            tb_chenjiao_vol_ask.Text = "";
            tb_chenjiao_price_ask.Text = "";

            tb_chenjiao_vol_bid.Text = "";
            tb_chenjiao_price_bid.Text = "";

            tb_zuiyou_vol_ask.Text = "";
            tb_zuiyou_price_ask.Text = "";

            tb_zuiyou_vol_bid.Text = "";
            tb_zuiyou_price_bid.Text = "";

            // 卖1量
            Object valueAsk1 = null;
            // Volumes are divided by 100 with integer division, so 12345 shows 123, and anything
            // under 100 becomes 0 and shows blank.
            if (data.TryGetValue(QuoteFields.ask_count_1, out valueAsk1))
            {
                int value = valueAsk1.ValueAsInt32();
                value = value / 100;
                if (value == 0)
                    tb_chenjiao_vol_ask.Text = "";
                else
                    tb_chenjiao_vol_ask.Text = value.ToString();
            }

            // 卖1价     
            double askPrice1 = double.NaN;
            Object valueAsk1Price = null;
            if (data.TryGetValue(QuoteFields.ask_price_1, out valueAsk1Price))
            {
                askPrice1 = valueAsk1Price.ValueAsDouble();

                // Level-1 prices fill the reference row and are shown with two decimals only when
                // positive. Level-3 prices below are shown whenever they are not NaN, including
                // zero.
                if (askPrice1 > 0)
                    tb_chenjiao_price_ask.Text = askPrice1.ToString("F2");
                else
                    tb_chenjiao_price_ask.Text = "";
            }

            // 买1量
            Object valueBid1 = null;
            if (data.TryGetValue(QuoteFields.bid_count_1, out valueBid1))
            {
                int value = valueBid1.ValueAsInt32();
                value = value / 100;
                if (value == 0)
                    tb_chenjiao_vol_bid.Text = "";
                else
                    tb_chenjiao_vol_bid.Text = value.ToString();
            }

            // 买1价
            double bidPrice1 = double.NaN;
            Object valueBid1Price = null;
            if (data.TryGetValue(QuoteFields.bid_price_1, out valueBid1Price))
            {
                bidPrice1 = valueBid1Price.ValueAsDouble();
                if (bidPrice1 > 0)
                    tb_chenjiao_price_bid.Text = bidPrice1.ToString("F2");
                else
                    tb_chenjiao_price_bid.Text = "";
            }

            // 卖3量
            Object valueAsk3 = null;
            // Level-3 values feed the best-price row, while level-1 values feed the reference row.
            if (data.TryGetValue(QuoteFields.ask_count_3, out valueAsk3))
            {
                int value = valueAsk3.ValueAsInt32();
                value = value / 100;
                if (value == 0)
                    tb_zuiyou_vol_ask.Text = "";
                else
                    tb_zuiyou_vol_ask.Text = value.ToString();
            }

            // 卖3价
            double askPrice3 = double.NaN;
            Object valueAsk3Price = null;
            if (data.TryGetValue(QuoteFields.ask_price_3, out valueAsk3Price))
            {
                double d = valueAsk3Price.ValueAsDouble();
                if (double.IsNaN(d))
                    tb_zuiyou_price_ask.Text = "";
                else
                {
                    askPrice3 = valueAsk3Price.ValueAsDouble();
                    tb_zuiyou_price_ask.Text = askPrice3.ToString("F2");
                }
            }

            // 买3量
            Object valueBid3 = null;
            if (data.TryGetValue(QuoteFields.bid_count_3, out valueBid3))
            {
                int value = valueBid3.ValueAsInt32();
                value = value / 100;
                if (value == 0)
                    tb_zuiyou_vol_bid.Text = "";
                else
                    tb_zuiyou_vol_bid.Text = value.ToString();
            }

            // 买3价
            double bidPrice3 = double.NaN;
            Object valueBid3Price = null;
            if (data.TryGetValue(QuoteFields.bid_price_3, out valueBid3Price))
            {
                double d = valueBid3Price.ValueAsDouble();
                if (double.IsNaN(d))
                    tb_zuiyou_price_bid.Text = "";
                else
                {
                    bidPrice3 = valueBid3Price.ValueAsDouble();
                    tb_zuiyou_price_bid.Text = bidPrice3.ToString("F2");
                }
            }

            // The level-2 counts feed the unmatched row, and prev_close is the basis for the
            // colouring below. The TryGetValue results are ignored, so a missing key leaves the
            // value null.
            Object valueBid2 = null;
            data.TryGetValue(QuoteFields.bid_count_2, out valueBid2);

            Object valueAsk2 = null;
            data.TryGetValue(QuoteFields.ask_count_2, out valueAsk2);

            Object valueCurrent = null;
            data.TryGetValue(QuoteFields.latest, out valueCurrent);

            Object valuePrevClose = null;
            data.TryGetValue(QuoteFields.prev_close, out valuePrevClose);

            int bidValue2 = 0;
            int askValue2 = 0;

            // "--" is treated as 0; otherwise the text goes through Convert.ToInt32, which throws
            // FormatException on text that is not an integer.
            if (valueBid2.ValueAsString() != "--")
                bidValue2 = Convert.ToInt32(valueBid2.ValueAsString());

            if (valueAsk2.ValueAsString() != "--")
                askValue2 = Convert.ToInt32(valueAsk2.ValueAsString());

            // Ask takes precedence: with ask 500 and bid 300, the ask side shows 5 and the bid
            // side is blank. The bid side shows a figure only when the ask count is not positive.
            if (askValue2 > 0)
            {
                tb_weipipei_vol_ask.Text = (askValue2 / 100).ToString();
                tb_weipipei_vol_bid.Text = "";
            }
            else if (bidValue2 > 0)
            {
                tb_weipipei_vol_bid.Text = (bidValue2 / 100).ToString();
                tb_weipipei_vol_ask.Text = "";
            }
            else
            {
                tb_weipipei_vol_ask.Text = "";
                tb_weipipei_vol_bid.Text = "";
            }


            // Each parsed price is coloured against prev_close: a price below it gets the fall
            // brush and a price above it the rise brush. An equal price keeps whatever brush the
            // reused text block already had. A level-1 price of zero or less shows blank but is
            // still compared and coloured.
            if (valuePrevClose.ValueAsString() != "--")
            {
                double latest = valuePrevClose.ValueAsDouble();

                if (!double.IsNaN(bidPrice3))
                {
                    if (latest > bidPrice3)
                        tb_zuiyou_price_bid.SetForegroundKey(BrushKeys.DataFall);
                    else if (latest < bidPrice3)
                        tb_zuiyou_price_bid.SetForegroundKey(BrushKeys.DataRise);
                }

                if (!double.IsNaN(askPrice3))
                {
                    if (latest > askPrice3)
                        tb_zuiyou_price_ask.SetForegroundKey(BrushKeys.DataFall);
                    else if (latest < askPrice3)
                        tb_zuiyou_price_ask.SetForegroundKey(BrushKeys.DataRise);
                }

                if (!double.IsNaN(bidPrice1))
                {
                    if (latest > bidPrice1)
                        tb_chenjiao_price_bid.SetForegroundKey(BrushKeys.DataFall);
                    else if (latest < bidPrice1)
                        tb_chenjiao_price_bid.SetForegroundKey(BrushKeys.DataRise);
                }

                if (!double.IsNaN(askPrice1))
                {
                    if (latest > askPrice1)
                        tb_chenjiao_price_ask.SetForegroundKey(BrushKeys.DataFall);
                    else if (latest < askPrice1)
                        tb_chenjiao_price_ask.SetForegroundKey(BrushKeys.DataRise);
                }
            }

            // Callers receive the fixed label map, while the panel text blocks have already been
            // updated in place.
            return return_val;

        }
    }
}
