/*
 * Shows a one-line strip for a security that Sdk.SecurityToBlock reports as CDR. The left side
 * shows the linked security's price and change, and the right side shows the premium between the
 * two listings. Assigning Security resets the strip. StartDataFeed or MarketChanged then runs
 * DoRequest, which resolves the linked security and fetches the exchange rate from Szzs. Next it
 * fetches quotes for both securities and fills the shared CDRPREMIUM state in AhMember. Finally it
 * redraws and subscribes to pushes, which update the same state on the UI thread. Hovering the
 * left side opens a trend chart popup for the linked security, and clicking it opens that security
 * on the quotation page.
 */
namespace Weldalio.Widgets
{
    using System.Collections.Generic;
    using Weldalio.Api.Quotes;
    using Weldalio.Context;
    using Weldalio.Core;
    using Weldalio.Common;
    using Weldalio.Core.Extension;
    using Weldalio.Core.Protocols;
    using Weldalio.DataModel.Business;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Apm;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Weldalio;
    using Weldalio.Resource.Cursors;
    using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
    using PageNames = Weldalio.Context.Misc.PageNames;
    using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
    using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
    using BratenorBurying = Weldalio.Sdk.BratenorBurying;
    using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
    using static Weldalio.Table.PushJobsExtension;
    /// <summary>
    /// The widget stays hidden unless the current security passes the CDR check. It also stays
    /// hidden when IsVisible is false, because DoRequest and the subscription are skipped then.
    /// </summary>
    public class CDRWidthHsWidget : Widget, ISecuritySettable, IWeekEventFont
    {
        private TextBlock StrBlock1;
        private TextBlock PriceAndRisePercentageBlock;
        private TextBlock StrBlock2;
        private TextBlock YiJiaBlock;
        private DockPanel MainDock;
        private List<QuoteField> RequestFields;
        private List<QuoteField> SzFields;
        private List<QuoteField> SubscrFields;
        private Security _security;
        private TopMostPopup trend_popup;
        /// <summary>
        /// Set only inside MakeTrendPopup, so it is non-null once trend_popup exists.
        /// Docleft_MouseEnter creates the popup before using this field.
        /// </summary>
        private ISecuritySettable PopupChart;
        private Security Szzs;
        /// <summary>
        /// The counterpart listing of Security, resolved in DoRequest. It is null after Init and
        /// whenever no pairing is found, and every handler checks it with IsNullOrBad before use.
        /// </summary>
        private Security LinkedSec;
        /// <summary>
        /// Holds all prices and rates for the premium calculation. It is filled by HandleReplied
        /// and Hsub_Push, and read by UpdateUI and the right-side tooltip.
        /// </summary>
        private CDRPREMIUM AhMember;
        /// <summary>
        /// Live subscriptions. Each refresh stops and clears them before new jobs are added, so
        /// only one set is active at a time.
        /// </summary>
        private List<DataPushJob> push_jobs;

        public override bool isLogicSealMember { get => true; set { } }

        public Security Security
        {
            get
            {
                return _security;
            }

            // The setter clears LinkedSec and hides the widget first, so stale linked data is
            // never shown for a new security. The widget becomes visible only when the new value
            // passes the CDR check. It does not start a request itself.
            set
            {
                Init();// 切换证券时先隐藏
                _security = value;
                Visibility = Visibility.Hidden;
                // Security here already returns the new value, because _security was assigned just
                // above.
                if (Sdk.SecurityToBlock.instance.IsCdrSecurity(Security))
                {
                    StrBlock1.Text = "关联A股: ";
                    Visibility = Visibility.Visible;
                }
                else
                {
                    Visibility = Visibility.Hidden;
                }
            }
        }

