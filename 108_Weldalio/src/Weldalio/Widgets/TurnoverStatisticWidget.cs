/*
 * Shows what share of a security's traded volume falls into eight
 * DuoHuan/KongHuan/ShuangKai/ShuangPing/DuoKai/KongKai/KongPing/DuoPing categories, as a
 * percentage and a bar. Setting Security stops the old push subscription and asks for the full
 * trade history. The reply is rebuilt into fresh counts and then followed by a subscription whose
 * pushes add to the same counts. Each trade is sorted by its volume, its buy/sell class and its
 * position change. Counts live in a per-security dictionary, but the running total lives in one
 * field that is reset only when history arrives. Each recompute ends with UpdateUIHuanShouData,
 * which redraws every row from those two pieces of state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets{
    /// <summary>
    /// Widget with four rows of paired categories, left against right. Each row has label,
    /// percentage, bar, bar, percentage, label. The two bars meet at the row's centre.
    /// </summary>
    public class TurnoverStatisticWidget : Widget, ISecuritySettable {
        /// <summary>
        /// Rows one and two each have one bar per side. Rows three and four each have a solid bar
        /// plus a yellow bar per side.
        /// </summary>
        private readonly Grid _changeHandLine1 = new Grid { Height = 20 };
        private readonly Label _duoHuanLabel = new Label { Content = "多换" };
        private readonly TextBlock _duoHuanTextBlock = new TextBlock();
        private readonly Label _kongHuanLabel = new Label { Content = "空换" ,HorizontalAlignment = HorizontalAlignment.Right};
        private readonly TextBlock _kongHuanTextBlock = new TextBlock();
        private readonly Rectangle _duoHuanRectangle = new Rectangle { Height = 10, HorizontalAlignment = HorizontalAlignment.Right };
        private readonly Rectangle _kongHuanRectangle = new Rectangle { Height = 10, Margin = new Thickness(1, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
        
        private readonly Grid _changeHandLine2 = new Grid { Height = 20 };
        private readonly Label _shuangKaiLabel = new Label { Content = "双开" };
        private readonly TextBlock _shuangKaiTextBlock = new TextBlock();
        private readonly Label _shuangPingLabel = new Label { Content = "双平", HorizontalAlignment = HorizontalAlignment.Right };
        private readonly TextBlock _shuangPingTextBlock = new TextBlock();
        private readonly Rectangle _shuangKaiRectangle = new Rectangle { Height = 10, HorizontalAlignment = HorizontalAlignment.Right };
        private readonly Rectangle _shuangPingRectangle = new Rectangle { Height = 10, Margin = new Thickness(1, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
        
        private readonly Grid _changeHandLine3 = new Grid { Height = 20 };
        private readonly Label _duoKaiLabel = new Label{Content = "多开"};
        private readonly TextBlock _duoKaiTextBlock = new TextBlock();
        private readonly Label _kongKaiLabel = new Label { Content = "空开",HorizontalAlignment = HorizontalAlignment.Right};
        private readonly TextBlock _kongKaiTextBlock = new TextBlock();
        /// <summary>
        /// No alignment is set on these four bars because each sits in a StackPanel whose own
        /// alignment places it against the centre.
        /// </summary>
        private readonly Rectangle _duoKaiRectangle = new Rectangle { Height = 10 };
        private readonly Rectangle _kongKaiRectangle = new Rectangle { Height = 10, Margin = new Thickness(1, 0, 0, 0)};
        private readonly Rectangle _duoKaiYellowRectangle = new Rectangle {Height = 10,Margin = new Thickness(0, 0, 1, 0)};
        private readonly Rectangle _kongKaiYellowRectangle = new Rectangle {Height = 10,Margin = new Thickness(1, 0, 0, 0)};


        private readonly Grid _changeHandLine4 = new Grid { Height = 20 };
        private readonly Label _kongPingLabel = new Label { Content = "空平" };
        private readonly TextBlock _kongPingTextBlock = new TextBlock();
        private readonly Label _duoPingLabel = new Label { Content = "多平" ,HorizontalAlignment = HorizontalAlignment.Right};
        private readonly TextBlock _duoPingTextBlock = new TextBlock();
        private readonly Rectangle _kongPingRectangle = new Rectangle { Height = 10 };
        private readonly Rectangle _duoPingRectangle = new Rectangle { Height = 10, Margin = new Thickness(1, 0, 0, 0) };
        private readonly Rectangle _kongPingYellowRectangle = new Rectangle { Height = 10, Margin = new Thickness(0, 0, 1, 0) };
        private readonly Rectangle _duoPingYellowRectangle = new Rectangle { Height = 10, Margin = new Thickness(1, 0, 0, 0) };
        
        /// <summary>
        /// Starts as BadSecurity, so the widget shows nothing until a real security is assigned.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Sum of latest_transaction_volume over every trade counted since the last history reply.
        /// It is the denominator of every percentage. It is one field for the widget, not one per
        /// dictionary entry.
        /// </summary>
        private double total_transaction;

        /// <summary>
        /// Bar width, in WPF units, given to the category with the largest count; every other bar
        /// is scaled against it.
        /// </summary>
        private const int RECTANGLEMAXWIDTH = 35;

        /// <summary>
        /// Fields requested both for the history reply and for the push subscription.
        /// CalculateHuanShouStatistic reads latest, latest_transaction_volume, volclass and
        /// position_increase from each item.
        /// </summary>
        private readonly QuoteField[] _tradeFields = { QuoteFields.date_time, QuoteFields.latest, QuoteFields.volclass, QuoteFields.latest_transaction_volume, QuoteFields.position_increase };
      

        /// <summary>
        /// This dictionary belongs to each widget instance, so every widget keeps its own statistic
        /// for the security it shows.
        /// </summary>
        private Dictionary<Security,HuanShouStatistic> _huanShouStatisticDic = new Dictionary<Security, HuanShouStatistic>();
        /// <summary>
        /// Push jobs from SubscribeTradeHistoryV2. Both RequestTransactionHistoryData and
        /// StopDataFeed stop and clear the list before anything new is added, so older jobs stop
        /// firing HistoryDataJob_Pushed.
        /// </summary>
        private List<DataPushJob> _historyPushJobs = new List<DataPushJob>();

        /// <summary>
        /// The getter always returns true, and the setter discards any value it is given.
        /// </summary>
        public override bool isLogicSealMember {
            get { return true; }
            set { /* do not set anymore */}
        }

        /// <summary>
        /// The content has to exist before SetRectangleYellowColor runs, because that method
        /// colours rectangles already placed in the tree.
        /// </summary>
        public TurnoverStatisticWidget(ViewableModule parent_module) : base(parent_module) {
            Child = InitContent();
            SetRectangleYellowColor();
        }

        /// <summary>
        /// Yellow6 goes on every yellow bar and on the ShuangKai and ShuangPing bars. DataRise goes
        /// on DuoHuan, KongPing and DuoKai, and DataFall on KongHuan, DuoPing and KongKai.
        /// SetResourceReference keeps each fill tied to its resource key, so a change to that
        /// resource repaints the bar.
        /// </summary>
        private void SetRectangleYellowColor()
        {
            _shuangKaiRectangle.SetResourceReference(Shape.FillProperty,BrushKeys.Yellow6);
            _shuangPingRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.Yellow6);
            _duoKaiYellowRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.Yellow6);
            _kongKaiYellowRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.Yellow6);
            _kongPingYellowRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.Yellow6);
            _duoPingYellowRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.Yellow6);
            _duoHuanRectangle.SetResourceReference(Shape.FillProperty,BrushKeys.DataRise);
            _kongHuanRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
            _duoPingRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
            _kongPingRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
            _duoKaiRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
            _kongKaiRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
        }

        public Security Security {
            get => _security;
            // Assigning the same security again is a no-op, so history is not refetched. For a new
            // one, the old subscription is stopped first so its pushes no longer arrive.
            // Foreign-exchange markets are hidden. History is requested only while the widget
            // reports itself visible.
            set {
                if (value == _security)
                    return;
                _security = value;
                StopDataFeed();
                Visibility = (_security.Market.IsForeignExchange()) ? Visibility.Hidden : Visibility.Visible;
                if (IsVisible) {
                    RequestTransactionHistoryData();
                }
            }
        }

        /// <summary>
        /// The security is captured before the await. If Security changes while the request is in
        /// flight, this reply is dropped so it cannot overwrite counts for the newer security. Old
        /// push jobs are stopped only after the history has been applied. The new subscription is
        /// made only if the widget is still visible, and its pushes then add to the counts the
        /// history just built.
        /// </summary>
        private async void RequestTransactionHistoryData() {
            var requestedSecurity = _security;
            var response = await Sdk.NewProtocol.DataCenter.RequestTradeHistoryV2(requestedSecurity, 0, 0, _tradeFields);
            if (requestedSecurity != _security)
                return;
            TradeHistoryReplyData tradeHistoryReplyData = new TradeHistoryReplyData((DataResponseV2)response);
            UpdateTradeHistoryData(tradeHistoryReplyData);
            _historyPushJobs?.Stop();
            _historyPushJobs?.Clear();
            if (IsVisible) {
                DataPushJob dataPushJob = Sdk.NewProtocol.DataCenter.SubscribeTradeHistoryV2(_security, _tradeFields);
                dataPushJob.Pushed += HistoryDataJob_Pushed;
                _historyPushJobs.Add(dataPushJob);
            }
        }

        /// <summary>
        /// Drops the current security's counts so a history reply is rebuilt from zero, not added
        /// on top of earlier pushes. When there is no entry, nothing happens.
        /// </summary>
        private void ClearHuanShouData()
        {
            _huanShouStatisticDic.TryGetValue(_security, out HuanShouStatistic  _currentHuanShouStatistic);
            if (_currentHuanShouStatistic != null)
            {
                _huanShouStatisticDic.Remove(_security);
            }
        }

        /// <summary>
        /// Rebuilds counts and total from scratch with every item of the reply, then redraws once.
        /// The counts are cleared and the total reset first because CalculateHuanShouStatistic only
        /// ever adds.
        /// </summary>
        private void UpdateTradeHistoryData(TradeHistoryReplyData tradeHistoryReplyData)
        {
            ClearHuanShouData();
            total_transaction = 0d;
            foreach (var item in tradeHistoryReplyData.data)
            {
                CalculateHuanShouStatistic(item);
            }
            UpdateUIHuanShouData();
        }

        /// <summary>
        /// Called for each push from a subscription job. It converts the response with an as-cast
        /// and hands it on to be applied on the UI thread.
        /// </summary>
        private void HistoryDataJob_Pushed(DataPushJob pushJob, DataResponse data_response) {
            TradeHistoryReplyData tradeHistoryReplyData = new TradeHistoryReplyData(data_response as DataResponseV2);
            HanldeSubscribeData(tradeHistoryReplyData);
        }

        /// <summary>
        /// The security is captured when the push arrives. The work is queued with
        /// Dispatcher.BeginInvoke so the counts and controls are changed on the UI thread. If
        /// Security has changed before the queued action runs, the pushed trades are thrown away.
        /// Otherwise they are added to the existing counts and total, with no reset.
        /// </summary>
        private void HanldeSubscribeData(TradeHistoryReplyData data)
        {
            var pushedSecurity = _security;
            Dispatcher.BeginInvoke(new Action(() => {
                if (pushedSecurity != _security)
                    return;
                foreach (var item in data.data) {
                    CalculateHuanShouStatistic(item);
                }
                UpdateUIHuanShouData();
            }));
        }

        /// <summary>
        /// The text colours are reset on every call before any early return. With no counts for the
        /// current security, or a total of zero or less, every row shows "--" and all bars get
        /// width 0.
        /// </summary>
        private void UpdateUIHuanShouData()
        {
            _huanShouStatisticDic.TryGetValue(_security, out HuanShouStatistic _currentHuanShouStatistic);
            _duoHuanTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            _kongHuanTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            _shuangKaiTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            _shuangPingTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            _duoKaiTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            _kongKaiTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            _kongPingTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            _duoPingTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            if (_currentHuanShouStatistic==null||total_transaction <= 0) {
                _duoHuanTextBlock.Text = "--";
                _kongHuanTextBlock.Text = "--";
                _duoHuanRectangle.Width = 0;
                _kongHuanRectangle.Width = 0;

                _shuangKaiTextBlock.Text = "--";
                _shuangPingTextBlock.Text = "--";
                _shuangKaiRectangle.Width = 0;
                _shuangPingRectangle.Width = 0;
                
                _duoKaiTextBlock.Text = "--";
                _kongKaiTextBlock.Text = "--";
                _duoKaiRectangle.Width = 0;
                _kongKaiRectangle.Width = 0;
                _duoKaiYellowRectangle.Width = 0;
                _kongKaiYellowRectangle.Width = 0;

                _kongPingTextBlock.Text = "--";
                _duoPingTextBlock.Text = "--";
                _kongPingRectangle.Width = 0;
                _duoPingRectangle.Width = 0;
                _kongPingYellowRectangle.Width = 0;
                _duoPingYellowRectangle.Width = 0;
                     
            }
            else {
                // A negative yellow count comes from a trade whose position change is larger in
                // size than its volume. In that case the method returns and the previous text and
                // widths stay on screen.
                if (_currentHuanShouStatistic.DuoKaiYellowCount < 0 || _currentHuanShouStatistic.DuoPingYellowCount < 0|| _currentHuanShouStatistic.KongKaiYellowCount < 0 || _currentHuanShouStatistic.KongPingYellowCount < 0)
                {
                    return;
                }

                // The bars are scaled against the largest of the eight counts, not against the
                // total. The busiest category always fills RECTANGLEMAXWIDTH, and the bars stay
                // comparable across rows.
                double allCountMaxValue = new[]
                {
                    _currentHuanShouStatistic.DuoHuanCount, _currentHuanShouStatistic.KongHuanCount,
                    _currentHuanShouStatistic.ShuangKaiCount, _currentHuanShouStatistic.ShuangPingCount,
                    _currentHuanShouStatistic.DuoKaiCount, _currentHuanShouStatistic.KongKaiCount,
                    _currentHuanShouStatistic.KongPingCount, _currentHuanShouStatistic.DuoPingCount
                }.Max();
                // Each trade adds its volume to the total and to exactly one of the eight counts.
                // So the largest count can only exceed the total if volumes are negative, and a
                // max of zero or less means nothing to draw. Either case returns with the display
                // left unchanged.
                if (allCountMaxValue > total_transaction || allCountMaxValue <= 0)
                {
                    return;
                }
                // A NaN count leaves that row's text and bar as they were. Example: DuoHuan 30,
                // total 200, max 50 gives "15.0%" and a width of 35 * 30 / 50 = 21.
                if (!double.IsNaN(_currentHuanShouStatistic.DuoHuanCount)) {
                    _duoHuanTextBlock.Text = (_currentHuanShouStatistic.DuoHuanCount / total_transaction * 100).ToString("F1") + "%";
                    _duoHuanRectangle.Width = (RECTANGLEMAXWIDTH  * (_currentHuanShouStatistic.DuoHuanCount / allCountMaxValue));
                }
                if (!double.IsNaN(_currentHuanShouStatistic.KongHuanCount)) {
                    _kongHuanTextBlock.Text = (_currentHuanShouStatistic.KongHuanCount / total_transaction * 100).ToString("F1") + "%";
                    _kongHuanRectangle.Width = (RECTANGLEMAXWIDTH  * (_currentHuanShouStatistic.KongHuanCount / allCountMaxValue));
                }

                if (!double.IsNaN(_currentHuanShouStatistic.ShuangKaiCount)) {
                    _shuangKaiTextBlock.Text = (_currentHuanShouStatistic.ShuangKaiCount / total_transaction * 100).ToString("F1") + "%";
                    _shuangKaiRectangle.Width = (RECTANGLEMAXWIDTH  * (_currentHuanShouStatistic.ShuangKaiCount / allCountMaxValue));
                }
                if (!double.IsNaN(_currentHuanShouStatistic.ShuangPingCount)) {
                    _shuangPingTextBlock.Text = (_currentHuanShouStatistic.ShuangPingCount / total_transaction * 100).ToString("F1") + "%";
                    _shuangPingRectangle.Width = (RECTANGLEMAXWIDTH  * (_currentHuanShouStatistic.ShuangPingCount / allCountMaxValue));
                }

                if (!double.IsNaN(_currentHuanShouStatistic.DuoKaiCount)) {
                    _duoKaiTextBlock.Text = (_currentHuanShouStatistic.DuoKaiCount / total_transaction * 100).ToString("F1") + "%";
                    // The solid bar covers only count minus yellow, and the yellow bar the yellow
                    // count on the same scale. Example: DuoKai 40, yellow 10, max 50 gives a solid
                    // width of 35 * 30 / 50 = 21 and a yellow width of 35 * 10 / 50 = 7.
                    _duoKaiRectangle.Width = (RECTANGLEMAXWIDTH  * ((_currentHuanShouStatistic.DuoKaiCount - _currentHuanShouStatistic.DuoKaiYellowCount) / allCountMaxValue));
                    _duoKaiYellowRectangle.Width = (RECTANGLEMAXWIDTH * (_currentHuanShouStatistic.DuoKaiYellowCount / allCountMaxValue));
                }
                if (!double.IsNaN(_currentHuanShouStatistic.KongKaiCount)) {
                    _kongKaiTextBlock.Text = (_currentHuanShouStatistic.KongKaiCount / total_transaction * 100).ToString("F1") + "%";
                    _kongKaiRectangle.Width = (RECTANGLEMAXWIDTH * ((_currentHuanShouStatistic.KongKaiCount - _currentHuanShouStatistic.KongKaiYellowCount) / allCountMaxValue));
                    _kongKaiYellowRectangle.Width = (RECTANGLEMAXWIDTH * (_currentHuanShouStatistic.KongKaiYellowCount / allCountMaxValue));
                }

                // Same split as DuoKai, with a yellow count built from volume plus a negative
                // position change. Example: KongPing 20, yellow 5, max 50 gives a solid width of
                // 35 * 15 / 50 = 10.5 and a yellow width of 3.5.
                if (!double.IsNaN(_currentHuanShouStatistic.KongPingCount)) {
                    _kongPingTextBlock.Text = (_currentHuanShouStatistic.KongPingCount / total_transaction * 100).ToString("F1") + "%";
                    _kongPingRectangle.Width = (RECTANGLEMAXWIDTH  * ((_currentHuanShouStatistic.KongPingCount - _currentHuanShouStatistic.KongPingYellowCount) / allCountMaxValue));
                    _kongPingYellowRectangle.Width = (RECTANGLEMAXWIDTH * (_currentHuanShouStatistic.KongPingYellowCount / allCountMaxValue));
                }
                if (!double.IsNaN(_currentHuanShouStatistic.DuoPingCount)) {
                    _duoPingTextBlock.Text = (_currentHuanShouStatistic.DuoPingCount / total_transaction * 100).ToString("F1") + "%";
                    _duoPingRectangle.Width = (RECTANGLEMAXWIDTH  * ((_currentHuanShouStatistic.DuoPingCount - _currentHuanShouStatistic.DuoPingYellowCount) / allCountMaxValue));
                    _duoPingYellowRectangle.Width = (RECTANGLEMAXWIDTH * (_currentHuanShouStatistic.DuoPingYellowCount / allCountMaxValue));
                }
            }
            
        }

        /// <summary>
        /// Fetches the current security's counts, creating and storing them on first use. It then
        /// adds one trade to the total and to exactly one category. The TryGetValue results are
        /// used without checking whether the field was present.
        /// </summary>
        private void CalculateHuanShouStatistic(TradeHistroyDataItem item)
        {
            _huanShouStatisticDic.TryGetValue(_security, out HuanShouStatistic _currentHuanShouStatistic);
            if (_currentHuanShouStatistic == null)
            {
                _currentHuanShouStatistic = new HuanShouStatistic();
                _huanShouStatisticDic.Add(_security, _currentHuanShouStatistic);
            }
            item.values.TryGetValue(QuoteFields.latest, out FieldValue latest);
            item.values.TryGetValue(QuoteFields.latest_transaction_volume, out FieldValue transaction);
            item.values.TryGetValue(QuoteFields.volclass, out FieldValue volclass);
            item.values.TryGetValue(QuoteFields.position_increase, out FieldValue positionIncrease);
            double price = latest.ValueAsDouble();
            double currentVol = transaction.ValueAsDouble();
            double volType = volclass.ValueAsDouble();
            double positionIncraseValue = positionIncrease.ValueAsDouble();
            // The total is increased for every trade, before and whatever the classification, so
            // the eight percentages are shares of the same sum.
            total_transaction += currentVol;
            // Only volclass 5 marks a buyer. Every other value, 1 included, leaves isbuyer false
            // and is counted as a seller.
            bool isbuyer = false;
            if (volType == 5)
                isbuyer = true;
            else if (volType == 1)
                isbuyer = false;

            // A positive position change is an opening trade. If it equals the volume, the whole
            // volume goes to ShuangKai whichever side traded. Otherwise the side picks DuoKai or
            // KongKai, and the part of the volume not matched by new positions goes to the yellow
            // count. Example: volume 10, increase 6, buyer gives DuoKai +10 and DuoKaiYellow +4.
            if (positionIncraseValue > 0) {
                if ((currentVol != positionIncraseValue) & isbuyer) {
                    _currentHuanShouStatistic.DuoKaiCount = _currentHuanShouStatistic.DuoKaiCount + currentVol;
                    _currentHuanShouStatistic.DuoKaiYellowCount = _currentHuanShouStatistic.DuoKaiYellowCount +
                                                            (currentVol - positionIncraseValue);
                }

                else if ((currentVol != positionIncraseValue) && !isbuyer) {
                    _currentHuanShouStatistic.KongKaiCount = _currentHuanShouStatistic.KongKaiCount + currentVol;
                    _currentHuanShouStatistic.KongKaiYellowCount = _currentHuanShouStatistic.KongKaiYellowCount +
                                                             (currentVol - positionIncraseValue);
                }

                else if (currentVol == positionIncraseValue) {
                    _currentHuanShouStatistic.ShuangKaiCount = _currentHuanShouStatistic.ShuangKaiCount + currentVol;
                }
            }

            else if (positionIncraseValue < 0) {
                if ((currentVol + positionIncraseValue != 0) && !isbuyer) {
                    _currentHuanShouStatistic.DuoPingCount = _currentHuanShouStatistic.DuoPingCount + currentVol;
                    _currentHuanShouStatistic.DuoPingYellowCount = _currentHuanShouStatistic.DuoPingYellowCount +
                                                             (currentVol + positionIncraseValue);
                }
                else if ((currentVol + positionIncraseValue != 0) & isbuyer) {
                    _currentHuanShouStatistic.KongPingCount = _currentHuanShouStatistic.KongPingCount + currentVol;
                    _currentHuanShouStatistic.KongPingYellowCount = _currentHuanShouStatistic.KongPingYellowCount +
                                                              (currentVol + positionIncraseValue);
                }
                else if (currentVol + positionIncraseValue == 0) {
                    _currentHuanShouStatistic.ShuangPingCount = _currentHuanShouStatistic.ShuangPingCount + currentVol;
                }
            }
            else {
                if (isbuyer) {
                    _currentHuanShouStatistic.DuoHuanCount = _currentHuanShouStatistic.DuoHuanCount + currentVol;
                }
                else
                {
                    _currentHuanShouStatistic.KongHuanCount = _currentHuanShouStatistic.KongHuanCount + currentVol;
                }
            }
        }

        /// <summary>
        /// Builds the layout once in the constructor. The main grid has four equal rows in a single
        /// column. Each row is a six-column grid with equal star-sized columns.
        /// </summary>
        private Grid InitContent()
        {
            Grid mainContent = new Grid {
                Margin = new Thickness(5),
               
            };
            mainContent.RowDefinitions.Add(new RowDefinition());
            mainContent.RowDefinitions.Add(new RowDefinition());
            mainContent.RowDefinitions.Add(new RowDefinition());
            mainContent.RowDefinitions.Add(new RowDefinition());
            mainContent.ColumnDefinitions.Add(new ColumnDefinition());
            // Columns 0 and 5 hold labels and columns 1 and 4 hold percentages. The bar in column
            // 2 is right-aligned and the one in column 3 left-aligned, so both grow outward from
            // the centre.
            _changeHandLine1.RowDefinitions.Add(new RowDefinition());
            _changeHandLine1.ColumnDefinitions.Add(new ColumnDefinition()); 
            _changeHandLine1.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine1.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine1.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine1.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine1.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine1.Children.Add(_duoHuanLabel); 
            _changeHandLine1.Children.Add(_duoHuanTextBlock);
            _changeHandLine1.Children.Add(_kongHuanTextBlock);
            _changeHandLine1.Children.Add(_kongHuanLabel);
            _changeHandLine1.Children.Add(_duoHuanRectangle);
            _changeHandLine1.Children.Add(_kongHuanRectangle);
            Grid.SetRow(_duoHuanLabel,0);
            Grid.SetColumn(_duoHuanLabel, 0);
            Grid.SetRow(_duoHuanTextBlock, 0);
            Grid.SetColumn(_duoHuanTextBlock, 1);
            Grid.SetRow(_duoHuanRectangle, 0);
            Grid.SetColumn(_duoHuanRectangle, 2);
            Grid.SetRow(_kongHuanRectangle, 0);
            Grid.SetColumn(_kongHuanRectangle, 3);
            Grid.SetRow(_kongHuanLabel, 0);
            Grid.SetColumn(_kongHuanLabel, 5);
            Grid.SetRow(_kongHuanTextBlock, 0);
            Grid.SetColumn(_kongHuanTextBlock, 4);

            _changeHandLine2.RowDefinitions.Add(new RowDefinition());
            _changeHandLine2.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine2.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine2.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine2.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine2.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine2.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine2.Children.Add(_shuangKaiLabel); 
            _changeHandLine2.Children.Add(_shuangKaiTextBlock);
            _changeHandLine2.Children.Add(_shuangPingTextBlock);
            _changeHandLine2.Children.Add(_shuangPingLabel);
            _changeHandLine2.Children.Add(_shuangKaiRectangle);
            _changeHandLine2.Children.Add(_shuangPingRectangle);
            Grid.SetRow(_shuangKaiLabel, 0);
            Grid.SetRow( _shuangKaiTextBlock, 0);
            Grid.SetColumn(_shuangKaiLabel, 0);
            Grid.SetColumn(_shuangKaiTextBlock, 1);
            Grid.SetRow(_shuangKaiRectangle, 0);
            Grid.SetColumn(_shuangKaiRectangle, 2);
            Grid.SetRow(_shuangPingRectangle, 0);
            Grid.SetColumn(_shuangPingRectangle, 3);
            Grid.SetRow(_shuangPingLabel, 0);
            Grid.SetRow(_shuangPingTextBlock, 0);
            Grid.SetColumn(_shuangPingLabel, 5);
            Grid.SetColumn(_shuangPingTextBlock, 4);

            _changeHandLine3.RowDefinitions.Add(new RowDefinition());
            _changeHandLine3.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine3.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine3.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine3.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine3.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine3.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine3.Children.Add(_duoKaiLabel); 
            _changeHandLine3.Children.Add(_duoKaiTextBlock);
            _changeHandLine3.Children.Add(_kongKaiTextBlock);
            _changeHandLine3.Children.Add(_kongKaiLabel);
            // Right-aligned, with the yellow bar added first. The solid bar therefore touches the
            // centre and the yellow part extends further left.
            StackPanel duoKaiStackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            duoKaiStackPanel.Children.Add(_duoKaiYellowRectangle);
            duoKaiStackPanel.Children.Add(_duoKaiRectangle);
            _changeHandLine3.Children.Add(duoKaiStackPanel);
            // Left-aligned, with the solid bar first. This mirrors the left panel, so the yellow
            // part sits at the outer right end.
            StackPanel kongKaiStackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            kongKaiStackPanel.Children.Add(_kongKaiRectangle);
            kongKaiStackPanel.Children.Add(_kongKaiYellowRectangle);
            _changeHandLine3.Children.Add(kongKaiStackPanel);
           
            Grid.SetRow(_duoKaiLabel, 0);
            Grid.SetRow(_duoKaiTextBlock, 0);
            Grid.SetColumn(_duoKaiLabel, 0);
            Grid.SetColumn(_duoKaiTextBlock, 1);
            Grid.SetRow(duoKaiStackPanel, 0);
            Grid.SetColumn(duoKaiStackPanel, 2);
            Grid.SetRow(kongKaiStackPanel, 0);
            Grid.SetColumn(kongKaiStackPanel, 3);
            Grid.SetRow(_kongKaiLabel, 0);
            Grid.SetRow(_kongKaiTextBlock, 0);
            Grid.SetColumn(_kongKaiLabel, 5);
            Grid.SetColumn(_kongKaiTextBlock, 4);

            _changeHandLine4.RowDefinitions.Add(new RowDefinition());
            _changeHandLine4.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine4.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine4.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine4.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine4.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine4.ColumnDefinitions.Add(new ColumnDefinition());
            _changeHandLine4.Children.Add(_kongPingLabel);
            _changeHandLine4.Children.Add(_kongPingTextBlock);
            _changeHandLine4.Children.Add(_duoPingTextBlock);
            _changeHandLine4.Children.Add(_duoPingLabel);
            // Same mirrored arrangement as row three: yellow outermost on both sides and solid
            // bars meeting at the centre.
            StackPanel kongPingStackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            kongPingStackPanel.Children.Add(_kongPingYellowRectangle);
            kongPingStackPanel.Children.Add(_kongPingRectangle);
            _changeHandLine4.Children.Add(kongPingStackPanel);
            StackPanel duoPingStackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            duoPingStackPanel.Children.Add(_duoPingRectangle);
            duoPingStackPanel.Children.Add(_duoPingYellowRectangle);
            _changeHandLine4.Children.Add(duoPingStackPanel);

            Grid.SetRow(_kongPingLabel, 0);
            Grid.SetColumn(_kongPingLabel, 0);
            Grid.SetRow(_kongPingTextBlock, 0);
            Grid.SetColumn(_kongPingTextBlock, 1);
            Grid.SetRow(kongPingStackPanel, 0);
            Grid.SetColumn(kongPingStackPanel, 2);
            Grid.SetRow(duoPingStackPanel,0);
            Grid.SetColumn(duoPingStackPanel,3);
            Grid.SetRow(_duoPingLabel,0);
            Grid.SetColumn(_duoPingLabel,5);
            Grid.SetRow(_duoPingTextBlock,0);
            Grid.SetColumn(_duoPingTextBlock,4);
      
            mainContent.Children.Add(_changeHandLine1);
            mainContent.Children.Add(_changeHandLine2);
            mainContent.Children.Add(_changeHandLine3);
            mainContent.Children.Add(_changeHandLine4);
            Grid.SetRow(_changeHandLine1, 0);
            Grid.SetColumn(_changeHandLine1, 0);
            Grid.SetRow(_changeHandLine2, 1);
            Grid.SetColumn(_changeHandLine2, 0);
            Grid.SetRow(_changeHandLine3, 2);
            Grid.SetColumn(_changeHandLine3, 0);
            Grid.SetRow(_changeHandLine4, 3);
            Grid.SetColumn(_changeHandLine4, 0);
            return mainContent;
        }

        /// <summary>
        /// Reacts only to two-character market codes found at index 1 of the current security's
        /// market string, and only for a valid security. Any other market change is ignored.
        /// </summary>
        public override void MarketChanged(string market) {
            if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1) {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// Requests history only while visible and with a valid code. The subscription follows from
        /// that request, not from here.
        /// </summary>
        public override void StartDataFeed() {
            if (IsVisible && (!_security.Code.IsBad)) {
                RequestTransactionHistoryData();
            }
        }

        /// <summary>
        /// Stops and forgets the push jobs but keeps the counts and total. A later history reply is
        /// what clears them.
        /// </summary>
        public override void StopDataFeed() {
            _historyPushJobs?.Stop();
            _historyPushJobs?.Clear();
        }
    }
}
