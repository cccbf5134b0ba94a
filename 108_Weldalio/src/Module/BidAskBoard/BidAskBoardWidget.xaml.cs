/*
 * Builds two compact layouts for a bid/ask board, one with the ask list stacked above the bid list
 * and one with them side by side. It reacts when the security, the visible row count or the replay
 * time changes, and marks the board when the price sits at a limit. Double-clicking either list
 * records it in CurrentListBox and then calls QuickXiaDan with a side-specific key. The security
 * setter hands the new security to every child widget, adjusts menu and icon visibility through
 * judget, and only then calls StartDataFeed. change_status_self reads a field snapshot and checks
 * whether the latest price is at the upper or lower limit while the opposite first level of the
 * book is empty. If so, it fetches a price-volume distribution once and switches the panels;
 * otherwise it restores the normal panels through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget : Widget, ISecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface
        , IResizeWidth, IWeekEventListenerNode
    {
        /// <summary>
        /// Brief layout: two DockPanels stacked in main_panel, the ask list in the upper one and
        /// the bid list in the lower one, each with 5 rows. Asks use descending index order and
        /// bids ascending. The widths and padding are assigned before the list boxes are created.
        /// </summary>
        private void InitBrieftlayout()
        {
            priceWidth = 60; countWidth = 60; diffWidth = 55;
            IndexPadding = new Thickness(3, 1, 1, 1);           //序号左,上,右,下边距
            ModuleType = WidgetMode.Briefly;
            FontSizeKey = FontKeys.Smaller;
            DockPanel up_panel = new DockPanel();
            up_panel.LastChildFill = true;
            ask_list_box = create_single_bid_ask_list_box(index_sorting.discending, 5);
            ask_list_box.MouseDoubleClick += (o, e) =>
            {
                    // Double-clicks do nothing when the current security's market reports
                    // IsOneOfStockB; security must already be set, because its Market is read
                    // without a null check.
                    Market m = this.security.Market; if (m.IsOneOfStockB)
                        return;
                // CurrentListBox is set before QuickXiaDan, so the action runs against the list
                // that was actually double-clicked.
                CurrentListBox = ask_list_box;
                QuickXiaDan("XD_MAIRU");

            };
            // Thickness is left, top, right, bottom. The upper list draws top and bottom edges,
            // and the lower list below draws only a left edge, so the line between them comes from
            // the upper list alone.
            ask_list_box.BorderThickness = new Thickness(1, 1, 0, 1);
            ask_list_box.SetBorderBrushKey(BrushKeys.ContainerBorder);
            DockPanel.SetDock(ask_list_box, Dock.Right);
            up_panel.Children.Add(ask_list_box);
            main_panel.Children.Add(up_panel);

            DockPanel down_panel = new DockPanel();
            up_panel.LastChildFill = true;
            bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 5);
            bid_list_box.MouseDoubleClick += (o, e) =>
            {
                Market m = this.security.Market; if (m.IsOneOfStockB)
                    return;
                CurrentListBox = bid_list_box;
                QuickXiaDan("XD_MAICHU");
            };
            bid_list_box.SetBorderBrushKey(BrushKeys.ContainerBorder);
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            down_panel.Children.Add(bid_list_box);
            main_panel.Children.Add(down_panel);
        }


        /// <summary>
        /// Side-by-side layout: main_panel turns horizontal, and each side gets a DockPanel with a
        /// title label and a list. The helper's first argument is 0 for the ask side and 1 for the
        /// bid side, and both use ascending order with 5 rows. The resize handler is attached at
        /// the end.
        /// </summary>
        private void InitMiniApplayout()
        {
            main_panel.Orientation = Orientation.Horizontal;
            // These base widths (20, 49, 50) are the same values MiniAppSizeChanged adds spare
            // width to when the widget is resized.
            RankWidth = 20;//左侧大小
            priceWidth = 49;
            countWidth = 50;
            IndexPadding = new Thickness(3, 1, 1, 1);
            ModuleType = WidgetMode.Briefly;
            FontSizeKey = FontKeys.Smaller;
            DockPanel ask_panel = new DockPanel();
            Label ask_title = new Label
            {
                Content = "卖  盘",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = ThickNessHelper.zero
            };
            ask_title.SetBorderBrushKey(BrushKeys.ContainerBorder);
            ask_panel.LastChildFill = true;
            ask_list_box = create_single_bid_ask_list_box_for_small_heper(0,index_sorting.ascending, 5);
            ask_list_box.MouseDoubleClick += (o, e) =>
            {
                    Market m = this.security.Market; if (m.IsOneOfStockB)
                        return;
                CurrentListBox = ask_list_box;
                QuickXiaDan("XD_MAIRU");

            };
            ask_list_box.BorderThickness = new Thickness(0, 1, 0, 0);
            ask_list_box.SetBorderBrushKey(BrushKeys.ContainerBorder);
            DockPanel.SetDock(ask_title, Dock.Top);
            DockPanel.SetDock(ask_list_box, Dock.Bottom);
            // The list is added first and the title last; with LastChildFill true, the title fills
            // the space above the bottom-docked list and its Dock setting is ignored.
            ask_panel.Children.Add(ask_list_box);
            ask_panel.Children.Add(ask_title);
            main_panel.Children.Add(ask_panel);

            DockPanel bid_panel = new DockPanel();
            Label bid_title = new Label
            {
                Content = "买  盘",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(1, 0, 0, 0)
            };
            bid_title.SetBorderBrushKey(BrushKeys.ContainerBorder);
            ask_panel.LastChildFill = true;
            bid_list_box = create_single_bid_ask_list_box_for_small_heper(1,index_sorting.ascending, 5);
            bid_list_box.MouseDoubleClick += (o, e) =>
            {
                Market m = this.security.Market; if (m.IsOneOfStockB)
                    return;
                CurrentListBox = bid_list_box;
                QuickXiaDan("XD_MAICHU");

            };
            bid_list_box.SetBorderBrushKey(BrushKeys.ContainerBorder);
            bid_list_box.BorderThickness = new Thickness(1, 1, 0, 0);
            DockPanel.SetDock(bid_list_box, Dock.Bottom);
            DockPanel.SetDock(bid_title, Dock.Top);
            bid_panel.Children.Add(bid_list_box);
            bid_panel.Children.Add(bid_title);
            main_panel.Children.Add(bid_panel);

            this.SizeChanged += MiniAppSizeChanged;
        }

        /// <summary>
        /// Spreads the width beyond 236 evenly over six columns and floors it to whole pixels; the
        /// labels in list_lab cycle through the base widths rank, price, count by cout % 3.
        /// Example: ActualWidth 300 gives 64 / 6 = 10.67, floored to 10, so the labels become 30,
        /// 59, 60, 30, 59, 60 and so on. Nothing changes while the widget is narrower than 236 or
        /// the ask list is still empty.
        /// </summary>
        void MiniAppSizeChanged(object sender, SizeChangedEventArgs e)
        {
            List<double> list = new List<double>() { 20, 49, 50 };
            double adds = (this.ActualWidth - 236) / 6;
            if (adds >= 0 && ask_list_box.Items.Count > 0)
            {
                adds = System.Math.Floor(adds);
                int cout = 0;
                foreach (Label lab in list_lab)
                {
                    lab.Width = list[cout % 3] + adds;
                    ++cout;
                }
            }
        }
        /// <summary>
        /// Maps an ImageType to a themed drawing key, and any other value falls back to the right
        /// arrow. The image is fixed at 14 by 68, and the -2 right margin lets it overlap its right
        /// neighbour by two pixels.
        /// </summary>
        private Image InitRightImage(ImageType imageType)
        {
            Image tempImage;
            switch (imageType)
            {
                case ImageType.LowerLeft: tempImage = new ThemeDraingImage("DrawingGroup.LowerLeft"); break;
                case ImageType.LowerRight: tempImage = new ThemeDraingImage("DrawingGroup.LowerRight"); break;
                case ImageType.UpperLeft: tempImage = new ThemeDraingImage("DrawingGroup.UpperLimitLeft"); break;
                case ImageType.UpperRight: tempImage = new ThemeDraingImage("DrawingGroup.UpperLimitRight"); break;
                default: tempImage = new ThemeDraingImage("DrawingGroup.arrow.right"); break;
            }
            tempImage.Width = 14;
            tempImage.Height = 68;
            tempImage.Margin = new Thickness(0, 0, -2, 0);
            return tempImage;
        }
        /// <summary>
        /// Hover highlight: works on a Clone of the DrawingGroup, because a shared or frozen
        /// drawing cannot be edited in place, and then assigns the copy back to the DrawingImage.
        /// Brushes are matched by their ToString text, not by reference, so any child whose brush
        /// text equals the ContainerBorder brush is recoloured. Source must be a DrawingImage whose
        /// Drawing is a DrawingGroup, and every child must be a GeometryDrawing, or the casts
        /// throw.
        /// </summary>
        private void MouseEnter(Image tempImage)
        {
            if (tempImage != null)
            {
                DrawingGroup drawingGroup = (((tempImage.Source as DrawingImage).Drawing) as DrawingGroup).Clone() as DrawingGroup;
                foreach (System.Windows.Media.GeometryDrawing item in drawingGroup.Children)
                {
                    if (item.Brush.ToString() == Theme.ResourceAs<Brush>("Brush.ContainerBorder").ToString())
                    {
                        // Tag keeps the last brush that was replaced.
                        tempImage.Tag = item.Brush;
                        item.Brush = Theme.ResourceAs<Brush>("Brush.ControlMouseOver");
                    }
                }
                (tempImage.Source as DrawingImage).Drawing = drawingGroup as DrawingGroup;
            }
        }
        /// <summary>
        /// Mirror of MouseEnter: on a cloned group, every child whose brush text matches
        /// ControlMouseOver gets the ContainerBorder resource back. The replacement comes from the
        /// theme, not from Tag.
        /// </summary>
        private void MouseLeaves(Image tempImage)
        {
            if (tempImage != null)
            {
                DrawingGroup drawingGroup = (((tempImage.Source as DrawingImage).Drawing) as DrawingGroup).Clone() as DrawingGroup;
                Brush brush = Theme.ResourceAs<Brush>("Brush.ContainerBorder");
                foreach (System.Windows.Media.GeometryDrawing item in drawingGroup.Children)
                {
                    if (item.Brush.ToString() == Theme.ResourceAs<Brush>("Brush.ControlMouseOver").ToString())
                    {
                        tempImage.Tag = item.Brush;
                        item.Brush = brush;
                    }
                }
                (tempImage.Source as DrawingImage).Drawing = drawingGroup as DrawingGroup;
            }
        }

        /// <summary>
        /// Assigning the same instance returns at once, so nothing is re-propagated and no feed is
        /// restarted. StartDataFeed runs last, so the feed starts only after every child widget and
        /// the visibility flags reflect the new security.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                if (_security == value)
                    return;
                _security = value;
                if (FiveHundred_Widget != null)
                {
                    ClearDetialMark();
                }

                    // m_is_change_code is set on every real change, whether or not
                    // FiveHundred_Widget exists.
                    m_is_change_code = true;

                if (commision_security != null) commision_security.security = _security;
                // The Level2 bidding widget is created lazily on the first security change for a
                // Level2 passport; it is created before the next line so that it receives the
                // security straight away.
                if (BiddingWidget == null && NewProtocol.CurrentToken.Passport.IsLevel2)
                {
                    InitLevel2BiddingWidget();
                }
                if (BiddingWidget != null) ((ISecuritySettable)BiddingWidget).security = _security;
                if (WeiTuoDetail_Widget != null) ((ISecuritySettable)WeiTuoDetail_Widget).security = _security;
                if (ask_security != null) ask_security.security = _security;
                if (bid_security != null) bid_security.security = _security;

                // Every entry in bid_ask_securities also gets the new value.
                foreach (var ss in bid_ask_securities)
                {
                    ss.security = value;
                }
                judget(_security);
                StartDataFeed();
            }
        }

        /// <summary>
        /// Shows or hides features by market. The Level2 icons and the money option appear only for
        /// ShenzhenStockA, ShanghaiStockA, ShanghaiRisk and QuitArrange, and every other market is
        /// forced to count by hand. full_price_item, DetailMenuItem and WTMXBtn appear only for
        /// ShenzhenStockA. value must not be null.
        /// </summary>
        void judget(Security value)
        {
            Boolean showLevel2Disclosure = value.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.QuitArrange);
            Level2DetialIconLab.Visibility = showLevel2Disclosure ? Visibility.Visible : Visibility.Collapsed;
            NormalDetialIconLab.Visibility = showLevel2Disclosure ? Visibility.Visible : Visibility.Collapsed;
            if (showLevel2Disclosure)
            {
                // Only the exact stored text "true" checks the item; any other value leaves it
                // unchecked, and the count mode then follows the checkbox.
                show_money_item.IsChecked = personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true" ? true : false;
                _bid_count_show_type = show_money_item.IsChecked ? bid_count_show_type.money : bid_count_show_type.hand;
            }
            else
            {
                _bid_count_show_type = bid_count_show_type.hand;

            }
            if (value.Market.Equals(Markets.ShenzhenStockA))
            {
                full_price_item.Visibility = Visibility.Visible;
                DetailMenuItem.Visibility = Visibility.Visible;
                WTMXBtn.Visibility = Visibility.Visible;
            }
            else
            {
                full_price_item.Visibility = Visibility.Collapsed;
                DetailMenuItem.Visibility = Visibility.Collapsed;
                WTMXBtn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set-only: zero or negative values are ignored, and so is the current value, so
        /// ResetItemsShow runs only on a real change. Setting 5 twice resets once.
        /// </summary>
        public int ItemsCount
        {
            set
            {
                if (value <= 0)
                    return;
                if (_ItemsCount == value)
                    return;
                _ItemsCount = value;
                ResetItemsShow(value);
            }
        }
        public bool IsDataFromSuperTradeCache
        {
            get { return _IsDataFromSuperTradeCache; }
            set { _IsDataFromSuperTradeCache = value; }
        }
        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            set
            {
                // The time goes to the commission widget first, and only then is the cached
                // snapshot for this security, time and list_current_fields pulled and passed to
                // update_data.
                _CurTime = value;
                ((ITradeInterface)commission_Widget).CurTime = value; //同步给佣金计算
                var dic = SuperTradeCache.instance.GetData(_security, value, list_current_fields);
                update_data(dic);
            }
        }

        /// <summary>
        /// 更新列表界面
        /// </summary>
        /// <param name="dic"></param>
        public async void change_status_self(Dictionary<Field, FieldValue> dic)
        {
            // Missing keys become FieldValue.bad_value so the Equals checks below can tell them
            // apart. The limit logic runs only when latest and both limits are present and the
            // market IsOneOfShanghaiShenzhenStockA; every other path ends in ControlPanelVisible.
            string UpperTransactionCount, LowerTransactionCount, current_SingleLetter_Price, SingleLetter_ClosingColume, SingleLetter_OutStanding_Shares;
            //解析五档盘口数据
            FieldValue latest; if (!dic.TryGetValue(QuoteFields.latest, out latest)) latest = FieldValue.bad_value;
            FieldValue limtUpper; if (!dic.TryGetValue(QuoteFields.upperlim, out limtUpper)) limtUpper = FieldValue.bad_value;
            FieldValue limtLower; if (!dic.TryGetValue(QuoteFields.lowerlim, out limtLower)) limtLower = FieldValue.bad_value;
            FieldValue ask_count_1; if (!dic.TryGetValue(QuoteFields.ask_count_1, out ask_count_1)) ask_count_1 = FieldValue.bad_value;
            FieldValue ask_price_1; if (!dic.TryGetValue(QuoteFields.ask_price_1, out ask_price_1)) ask_price_1 = FieldValue.bad_value;
            FieldValue bid_price_1; if (!dic.TryGetValue(QuoteFields.bid_price_1, out bid_price_1)) bid_price_1 = FieldValue.bad_value;
            FieldValue bid_count_1; if (!dic.TryGetValue(QuoteFields.bid_count_1, out bid_count_1)) bid_count_1 = FieldValue.bad_value;

            FieldValue outstanding_shares;
            // Outstanding shares default to 0 instead of bad_value, so the ratio below always has
            // a value to divide by.
            if (!dic.TryGetValue(QuoteFields.outstanding_shares, out outstanding_shares)) outstanding_shares = new FieldValue(0);
            FieldValue transaction_volume; if (!dic.TryGetValue(QuoteFields.transaction_volume, out transaction_volume)) transaction_volume = FieldValue.bad_value;
            if(!latest.Equals(FieldValue.bad_value)&&!limtUpper.Equals(FieldValue.bad_value)&&!limtLower.Equals(FieldValue.bad_value))
            {
                if (security.Market.IsOneOfShanghaiShenzhenStockA)
                {
                    // Upper-limit case. Example: latest 11.00 with upperlim 11.00, and ask_price_1
                    // either missing or 0, meaning there are no sellers at level one.
                    if (latest.ValueAsDouble() >= limtUpper.ValueAsDouble() && (ask_price_1.Equals(FieldValue.bad_value) || ask_price_1.ValueAsDouble() == 0))
                    {
                            // is_in_trade and is_in_Result act as one-shot flags; each request is
                            // made and the flag cleared, so later snapshots skip the request while
                            // the flag stays false.
                            if (is_in_trade && IsAskShinkPanelVisible)
                            {
                            	// Awaits the distribution for date_time, transaction_volume,
                            	// out_volume and transaction_count, then passes it to
                            	// done_realy_data with the limit price before resultDic is read.
                            	PriceVolumeStatusReplyData reply = new PriceVolumeStatusReplyData(await NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(this._security, new QuoteField[] { QuoteFields.date_time, QuoteFields.transaction_volume, QuoteFields.out_volume, QuoteFields.transaction_count }));
                                done_realy_data(reply, QuoteFields.latest, limtUpper);
                                if (resultDic != null && resultDic.Count != 0)
                                {
                                    FieldValue temp = resultDic[QuoteFields.transaction_volume];
                                    // Volume traded at the limit times the limit price; a "NaN"
                                    // result is shown as "--".
                                    UpperTransactionCount = CalSpecificValue(temp, limtUpper, operaType.Ride).ValueAsString();
                                    UpperTransactionCount = UpperTransactionCount == "NaN" ? "--" : UpperTransactionCount;
                                    // UI changes are queued on the Dispatcher and awaited, so
                                    // panel visibility is always changed on the UI thread.
                                    await Dispatcher.BeginInvoke(new Action(delegate
                                    {
                                        ControlPanelVisible();
                                    }));
                                }
                                else
                                {
                                    await Dispatcher.BeginInvoke(new Action(delegate
                                    {
                                        ControlPanelVisible();
                                    }));
                                }
                                is_in_trade = false;
                            }
                            if (is_in_Result)
                            {
                                request_Iwencai_UpperOrLimitResult_distribution("涨停原因类别");
                                is_in_Result = false;
                            }
                            // At the upper limit, figures come from the bid side. The price figure
                            // is bid_count_1 × latest, and the two ratios are multiplied by 100.
                            // Example: bid_count_1 2000 over transaction_volume 10000 gives 0.2,
                            // shown as "20". A "--" result from CalSpecificValue stays "--".
                            current_SingleLetter_Price = CalSpecificValue(bid_count_1, latest, operaType.Ride).ValueAsString();
                            var tempClosingColume = CalSpecificValue(bid_count_1, transaction_volume, operaType.Division);
                            SingleLetter_ClosingColume = tempClosingColume.value == "--" ? "--" : (tempClosingColume.ValueAsDouble() * 100).ToString();
                            var tempOutStanding_Shares = CalSpecificValue(bid_count_1, outstanding_shares, operaType.Division);
                            SingleLetter_OutStanding_Shares = tempOutStanding_Shares.value == "--" ? tempOutStanding_Shares.ValueAsString() : (tempOutStanding_Shares.ValueAsDouble() *100).ToString();
                            await Dispatcher.BeginInvoke(new Action(delegate
                            {
                                // 1 selects the upper-limit display; the lower branch passes 0.
                                UpperOrLowerControlVisible(1);
                            }));
                    }
                    else if (latest.ValueAsDouble() <= limtLower.ValueAsDouble() && (bid_price_1.Equals(FieldValue.bad_value) || bid_price_1.ValueAsDouble() == 0))
                    {
                            if (is_in_trade && IsBidShinkPanelVisible)
                            {
                            	PriceVolumeStatusReplyData reply = new PriceVolumeStatusReplyData(await NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(this._security, new QuoteField[] { QuoteFields.date_time, QuoteFields.transaction_volume, QuoteFields.out_volume, QuoteFields.transaction_count }));
                                done_realy_data(reply, QuoteFields.latest, limtLower);
                                if (resultDic != null && resultDic.Count != 0)
                                {
                                    FieldValue temp = resultDic[QuoteFields.transaction_volume];
                                    LowerTransactionCount = CalSpecificValue(temp, limtLower, operaType.Ride).ValueAsString();
                                    LowerTransactionCount = LowerTransactionCount == "NaN" ? "--" : LowerTransactionCount;
                                    await Dispatcher.BeginInvoke(new Action(delegate
                                    {
                                        ControlPanelVisible();
                                    }));
                                }
                                else
                                {
                                    await Dispatcher.BeginInvoke(new Action(delegate
                                    {
                                        ControlPanelVisible();
                                    }));
                                }
                                is_in_trade = false;
                            }
                            if (is_in_Result)
                            {
                                // The lower branch requests a different category text from the
                                // upper branch.
                                request_Iwencai_UpperOrLimitResult_distribution("跌停原因类型");
                                is_in_Result = false;
                            }
                            current_SingleLetter_Price = CalSpecificValue(ask_count_1, latest, operaType.Ride).ValueAsString();
                            var tempClosingColume = CalSpecificValue(ask_count_1, transaction_volume, operaType.Division);
                            SingleLetter_ClosingColume = tempClosingColume.value == "--" ? "--" : (tempClosingColume.ValueAsDouble() * 100).ToString();
                            var tempOutStanding_Shares = CalSpecificValue(ask_count_1, outstanding_shares, operaType.Division);
                            SingleLetter_OutStanding_Shares = tempOutStanding_Shares.value == "--" ? "--" : (tempOutStanding_Shares.ValueAsDouble() * 100).ToString();
                            await Dispatcher.BeginInvoke(new Action(delegate
                            {
                                UpperOrLowerControlVisible(0);
                            }));
                    }
                    else
                    {
                        // Inside the A-share market check but at neither limit, so the normal
                        // panels are restored.
                        await Dispatcher.BeginInvoke(new Action(() => { ControlPanelVisible(); }));
                    }
                }
                else
                {
                    await Dispatcher.BeginInvoke(new Action(() => { ControlPanelVisible(); }));
                }
            }
            else
            {
                // One of latest or the two limits is missing, so no limit state can be judged and
                // the normal panels are shown.
                await Dispatcher.BeginInvoke(new Action(() => { ControlPanelVisible(); }));
            }
        }
        /// <summary>
        /// Resets both sides to the normal state: the left images and shrink panels are collapsed,
        /// and the full ask and bid panels are visible. It touches UI elements, so
        /// change_status_self calls it only through the Dispatcher.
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
