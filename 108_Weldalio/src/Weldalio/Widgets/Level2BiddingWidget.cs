using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DataModel.Business;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Panel for one security: five auction order levels on each side beyond the best quote, net of
    /// cancellations, plus the top two quote levels on each side.
    /// </summary>
    public class Level2BiddingWidget : Widget, ISecuritySettable,IBidCountShow
    {
        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        List<BidPanle> BuyPanleList = new List<BidPanle>();
        List<BidPanle> SellPanleList = new List<BidPanle>();

        List<IndexPanle> SellIndexPanleList = new List<IndexPanle>();
        List<IndexPanle> BuyIndexPanleList = new List<IndexPanle>();

        private DockPanel MainDoc = new DockPanel();
        private List<QuoteField> CurFieldsList = new List<QuoteField>
        { QuoteFields.bid_price_1, QuoteFields.bid_price_2,QuoteFields.bid_count_1,QuoteFields.bid_count_2,
                    QuoteFields.ask_price_1,QuoteFields.ask_price_2,QuoteFields.ask_count_1,QuoteFields.ask_count_2,QuoteFields.prev_close

        };

        private DockPanel SellMainPanle = new DockPanel()
        {
            Margin = new Thickness(0, 8, 0, 0)
        };

        private DockPanel SellLayuout = new DockPanel();
        private DockPanel BuyMainPanle = new DockPanel()
        {
            Margin = new Thickness(0, 0, 0, 0),
            LastChildFill = false
        };
        private DockPanel BuyLayuout = new DockPanel();

        /// <summary>
        /// NaN means no quote at that level. UpdateUi turns a zero price into NaN.
        /// </summary>
        double BuyPrice1 = double.NaN, SellPrice1 = double.NaN;
        double preClose = double.NaN;

        private Security _security = Security.BadSecurity;
        public Security Security
        {
            get => _security;
            set
            {
                // Null or bad securities are ignored, so the previous security and its feed stay
                // in place.
                if (Security.IsNullOrBad(value))
                {
                    return;
                }
                if (_security != value)
                {
                    _security = value;
                    caches.security = value;
                    // A hidden widget only records the security; the request runs when the data
                    // feed starts.
                    if (IsVisible)
                        FirstRequestAsync();
                }
            }
        }

        BidCaches caches = new BidCaches();

        public Level2BiddingWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = CreateDefaultLayout();
            Height = 448;
            InitSellLayout();
            InitBuyLayout();
            Border b = new Border
            {
                BorderThickness = new Thickness(0, 1, 0, 1)
            };
            b.SetBorderBrushKey(BrushKeys.L1);
            b.Child = SellLayuout;

            Border bb = new Border
            {
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            bb.SetBorderBrushKey(BrushKeys.L1);
            bb.Child = BuyLayuout;


            MainDoc.AddChild(b, Dock.Top);
            MainDoc.AddChild(bb, Dock.Top);
            caches.UpdateUIChanged += Update;

            // Only the exact setting "true" selects money; any other value, including a missing
            // one, shows volume.
            _bidCountShowType = personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true" ?
                 Weldalio.Sdk.bid_count_show_type.money :
                 Weldalio.Sdk.bid_count_show_type.Vol;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the redraw on the UI thread and blocks the caller until it
        /// finishes.
        /// </summary>
        private void Update()
        {
            Dispatcher.Invoke(() =>
            {
                UpdateAllUI();
            });
        }

        private void InitSellLayout()
        {
            Label SellTitle = new Label()
            {
                Content = "撮合价以上卖盘",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                FontSize = 12,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 8)
            };
            SellTitle.SetForegroundKey(BrushKeys.DataFall);

            Label SellOrder = new Label()
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 1, 0),
            };
            SellOrder.SetBorderBrushKey(BrushKeys.L1);
            SellOrder.SetContentKey("BidAskBoard.AskOrder");


            // DockPanel stacks Dock.Top children in the order they are added, so the five sell
            // panels sit above the title.
            for (int ii = 0; ii < 5; ii++)
            {
                BidPanle panle = new BidPanle()
                {
                    Margin = new Thickness(0, 4, 0, 4)
                };
                SellPanleList.Add(panle);
                SellMainPanle.AddChild(panle, Dock.Top);
            }

            SellMainPanle.AddChild(SellTitle, Dock.Top);

            Separator TopSeparator;
            TopSeparator = new Separator()
            {
                Height = 1
            };
            SellMainPanle.AddChild(TopSeparator, Dock.Top);



            // Counts down so ask level 2 is above ask level 1. SellIndexPanleList[0] is therefore
            // level 2, which UpdateUi relies on.
            for (int i = 2; i > 0; i--)
            {
                IndexPanle itempanle = new IndexPanle(EntrustType.S) { Index = i, Margin = new Thickness(0) };
                itempanle.PanleField = i == 2 ? QuoteFields.ask_price_2 : QuoteFields.ask_price_1;
                itempanle.Clear();
                SellIndexPanleList.Add(itempanle);
                ListBoxItem listBoxItem = new ListBoxItem()
                {
                    Content = itempanle,
                    Padding = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Stretch
                };
                // The handler captures itempanle, which is declared inside the loop, so each item
                // keeps its own level. Capturing i would leave every handler with the loop's final
                // value.
                listBoxItem.PreviewMouseDoubleClick += (object sender, MouseButtonEventArgs e) =>
                {
                    trade_commands.instance.DoPKXiadan("XD_MAIRU", Security, (int)itempanle.PanleField.FieldID);
                };

                SellMainPanle.AddChild(listBoxItem, Dock.Top);

            }

            SellLayuout.AddChild(SellOrder, Dock.Left);
            SellLayuout.AddChild(SellMainPanle, Dock.Left);
        }

        private void InitBuyLayout()
        {
            // Bid level 1 goes first, directly under the sell block, followed by the separator,
            // the title and the five buy panels.
            for (int i = 0; i < 2; i++)
            {
                IndexPanle itempanle = new IndexPanle(EntrustType.B) { Index = i + 1 };
                itempanle.PanleField = i == 0 ? QuoteFields.bid_price_1 : QuoteFields.bid_price_2;
                itempanle.Clear();
                BuyIndexPanleList.Add(itempanle);
                ListBoxItem listBoxItem = new ListBoxItem()
                {
                    Content = itempanle,
                    Padding = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Stretch
                };
                listBoxItem.PreviewMouseDoubleClick += (object sender, MouseButtonEventArgs e) =>
                {
                    trade_commands.instance.DoPKXiadan("XD_MAICHU", Security, (int)itempanle.PanleField.FieldID);
                };
                BuyMainPanle.AddChild(listBoxItem, Dock.Top);
            }

            Label BuyOrder = new Label()
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 1, 0),
            };
            BuyOrder.SetBorderBrushKey(BrushKeys.L1);
            BuyOrder.set_ui_text("BidAskBoard.BidOrder");


            Label BuyTitle = new Label()
            {
                Content = "撮合价以下买盘",
                Margin = new Thickness(0, 8, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                FontSize = 12,
                Height = 24,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            BuyTitle.SetForegroundKey(BrushKeys.DataRise);



            Separator TopSeparator;
            TopSeparator = new Separator
            {
                Height = 1
            };
            BuyMainPanle.AddChild(TopSeparator, Dock.Top);
            BuyMainPanle.AddChild(BuyTitle, Dock.Top);

            for (int i = 0; i < 5; i++)
            {
                BidPanle panle = new BidPanle()
                {
                    Margin = new Thickness(0, 4, 0, 4)
                };
                BuyPanleList.Add(panle);
                BuyMainPanle.AddChild(panle, Dock.Top);
            }

            BuyLayuout.AddChild(BuyOrder, Dock.Left);
            BuyLayuout.AddChild(BuyMainPanle, Dock.Left);
        }

        /// <summary>
        /// Stops first so pushes and cached orders for the old security are dropped. Callers do not
        /// await this method.
        /// </summary>
        private async Task FirstRequestAsync()
        {
            StopDataFeed();
            // Only this snapshot asks for prev_close, and pushed data has no such field. preClose
            // therefore comes only from here, and it must arrive before any row can render.
            var responses = await NewProtocol.DataCenter.RequestRealtimeV2(Security, CurFieldsList);
            RealtimeReplyData replyData = new RealtimeReplyData(responses, CurFieldsList);
            responses.Reset();

            var dic = replyData.data;
            if (dic.ContainsKey(Security))
            {
                var innerdic = dic[Security];
                UpdateUi(innerdic);
            }

            // Subscribes after the snapshot is drawn, so pushes always land on a known preClose.
            DoSubscribe_PriceAsync();

            await caches.StartRequestAsync();
        }
        public void SetBidCountShowType(Weldalio.Sdk.bid_count_show_type bidCountShowType)
        {
            _bidCountShowType = bidCountShowType;
            // Before any quote arrives, lastedCache is empty. The lookups in UpdateUi then throw
            // and the catch leaves the quote panels unchanged.
            UpdateUi(lastedCache);
            UpdateAllUI();
        }
        private void DoSubscribe_PriceAsync()
        {
            PricePushJob?.Stop();
            PricePushJob.Clear();

            // Hidden widgets keep no subscription.
            if (IsVisible)
            {
                var pushJob = NewProtocol.DataCenter.SubscribeRealtimeV2(
                    Security, Fields);
                pushJob.Pushed += PricePushJob_Pushed;
                PricePushJob.Add(pushJob);
            }
        }

        private void PricePushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            Dictionary<Field, object> finddata;
            // Pushes that did not change the selected security are ignored.
            if ((data_response as DataResponseV2).AsPushChanged().ContainsKey(Security))
            {
                var push_data = new GenericSubscribePushData(data_response as DataResponseV2, Fields);

                finddata = push_data.find_data_by_security(Security);
                // Only bid_price_1 is checked. Any other missing field throws inside UpdateUi and
                // is swallowed there.
                if (finddata == null || !finddata.ContainsKey(QuoteFields.bid_price_1))
                    return;

                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateUi(finddata);
                    UpdateAllUI();
                }));
            }
        }

        /// <summary>
        /// The last quote dictionary that fully rendered, kept so a display-type change can redraw
        /// without new data.
        /// </summary>
        Dictionary<Field, object> lastedCache = new Dictionary<Field, object>();
        private Weldalio.Sdk.bid_count_show_type _bidCountShowType;

        List<DataPushJob> PricePushJob = new List<DataPushJob>();
        List<QuoteField> Fields = new List<QuoteField>
        { QuoteFields.bid_price_1, QuoteFields.bid_price_2,QuoteFields.bid_count_1,QuoteFields.bid_count_2,
                    QuoteFields.ask_price_1,QuoteFields.ask_price_2,QuoteFields.ask_count_1,QuoteFields.ask_count_2
        };

        /// <summary>
        /// Draws the two quote levels and records bid 1 and ask 1 as the cut-off prices for the
        /// order lists. Nothing is drawn until preClose is known.
        /// </summary>
        private void UpdateUi(Dictionary<Field, object> dic)
        {
            try
            {
            if (dic.ContainsKey(QuoteFields.prev_close))
            {
                dic[QuoteFields.prev_close].TryValueAsDouble(out preClose);
            }

            if (double.IsNaN(preClose))
                return;

            double bid1, bid2, bidcount1, bidcount2, ask1, ask2, askcount1, askcount2;

            bid1 = dic[QuoteFields.bid_price_1].ValueAsDouble();
            bid2 = dic[QuoteFields.bid_price_2].ValueAsDouble();
            bidcount1 = dic[QuoteFields.bid_count_1].ValueAsDouble();
            bidcount2 = dic[QuoteFields.bid_count_2].ValueAsDouble();
            ask1 = dic[QuoteFields.ask_price_1].ValueAsDouble();
            ask2 = dic[QuoteFields.ask_price_2].ValueAsDouble();
            askcount1 = dic[QuoteFields.ask_count_1].ValueAsDouble();
            askcount2 = dic[QuoteFields.ask_count_2].ValueAsDouble();

            // Zero means the level is empty. Turning it into NaN makes the order lists fall back
            // to the unfiltered data.
            if (bid1 == 0) bid1 = double.NaN;
            if (bid2 == 0) bid2 = double.NaN;
            if (ask1 == 0) ask1 = double.NaN;
            if (ask2 == 0) ask2 = double.NaN;

            BuyPrice1 = bid1;
            SellPrice1 = ask1;

            BuyIndexPanleList[0].SetData(bid1, bidcount1, BidData.GetBrushKey(bid1, preClose),_bidCountShowType, AverageLeastPrice: -1);
            BuyIndexPanleList[1].SetData(bid2, bidcount2, BidData.GetBrushKey(bid2, preClose),_bidCountShowType, AverageLeastPrice: bid1);
            SellIndexPanleList[0].SetData(ask2, askcount2, BidData.GetBrushKey(ask2, preClose),_bidCountShowType, AverageLeastPrice: ask1);
            SellIndexPanleList[1].SetData(ask1, askcount1, BidData.GetBrushKey(ask1, preClose),_bidCountShowType, AverageLeastPrice: -1);

            // Set only after every field was read and drawn, so a throwing dictionary is never
            // cached.
            lastedCache = dic;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Returns -1 when nothing may be drawn, which tells UpdateProgressBar to skip. Otherwise
        /// it returns the largest net volume shown, or 0 if there is none.
        /// </summary>
        private double UpdateBuyUi()
        {
            double MaxVolume = 0;
            if (double.IsNaN(preClose) || !IsVisible)
                return -1;
            List<BidData> dataList = new List<BidData>();
            try
            {
                // Sorted highest first, so the five bids nearest the best bid are shown.
                dataList = double.IsNaN(BuyPrice1) ? caches.FindFromWeiTuoDicListData(true) : caches.FindFromWeiTuoDicListDataWhere(BuyPrice1, true);
                DoListSort(dataList, true);

                for (int i = 0; i < 5; i++)
                {

                    if (i < dataList.Count)
                    {
                        var price = dataList[i].Price;
                        var cdData = caches.FindFromCheDanDic(price, true);
                        // Net volume is entrusted minus cancelled at the same price. For example,
                        // 800 entrusted and 300 cancelled at 10.05 gives 500. Nothing is clamped,
                        // so a result can be negative.
                        BidData TruedealData = cdData != null ?
                            new BidData(dataList[i].Volume - cdData.Volume, cdData.Price) :
                            new BidData(dataList[i].Volume, dataList[i].Price);

                        MaxVolume = TruedealData.Volume > MaxVolume ? TruedealData.Volume : MaxVolume;

                        BuyPanleList[i].SetData(TruedealData, BidData.GetBrushKey(TruedealData.Price, preClose), _bidCountShowType);
                    }
                    else
                    {
                        BuyPanleList[i].Clear();
                    }
                }
            }
            catch
            {

            }
            return MaxVolume;
        }

        private double UpdateSellUi()
        {
            double MaxVolume = 0;
            if (double.IsNaN(preClose) || !IsVisible)
                return -1;

            List<BidData> dataList = new List<BidData>();
            try
            {
                // Sorted lowest first, so the asks nearest the best ask come first.
                dataList = double.IsNaN(SellPrice1) ? caches.FindFromWeiTuoDicListData(false) : caches.FindFromWeiTuoDicListDataWhere(SellPrice1, false);
                DoListSort(dataList);
                for (int i = 0; i < SellPanleList.Count; i++)
                {
                    if (i < dataList.Count)
                    {
                        var price = dataList[i].Price;
                        var cdData = caches.FindFromCheDanDic(price, false);
                        BidData TruedealData = cdData != null ?
                            new BidData(dataList[i].Volume - cdData.Volume, cdData.Price) :
                            new BidData(dataList[i].Volume, dataList[i].Price);

                        MaxVolume = TruedealData.Volume > MaxVolume ? TruedealData.Volume : MaxVolume;

                        // The i-th nearest ask goes to panel 4 - i, with the closest price at the
                        // bottom next to the title. For example, asks at 10.10, 10.11 and 10.12
                        // fill panels 4, 3 and 2, and panels 1 and 0 are cleared. This assumes
                        // exactly five panels.
                        SellPanleList[4 - i].SetData(TruedealData, BidData.GetBrushKey(TruedealData.Price, preClose), _bidCountShowType);
                    }
                    else
                    {
                        SellPanleList[4 - i].Clear(); ;
                    }
                }
            }
            catch
            {

            }

            return MaxVolume;

        }

        /// <summary>
        /// Both sides share one maximum so bar lengths are comparable across buy and sell.
        /// </summary>
        private void UpdateProgressBar(double Maxvalue)
        {
            if (Maxvalue < 0 || !IsVisible)
                return;

            foreach (BidPanle sellpanle in SellPanleList)
            {
                sellpanle.SetProgressBarValue(Maxvalue);
            }
            foreach (BidPanle buypanle in BuyPanleList)
            {
                buypanle.SetProgressBarValue(Maxvalue);
            }
        }

        private void UpdateAllUI()
        {
            var MaxVolumeSell = UpdateSellUi();
            var MaxVolumeBuy = UpdateBuyUi();

            // If one side returns -1, the other side's maximum is used. If both return -1, the
            // bars are left as they are.
            var Max = MaxVolumeSell > MaxVolumeBuy ? MaxVolumeSell : MaxVolumeBuy;
            UpdateProgressBar(Max);
        }

        private void DoListSort(List<BidData> list, bool Isdescending = false)
        {
            if (Isdescending)
            {
                list.Sort(new Comparison<BidData>((BidData rep1, BidData rep2) =>
                        rep1.Price > rep2.Price ? -1 : rep1.Price == rep2.Price ? 0 : 1
                ));
            }
            else
            {
                list.Sort(new Comparison<BidData>((BidData rep1, BidData rep2) =>
                    rep1.Price > rep2.Price ? 1 : rep1.Price == rep2.Price ? 0 : -1
                ));
            }
        }

        private void Clear()
        {
            foreach (var i in SellPanleList)            
                i.Clear();
            
            foreach (var i in BuyPanleList)
                i.Clear();
        }

        public UserControl CreateDefaultLayout()
        {
            UserControl userControl = new UserControl();
            userControl.SetDefaultFontConfig();
            userControl.Content = MainDoc;

            return userControl;
        }

        /// <summary>
        /// Restarts only when the two-character code first occurs at index 1 of the security's
        /// market text.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Security.IsNullOrBad(Security) && ((object)Security.Market).ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }

        public override void StartDataFeed()
        {
            FirstRequestAsync();
        }

        /// <summary>
        /// Clears the subscriptions, cached orders and order panels. The quote-level panels and
        /// preClose keep their values.
        /// </summary>
        public override void StopDataFeed()
        {
            PricePushJob?.Stop();
            PricePushJob.Clear();
            caches.Clear();
            Clear();
        }
    }
}
