/*
 * Builds two alternative bid/ask layouts and keeps the widget in step with the selected security
 * and its quotes. InitBrieftlayout and InitMiniApplayout each create an ask list and a bid list.
 * Double-clicking either list routes to QuickXiaDan. The mini layout also hooks MiniAppSizeChanged
 * to stretch its labels. Setting security cancels the pending limit request, pushes the new
 * security to every child holder, adjusts menus in judget and restarts the feed.
 * change_status_self inspects each quote snapshot for a limit state, fires one-shot requests, and
 * always queues ControlPanelVisible to restore the full double-sided view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;


using Theme = Weldalio.UI.Theme;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget : Widget, ISecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode
    {
        #region 初始化布局       

        /// <summary>
        /// Builds the compact layout: a five-row ask list in its own DockPanel, then a five-row bid
        /// list in another, both appended to main_panel in that order. Each list is docked right
        /// inside its panel.
        /// </summary>
        private void InitBrieftlayout()
        {
            // Set before either list box is built, so the builders that run just below see these
            // widths rather than any earlier values.
            priceWidth = 60; countWidth = 60; diffWidth = 55;
            IndexPadding = new Thickness(3, 1, 1, 1);
            ModuleType = WidgetMode.miniDebug;
            FontSizeKey = "FontSize.Smaller";
            DockPanel ask_panel = new DockPanel() { LastChildFill = true };
            // Asks use index_sorting.discending and bids use index_sorting.ascending, so the two
            // blocks order their five levels in opposite directions.
            ask_list_box = create_single_bid_ask_list_box(index_sorting.discending,5);
            ask_list_box.MouseDoubleClick += (sender, e) =>
            {
                // The market check reads security on every click, so a later security switch
                // changes the behaviour without re-subscribing; markets matching IsOneOfStockB
                // never reach QuickXiaDan.
                if (security.Market.IsOneOfStockB()) { return; }
                // CurrentListBox must be set before QuickXiaDan so that call can tell which side
                // was double-clicked; asks pass "XD_MAIRU" and bids pass "XD_MAICHU".
                CurrentListBox = ask_list_box; QuickXiaDan("XD_MAIRU");
            };
            // The ask box has left, top and bottom borders, while the bid box (below) gets only a
            // left border.
            ask_list_box.BorderThickness = new Thickness(1, 1, 0, 1);
            ask_list_box.SetBorderBrushKey("Brush.ContainerBorder");
            DockPanel.SetDock(ask_list_box, Dock.Right);
            ask_panel.Children.Add(ask_list_box);
            main_panel.Children.Add(ask_panel);
            DockPanel bid_panel = new DockPanel();
            ask_panel.LastChildFill = true;
            bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 5);
            bid_list_box.MouseDoubleClick += (sender, e) =>
            {
                if (security.Market.IsOneOfStockB()) { return; }
                CurrentListBox = bid_list_box; QuickXiaDan("XD_MAICHU");
            };
            bid_list_box.SetBorderBrushKey("Brush.ContainerBorder");
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);
            main_panel.Children.Add(bid_panel);
        }
        /// <summary>
        /// Builds the mini layout: main_panel turns horizontal, so the ask column and the bid
        /// column sit side by side. Each column has a title label and a five-row list, and both
        /// lists sort ascending. The first argument to the helper is 0 for asks and 1 for bids.
        /// Calling this twice would add a second pair of columns and a second SizeChanged handler.
        /// </summary>
        private void InitMiniApplayout()
        {
            main_panel.Orientation = Orientation.Horizontal;
            // These base widths (20, 49, 50) are the same values MiniAppSizeChanged adds its extra
            // width to.
            RankWidth = 20;
            priceWidth = 49; countWidth = 50;
            IndexPadding = new Thickness(3, 1, 1, 1);
            ModuleType = WidgetMode.miniDebug;
            FontSizeKey = "FontSize.Smaller";
            DockPanel ask_panel = new DockPanel();
            Label ask_title_lab = new Label()
            {  Content = "卖  盘",
               VerticalContentAlignment=VerticalAlignment.Center,
               HorizontalContentAlignment=HorizontalAlignment.Center,
               BorderThickness = new Thickness(0)
               };
            ask_title_lab.SetBorderBrushKey("Brush.ContainerBorder");
            ask_panel.LastChildFill = true;
            ask_list_box = create_single_bid_ask_list_box_for_small_heper(0,index_sorting.ascending,5);
            ask_list_box.MouseDoubleClick += (sender, e) =>
            {
                if (security.Market.IsOneOfStockB()) { return; }
                CurrentListBox = ask_list_box; QuickXiaDan("XD_MAIRU");
            };
            ask_list_box.BorderThickness = new Thickness(0, 1, 0, 0);
            ask_list_box.SetBorderBrushKey("Brush.ContainerBorder");
            DockPanel.SetDock(ask_title_lab, Dock.Top);
            DockPanel.SetDock(ask_list_box, Dock.Bottom);
            // The list is added before the title, and LastChildFill is true, so the title label,
            // as last child, fills whatever height the bottom-docked list leaves.
            ask_panel.Children.Add(ask_list_box);
            ask_panel.Children.Add(ask_title_lab);
            main_panel.Children.Add(ask_panel);
            //买盘部分
            DockPanel bid_panel = new DockPanel();
            // Unlike the ask title, this label carries a one-pixel left border, which draws the
            // divider between the two columns.
            Label bid_title_lab = new Label()
            {
                Content = "买  盘",
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness=new Thickness(1,0,0,0)
                
            };
            bid_title_lab.SetBorderBrushKey("Brush.ContainerBorder");
            ask_panel.LastChildFill = true;
            bid_list_box = create_single_bid_ask_list_box_for_small_heper(1,index_sorting.ascending,5);
            bid_list_box.MouseDoubleClick += (sender, e) =>
            {
                if (security.Market.IsOneOfStockB()) { return; }
                CurrentListBox = bid_list_box; QuickXiaDan("XD_MAICHU");
            };
            bid_list_box.SetBorderBrushKey("Brush.ContainerBorder");
            bid_list_box.BorderThickness = new Thickness(1, 1, 0, 0);
            DockPanel.SetDock(bid_list_box, Dock.Bottom);
            DockPanel.SetDock(bid_title_lab, Dock.Top);
            bid_panel.Children.Add(bid_list_box);
            bid_panel.Children.Add(bid_title_lab);
            main_panel.Children.Add(bid_panel);
            // Without this handler the mini layout's labels keep their base widths and never grow
            // with the widget.
            this.SizeChanged += new SizeChangedEventHandler(MiniAppSizeChanged);
        }

        

        /// <summary>
        /// Spreads the widget's spare width over six columns. It subtracts 236 from ActualWidth,
        /// divides by 6, floors the result, and adds it to bases 20, 49, 50, cycled by position in
        /// list_lab. For example, ActualWidth 296 gives 10, so widths become 30, 59, 60, 30, 59,
        /// 60. Nothing changes when the widget is narrower than 236 or the ask list is empty.
        /// </summary>
        private void MiniAppSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var BidTotall = new List<double>() {20, 49,50 };
            var _width = (ActualWidth - 236) / 6;
            if (_width >= 0 && ask_list_box.Items.Count > 0)
            {
                // Flooring keeps whole-pixel widths; for example, 10.7 becomes 10, so all six
                // columns get the same integer increment.
                _width = Math.Floor(_width);
                int i = 0;
                foreach (var ctl in list_lab)
                {
                    // i % 3 assumes list_lab holds labels in repeating rank, price, count order,
                    // matching the three base widths.
                    ctl.Width = BidTotall[i % 3] + _width;
                    i++;
                }
            }
        }

        #endregion

        #region 单双边显示左右两侧小按钮方法
        /// <summary>
        /// Maps an ImageType to a themed drawing key, and any unlisted value falls back to the
        /// right arrow. Every image is 14 by 68, and the -2 right margin pulls it two pixels toward
        /// its neighbour.
        /// </summary>
        private Image InitRightImage(ImageType imageType)
        {
            Image _img;
            switch (imageType)
            {
                case ImageType.LowerLeft:
                    _img = new ThemeDraingImage("DrawingGroup.LowerLeft"); break;
                case ImageType.LowerRight:
                    _img = new ThemeDraingImage("DrawingGroup.LowerRight"); break;
                case ImageType.UpperLeft:
                    _img = new ThemeDraingImage("DrawingGroup.UpperLimitLeft"); break;
                case ImageType.UpperRight:
                    _img = new ThemeDraingImage("DrawingGroup.UpperLimitRight"); break;
                default:
                    _img = new ThemeDraingImage("DrawingGroup.arrow.right"); break;
            }
            _img.Width = 14;
            _img.Height = 68;
            _img.Margin = new Thickness(0, 0, -2, 0);
            return _img;
        }
        /// <summary>
        /// Hover highlight: clones the drawing group so a modifiable copy is edited. Each child
        /// brush whose text form equals the ContainerBorder brush becomes ControlMouseOver, and the
        /// clone is put back. Source must be a DrawingImage over a DrawingGroup whose children are
        /// all GeometryDrawing; otherwise the casts throw.
        /// </summary>
        private void MouseEnter(Image tempImage)
        {
            Image img = tempImage;
            if (img != null)
            {
                DrawingGroup _dr = ((img.Source as DrawingImage).Drawing as DrawingGroup).Clone();
                Brush _bs = Theme.ResourceAs<Brush>("Brush.ControlMouseOver");
                foreach (GeometryDrawing _d in _dr.Children)
                {
                    // Brushes are matched by ToString, so any solid brush with the same colour
                    // text counts as a border brush, not only the identical instance.
                    if (_d.Brush.ToString() == Theme.ResourceAs<Brush>("Brush.ContainerBorder").ToString())
                    {
                        // Tag ends up holding the last brush replaced in this pass.
                        img.Tag = _d.Brush;
                        _d.Brush = _bs;
                    }
                }
                (img.Source as DrawingImage).Drawing = _dr;
            }
        }
        /// <summary>
        /// Undoes MouseEnter by swapping every ControlMouseOver-coloured child brush back to
        /// ContainerBorder on a fresh clone. The same DrawingImage/DrawingGroup/GeometryDrawing
        /// preconditions apply.
        /// </summary>
        private void MouseLeaves(Image tempImage)
        {
            Image img = tempImage;
            if (img != null)
            {
                DrawingGroup _dr = ((img.Source as DrawingImage).Drawing as DrawingGroup).Clone();
                Brush _bs = Theme.ResourceAs<Brush>("Brush.ContainerBorder");
                foreach (GeometryDrawing _d in _dr.Children)
                {
                    if (_d.Brush.ToString() == Theme.ResourceAs<Brush>("Brush.ControlMouseOver").ToString())
                    {
                        img.Tag = _d.Brush;
                        _d.Brush = _bs;
                    }
                }
                (img.Source as DrawingImage).Drawing = _dr;
            }
        }
        #endregion

        #region data feed

        /// <summary>
        /// Routes the interface property through security, so a switch made via ISecuritySettable
        /// runs the same cancel-and-restart sequence.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// Setting the same security returns early, so no request is cancelled and the feed is not
        /// restarted.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                if (_security == value) return;//代码没有切换不执行
                // The pending limit-reason request belongs to the previous security, so it is
                // cancelled and cleared before the new one is stored.
                if (_UpperResult_distribution_requestor != null)//每次切换走取消
                {
                    _UpperResult_distribution_requestor.Cancel();
                    _UpperResult_distribution_requestor = null;
                }

                _security = value;
                if (FiveHundred_Widget != null)
                    ClearDetialMark();
                m_is_change_code = true;
                if (commision_security != null) commision_security.Security = _security;
                if (ask_security != null) ask_security.Security = _security;
                if (bid_security != null) bid_security.Security = _security;
                // Each entry in bid_ask_securities receives the new security before judget and
                // StartDataFeed run, so they all see it when the feed starts.
                foreach (var s in bid_ask_securities)
                {
                    s.Security = value;
                }
                judget(_security);
                // Runs last, after menus and child holders are updated for the new security.
                StartDataFeed();
            }
        }
        /// <summary>
        /// value must be non-null, because value.Market is read at once. IsAShare covers the four
        /// listed markets. For them, both detail icons show and the money-or-hand display follows
        /// whether setting "basic_set/Keyboard/Money" equals "true" (1 or 0 cast to
        /// bid_count_show_type). Every other market is forced to hand.
        /// </summary>
        private void judget(Security value)
        {
            var IsAShare = value.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.QuitArrange);
            Level2DetialIconLab.Visibility = IsAShare ? Visibility.Visible : Visibility.Collapsed;
            NormalDetialIconLab.Visibility = IsAShare ? Visibility.Visible : Visibility.Collapsed;
            if (IsAShare)
            {
                show_money_item.IsChecked = personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true";
                _bid_count_show_type = (bid_count_show_type)(show_money_item.IsChecked ? 1 : 0);
            }
            else
            {
                _bid_count_show_type = bid_count_show_type.hand;
            }
            // The full-price item and the detail menu are visible only for ShenzhenStockA and are
            // collapsed for every other market.
            if (value.Market.Equals(Markets.ShenzhenStockA))
            { full_price_item.Visibility = Visibility.Visible; DetailMenuItem.Visibility = Visibility.Visible; }
            else { full_price_item.Visibility = Visibility.Collapsed; DetailMenuItem.Visibility = Visibility.Collapsed; }
        
        }

        /// <summary>
        /// Set-only. Zero or negative counts and repeats of the current count are ignored, so
        /// ResetItemsShow runs only on a real change.
        /// </summary>
        public int ItemsCount
        {
            set
            {
                if (value <= 0) return;
                if (_ItemsCount == value) return;
                _ItemsCount = value;
                ResetItemsShow(value);
            }
        }

        public bool IsDataFromSuperTradeCache {
            get { return _IsDataFromSuperTradeCache; }
            set { _IsDataFromSuperTradeCache = value; }
        }
        /// <summary>
        /// Setting a time stores it and forwards it to commission_Widget through ITradeInterface.
        /// It then fetches the SuperTradeCache snapshot for the current security at that time and
        /// redraws via update_data. The cast yields null if commission_Widget does not implement
        /// ITradeInterface.
        /// </summary>
        public DateTime CurTime//时间倒流
        {
            get { return _CurTime; }//相当于_CurTime
            set
            {
                _CurTime = value;//相当于_CurTime
                (commission_Widget as ITradeInterface).CurTime = value;
                // OfType keeps only the QuoteField entries of list_current_fields; other field
                // kinds are left out of the cache query.
                Dictionary<Field, FieldValue> data = Weldalio.Sdk.Cache.SuperTradeCache.instance.GetData(_security, value, list_current_fields.OfType<QuoteField>().ToList());
                update_data(data);
            }


        }
        #endregion

        #region  设置单双边显示/隐藏关键方法
        /// <summary>
        /// Runs under _syc and returns on a null snapshot. The dictionary indexer throws if any of
        /// the eight quote fields is missing. A limit state is checked only when latest and both
        /// limits are valid and the market is a Shanghai or Shenzhen A-share. Limit-up means latest
        /// is at least upperlim with no ask price 1. Limit-down means latest is at most lowerlim
        /// with no bid price 1.
        /// </summary>
        public void change_status_self(Dictionary<Field, FieldValue> dic)
        {
            lock (_syc)
            {
                if (dic == null) return;//获取不到不执行
                FieldValue _lastPrice = dic[QuoteField.latest];
                var limtUpper = dic[QuoteField.upperlim];//涨停价
                var limtLower = dic[QuoteField.lowerlim];

                var ask_count_1 = dic[QuoteField.ask_count_1];
                var ask_price_1 = dic[QuoteField.ask_price_1];//卖1价
                var bid_price_1 = dic[QuoteField.bid_price_1];
                var bid_count_1 = dic[QuoteField.bid_count_1];
                var outstanding_shares = dic[QuoteField.outstanding_shares];//流通股本
                var transaction_volume = dic[QuoteField.transaction_volume];//成交量
                string current_SingleLetter_Price, SingleLetter_ClosingColume, SingleLetter_OutStanding_Shares;

                // The inner condition is true only when neither limit is bad_value, so a snapshot
                // lacking either limit skips detection entirely.
                if (!_lastPrice.Equals(FieldValue.bad_value) && (!(limtUpper.Equals(FieldValue.bad_value) || limtLower.Equals(FieldValue.bad_value))))
                {
                    //当前的涨跌停状态的判断
                    if (security.Market.IsOneOfShanghaiShenzhenStockA())
                    {
                        //判断涨停
                        if (_lastPrice.ValueAs<double>() >= limtUpper.ValueAs<double>() && ask_price_1.Equals(FieldValue.bad_value))
                        {
                            // Guarded by is_in_trade, which is cleared right after, so the
                            // price-distribution request fires once until that flag is set again.
                            if (is_in_trade && IsAskShinkPanelVisible)
                            {
                                request_price_distribution_data();
                                // Handlers are attached right after
                                // request_price_distribution_data sets up
                                // _price_distribution_requestor. The failure handler posts
                                // request_fail_Price_distribution_distribution to the dispatcher.
                                _price_distribution_requestor.RequestReplied(RequestReplied_Price_distribution);
                                _price_distribution_requestor.FailUI((_, data) =>
                                {
                                    Dispatcher.BeginInvoke(new Action(() => { request_fail_Price_distribution_distribution(); }));
                                });
                                is_in_trade = false;
                            }
                            if (is_in_Result)
                            {
                                // is_in_Result makes the reason request one-shot in the same way;
                                // limit-down passes a different category string.
                                request_Iwencai_UpperOrLimitResult_distribution(@"涨停原因类别");
                                is_in_Result = false;
                            }
                            current_SingleLetter_Price = CalSpecificValue(bid_count_1, _lastPrice, operaType.Ride).ValueAs<string>();//委买手数*最新价
                            FieldValue volumeRatio = CalSpecificValue(bid_count_1, transaction_volume, operaType.Division);
                            // The CalSpecificValue ratio is shown as a percentage unless it is
                            // "--". For example, a ratio of 0.2 becomes "20".
                            SingleLetter_ClosingColume = volumeRatio.value == "--" ? "--" : (volumeRatio.ValueAs<double>() * 100).ToString();
                            FieldValue outstandingRatio = CalSpecificValue(bid_count_1, outstanding_shares, operaType.Division);
                            SingleLetter_OutStanding_Shares = outstandingRatio.value == "--" ? outstandingRatio.ValueAs<string>() : (outstandingRatio.ValueAs<double>() * 100).ToString();
                            // Every branch queues ControlPanelVisible with BeginInvoke rather than
                            // calling it. It therefore runs later on the widget's dispatcher,
                            // after this lock is released.
                            Dispatcher.BeginInvoke(new Action(() => { ControlPanelVisible(); }));
                        }
                        //跌停
                        else if (_lastPrice.ValueAs<double>() <= limtLower.ValueAs<double>() && bid_price_1.Equals(FieldValue.bad_value))
                        {
                            if (is_in_trade && IsBidShinkPanelVisible)
                            {
                                request_price_distribution_data();
                                _price_distribution_requestor.RequestReplied(RequestReplied_Price_distribution);
                                _price_distribution_requestor.FailUI((_, data) =>
                                {
                                    Dispatcher.BeginInvoke(new Action(() => { request_fail_Price_distribution_distribution(); }));
                                });
                                is_in_trade = false;
                            }
                            if (is_in_Result)
                            {
                                request_Iwencai_UpperOrLimitResult_distribution(@"跌停原因类型");
                                is_in_Result = false;
                            }
                            // Limit-down uses ask_count_1 where limit-up used bid_count_1.
                            current_SingleLetter_Price = CalSpecificValue(ask_count_1, _lastPrice, operaType.Ride).ValueAs<string>();
                            FieldValue volumeRatio = CalSpecificValue(ask_count_1, transaction_volume, operaType.Division);
                            SingleLetter_ClosingColume = volumeRatio.value == "--" ? "--" : (volumeRatio.ValueAs<double>() * 100).ToString();
                            FieldValue outstandingRatio = CalSpecificValue(ask_count_1, outstanding_shares, operaType.Division);
                            SingleLetter_OutStanding_Shares = outstandingRatio.value == "--" ? "--" : (outstandingRatio.ValueAs<double>() * 100).ToString();
                            Dispatcher.BeginInvoke(new Action(() => { ControlPanelVisible(); }));
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(new Action(() => { ControlPanelVisible(); }));
                        }
                    }
                    else Dispatcher.BeginInvoke(new Action(() => { ControlPanelVisible(); }));
                }
                else Dispatcher.BeginInvoke(new Action(() => { ControlPanelVisible(); }));
            }
        }
        #endregion

        /// <summary>
        /// 设置界面整体显示
        /// </summary>
        public void ControlPanelVisible()
        {
            // Every call collapses both side arrow images and both shrink panels and shows both
            // full panels, whatever state they were in. It uses the fields ask_panel and
            // bid_panel, not the locals in the layout builders.
            ask_LeftImage.Visibility = Visibility.Collapsed;
            ShirinkPanel.Visibility = Visibility.Collapsed;
            ask_panel.Visibility = Visibility.Visible;
            bid_LeftImage.Visibility = Visibility.Collapsed;
            BidShirinkPanel.Visibility = Visibility.Collapsed;
            bid_panel.Visibility = Visibility.Visible;
        }
    }
}