        public CDRWidthHsWidget(ViewableModule parent_module)
        : base(parent_module)
        {
            StrBlock1 = new System.Windows.Controls.TextBlock
            {
                FontSize = 12,
                Padding = new System.Windows.Thickness(4, 0, 0, 0),
                Text = "关联H股: ",
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };
            PriceAndRisePercentageBlock = new System.Windows.Controls.TextBlock
            {
                FontSize = 12,
                Padding = ThickNessHelper.zero,
                Text = "",
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };
            StrBlock2 = new System.Windows.Controls.TextBlock
            {
                FontSize = 12,
                Padding = ThickNessHelper.zero,
                Text = "折溢率(A/H): ",
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };
            YiJiaBlock = new System.Windows.Controls.TextBlock
            {
                FontSize = 12,
                Padding = new System.Windows.Thickness(0, 0, 4, 0),
                Text = "",
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };
            MainDock = new System.Windows.Controls.DockPanel
            {
                LastChildFill = false,
            };
            // Fields fetched once for both Security and LinkedSec. HandleReplied reads all four
            // for the linked security, but only latest and prev_close for Security.
            RequestFields = new List<QuoteField>()
            {
                QuoteFields.security_name,
                QuoteFields.prev_close,
                QuoteFields.latest,
                QuoteFields.rise_percentage,
            };
            SzFields = new List<QuoteField>()
            {
                QuoteFields.exchange_rate,
            };
            // Pushes carry only the values that move intraday. Name and previous close come from
            // the initial request.
            SubscrFields = new List<QuoteField>()
            {
                QuoteFields.latest,
                QuoteFields.rise_percentage,
                QuoteFields.exchange_rate,
            };
            // The security starts as BadSecurity, so StartDataFeed returns early until a real
            // security is assigned.
            _security = Security.BadSecurity;
            Szzs = new Security("USHI", "1A0001");
            AhMember = new CDRPREMIUM();
            push_jobs = new List<DataPushJob>();
            this.Height = (double)Sdk.Helpers.SetHeight(UI.FontKeys.Smaller, 3);
            // MainDock must already exist here, because CreateDefaultLayout places it as the
            // layout's content. Children added below appear in the same instance.
            Child = CreateDefaultLayout();
            this.WidgetKey = WidgetKeys.CDRWidthHs;
            BorderThickness = new System.Windows.Thickness(0, 0, 0, 1);
            SetResourceReference(Border.BorderBrushProperty, UI.BrushKeys.L2);
            VerticalAlignment = System.Windows.VerticalAlignment.Center;

            DockPanel.SetDock(StrBlock1, Dock.Left);
            DockPanel.SetDock(PriceAndRisePercentageBlock, Dock.Left);
            DockPanel dock_left = new DockPanel();
            dock_left.Children.Add(StrBlock1);
            dock_left.Children.Add(PriceAndRisePercentageBlock);

            DockPanel.SetDock(StrBlock2, Dock.Right);
            DockPanel.SetDock(YiJiaBlock, Dock.Right);
            DockPanel dock_right = new DockPanel();
            // Only YiJiaBlock is placed in the right panel. The premium therefore appears without
            // a label, and the tooltip gives the explanation.
            dock_right.Children.Add(YiJiaBlock);

            DockPanel.SetDock(dock_left, Dock.Left);
            DockPanel.SetDock(dock_right, Dock.Right);
            MainDock.Children.Add(dock_left); // 添加到左侧
            MainDock.Children.Add(dock_right);

            // Hover underlines the left text and opens the chart popup. Leaving removes both, and
            // clicking switches to the linked security.
            dock_left.MouseEnter += Docleft_MouseEnter;
            dock_left.MouseLeave += Docleft_MouseLeave;
            dock_left.PreviewMouseLeftButtonDown += Docleft_PreviewMouseLeftButtonDown;
            dock_right.MouseEnter += Docright_MouseEnter;

            this.Padding = new System.Windows.Thickness(0, 1, 0, 1);
            Visibility = Visibility.Hidden; // 默认不显示
        }

