/*
 * Builds compact order-book layouts for the bid/ask board widget, passes security changes down to
 * its child widgets, and adds extra figures to quote updates when an A-share is at a price limit.
 * The brief and mini-app layouts each create an ask list box and a bid list box through shared
 * factory methods, and wire double-click to QuickXiaDan with a side-specific key. Setting security
 * sends the new value to each child that accepts one, sets control visibility by market in judget,
 * then restarts the data feed. change_status_self reads the latest price, the price limits and the
 * level-1 book from a quote dictionary. At limit-up or limit-down with an empty opposite side it
 * adds derived values to that dictionary before calling update_data; in every other case it
 * restores the normal panels through ControlPanelVisible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Battlefield.Engine;
using Weldalio.Core;
using ImageType = Module.BidAskBoard.ImageType;
using Weldalio.Core.Extension;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.DataModel.Business;
using operaType = Module.BidAskBoard.operaType;

namespace Battlefield.Standard.Widgets
{
    public partial class BidAskBoardNewWidget : NewWidget, INewSecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode, IProductTypeSettable
    {
        /// <summary>
        /// Sets the brief-mode column widths and font, then adds two DockPanels to main_panel in
        /// order: asks first, in descending index order, then bids, in ascending order. Each list
        /// box is docked right. The ask box has left, top and bottom borders and the bid box only a
        /// left border, so the ask box's bottom edge is the only line between the two boxes.
        /// </summary>
        private void InitBrieftlayout()
        {
            priceWidth = 60;
            countWidth = 60;
            diffWidth = 55;
            IndexPadding = new Thickness(3, 1, 1, 1);
            ModuleType = WidgetMode.Brief;
            FontSizeKey = Weldalio.UI.FontKeys.Smaller;
            DockPanel dp = new DockPanel()
            {
                LastChildFill = true,
            };
            ask_list_box = create_single_bid_ask_list_box(index_sorting.discending, 5);
            // CurrentListBox is assigned before QuickXiaDan runs, so the call sees the box that
            // was double-clicked; the ask side passes "XD_MAIRU" and the bid side "XD_MAICHU".
            ask_list_box.MouseDoubleClick += delegate { CurrentListBox = ask_list_box; QuickXiaDan("XD_MAIRU"); };
            ask_list_box.BorderThickness = new Thickness(1, 1, 0, 1);
            ask_list_box.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            DockPanel.SetDock(ask_list_box, Dock.Right);
            dp.Children.Add(ask_list_box);
            main_panel.Children.Add(dp);

            DockPanel bp = new DockPanel();
            dp.LastChildFill = true;
            bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 5);
            bid_list_box.MouseDoubleClick += delegate { CurrentListBox = bid_list_box; QuickXiaDan("XD_MAICHU"); };
            bid_list_box.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bp.Children.Add(bid_list_box);
            main_panel.Children.Add(bp);
        }
        /// <summary>
        /// Lays the sell and buy panels side by side by switching main_panel to horizontal
        /// orientation. In each panel a caption label is docked top and the list box is docked
        /// bottom. The base widths set here (rank 20, price 49, count 50) are the same numbers
        /// MiniAppSizeChanged widens from.
        /// </summary>
        private void InitMiniApplayout()
        {
            this.main_panel.Orientation = Orientation.Horizontal;
            RankWidth = 20;
            priceWidth = 49;
            countWidth = 50;
            IndexPadding = new Thickness(3, 1, 1, 1);
            ModuleType = WidgetMode.Brief;
            FontSizeKey = Weldalio.UI.FontKeys.Smaller;

            DockPanel sell_list_panel = new DockPanel();
            Label askLab = new Label() { Content = "卖  盘", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, BorderThickness = Weldalio.UI.Controls.ThickNessHelper.zero };
            askLab.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            sell_list_panel.LastChildFill = true;
            // The first argument picks the side for the small-layout factory: 0 for asks here and
            // 1 for bids below, both in ascending index order.
            ask_list_box = create_single_bid_ask_list_box_for_small_heper(0, index_sorting.ascending, 5);
            ask_list_box.MouseDoubleClick += delegate { CurrentListBox = ask_list_box; QuickXiaDan("XD_MAIRU"); };
            ask_list_box.BorderThickness = new Thickness(0, 1, 0, 0);
            ask_list_box.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            DockPanel.SetDock(askLab, Dock.Top);
            DockPanel.SetDock(ask_list_box, Dock.Bottom);
            // The list box is added before the label, so the label is the last child and fills
            // whatever space the docked list box leaves.
            sell_list_panel.Children.Add(ask_list_box);
            sell_list_panel.Children.Add(askLab);
            main_panel.Children.Add(sell_list_panel);

            DockPanel buy_list_panel = new DockPanel();
            Label bidLab = new Label() { Content = "买  盘", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, BorderThickness = new Thickness(1, 0, 0, 0) };
            bidLab.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            sell_list_panel.LastChildFill = true;
            bid_list_box = create_single_bid_ask_list_box_for_small_heper(1, index_sorting.ascending, 5);
            bid_list_box.MouseDoubleClick += delegate { CurrentListBox = bid_list_box; QuickXiaDan("XD_MAICHU"); };
            bid_list_box.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            bid_list_box.BorderThickness = new Thickness(1, 1, 0, 0);
            DockPanel.SetDock(bid_list_box, Dock.Bottom);
            DockPanel.SetDock(bidLab, Dock.Top);
            buy_list_panel.Children.Add(bid_list_box);
            buy_list_panel.Children.Add(bidLab);
            main_panel.Children.Add(buy_list_panel);

            // Each call of this method adds another SizeChanged handler, so it is meant to run
            // once per widget.
            this.SizeChanged += MiniAppSizeChanged;
        }
        /// <summary>
        /// Spreads the width beyond 236 evenly over the labels in list_lab, which are taken as
        /// repeating groups of three with base widths 20, 49 and 50. For example, an ActualWidth of
        /// 296 gives (296 - 236) / 6 = 10, so the labels become 30, 59, 60, 30, 59, 60 and so on.
        /// </summary>
        void MiniAppSizeChanged(object sender, SizeChangedEventArgs e)
        {
            List<double> list_width = new List<double>() { 20, 49, 50 };
            double diff = (this.ActualWidth - 236) / 6;
            // Nothing changes when the widget is narrower than 236 or the ask list is empty; the
            // labels keep the widths they were last given.
            if (diff >= 0 && ask_list_box.Items.Count > 0)
            {
                // The share is floored to whole units, so an ActualWidth of 300 gives 10.67, which
                // becomes 10.
                diff = Math.Floor(diff);
                int index = 0;
                foreach (var item in list_lab)
                {
                    int mod = index % 3;
                    item.Width = list_width[mod] + diff;
                    index = index + 1;
                }
            }
        }
        /// <summary>
        /// Returns a 14-wide by 68-tall icon whose drawing is picked by the image type. Any type
        /// not listed gets the right-arrow drawing. The local names are swapped relative to their
        /// use: imageWidth sets Height.
        /// </summary>
        private Weldalio.UI.Controls.WeldalioIcon InitRightImage(ImageType imageType)
        {
            int imageheight = 14;
            int imageWidth = 68;
            switch (imageType)
            {
                case ImageType.LowerLeft:
                    {
                        return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.LowerLeft") { Height = imageWidth, Width = imageheight };
                    }
                case ImageType.LowerRight:
                    {
                        return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.LowerRight") { Height = imageWidth, Width = imageheight };
                    }
                case ImageType.UpperLeft:
                    {
                        return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.UpperLimitLeft") { Height = imageWidth, Width = imageheight };
                    }
                case ImageType.UpperRight:
                    {
                        return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.UpperLimitRight") { Height = imageWidth, Width = imageheight };
                    }
                default:
                    {
                        return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.arrow.right2") { Height = imageWidth, Width = imageheight };
                    }
            }
        }
        /// <summary>
        /// Binds the hover background as a resource reference, so the icon follows the brush if the
        /// resource is replaced, for example on a theme change.
        /// </summary>
        private void MouseEnter(Weldalio.UI.Controls.WeldalioIcon tempImage)
        {
            tempImage.SetResourceReference(BackgroundProperty, "PalleteBrush.Background.F3");
        }
        /// <summary>
        /// Rebinds the icon to its resting background, undoing MouseEnter.
        /// </summary>
        private void MouseLeaves(Weldalio.UI.Controls.WeldalioIcon tempImage)
        {
            tempImage.SetResourceReference(BackgroundProperty, "PalleteBrush.Background.B1");
        }

        /// <summary>
        /// Setting the same instance again returns at once, so the children are not touched and the
        /// feed does not restart. A new value clears the detail marks only when FiveHundred_Widget
        /// exists. It then raises m_is_change_code and sends the security to each child that is
        /// present and to every entry in bid_ask_securities. judget is called before StartDataFeed,
        /// so the display mode is chosen before new data arrives.
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;
                if (FiveHundred_Widget != null)
                {
                    ClearDetialMark();
                }
                m_is_change_code = true;
                Security security = _security;
                if (commision_security != null)
                {
                    commision_security.security = security;
                }
                if (BiddingWidget != null)
                {
                    (BiddingWidget as INewSecuritySettable).security = security;
                }
                if (WeiTuoDetail_Widget != null)
                {
                    (WeiTuoDetail_Widget as INewSecuritySettable).security = security;
                }
                if (ask_security != null)
                {
                    ask_security.security = security;
                }
                if (bid_security != null)
                {
                    bid_security.security = security;
                }
                foreach (INewSecuritySettable item in bid_ask_securities)
                {
                    item.security = value;
                }
                judget(_security);
                this.StartDataFeed();
            }
        }

        /// <summary>
        /// For Shenzhen A, Shanghai A, ShanghaiRisk and QuitArrange, shows both detail icons and
        /// takes the money-or-hand display from the personal setting "basic_set/Keyboard/Money";
        /// only the exact string "true" selects money. Every other market is forced to hand
        /// display.
        /// </summary>
        private void judget(Security value)
        {
            Boolean resultcf;
            Market market = value.Market;
            resultcf = market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.QuitArrange);
            Level2DetialIconLab.Visibility = resultcf ? Visibility.Visible : Visibility.Collapsed;
            NormalDetialIconLab.Visibility = resultcf ? Visibility.Visible : Visibility.Collapsed;
            if (resultcf)
            {
                show_money_item.IsChecked = personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true" ? true : false;
                _bid_count_show_type = (show_money_item.IsChecked ? bid_count_show_type.money : bid_count_show_type.hand);
            }
            else
            {
                _bid_count_show_type = bid_count_show_type.hand;
            }
            //深交所查看详细信息
            market = value.Market;
            // Only the Shenzhen A market shows the full-price item, the detail menu item and the
            // WTMX button; every other market collapses all three.
            if (market.Equals(Markets.ShenzhenStockA))
            {
                full_price_item.Visibility = System.Windows.Visibility.Visible;
                DetailMenuItem.Visibility = System.Windows.Visibility.Visible;
                WTMXBtn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                full_price_item.Visibility = System.Windows.Visibility.Collapsed;
                DetailMenuItem.Visibility = System.Windows.Visibility.Collapsed;
                WTMXBtn.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Write-only. Zero, negative and unchanged values are ignored, so ResetItemsShow runs only
        /// when the count really changes to a positive number.
        /// </summary>
        public int ItemsCount
        {
            set
            {
                if (value <= 0)
                {
                    return;
                }
                if (_ItemsCount == value)
                {
                    return;
                }
                _ItemsCount = value;

                ResetItemsShow(value);
            }
        }

        public bool IsDataFromSuperTradeCache
        {
            get
            {
                return _IsDataFromSuperTradeCache;
            }
            set
            {
                _IsDataFromSuperTradeCache = value;
            }
        }
        /// <summary>
        /// Setting a time passes it on to commission_Widget, then loads the cached fields for the
        /// current security at that time from SuperTradeCache and pushes them through update_data.
        /// The widget therefore redraws with data from that moment.
        /// </summary>
        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            set
            {
                _CurTime = value;
                (commission_Widget as ITradeInterface).CurTime = value;
                var old_dic = SuperTradeCache.instance.GetData(_security, value, list_current_fields);
                update_data(old_dic.ConvertToObjectDic());
            }
        }

        //是否涨停实时成交额显示位置改变
        public async void change_status_self(Dictionary<Field, object> dic)
        {
            // Each field is read with TryGetValue, so a missing key leaves the local null; IsBad
            // is used below to decide whether a value can be used. A missing outstanding_shares
            // becomes 0.
            object latest = null;
            dic.TryGetValue(QuoteFields.latest, out latest);
            object limtUpper = null;
            dic.TryGetValue(QuoteFields.upperlim, out limtUpper);
            object limtLower = null;
            dic.TryGetValue(QuoteFields.lowerlim, out limtLower);
            object ask_count_1 = null;
            dic.TryGetValue(QuoteFields.ask_count_1, out ask_count_1);
            object ask_price_1 = null;
            dic.TryGetValue(QuoteFields.ask_price_1, out ask_price_1);
            object bid_price_1 = null;
            dic.TryGetValue(QuoteFields.bid_price_1, out bid_price_1);
            object bid_count_1 = null;
            dic.TryGetValue(QuoteFields.bid_count_1, out bid_count_1);
            double outstanding_shares = 0;
            object obj_outstanding_shares;
            if (dic.TryGetValue(QuoteFields.outstanding_shares, out obj_outstanding_shares))
            {
                outstanding_shares = obj_outstanding_shares.ValueAsDouble();
            }
            object transaction_volume;
            dic.TryGetValue(QuoteFields.transaction_volume, out transaction_volume);
            // The limit logic runs only when the latest price and both limit prices are usable;
            // otherwise the normal panels are restored.
            if ((!latest.IsBad()) && (!limtUpper.IsBad()) && (!limtLower.IsBad()))
            {
                Market obj = security.Market;
                if ((obj.IsOneOfShanghaiShenzhenStockA()))
                {
                    // symbol_p takes the first character of StopBrandStr only when that string has
                    // at least two characters; otherwise it stays empty. A value of "H" turns off
                    // both limit branches.
                    String symbol_p = "";
                    if (StopBrandStr.Length >= 2)
                    {
                        symbol_p = StopBrandStr.Substring(0, 1);
                    }
                    // Limit-up case: the latest price has reached the upper limit and ask level 1
                    // is missing or zero. For example, an upper limit of 11.00, a latest price of
                    // 11.00 and ask_price_1 of 0 take this branch.
                    if (latest.ValueAsDouble() >= limtUpper.ValueAsDouble()
                        && (ask_price_1.IsBad() || ask_price_1.ValueAsDouble() == 0)
                        && ((String.IsNullOrEmpty(symbol_p)) || (symbol_p != "H")))
                    {
                        // The distribution request runs only while is_in_trade is set and the ask
                        // shrink panel is visible. is_in_trade is cleared afterwards, so later
                        // ticks skip the request until something sets it again.
                        if (is_in_trade && IsAskShinkPanelVisible)
                        {
                            //对第一步调用SDK封装的对外提供数据的方法的请求结果进行适配，使结果对象适应通讯协议的数据模型
                            PriceVolumeStatusReplyData temp = new PriceVolumeStatusReplyData(await DataCenterExtension.RequestPriceVolumeDistributionV2(NewProtocol.DataCenter, _security, new QuoteField[]{
                              QuoteFields.date_time,
                              QuoteFields.transaction_volume,
                              QuoteFields.out_volume,
                              QuoteFields.transaction_count
                          }));
                            done_realy_data(temp, QuoteFields.latest, limtUpper);
                            // Without any result entries the value is shown as "--". A "NaN"
                            // result from CalSpecificValue is also replaced by "--".
                            if (this.resultDic != null && this.resultDic.Count != 0)
                            {
                                object transaction_v = this.resultDic[QuoteFields.transaction_volume];
                                string UpperTransactionCount = CalSpecificValue(transaction_v, limtUpper, operaType.Ride).ValueAsString();
                                UpperTransactionCount = UpperTransactionCount == "NaN" ? "--" : UpperTransactionCount;
                                this.Dispatcher.Invoke(() =>
                                {
                                    // The dictionary changes and update_data are done through
                                    // Dispatcher.Invoke. dic must not already hold these keys,
                                    // because Dictionary.Add throws on a duplicate key.
                                    dic.Add(QuoteFields.self_upper_change_rate, UpperTransactionCount);
                                    update_data(dic);
                                });
                            }
                            else
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    dic.Add(QuoteFields.self_upper_change_rate, "--");
                                    update_data(dic);
                                });
                            }

                            is_in_trade = false;
                        }
                        // The reason request runs once per is_in_Result flag, with the limit-up
                        // category label; the limit-down branch passes its own label.
                        if (is_in_Result)
                        {
                            request_Iwencai_UpperOrLimitResult_distribution("涨停原因类别");
                            is_in_Result = false;
                        }
                        // At limit-up, bid level-1 size is combined with the latest price, with
                        // the traded volume and with the outstanding shares. The two ratios are
                        // multiplied by 100 unless they come back as "--"; for example, a ratio of
                        // 0.025 becomes 2.5.
                        string current_SingleLetter_Price = CalSpecificValue(bid_count_1, latest, operaType.Ride).ValueAsString();
                        object single_column_colume = CalSpecificValue(bid_count_1, transaction_volume, operaType.Division);
                        string SingleLetter_ClosingColume = single_column_colume.ValueAsString() == "--" ? "--" : (single_column_colume.ValueAsDouble() * 100).ToString();
                        object single_outstanding_shares = CalSpecificValue(bid_count_1, outstanding_shares, operaType.Division);
                        string SingleLetter_OutStanding_Shares = single_outstanding_shares.ValueAsString() == "--" ? single_outstanding_shares.ValueAsString() : (single_outstanding_shares.ValueAsDouble() * 100).ToString();
                        this.Dispatcher.Invoke(() =>
                        {
                            dic.Add(QuoteFields.single_column_price, current_SingleLetter_Price);
                            dic.Add(QuoteFields.single_column_closing_colume, SingleLetter_ClosingColume);
                            dic.Add(QuoteFields.single_outstanding_shares, SingleLetter_OutStanding_Shares);
                            update_data(dic);
                        });
                    }
                    else if (latest.ValueAsDouble() <= limtLower.ValueAsDouble()
                        && (bid_price_1.IsBad() || bid_price_1.ValueAsDouble() == 0)
                        && ((String.IsNullOrEmpty(symbol_p)) || (symbol_p != "H")))
                    {
                        // The request depends on the bid shrink panel being visible instead of the
                        // ask one, and the lower limit is passed on as the price.
                        if (is_in_trade && IsBidShinkPanelVisible)
                        {

                            //对第一步调用SDK封装的对外提供数据的方法的请求结果进行适配，使结果对象适应通讯协议的数据模型
                            PriceVolumeStatusReplyData temp = new PriceVolumeStatusReplyData(await DataCenterExtension.RequestPriceVolumeDistributionV2(NewProtocol.DataCenter, _security, new QuoteField[]{
                              QuoteFields.date_time,
                              QuoteFields.transaction_volume,
                              QuoteFields.out_volume,
                              QuoteFields.transaction_count
                          }));
                            done_realy_data(temp, QuoteFields.latest, limtLower);
                            if (this.resultDic != null && this.resultDic.Count != 0)
                            {
                                object transaction_v = this.resultDic[QuoteFields.transaction_volume];
                                string LowerTransactionCount = CalSpecificValue(transaction_v, limtLower, operaType.Ride).ValueAsString();
                                LowerTransactionCount = LowerTransactionCount == "NaN" ? "--" : LowerTransactionCount;
                                this.Dispatcher.Invoke(() =>
                                {
                                    dic.Add(QuoteFields.self_lower_change_rate, LowerTransactionCount);
                                    update_data(dic);
                                });
                            }
                            else
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    dic.Add(QuoteFields.self_lower_change_rate, "--");
                                    update_data(dic);
                                });
                            }
                            is_in_trade = false;
                        }
                        if (is_in_Result)
                        {
                            request_Iwencai_UpperOrLimitResult_distribution("跌停原因类型");
                            is_in_Result = false;
                        }
                        // At limit-down, ask level-1 size takes the place of bid level-1 size in
                        // the same three calculations.
                        string current_SingleLetter_Price = CalSpecificValue(ask_count_1, latest, operaType.Ride).ValueAsString();
                        object single_column_colume = CalSpecificValue(ask_count_1, transaction_volume, operaType.Division);
                        string SingleLetter_ClosingColume = single_column_colume.ValueAsString() == "--" ? "--" : (single_column_colume.ValueAsDouble() * 100).ToString();
                        object single_outstanding_shares = CalSpecificValue(ask_count_1, outstanding_shares, operaType.Division);
                        string SingleLetter_OutStanding_Shares = single_outstanding_shares.ValueAsString() == "--" ? "--" : (single_outstanding_shares.ValueAsDouble() * 100).ToString();
                        this.Dispatcher.Invoke(() =>
                        {
                            dic.Add(QuoteFields.single_column_price, current_SingleLetter_Price);
                            dic.Add(QuoteFields.single_column_closing_colume, SingleLetter_ClosingColume);
                            dic.Add(QuoteFields.single_outstanding_shares, SingleLetter_OutStanding_Shares);
                            update_data(dic);
                        });
                    }
                    else
                    {
                        // At neither limit, or with the opposite side of the book not empty, the
                        // normal panels are restored.
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlPanelVisible();
                        });
                    }
                }
                else
                {
                    // Markets outside Shanghai and Shenzhen A never show the limit panels.
                    this.Dispatcher.Invoke(() =>
                    {
                        ControlPanelVisible();
                    });
                }
            }
            else
            {
                // Reached when the latest price or either limit price is unusable.
                this.Dispatcher.Invoke(() =>
                {
                    ControlPanelVisible();
                });
            }
        }
        /// <summary>
        /// Returns both sides to the normal book view: the left images and shrink panels are
        /// collapsed and the full ask and bid panels are shown. Callers off the UI thread reach it
        /// through Dispatcher.Invoke.
        /// </summary>
        public void ControlPanelVisible()
        {
            ask_LeftImage.Visibility = Visibility.Collapsed;
            ShirinkPanel.Visibility = Visibility.Collapsed;
            ask_panel.Visibility = Visibility.Visible;
            bid_LeftImage.Visibility = Visibility.Collapsed;
            BidShirinkPanel.Visibility = Visibility.Collapsed;
            bid_panel.Visibility = Visibility.Visible;
        }
    }
}
