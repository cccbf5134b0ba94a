/*
 * Shows a linked security's price and change on the left and the premium between it and the header
 * security on the right. Setting Security finds the link and starts a chain: DoRequestAsync
 * fetches the conversion inputs, and SZHandleReplied stores them and requests both quotes.
 * HandleReplied then fills the shared AGMember, redraws and subscribes, and Hsub_Push keeps
 * AGMember current after that. StopDataFeed resets the conversion inputs before each load.
 * Hovering the left side opens a trend popup, and clicking it opens the linked security.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Extension;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes;
using Weldalio.Core.Interfaces;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using PageNames = Weldalio.Context.Misc.PageNames;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using static Weldalio.Table.PushJobsExtension;
namespace Weldalio.Widgets
{
    public class GDRWidthHsWidget : Widget, ISecuritySettable, IWeekEventFont
    {
        #region UI相关
        /// <summary>
        /// 左边显示区
        /// </summary>
        TextBlock StrBlock1;
        TextBlock PriceAndRisePercentageBlock;
        /// <summary>
        /// 右边显示区
        /// </summary>
        TextBlock StrBlock2;
        TextBlock YiJiaBlock;

        DockPanel MainDock;
        StackPanel panel;
        #endregion

        /// <summary>
        /// Snapshot fields requested for both securities in SZHandleReplied; HandleReplied reads
        /// each of them by direct index.
        /// </summary>
        List<QuoteField> RequestFields;
        /// <summary>
        /// Conversion inputs, requested once per DoRequestAsync for whichever security of the pair
        /// is not the A-share.
        /// </summary>
        List<QuoteField> RateFields;
        /// <summary>
        /// Pushed for the header, linked and Szzs securities; Hsub_Push takes latest and
        /// rise_percentage from the first two and exchange_rate from Szzs.
        /// </summary>
        List<QuoteField> SubscrFields;
        Security _security;
        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }

        TopMostPopup trend_popup;
        ISecuritySettable PopupChart;

        /// <summary>
        /// Subscribed alongside the pair only so that its exchange_rate push can replace
        /// AGMember.Rate.
        /// </summary>
        private Security Szzs;

        /// <summary>
        /// Filled by the Security setter through the link lookup. Null or bad means there is no
        /// pair, which blocks the popup, the click-through and the requests.
        /// </summary>
        private Security LinkedSec;

        /// <summary>
        /// The single shared calculation state: written by replies and pushes, read by UpdateUI and
        /// the tooltip.
        /// </summary>
        private AGPREMIUM AGMember;

        /// <summary>
        /// Captured in the constructor, so IsUiThread tells whether code after an await resumed on
        /// the thread that built the controls.
        /// </summary>
        private int UiThread;

        private List<DataPushJob> push_jobs;
        public bool IsUiThread { get => Thread.CurrentThread.ManagedThreadId == UiThread; }
        public Security Security
        {
            get { return _security; }
            // Each assignment resolves the pair from scratch: the label, the link and the
            // visibility all follow the new value.
            set
            {
                LinkedSec = null;//清空A股链接
                _security = value;
                // The label names the other side of the pair: a header whose parent market is
                // UKIndex gets the A-share label, and an A-share header gets the GDR label. Other
                // markets keep the current text.
                if (value.Market.ParentMarket == Markets.UKIndex)
                {
                    StrBlock1.Text = "A股: ";
                }
                else if (value.Market.IsOneOfShanghaiShenzhenStockA())
                {
                    StrBlock1.Text = "GDR: ";
                }
                // The lookup fills LinkedSec by reference. Only a found link makes the widget
                // visible and starts loading.
                if (StockLinkClass.instance.GetGDRLinkedSecurity("Stock_16_A_UK", value, ref LinkedSec) == true)
                {
                    Visibility = Visibility.Visible;
                    DoRequestAsync();
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Builds the two-sided row and the field lists. The widget starts collapsed and loads
        /// nothing until Security finds a link.
        /// </summary>
        public GDRWidthHsWidget(ViewableModule parent_module)
            : base(parent_module)
        {



            StrBlock1 = (new TextBlock() { FontSize = 12, Padding = new Thickness(3, 0, 0, 0), Text = "GDR: " }).ApplyAction(p =>
            {
                p.VerticalAlignment = VerticalAlignment.Center;
            });
            PriceAndRisePercentageBlock = (new TextBlock() { FontSize = 12, Padding = ThickNessHelper.zero, Text = "" }).ApplyAction(p =>
            {
                p.VerticalAlignment = VerticalAlignment.Center;
            });
            StrBlock2 = (new TextBlock() { FontSize = 12, Padding = ThickNessHelper.zero, Text = "溢价(A/G): " }).ApplyAction(p =>
            {
                p.HorizontalAlignment = HorizontalAlignment.Right;
                p.VerticalAlignment = VerticalAlignment.Center;
            });
            YiJiaBlock = (new TextBlock() { FontSize = 12, Padding = new Thickness(0, 0, 4, 0), Text = "" });




            MainDock = new DockPanel() { LastChildFill = true };

            panel = new StackPanel();
            RequestFields = new List<QuoteField>()
            { 
                QuoteFields.security_name,
                QuoteFields.prev_close,
                QuoteFields.latest,
                QuoteFields.rise_percentage,
            };
            RateFields = new List<QuoteField>()
            { 
                QuoteFields.GDRRate,
                QuoteFields.CunTuoRatio,
            };
            SubscrFields = new List<QuoteField>()
            { 
                QuoteFields.latest,
                QuoteFields.rise_percentage,
                QuoteFields.exchange_rate,
            };

            #region 对象初始化
            _security = Security.BadSecurity;//ideal bad security
            #endregion

            Szzs = new Security("USHI", "1A0001");
            AGMember = new AGPREMIUM();

            UiThread = Thread.CurrentThread.ManagedThreadId;

            push_jobs = new List<DataPushJob>();
            Height = Sdk.Helpers.SetHeight(FontKeys.Smaller, 3);
            VerticalAlignment = System.Windows.VerticalAlignment.Center;
            Child = CreateDefaultLayout();
            WidgetKey = WidgetKeys.HkWidthHs;
            BorderThickness = new Thickness(0, 0, 0, 1);
            this.SetBorderBrushKey(BrushKeys.L2);

            DockPanel.SetDock(StrBlock1, Dock.Left);
            DockPanel.SetDock(PriceAndRisePercentageBlock, Dock.Left);
            var DockLeft = new DockPanel();
            DockLeft.Children.Add(StrBlock1);
            DockLeft.Children.Add(PriceAndRisePercentageBlock);

            DockPanel.SetDock(StrBlock2, Dock.Right);
            DockPanel.SetDock(YiJiaBlock, Dock.Right);
            var DockRight = new DockPanel();
            // Both children dock right in insertion order, so YiJiaBlock takes the far right edge
            // and StrBlock2 sits to its left.
            DockRight.Children.Add(YiJiaBlock);
            DockRight.Children.Add(StrBlock2);

            DockPanel.SetDock(DockLeft, Dock.Left);
            DockPanel.SetDock(DockRight, Dock.Right);
            MainDock.Children.Add(DockLeft);
            MainDock.Children.Add(DockRight);
            panel.Children.Add(MainDock);

            // Only the left side reacts to hover and click; the right side only builds a tooltip
            // on hover.
            DockLeft.MouseEnter += Docleft_MouseEnter;
            DockLeft.MouseLeave += Docleft_MouseLeave;
            DockLeft.PreviewMouseLeftButtonDown += Docleft_PreviewMouseLeftButtonDown;

            DockRight.MouseEnter += Docright_MouseEnter;
            Padding = new Thickness(0, 1, 0, 1);
            Visibility = Visibility.Collapsed;
        }



        /// <summary>
        /// Switches to the quotation page first, then casts the linked security through the
        /// keyboard elf command, and reports the click.
        /// </summary>
        private void Docleft_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Security.IsNullOrBad(LinkedSec))
            {
                var args = new KeyboardElfResultCastArgs() { new_security = LinkedSec };
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.LButtonClck, BratenorBurying.None, new[] { "GDR关联" });
            }
        }

        /// <summary>
        /// The popup is built on the first hover and reused afterwards. It opens only when a linked
        /// security exists, but the hover is reported either way.
        /// </summary>
        private void Docleft_MouseEnter(object sender, MouseEventArgs e)
        {
            StrBlock1.TextDecorations = TextDecorations.Underline;
            PriceAndRisePercentageBlock.TextDecorations = TextDecorations.Underline;

            if (this.trend_popup == null)
            {
                this.trend_popup = MakeTrendPopup();
            }
            if (!Security.IsNullOrBad(LinkedSec))
            {
                this.PopupChart.Security = LinkedSec;

                // Anchors the popup to the hovered dock panel; MakeTrendPopup places it to that
                // panel's left.
                this.trend_popup.PlacementTarget = sender as UIElement;
                this.trend_popup.IsOpen = true;
            }

            WeldalioBratenor.Current.SendActionAnywhere(24982, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.MouseEnter, BratenorBurying.None, new[] { "GDR关联", "浮窗查看" });

        }
        /// <summary>
        /// The popup has StaysOpen set, so leaving the left side is what closes it.
        /// </summary>
        private void Docleft_MouseLeave(object sender, MouseEventArgs e)
        {
            StrBlock1.TextDecorations = null;
            PriceAndRisePercentageBlock.TextDecorations = null;

            if (this.trend_popup != null)
            {
                this.trend_popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Rebuilds the tooltip on each hover so it shows the HuanSuanPrice from the last CalacAG
        /// run, or "--" while that value is NaN.
        /// </summary>
        private void Docright_MouseEnter(object sender, MouseEventArgs e)
        {
            var panel = sender as DockPanel;
            string strHsPrice = double.IsNaN(AGMember.HuanSuanPrice)? "--" : AGMember.HuanSuanPrice.ToString("F2");
            panel.ToolTip = $"A/G股溢价是指同时发行A股和GDR的\r\n上市公司，经过汇率换算和股份转换，\r\nA股市场的价格高于GDR价格的幅度\r\n{AGMember.SecurityName}GDR股票换算价格(人民币)：{strHsPrice}";

        }

        /// <summary>
        /// Builds a 400 by 270 popup holding an arbitrage chart and keeps the chart as PopupChart,
        /// so later hovers only need to set its Security.
        /// </summary>
        private TopMostPopup MakeTrendPopup()
        {
            var pop = new TopMostPopup()
            {
                Focusable = true,
                IsActiovePop = false,
                Topmost = false
            };
            var gbw = Sdk.Helpers.MakeChartNumber01(ChartGroupBarTypes.Arbitrage);
            this.PopupChart = gbw as ISecuritySettable;
            gbw.CastGroup = WidgetGroups.InLayout;

            DockPanel dp = new DockPanel();
            dp.Children.Add(gbw);

            pop.Width = 400;
            pop.Height = 270;
            pop.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            pop.StaysOpen = true;

            var borer = new Border();
            borer.SetBorderBrushKey(BrushKeys.L4);
            borer.BorderThickness = new Thickness(1);
            borer.Child = dp;
            pop.Child = borer;
            return pop;
        }

        public UserControl CreateDefaultLayout()
        {
            var uc = new UserControl();
            uc.Content = this.panel;
            WidgetExtension.SetDefaultFontConfig(uc);
            return uc;
        }



        /// <summary>
        /// Does nothing while the widget is not visible. StopDataFeed runs first, so old pushes
        /// stop and the conversion inputs are reset to NaN before the new reply arrives.
        /// </summary>
        async private Task DoRequestAsync()
        {
            if (!this.IsVisible)
                return;

            StopDataFeed();
            #region 溢价计算请求
            if (!Security.IsNullOrBad(LinkedSec))
            {
                //有A股关联时， 基本的
                Security sub_for;
                // The conversion inputs are requested for the non-A-share side of the pair.
                if (Security.Market.IsOneOfShanghaiShenzhenStockA())
                {
                    sub_for = LinkedSec;
                }
                else
                {
                    sub_for = Security;
                }
                var result = await NewProtocol.DataCenter.RequestRealtimeV2(sub_for, RateFields);
                RealtimeReplyData replyData = new RealtimeReplyData(result);
                result.Reset();

                // The code after the await may run on another thread. So the reply is handled
                // directly only on the UI thread and is otherwise marshalled through the
                // Dispatcher.
                if (IsUiThread)
                {
                    SZHandleReplied(replyData);
                }
                else
                {
                    this.Dispatcher.Invoke(new Action<RealtimeReplyData>(SZHandleRepliedInvoke), replyData);
                }
     
            }
            #endregion
        }

        private void SZHandleRepliedInvoke(RealtimeReplyData replyData)
        {
            SZHandleReplied(replyData);
        }

        /// <summary>
        /// Stores GDRRate and CunTuoRatio, then requests both securities' snapshots for
        /// HandleReplied. An exception from any step, HandleReplied and UpdateUI included, goes to
        /// APM instead of escaping this async void method.
        /// </summary>
        private async void SZHandleReplied(RealtimeReplyData Reply)
        {
            try
            {
                #region 获取A股溢价信息
                // The same side that DoRequestAsync asked for the conversion fields.
                var AHeaderSec = Security.Market.IsOneOfShanghaiShenzhenStockA() ? LinkedSec : Security;
                if (Reply.data.ContainsKey(AHeaderSec))
                {
                    double huan_suan_bili = double.NaN;
                    double rate_gdr = double.NaN;
                    var check_data = Reply.data[AHeaderSec];
                    // A field missing from the reply keeps its value at NaN, so CalacAG returns
                    // NaN and the premium shows "--".
                    if (check_data.ContainsKey(QuoteFields.GDRRate))
                    {
                        check_data[QuoteFields.GDRRate].TryValueAsDouble(out rate_gdr);
                    }
                    if (check_data.ContainsKey(QuoteFields.CunTuoRatio))
                    {
                        check_data[QuoteFields.CunTuoRatio].TryValueAsDouble(out huan_suan_bili);
                    }
                    AGMember.HuanSuanBiLi = huan_suan_bili;

                    //换算价格 = gdr最新价*rate/换股数
                    AGMember.Rate = rate_gdr;

                }
                #endregion

                #region update  lastestprice linkprice
                var cache_data = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new[] 
                { 
                Security, 
                LinkedSec
                }, RequestFields);
                RealtimeReplyDataWithCache data = new RealtimeReplyDataWithCache(cache_data, RequestFields);

                HandleReplied(data);
                #endregion
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "GDRWidthHsWidget", Business = "SZHandleReplied" }, e);
            }
        }

        /// <summary>
        /// The linked security supplies price, previous close, change and name; the header supplies
        /// price and previous close. The method then redraws and subscribes.
        /// </summary>
        private void HandleReplied(RealtimeReplyDataWithCache data)
        {
            #region 获取溢价相关信息
            var  Dic_link_data = data.Data[LinkedSec];
            var Dic_Ghead_data = data.Data[Security];

            AGMember.linkedPreClose = Dic_link_data[QuoteFields.prev_close].ValueAsDouble();
            AGMember.Linked_LastestPrice = Dic_link_data[QuoteFields.latest].ValueAsDouble();
            AGMember.link_rise_percentage = Dic_link_data[QuoteFields.rise_percentage].ValueAsDouble();
            AGMember.SecurityName = Dic_link_data[QuoteFields.security_name].ValueAsString();

            AGMember.LastestPrice = Dic_Ghead_data[QuoteFields.latest].ValueAsDouble();
            AGMember.PreClose = Dic_Ghead_data[QuoteFields.prev_close].ValueAsDouble();

            AGMember.LinkedSec = LinkedSec;
            AGMember.HeaderSec = Security;

     
            #endregion
            UpdateUI();
            DoSubscriptionAsync();
        }
        /// <summary>
        /// When CalacAG returns NaN, the premium text is replaced by "--" in the C2 colour;
        /// otherwise, the text is coloured by its sign.
        /// </summary>
        private void UpdateUI()
        {
            //股价显示
            PriceAndRisePercentageBlock.Text = AGMember.CalcPrice();
            PriceAndRisePercentageBlock.SetForegroundKey(AGMember.GetPriceForeground());
            //溢价显示
            double agpremium = AGMember.CalacAG();
            YiJiaBlock.Text = $"{agpremium.ToString("F2")}%";

            if (double.IsNaN(agpremium))
            {
                YiJiaBlock.Text = "--";
                YiJiaBlock.SetForegroundKey(BrushKeys.C2);
            }
            else if (agpremium > 0)
            {
                YiJiaBlock.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (agpremium < 0)
            {
                YiJiaBlock.SetForegroundKey(BrushKeys.DataFall);
            }
            else
            {
                YiJiaBlock.SetForegroundKey(BrushKeys.DataUnchanged);
            }

        }
        /// <summary>
        /// Stops and drops earlier jobs before subscribing, so a repeated load does not leave a
        /// second set of Pushed handlers. Nothing is subscribed while the widget is hidden.
        /// </summary>
        private void DoSubscriptionAsync()
        {
            this.push_jobs?.Stop();


            if (this.push_jobs != null)
            {
                this.push_jobs.Clear();
            }
            if (this.IsVisible)
            {
                var new_push_jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security>() { this.Security, this.LinkedSec, this.Szzs }, this.SubscrFields);

                foreach (var push_job in new_push_jobs)
                {
                    push_job.Pushed += Hsub_Push;
                }
                this.push_jobs.AddRange(new_push_jobs);
            }


        }

        /// <summary>
        /// Ignores pushes that concern none of the three securities; otherwise it updates AGMember
        /// and redraws on the UI thread.
        /// </summary>
        private void Hsub_Push(DataPushJob push_job, DataResponse rsp_v2)
        {
            var changed = (rsp_v2 as DataResponseV2).AsPushChanged();
            if (changed.ContainsKey(this.Security) || changed.ContainsKey(this.LinkedSec) || changed.ContainsKey(this.Szzs))
            {
                var replydata = new GenericSubscribePushData(rsp_v2 as DataResponseV2, SubscrFields);
                base.Dispatcher.Invoke(() =>
                {
                    var current_data = replydata.find_data_by_security(Security);
                    var link_current = replydata.find_data_by_security(LinkedSec);
                    var link_szzs = replydata.find_data_by_security(Szzs);
                    // Each value is taken only when its fields are present, so a partial push
                    // keeps the earlier values.
                    if (current_data != null && current_data.ContainsKey(QuoteFields.latest))
                    {
                        AGMember.LastestPrice = current_data[QuoteFields.latest].ValueAsDouble();
                    }
                    if (link_current != null && link_current.ContainsKey(QuoteFields.latest) && link_current.ContainsKey(QuoteFields.rise_percentage))
                    {
                        AGMember.Linked_LastestPrice = link_current[QuoteFields.latest].ValueAsDouble();
                        AGMember.link_rise_percentage = link_current[QuoteFields.rise_percentage].ValueAsDouble();
                    }
                    if (link_szzs != null && link_szzs.ContainsKey(QuoteFields.exchange_rate))
                    {
                        // From now on, the pushed exchange_rate replaces the GDRRate loaded in
                        // SZHandleReplied.
                        AGMember.Rate = link_szzs[QuoteFields.exchange_rate].ValueAsDouble();
                    }




                    UpdateUI();
                });
            }
        }

        /// <summary>
        /// Reloads only for a two-character market code whose first occurrence in the security's
        /// market string is at offset 1.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Security.IsNullOrBad(this._security)
                && this._security.Market.ToString().IndexOf(market) == 1)
            {
                this.DoRequestAsync();
            }
        }
        /// <summary>
        /// Starts the load chain only for a usable security.
        /// </summary>
        public override void StartDataFeed()
        {
            if (Security.IsNullOrBad(Security))
                return;

            this.DoRequestAsync();
        }
        /// <summary>
        /// Only the conversion inputs are reset; prices stay until the next reply. CalacAG returns
        /// NaN until HuanSuanBiLi and Rate are loaded again.
        /// </summary>
        public override void StopDataFeed()
        {
            this.push_jobs?.Stop();

            if (this.push_jobs != null)
                this.push_jobs.Clear();
            //清除一下数据重新初始化
            AGMember.HuanSuanBiLi = double.NaN;
            AGMember.HuanSuanPrice = double.NaN;
            AGMember.Rate = double.NaN;
        }
        /// <summary>
        /// Recomputes the height with the same setting the constructor uses.
        /// </summary>
        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            this.Height = Helpers.SetHeight(FontKeys.Smaller, 3);
        }

    }
}