        /// <summary>
        /// The click does nothing until LinkedSec has been resolved. It goes to the quotation page
        /// before casting the linked security, so the cast lands on that page. The click is then
        /// reported through WeldalioBratenor.
        /// </summary>
        private void Docleft_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!Security.IsNullOrBad(LinkedSec))
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                args.new_security = LinkedSec;

                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);

                WeldalioBratenor.Current.SendActionAnywhere(
                24981,
                PageNames.QuotationPage,
                BratenorInputDevice.Mouse,
                BratenorUserInput.DoubleClick,
                BratenorBurying.Normal,
                "个股.AH关联"
                );
            }
        }

        private void Init()// 初始化所有数据
        {
            LinkedSec = null;
        }

        /// <summary>
        /// The popup is built lazily on first hover and then reused. It opens only when a linked
        /// security exists. The hover is reported even when no popup is shown.
        /// </summary>
        private void Docleft_MouseEnter(object sender, MouseEventArgs e) // 左侧的鼠标进入事件与文字下划线。
        {
            StrBlock1.TextDecorations = System.Windows.TextDecorations.Underline;
            PriceAndRisePercentageBlock.TextDecorations = System.Windows.TextDecorations.Underline;
            if (trend_popup == null)
            {
                trend_popup = MakeTrendPopup();
            }

            // The popup chart is pointed at LinkedSec on every hover, so it follows the latest
            // pairing after the security changes.
            if (!Security.IsNullOrBad(LinkedSec))
            {
                PopupChart.Security = LinkedSec;

                trend_popup.PlacementTarget = sender as UIElement;
                trend_popup.IsOpen = true;
            }

            WeldalioBratenor.Current.SendActionAnywhere(
            24982,
            PageNames.QuotationPage,
            BratenorInputDevice.Mouse,
            BratenorUserInput.Hover,
            BratenorBurying.Normal,
            "AH关联",
            "浮窗查看"
            );
        }

        private void Docleft_MouseLeave(object sender, MouseEventArgs e)
        {
            StrBlock1.TextDecorations = null;
            PriceAndRisePercentageBlock.TextDecorations = null;
            if (trend_popup != null)
            {
                trend_popup.IsOpen = false;
            }
        }

        /// <summary>
        /// The tooltip is rebuilt on every hover, so it shows the HuanSuanPrice computed by the
        /// most recent CalacAH call. It is formatted with two decimals.
        /// </summary>
        private void Docright_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as DockPanel).ToolTip = $"AH股溢价是指同时具有A股和H股的上市公\r\n司，其两地经汇率换算后的股票价格，A股\r\n市场的股票价格高于H股市场的股票价格的\r\n幅度就是AH股溢价。\r\n{AhMember.SecurityName}H股票换算价格(人民币)：{AhMember.HuanSuanPrice.ToString("F2")}";
        }

        /// <summary>
        /// The popup is a fixed 400 by 270 box to the left of its target. It wraps a single-index
        /// chart widget whose ISecuritySettable side is kept in PopupChart.
        /// </summary>
        private TopMostPopup MakeTrendPopup()
        {
            TopMostPopup top_most_popup = new TopMostPopup()
            {
                Focusable = true,
                IsActiovePop = false,
                Topmost = false,
            };

            Widget chart_popup = Sdk.Helpers.MakeChartNumber01(ChartGroupBarTypes.SingleIndex) as Widget;
            this.PopupChart = chart_popup as ISecuritySettable;
            chart_popup.CastGroup = WidgetGroups.InLayout;

            DockPanel dock_panel = new DockPanel();
            dock_panel.Children.Add(chart_popup);

            top_most_popup.Width = 400;
            top_most_popup.Height = 270;
            top_most_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;

            // StaysOpen is true, so the popup closes only when Docleft_MouseLeave sets IsOpen to
            // false.
            top_most_popup.StaysOpen = true;
            Border border = new Border();
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L4);
            border.BorderThickness = new Thickness(1);
            border.Child = dock_panel;
            top_most_popup.Child = border;
            return top_most_popup;
        }

        /// <summary>
        /// Wraps MainDock in a UserControl carrying the default font configuration, and this
        /// becomes the widget's Child.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl widget_layout = new UserControl();
            widget_layout.SetDefaultFontConfig();

            widget_layout.Content = MainDock;
            return widget_layout;
        }

        /// <summary>
        /// Runs the whole refresh chain: exchange rate, then quotes for both securities, then UI
        /// update and subscription. Failures inside the try blocks are reported to
        /// StatisticApmCenter instead of propagating.
        /// </summary>
        private async void DoRequest() // 发起数据请求
        {
            if (!IsVisible)
            {
                return;
            }

            // Existing subscriptions are dropped before re-resolving, so pushes for an old pairing
            // cannot overwrite the new data.
            StopDataFeed();
            // The A/H pairing list must be loaded before GetLinkedSecurity can be used, so a null
            // list ends the refresh.
            if (await china_hongkong_compare_data.instance.get_stock_list() == null)
            {
                return;
            }

            LinkedSec = china_hongkong_compare_data.instance.GetLinkedSecurity(Security);
            if (Security.IsNullOrBad(LinkedSec) == false)
            {
                try
                {
                    // The exchange rate is fetched first because the premium cannot be computed
                    // without it. SZHandleReplied then continues the chain.
                    var rsp_v3 = await NewProtocol.DataCenter.RequestRealtimeV2(Szzs, SzFields, ""); // 还是先拿到汇率
                    RealtimeReplyData building_data = new RealtimeReplyData(rsp_v3, null);
                    rsp_v3.Reset();
                    SZHandleReplied(building_data);
                }
                catch (Exception error)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo()
                        {
                            WidgetName = nameof(CDRWidthHsWidget),
                            Business = nameof(DoRequest),
                        },
                        error);
                }
            }
        }

        /// <summary>
        /// Stores the exchange rate, then requests both securities through the cache-aware call. An
        /// exception in HandleReplied is also caught and reported here, because it runs inside this
        /// try block.
        /// </summary>
        private async void SZHandleReplied(RealtimeReplyData data) // 获取汇率完毕，获取关联的H股与A股信息
        {
            try
            {

                var v3_data = (data.data)[Szzs];
                AhMember.ExchangeRate = (v3_data[QuoteFields.exchange_rate]).ValueAsDouble();

                RealtimeReplyDataWithCache cache_data = new RealtimeReplyDataWithCache(
                    await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new[] { Security, LinkedSec }, RequestFields),
                    RequestFields);
                HandleReplied(cache_data);
            }
            catch (Exception error)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(CDRWidthHsWidget),
                        Business = nameof(SZHandleReplied),
                    },
                    error);
            }
        }

        /// <summary>
        /// Copies the linked security's previous close, latest price, change and name, plus this
        /// security's latest price and previous close, into AhMember. It then redraws and
        /// subscribes, so pushes only start after the first full snapshot.
        /// </summary>
        private void HandleReplied(RealtimeReplyDataWithCache data)
        {
            var v3_data = (data.Data)[LinkedSec];
            var securityValues = (data.Data)[Security];

            // 保存关联证券的拉数据
            AhMember.linkedPreClose = (v3_data[QuoteFields.prev_close]).ValueAsDouble();
            AhMember.Linked_LastestPrice = (v3_data[QuoteFields.latest]).ValueAsDouble();
            AhMember.link_rise_percentage = (v3_data[QuoteFields.rise_percentage]).ValueAsDouble();
            AhMember.SecurityName = (v3_data[QuoteFields.security_name]).ValueAsString();

            AhMember.LastestPrice = (securityValues[QuoteFields.latest]).ValueAsDouble();
            AhMember.PreClose = (securityValues[QuoteFields.prev_close]).ValueAsDouble();
            AhMember.LinkedSec = LinkedSec;
            AhMember.HeaderSec = Security;
            
            UpdateUI();

            DoSubscriptionAsync();
        }

        /// <summary>
        /// Redraws both sides from AhMember. The premium colour follows its sign, and a NaN result
        /// shows "--".
        /// </summary>
        private void UpdateUI()
        {
            PriceAndRisePercentageBlock.Text = AhMember.CalcPrice(); // 更新关联证券数据
            PriceAndRisePercentageBlock.SetResourceReference(TextBlock.ForegroundProperty, AhMember.GetPriceForeground());
            // For example, CalacAH returning 33.333 gives "33.33%" in the rise colour, and -5
            // gives "-5.00%" in the fall colour.
            double yijia = AhMember.CalacAH(); // 更新折溢价
            YiJiaBlock.Text = $"{yijia.ToString("F2")}%";

            if (double.IsNaN(yijia))
            {
                YiJiaBlock.Text = "--";
                YiJiaBlock.SetResourceReference(TextBlock.ForegroundProperty, UI.BrushKeys.C2);
            }
            else if (yijia > 0)
            {
                YiJiaBlock.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataRise);
            }
            else if (yijia < 0)
            {
                YiJiaBlock.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataFall);
            }
            else
            {
                YiJiaBlock.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataUnchanged);
            }
        }

        /// <summary>
        /// Replaces any running subscription with one covering Security, LinkedSec and Szzs.
        /// Despite its name, this method runs synchronously.
        /// </summary>
        private void DoSubscriptionAsync()// 开启订阅
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
            if (IsVisible)
            {
                var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(
                                new List<Security>() { Security, LinkedSec, Szzs }, // 订阅股票，a,h,汇率
                                SubscrFields);
                foreach (var push_job in jobs)
                {
                    push_job.Pushed += Hsub_Push;
                }

                push_jobs.AddRange(jobs);
            }
        }

        /// <summary>
        /// A push may carry only some securities or fields. Each value is overwritten only when
        /// present, and values missing from the push keep their previous value.
        /// </summary>
        private void Hsub_Push(DataPushJob push_job, Weldalio.Core.Protocols.DataResponse rsp_v3)
        {
            var changed = (rsp_v3 as Weldalio.Core.Protocols.DataResponseV2).AsPushChanged();
            if (changed.ContainsKey(Security) || changed.ContainsKey(LinkedSec) || changed.ContainsKey(Szzs))
            {
                GenericSubscribePushData replydata = new GenericSubscribePushData(rsp_v3 as Weldalio.Core.Protocols.DataResponseV2, SubscrFields);
                // The update is marshalled to the widget's dispatcher, because the TextBlocks it
                // changes belong to the UI thread.
                base.Dispatcher.Invoke(() =>
                {
                    var t_data = replydata.find_data_by_security(Security);
                    var l_data = replydata.find_data_by_security(LinkedSec);
                    var s_data = replydata.find_data_by_security(Szzs);

                    if (t_data != null && t_data.ContainsKey(QuoteFields.latest))
                    {
                        AhMember.LastestPrice = (t_data[QuoteFields.latest]).ValueAsDouble();
                    }

                    if (l_data != null && l_data.ContainsKey(QuoteFields.latest) && l_data.ContainsKey(QuoteFields.rise_percentage))
                    {
                        AhMember.Linked_LastestPrice = (l_data[QuoteFields.latest]).ValueAsDouble();
                        AhMember.link_rise_percentage = (l_data[QuoteFields.rise_percentage]).ValueAsDouble();
                    }

                    if (s_data != null && s_data.ContainsKey(QuoteFields.exchange_rate))
                    {
                        AhMember.ExchangeRate = (s_data[QuoteFields.exchange_rate]).ValueAsDouble();
                    }

                    UpdateUI();
                });
            }
        }

        /// <summary>
        /// A refresh runs only for a two-character market that appears starting at the second
        /// character of this security's market string. For example, a market string "XABC" matches
        /// "AB" at index 1, but not "BC".
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && Security.IsNullOrBad(_security) == false && _security.Market.ToString().IndexOf(market) == 1)
            {
                DoRequest();
            }
        }

        /// <summary>
        /// Does nothing for a null or bad security. Otherwise DoRequest fetches fresh data and then
        /// subscribes.
        /// </summary>
        public override void StartDataFeed()// 先是更新数据.之后订阅本widget数据
        {
            if (Security.IsNullOrBad(Security))
            {
                return;
            }

            DoRequest();
        }

        /// <summary>
        /// Stops and clears every push job through the list extensions imported from
        /// PushJobsExtension.
        /// </summary>
        public override void StopDataFeed()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
        }

        /// <summary>
        /// Recomputes the height with the same formula as the constructor, so the strip follows
        /// font size changes.
        /// </summary>
        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
           this.Height = (double)Sdk.Helpers.SetHeight(UI.FontKeys.Smaller, 3);
        }
    }

    /// <summary>
    /// A plain holder for one A/H pairing. The widget writes its fields, and the three methods turn
    /// them into display values.
    /// </summary>
    public class CDRPREMIUM 
    {
        public double PreClose = 0;
        public double linkedPreClose = 0;
        public double Linked_LastestPrice = 0;
        public double LastestPrice = 0;
        public double link_rise_percentage = 0;
        /// <summary>
        /// Written by CalacAH as a side effect, and read by the tooltip.
        /// </summary>
        public double HuanSuanPrice = 0;
        public double ExchangeRate = 0;
        public Security LinkedSec; // 关联证券
        public Security HeaderSec; // widget证券
        public string SecurityName = String.Empty;// 关联证券的名称

        public CDRPREMIUM()
        {
        }

        /// <summary>
        /// Missing latest prices fall back to the previous close. The linked price is converted
        /// with ExchangeRate times 0.01, and the gap is returned as a percentage. For example, with
        /// an A-share HeaderSec, linked price 10 and rate 90: HuanSuanPrice = 9, and (12 - 9) / 9 ×
        /// 100 = 33.33. With ExchangeRate 0 the divisor is 0, giving infinity, or NaN when the
        /// numerator is also 0.
        /// </summary>
        public double CalacAH()
        {
            double result = 0;
            double linked_new_price = Linked_LastestPrice;
            double self_new_price = LastestPrice;
            if (double.IsNaN(linked_new_price) || linked_new_price == 0)
            {
                linked_new_price = linkedPreClose;
            }

            if (double.IsNaN(self_new_price) || self_new_price == 0)
            {
                self_new_price = PreClose;
            }
            
            // The branch chooses which side is converted. When HeaderSec is an A share, the linked
            // price is converted. Otherwise HeaderSec's own price is converted and compared
            // against the linked price.
            if (HeaderSec.Market.IsOneOfShanghaiShenzhenStockA())
            {
                HuanSuanPrice = (linked_new_price * ExchangeRate) * 0.01;
                result = ((self_new_price - HuanSuanPrice) / ((linked_new_price * ExchangeRate) * 0.01));
            }
            else
            {
                HuanSuanPrice = (self_new_price * ExchangeRate) * 0.01;
                result = ((linked_new_price - HuanSuanPrice) / ((self_new_price * ExchangeRate) * 0.01));
            }

             result *= 100;

            return result;
        }

        /// <summary>
        /// Formats the linked price using the decimal count from collection_profile, followed by
        /// the signed change. For example, 2 decimals, price 10.5 and change 1.234 give "10.50
        /// (+1.23%)". A NaN or zero price shows the previous close with "0.00%".
        /// </summary>
        public string CalcPrice()
        {
            string result = String.Empty;
            var code = collection_profile.GetCodeDecimal(LinkedSec);
            string strformat = "F" + code;
            var latest = string.Empty;
            var preclose = string.Empty;

            latest = Linked_LastestPrice.ToString(strformat);
            // Only positive changes get an explicit "+", because negative values already carry
            // their sign.
            preclose = link_rise_percentage > 0 ? $"+{link_rise_percentage.ToString("F2")}" : link_rise_percentage.ToString("F2");
            if (double.IsNaN(Linked_LastestPrice) || Linked_LastestPrice == 0)
            {
                latest = linkedPreClose.ToString(strformat);
                preclose = 0.ToString("F2");
            }

            return $"{latest} ({preclose}%)";
        }

        /// <summary>
        /// The colour compares the linked latest price with its previous close. A NaN or zero price
        /// counts as unchanged.
        /// </summary>
        public string GetPriceForeground()
        {
            if (double.IsNaN(Linked_LastestPrice) || Linked_LastestPrice == 0)
            {
                return BrushKeys.DataUnchanged;
            }
            else if (Linked_LastestPrice > linkedPreClose)
            {
                return BrushKeys.DataRise;
            }
            else if (Linked_LastestPrice != linkedPreClose)
            {
                // Reached only when the price is not above the previous close. This includes the
                // case where linkedPreClose is NaN, because != is then true.
                return BrushKeys.DataFall;
            }

            return BrushKeys.DataUnchanged;
        }
    }
}
