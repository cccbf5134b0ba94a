/*
 * Adds the inner-trade part of the bid/ask board widget: an inner-trade toggle icon and its tip
 * popup, corner images, and the header title. When the Security property changes, the setter
 * passes the new security to each child widget that exists and then restarts the data feed.
 * Setting CurTime replays quotes from the super-trade cache when the widget is in cache mode.
 * change_status_self reads one quote dictionary and, for Shanghai/Shenzhen A shares at a price
 * limit with an empty opposite side, fills the single-letter statistics and shows the upper or
 * lower limit tag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Weldalio.UI.Controls;

using Weldalio.Core;
using ImageType = Module.BidAskBoard.ImageType;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets.BidAskBoard;
using Weldalio.Common;
using System.Data;
using Weldalio.UI;
using System.Collections.Concurrent;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.Cache;
using System.Threading.Tasks;
using Weldalio.Core.Extension;
using System.Web;
using System.Text.Json;
using Newtonsoft.Json;
using System.Net.Http;
using System.Windows.Controls.Primitives;
#pragma warning disable IDE0051 // Remove unused private member
#pragma warning disable IDE0052 // Remove unread private member
using Weldalio.DataModel.Business;
using operaType = Module.BidAskBoard.operaType;
using PageNames = Weldalio.Context.Misc.PageNames;
namespace Weldalio.Widgets
{
    // 电脑股盘口控件
    public partial class NewBidAskBoardWidget : Widget, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable
    {
        private void InitInnerTradeEntry()
        {
            // The switch icon only flips the shared VeldaFenManager switch when clicked. Its
            // visibility is set later by the Security setter.
            InnerTradeSwitch = new WeldalioIcon("DrawingGroup.InnerTrade")
            {
                Name = "WeldalioInnerTradeSwitch",
                SizePattern = IconSizePattern.Three,
                VerticalAlignment = VerticalAlignment.Center,
            };
            InnerTradeSwitch.set_text_tooltip("BidAskBoard.VeldaFenSwitch");
            // Each click toggles the shared switch state, so every board that reads
            // VeldaFenManager.Switcher sees the same value.
            InnerTradeSwitch.MouseDown += (sender, e) =>
            {
                VeldaFenManager.Switcher.IsSwitchOn = !VeldaFenManager.Switcher.IsSwitchOn;
            };

            // The tip handler is held by the static manager only while the widget is loaded.
            Loaded += (s, e) =>
            {
                // Loaded can fire again after the widget is re-parented, so removing the handler
                // before adding it keeps exactly one subscription.
                VeldaFenManager.OnEntryNeedTips -= ShowInnerTradeEntryTips;
                VeldaFenManager.OnEntryNeedTips += ShowInnerTradeEntryTips;
            };
            // Unloading drops the subscription so the static manager stops calling into a board
            // that is not shown.
            Unloaded += (s, e) => VeldaFenManager.OnEntryNeedTips -= ShowInnerTradeEntryTips;
            // If the entry is built after the widget is already loaded, Loaded will not fire until
            // the next reload, so the subscription is made here directly.
            if (IsLoaded)
            {
                VeldaFenManager.OnEntryNeedTips -= ShowInnerTradeEntryTips;
                VeldaFenManager.OnEntryNeedTips += ShowInnerTradeEntryTips;
            }
        }

        private void ShowInnerTradeEntryTips()
        {
            {
                // The tip points at the switch icon, so it is skipped whenever the icon is
                // collapsed or hidden, for example for unsupported securities.
                if (InnerTradeSwitch.Visibility != Visibility.Visible)
                {
                    return;
                }

                Weldalio.Sdk.Controls.CalloutPopup popup = new Weldalio.Sdk.Controls.CalloutPopup
                {
                    FinalPoint = new Point(0.90, -0.25),
                    VerticalOffset = 16,
                    HorizontalOffset = 20,
                };
                // The popup is attached to the switch and opens to its left, with the offsets
                // above moving the callout beside the icon.
                popup.AttachControl(InnerTradeSwitch);

                popup.Placement = PlacementMode.Left;
                popup.PlacementTarget = InnerTradeSwitch;
                popup.Show("记得来这里找我哦~", 5);
            }
        }

        /// <summary>
        /// Every variant gets the same 14 x 68 size. Only the drawing key changes, and any
        /// ImageType other than the four corner values gets the right-arrow drawing.
        /// </summary>
        WeldalioIcon InitRightImage(ImageType imageType)
        {
            var wight = 14;
            var heigth = 68;
            switch (imageType)
            {
                case ImageType.LowerLeft:
                    WeldalioIcon lowerImage = new WeldalioIcon("DrawingGroup.LowerLeft");                    
                    lowerImage.Height = heigth;
                    lowerImage.Width = wight;
                    return lowerImage;
                case ImageType.LowerRight:
                    WeldalioIcon lowerrightImage = new WeldalioIcon("DrawingGroup.LowerRight");                   
                    lowerrightImage.Height = heigth;
                    lowerrightImage.Width = wight;
                    return lowerrightImage;
                case ImageType.UpperLeft:
                    WeldalioIcon upleftImage = new WeldalioIcon("DrawingGroup.UpperLimitLeft"); 
                    upleftImage.Height = heigth;
                    upleftImage.Width = wight;
                    return upleftImage;
                case ImageType.UpperRight:
                    WeldalioIcon uprightImage = new WeldalioIcon("DrawingGroup.UpperLimitRight");
                    uprightImage.Height = heigth;
                    uprightImage.Width = wight;
                    return uprightImage;
                default:
                    WeldalioIcon defaultImage = new WeldalioIcon("DrawingGroup.arrow.right2");                    
                    defaultImage.Height = heigth;
                    defaultImage.Width = wight;
                    return defaultImage;
            }
        }

        /// <summary>
        /// SetResourceReference binds the background to the F4 brush key rather than copying a
        /// brush, so a theme change updates a hovered icon too.
        /// </summary>
        private void MouseEnter(WeldalioIcon tempImage)
        {
            tempImage.SetResourceReference(Border.BackgroundProperty, BrushKeys.F4);
        }

        /// <summary>
        /// Restores the F2 brush key set up as the resting background, again as a resource
        /// reference.
        /// </summary>
        private void MouseLeaves(WeldalioIcon tempImage)
        {
            tempImage.SetResourceReference(Border.BackgroundProperty, BrushKeys.F2);
        }

        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // The detail widget is synced before the equality check, so it is updated even
                // when this board already holds the same security.
                if (BidAskBoardManager.Current.WeiTuoDetailWidget != null &&
                    (BidAskBoardManager.Current.WeiTuoDetailWidget as ISecuritySettable).Security != value)
                {
                    (BidAskBoardManager.Current.WeiTuoDetailWidget as ISecuritySettable).Security = value;
                }

                // 检查标的是否发生变化
                if (_security == value)
                {
                    // Assigning the current security again ends here, so the children, the data
                    // feed and the title are not reset.
                    return;
                }
                _security = value;

                // Marks left from the previous security are cleared before the children and the
                // data feed switch to the new one.
                ClearDetialMark();

                // 如果下单控件可见则需要更新此控件的标的。
                if (BiddingWidget != null)
                {
                    (BiddingWidget as ISecuritySettable).Security = _security;
                }

                // Each child is updated only if it has been created; a child created later has to
                // take the security on its own.
                if (fullSpeedAsk != null)
                {
                    fullSpeedAsk.Security = _security;
                }

                if (fullSpeedBid != null)
                {
                    fullSpeedBid.Security = _security;
                }

                if (ask_security != null)
                {
                    ask_security.Security = _security;
                }

                if (bid_security != null)
                {
                    bid_security.Security = _security;
                }

                // The security part is refreshed only while the pointer is over the commission
                // line, which keeps a hover display in step with the new security.
                if (commission_line.IsMouseOver)
                {
                    security_part.Security = _security;
                }

                // 快速交易标的更新入口
                if (Helpers.GetSpecialConfig(Functions.NewBidAskBoardVeldaFenEntry, false) && InnerTradeSwitch != null)
                {
                    // The switch shows only when the feature flag is on, the security is
                    // supported, the board is not in cache-replay mode, and the top of the main
                    // page stack is not the multi-stock page. In any other case it is collapsed.
                    if (VeldaFenConfig.IsSecuritySupport(value) && !IsDataFromSuperTradeCache && ModuleHost.Product.MainWidget.PageStack[ModuleHost.Product.MainWidget.PageStack.Count - 1].Name != PageNames.MultiStockPage)
                    {
                        InnerTradeSwitch.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        InnerTradeSwitch.Visibility = Visibility.Collapsed;
                    }
                }

                // The feed, context menu and title are refreshed last, after every child holds the
                // new security.
                StartDataFeed();
                SetContextMenuVisibility();
                SetTitle();
            }
        }

        private void SetTitle()
        {
            // Any key other than level2 keeps "Five", and a level2 show_count other than "10" or
            // "500" also stays "Five".
            string level = "Five";
            if (_key == "level2")
            {
                switch (show_count)
                {
                    case "10":
                        level = "Ten";
                        break;
                    case "500":
                        level = "N";
                        break;
                    default:
                        break;
                }
            }

            // For example, a level2 board with show_count "10", Hand mode and a Shanghai bond
            // gives "BidAskBoard.TenDenomination", while Money mode gives "BidAskBoard.TenMoney".
            string orderType = bid_count_show_type == Weldalio.Sdk.bid_count_show_type.Hand ? "Hand" : "Money";
            // In Hand mode, bond markets and USTD use the Denomination title instead of Hand.
            if (bid_count_show_type == Weldalio.Sdk.bid_count_show_type.Hand && Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
            {
                orderType = "Denomination";
            }

            header_title.Set_Ui_Text($"BidAskBoard.{level}{orderType}");
        }

        bool _is_data_from_supertrade_cache;
        /// <summary>
        /// When true, quotes come from the super-trade cache keyed by CurTime instead of the live
        /// feed, and the inner-trade switch is hidden on the next security change.
        /// </summary>
        public bool IsDataFromSuperTradeCache
        {
            get { return _is_data_from_supertrade_cache; }
            set { _is_data_from_supertrade_cache = value; }
        }

        /// <summary>
        /// The time is stored first, then passed to the commission widget, and then used to reload
        /// cached data.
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
                if (CommissionWidget != null)
                {
                    (CommissionWidget as ITradeInterface).CurTime = value;
                }

                UpdateDataBySuperTradeCurTime();
            }
        }

        /// <summary>
        /// 根据超级交易时间更新数据
        /// </summary>
        private void UpdateDataBySuperTradeCurTime()
        {
            // Outside cache mode, CurTime is only stored and forwarded, and no data is loaded.
            if (!IsDataFromSuperTradeCache)
                return;

            // 本地缓存恗哾据
            var data = SuperTradeCache.instance.GetData(_security, CurTime, list_current_fields).ConvertToObjectDic();

            // 添加空部份空值项
            foreach (var field in list_current_fields)
            {
                // Every field in list_current_fields ends up as a key, with null for any field the
                // cache did not return, so update_data gets the full field set at every time
                // point.
                if (!data.ContainsKey(field))
                {
                    data[field] = null;
                }
            }

            update_data(data);
        }

        /// <summary>
        /// 涨跌停标记修改
        /// </summary>
        /// <param name="dic"></param>
        private async Task change_status_self(Dictionary<Field, object> dic)
        {
            // TryGetValue leaves any missing field as null, and the IsBad checks below are what
            // reject missing or bad values.
            dic.TryGetValue(QuoteFields.latest, out object latest);
            dic.TryGetValue(QuoteFields.upperlim, out object limtUpper);
            dic.TryGetValue(QuoteFields.lowerlim, out object limtLower);
            dic.TryGetValue(QuoteFields.ask_count_1, out object ask_count_1);
            dic.TryGetValue(QuoteFields.ask_price_1, out object ask_price_1);
            dic.TryGetValue(QuoteFields.bid_price_1, out object bid_price_1);
            dic.TryGetValue(QuoteFields.bid_count_1, out object bid_count_1);

            // Outstanding shares default to 0 when the field is absent, and that 0 is then passed
            // on as the divisor input.
            double outstanding_shares = 0;
            if (dic.TryGetValue(QuoteFields.outstanding_shares, out object outstanding_shares_obj))
            {
                outstanding_shares = outstanding_shares_obj.ValueAsDouble();
            }

            dic.TryGetValue(QuoteFields.transaction_volume, out object transaction_volume);

            // Only Shanghai/Shenzhen A shares that have a usable latest price and both limit
            // prices reach the tag logic. Every other case falls to the final else and hides both
            // tags.
            if (!latest.IsBad() && !limtUpper.IsBad() && !limtLower.IsBad() && Security.Market.IsOneOfShanghaiShenzhenStockA())
            {
                //传出停牌字符
                string BrandStr = StopBrandStr;
                //解析当前牌照数据
                string Trend = "";
                // The first character of StopBrandStr is read only when the string has at least
                // two characters, so a shorter string leaves Trend empty.
                if (BrandStr.Length >= 2)
                {
                    Trend = BrandStr.Substring(0, 1);
                }

                // The upper-limit case needs the latest price at or above the limit and no first
                // ask price (bad or 0). A latest price at the limit that still has sellers falls
                // through to the lower-limit check and then to hiding the tags.
                if (latest.ValueAsDouble() >= limtUpper.ValueAsDouble())
                {
                    if (ask_price_1.IsBad() || ask_price_1.ValueAsDouble() == 0)
                    {
                        // A Trend of "H" skips the upper tag, and control falls through to the
                        // lower-limit check.
                        if (string.IsNullOrEmpty(Trend) || Trend != "H")
                        {
                            #region 全息盘口处理
                            // is_in_trade works as a one-shot flag: the price-volume request runs
                            // once, and the flag is cleared afterwards whatever the outcome.
                            if (is_in_trade && IsAskShinkPanelVisible)
                            {
                                var temp = await NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(_security, new QuoteField[] { QuoteFields.date_time, QuoteFields.transaction_volume, QuoteFields.out_volume, QuoteFields.transaction_count });
                                PriceVolumeStatusReplyData dataStatus = new PriceVolumeStatusReplyData(temp);
                                done_realy_data(dataStatus, QuoteFields.latest, limtUpper);
                                // resultDic is read after done_realy_data. When it is empty or
                                // null, both horizon bars on the ask side are collapsed instead of
                                // drawn.
                                if (resultDic != null && resultDic.Count != 0)
                                {
                                    var temp1 = resultDic[QuoteFields.transaction_volume];
                                    string UpperTransactionCount = CalSpecificValue(temp1, limtUpper, operaType.Ride).ValueAsString();
                                    // A "NaN" result is shown as "--".
                                    UpperTransactionCount = UpperTransactionCount == "NaN" ? "--" : UpperTransactionCount;
                                    await Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        HorizonAsk.HorizonMode = HorizonStatusExtensions.HorizonMode.Limit;
                                        HorizonAsk.SetHorizon((-0.1 + 4) * 20, (UpperTransactionCount.ValueAsDouble() + 4) * 20);
                                        HorizonTurnoverrateAsk.SetHorizon((8.97 - 10) * 20, (16.358 - 10) * 20);
                                        HorizonAsk.Visibility = Visibility.Visible;
                                        HorizonTurnoverrateAsk.Visibility = Visibility.Visible;
                                    }));
                                }
                                else
                                {
                                    await Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        HorizonAsk.HorizonMode = HorizonStatusExtensions.HorizonMode.Limit;
                                        HorizonAsk.Visibility = Visibility.Collapsed;
                                        HorizonTurnoverrateAsk.Visibility = Visibility.Collapsed;
                                    }));
                                }
                                is_in_trade = false;
                            }
                            #endregion

                            // The three statistics all use the first bid count, and two of them
                            // divide it by transaction volume and by outstanding shares. A "--"
                            // result is kept as "--", and any other result is multiplied by 100
                            // before being turned into text.
                            var distance = CalSpecificValue(bid_count_1, latest, operaType.Ride).ValueAsString();
                            var tempArray = CalSpecificValue(bid_count_1, transaction_volume, operaType.Division);
                            var closing = tempArray.ValueAsString() == "--" ? "--" : (tempArray.ValueAsDouble() * 100).ToString();
                            var outstandingArray = CalSpecificValue(bid_count_1, outstanding_shares, operaType.Division);
                            var outstanding = outstandingArray.ValueAsString() == "--" ? outstandingArray.ValueAsString() : (outstandingArray.ValueAsDouble() * 100).ToString();
                            // UI properties are set through the Dispatcher because this method
                            // awaits network calls and may resume off the UI thread.
                            await Dispatcher.BeginInvoke(new Action(() =>
                            {
                                SingleLetter_Price = distance;
                                SingleLetter_ClosingColume = closing;
                                SingleLetter_OutStanding_Shares = outstanding;
                                UpperLimitTag.Visibility = Visibility.Visible;
                            }));
                            // is_in_Result also works as a one-shot flag: the reason query runs
                            // once with the upper-limit category label and is not repeated until
                            // something sets the flag again.
                            if (is_in_Result)
                            {
                                //是触板或开板才查询
                                //请求 查询
                                await request_Iwencai_UpperOrLimitResult_distribution("涨停原因类别");
                                is_in_Result = false;
                            }
                            // Returning here leaves the upper tag visible and skips the code below
                            // that hides the tags.
                            return;
                        }
                    }
                }

                // This branch mirrors the upper-limit one, using the lower limit, the first bid
                // price, the bid-side horizon bars and the first ask count.
                if (latest.ValueAsDouble() <= limtLower.ValueAsDouble())
                {
                    //是涨跌停时才查询
                    if (bid_price_1.IsBad() || bid_price_1.ValueAsDouble() == 0)
                    {
                        if (string.IsNullOrEmpty(Trend) || Trend != "H")
                        {
                            #region 全息盘口处理
                            // is_in_trade is shared with the upper branch, so the bid-side request
                            // runs only while the flag is still set.
                            if (is_in_trade && IsBidShinkPanelVisible)
                            {
                                var temp = await NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(_security, new QuoteField[] { QuoteFields.date_time, QuoteFields.transaction_volume, QuoteFields.out_volume, QuoteFields.transaction_count });
                                PriceVolumeStatusReplyData dataStatus = new PriceVolumeStatusReplyData(temp);
                                done_realy_data(dataStatus, QuoteFields.latest, limtLower);
                                if (resultDic != null && resultDic.Count != 0)
                                {
                                    var temp1 = resultDic[QuoteFields.transaction_volume];
                                    string LowerTransactionCount = CalSpecificValue(temp1, limtLower, operaType.Ride).ValueAsString();
                                    LowerTransactionCount = LowerTransactionCount == "NaN" ? "--" : LowerTransactionCount;

                                    await Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        HorizonBid.HorizonMode = HorizonStatusExtensions.HorizonMode.Limit;
                                        HorizonBid.SetHorizon((-0.1 + 4) * 20, (LowerTransactionCount.ValueAsDouble() + 4) * 20);
                                        HorizonTurnoverrateBid.SetHorizon((8.97 - 10) * 20, (16.358 - 10) * 20);
                                        this.HorizonBid.Visibility = Visibility.Visible;
                                        this.HorizonTurnoverrateBid.Visibility = Visibility.Visible;
                                    }));
                                }
                                else
                                {
                                    await Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        HorizonBid.HorizonMode = HorizonStatusExtensions.HorizonMode.Limit;
                                        HorizonBid.Visibility = Visibility.Collapsed;
                                        HorizonTurnoverrateBid.Visibility = Visibility.Collapsed;
                                    }));
                                }
                                // The flag is cleared here just as on the ask side, so the next
                                // price-volume request waits until the flag is set again.
                                is_in_trade = false;
                            }
                            #endregion

                            //跌停板显示价格
                            var distance = CalSpecificValue(ask_count_1, latest, operaType.Ride).ValueAsString();
                            // As on the upper side, "--" is kept and any other ratio is multiplied
                            // by 100 before being shown.
                            var tempArray = CalSpecificValue(ask_count_1, transaction_volume, operaType.Division);
                            var closing = tempArray.ValueAsString() == "--" ? "--" : (tempArray.ValueAsDouble() * 100).ToString();
                            var outstandingSharesArray = CalSpecificValue(ask_count_1, outstanding_shares, operaType.Division);
                            var outstanding = (outstandingSharesArray.ValueAsString() == "--") ? "--" : (outstandingSharesArray.ValueAsDouble() * 100).ToString();
                            await Dispatcher.BeginInvoke(new Action(() =>
                            {
                                SingleLetter_Price = distance;
                                SingleLetter_ClosingColume = closing;
                                SingleLetter_OutStanding_Shares = outstanding;
                                LowerLimitTag.Visibility = Visibility.Visible;
                            }));
                            // This is the same one-shot reason query, called with the lower-limit
                            // category label.
                            if (is_in_Result)
                            {
                                //是触板或开板才查询
                                //请求 查询
                                await request_Iwencai_UpperOrLimitResult_distribution("跌停原因类型");
                                is_in_Result = false;
                            }
                            return;
                        }
                    }
                }
                // Reached when neither limit case returned, so both tags are hidden.
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    LowerLimitTag.Visibility = Visibility.Collapsed;
                    UpperLimitTag.Visibility = Visibility.Collapsed;
                }));
            }
            else
            {
                await Dispatcher.BeginInvoke(new Action(() =>
                {
                    LowerLimitTag.Visibility = Visibility.Collapsed;
                    UpperLimitTag.Visibility = Visibility.Collapsed;
                }));
            }
        }

        /// <summary>
        /// Collapses both left images and both shrink panels and shows the full ask and bid panels.
        /// The result does not depend on the current state.
        /// </summary>
        public void ControlPanelVisible() // 可视控件显示优先级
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
#pragma warning restore IDE0051 // Remove unused private member
#pragma warning restore IDE0052 // Remove unread private member
