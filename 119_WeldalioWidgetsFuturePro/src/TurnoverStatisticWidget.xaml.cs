/*
 * Sorts each trade by its position change and volclass side into eight volume categories, keeps
 * the sums per security, and draws each category as a percentage of total volume with a bar scaled
 * to the largest category. Setting security stops the feed and, when visible, requests the trade
 * history; the reply resets the statistic and total, replays each item, then subscribes for pushes
 * that are queued onto the dispatcher and added on top. Both paths drop data if the security
 * changed while they waited. UpdateUIHuanShouData redraws after each batch and on every resize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.FuturePro
{
    public class TurnoverStatisticWidget : Widget, ISecuritySettable
    {

        #region properties   
        /// <summary>
        /// Sum of latest_transaction_volume over every non-NaN item since the last history reply
        /// reset it to 0; a single field for all securities, used as the denominator of every
        /// percentage, and a value of 0 or less shows dashes.
        /// </summary>
        double total_transaction = 0;

        Grid mainGrid = new Grid()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
        };

        /// <summary>
        /// Each of the four rows pairs two categories: left label, left percentage, left bar, right
        /// bar, right percentage, right label. Left bars align right and right bars align left with
        /// a 1 px margin, so both grow outward from the centre line.
        /// </summary>
        Label _duoHuanLabel = new Label() { Content = "多换", VerticalAlignment = VerticalAlignment.Center };
        TextBlock _duoHuanTextBlock = new TextBlock() { VerticalAlignment = VerticalAlignment.Center};
        Label _kongHuanLabel = new Label() { Content = "空换", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        TextBlock _kongHuanTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        Rectangle _duoHuanRectangle = new Rectangle() {Height = 10, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center};
        Rectangle _kongHuanRectangle = new Rectangle() { Height = 10, Margin = new Thickness(1, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

        Label _shuangKaiLabel = new Label() { Content = "双开", VerticalAlignment = VerticalAlignment.Center };
        TextBlock _shuangKaiTextBlock = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
        Label _shuangPingLabel = new Label() { Content = "双平", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        TextBlock _shuangPingTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        Rectangle _shuangKaiRectangle = new Rectangle() { Height = 10, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        Rectangle _shuangPingRectangle = new Rectangle() { Height = 10, Margin = new Thickness(1, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

        Label _duoKaiLabel = new Label() { Content = "多开", VerticalAlignment = VerticalAlignment.Center };
        TextBlock _duoKaiTextBlock = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
        Label _kongKaiLabel = new Label() { Content = "空开", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        TextBlock _kongKaiTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// In the kai and ping rows each side has a main bar and a second segment bar; InitContent
        /// stacks them so the segment sits on the outer end of the main bar.
        /// </summary>
        Rectangle _duoKaiRectangle = new Rectangle() { Height = 10, VerticalAlignment = VerticalAlignment.Center };
        Rectangle _kongKaiRectangle = new Rectangle() { Height = 10, Margin = new Thickness(1, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        Rectangle _duoKaiYellowRectangle = new Rectangle() { Height = 10, Margin=new Thickness(0,0,1,0), VerticalAlignment = VerticalAlignment.Center };
        Rectangle _kongKaiYellowRectangle = new Rectangle() { Height = 10, Margin = new Thickness(1, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };


        Label _kongPingLabel = new Label() { Content = "空平", VerticalAlignment = VerticalAlignment.Center };
        TextBlock _kongPingTextBlock = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
        Label _duoPingLabel = new Label() { Content = "多平", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        TextBlock _duoPingTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        Rectangle _kongPingRectangle = new Rectangle() { Height = 10, VerticalAlignment = VerticalAlignment.Center };
        Rectangle _duoPingRectangle = new Rectangle() { Height = 10, Margin = new Thickness(1, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        Rectangle _kongPingYellowRectangle = new Rectangle() { Height = 10, Margin = new Thickness(0, 0, 1, 0), VerticalAlignment = VerticalAlignment.Center };
        Rectangle _duoPingYellowRectangle = new Rectangle() { Height = 10, Margin = new Thickness(1, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };




        /// <summary>
        /// Always reports true; assignments are discarded.
        /// </summary>
        public override bool isLogicSealMember
        {
            get => true;
            set { }
        }

        Security _security = Security.BadSecurity;
        /// <summary>
        /// Requested for both the history and the subscription; the classification reads volclass,
        /// latest_transaction_volume and position_increase from each item.
        /// </summary>
        readonly QuoteField[] _tradeFields = new QuoteField[]
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.volclass,
            QuoteFields.latest_transaction_volume,
            QuoteFields.position_increase
        };
        /// <summary>
        /// Each kept history reply calls Stop on this list and clears it before adding one new
        /// subscription, so after any reply it holds at most one job.
        /// </summary>
        List<DataPushJob> _historyPushJobs = new List<DataPushJob>();
        #endregion
        #region  init 

        /// <summary>
        /// Content is built before the resource references are set, and the SizeChanged hook makes
        /// every resize redraw because bar widths are fractions of ActualWidth.
        /// </summary>
        public TurnoverStatisticWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = InitContent();
            SetRectangleYellowColor();
            SizeChanged += TurnoverStatisticWidgetSizeChanged;
        }

        /// <summary>
        /// The shared resources are merged first so the brush keys resolve; the shuang bars and the
        /// four segment bars take the "kdj.k" brush, duo huan, kong ping and duo kai take DataRise,
        /// and kong huan, duo ping and kong kai take DataFall.
        /// </summary>
        private void SetRectangleYellowColor()
        {
            Resources.MergedDictionaries.Add(ModuleHost.SharedResources);
            _shuangKaiRectangle.SetResourceReference(Shape.FillProperty, "kdj.k");
            _shuangPingRectangle.SetResourceReference(Shape.FillProperty, "kdj.k");
            _duoKaiYellowRectangle.SetResourceReference(Shape.FillProperty, "kdj.k");
            _kongKaiYellowRectangle.SetResourceReference(Shape.FillProperty, "kdj.k");
            _kongPingYellowRectangle.SetResourceReference(Shape.FillProperty, "kdj.k");
            _duoPingYellowRectangle.SetResourceReference(Shape.FillProperty, "kdj.k");
            _duoHuanRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
            _kongHuanRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
            _duoPingRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
            _kongPingRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
            _duoKaiRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
            _kongKaiRectangle.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
        }

        private void TurnoverStatisticWidgetSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateUIHuanShouData();
        }

        #endregion

        #region ISecuritySettable Member
        /// <summary>
        /// Forwards to the public security property so both routes run the same setter.
        /// </summary>
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get
            {
                return _security;
            }
            // An equal value returns at once, so re-assigning the same security keeps the running
            // feed. Hidden makes IsVisible false, so a foreign exchange security never triggers a
            // request here; an invisible widget waits for StartDataFeed instead.
            set
            {
                if (value == _security) return;
                _security = value;
                StopDataFeed();
                if (_security.Market.IsForeignExchange())
                {
                    Visibility = Visibility.Hidden;
                }
                else
                {
                    Visibility = Visibility.Visible;
                }
                if (IsVisible)
                {
                    RequestTransactionHistoryData();
                }
            }
        }

        /// <summary>
        /// The security is captured before the await; a reply that arrives after the security
        /// changed is dropped, so the old instrument's trades never reach the new statistic. A kept
        /// reply rebuilds the statistic, then the previous subscription is replaced, and a new one
        /// starts only if the widget is still visible.
        /// </summary>
        private async void RequestTransactionHistoryData()
        {
           var requestedSecurity = _security;
           TradeHistoryReplyData tradeHistoryReplyData = new TradeHistoryReplyData(await Weldalio.Sdk.NewProtocol.DataCenter.RequestTradeHistoryV2(requestedSecurity, 0, 0, _tradeFields));
           if (requestedSecurity != _security)
               return;
          
            UpdateTradeHistoryData(tradeHistoryReplyData);
            // Stop is called on the old jobs and the list emptied before subscribing, so only the
            // job created below feeds HistoryDataJob_Pushed from here on.
            _historyPushJobs?.Stop();
            _historyPushJobs.Clear();
            if (IsVisible)
            {
                var history_data_job = Weldalio.Sdk.NewProtocol.DataCenter.SubscribeTradeHistoryV2(_security, _tradeFields);
                history_data_job.Pushed += HistoryDataJob_Pushed;
                _historyPushJobs.Add(history_data_job);
            }
        }

        #endregion

        /// <summary>
        /// One statistic per security for this widget instance, like total_transaction.
        /// </summary>
        private Dictionary<Security, HuanShouStatistic> _huanShouStatisticDic = new Dictionary<Security, HuanShouStatistic>();

        /// <summary>
        /// Removes only the current security's entry, so the next CalculateHuanShouStatistic starts
        /// it from zero; entries for other securities stay in the dictionary.
        /// </summary>
        private void ClearHuanShouData()
        {
            _huanShouStatisticDic.TryGetValue(_security, out var currentHuanShouStatistic);
            if (currentHuanShouStatistic!=null)
            {
                _huanShouStatisticDic.Remove(_security);
            }
            
        }

        /// <summary>
        /// Replaces rather than adds: the entry and the total are reset before every item is
        /// replayed, so requesting the history again does not double the counts.
        /// </summary>
        private void UpdateTradeHistoryData(TradeHistoryReplyData tradeHistoryReplyData)
        {
            ClearHuanShouData();
            total_transaction = 0;

            foreach (var tradeHistroyDataItem in tradeHistoryReplyData.data)
            {
                CalculateHuanShouStatistic(tradeHistroyDataItem);
            }
            UpdateUIHuanShouData();
        }

        /// <summary>
        /// Runs on whatever thread raises Pushed; the work is handed to HanldeSubscribeData, which
        /// queues it onto the dispatcher.
        /// </summary>
        private void HistoryDataJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            var tradeHistoryReplyData = new TradeHistoryReplyData(data_response as DataResponseV2);
            HanldeSubscribeData(tradeHistoryReplyData);
        }

        /// <summary>
        /// _security is read when the push arrives and compared again when the queued action runs,
        /// so a push queued before a security change is dropped. Pushed items are added to the
        /// existing statistic and total without any reset.
        /// </summary>
        private void HanldeSubscribeData(TradeHistoryReplyData data)
        {

            var pushedSecurity = _security;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (pushedSecurity != _security) return;
                foreach (TradeHistroyDataItem item in data.data)
                {
                    CalculateHuanShouStatistic(item);
                    
                }
                UpdateUIHuanShouData();
            }));
        }

        /// <summary>
        /// Percentages divide by total_transaction and bars by the largest category: with
        /// ActualWidth 600, total 1000, maximum 300 and a count of 150, the text is "15.0%" and the
        /// bar 600 / 5 * 0.7 * 0.5 = 42 px, so the largest category's bars together span 70% of one
        /// fifth of the width.
        /// </summary>
        private void UpdateUIHuanShouData()
        {
            
            _huanShouStatisticDic.TryGetValue(_security, out var huanShou);
            TextBlockExtension.SetForegroundKey(_duoHuanTextBlock , BrushKeys.DataMacro);
            TextBlockExtension.SetForegroundKey(_kongHuanTextBlock, BrushKeys.DataMacro);
            TextBlockExtension.SetForegroundKey(_shuangKaiTextBlock, BrushKeys.DataMacro);
            TextBlockExtension.SetForegroundKey(_shuangPingTextBlock, BrushKeys.DataMacro);
            TextBlockExtension.SetForegroundKey(_duoKaiTextBlock, BrushKeys.DataMacro);
            TextBlockExtension.SetForegroundKey(_kongKaiTextBlock, BrushKeys.DataMacro);
            TextBlockExtension.SetForegroundKey(_kongPingTextBlock, BrushKeys.DataMacro);
            TextBlockExtension.SetForegroundKey(_duoPingTextBlock, BrushKeys.DataMacro);

            // No statistic yet, or no volume, shows dashes and zero-width bars in every row.
            if (huanShou == null || total_transaction <= 0)
            {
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
            else
            {
                
                // A segment goes negative when position_increase outweighs
                // latest_transaction_volume, e.g. volume 10 with increase 12 adds -2; then, like
                // the range check below, the method returns and every row keeps its previous text
                // and widths.
                if (huanShou.DuoKaiYellowCount < 0 || huanShou.DuoPingYellowCount < 0 || huanShou.KongKaiYellowCount < 0 || huanShou.KongPingYellowCount < 0)
                {
                    return;
                }
                var maxValue = (new[] { huanShou.DuoHuanCount, huanShou.KongHuanCount, huanShou.ShuangKaiCount, huanShou.ShuangPingCount, huanShou.DuoKaiCount, huanShou.KongKaiCount, huanShou.KongPingCount, huanShou.DuoPingCount}).Max() ;
                // Bars are drawn only when the largest category lies in (0, total_transaction].
                if (maxValue > total_transaction || maxValue <= 0)
                {
                    return;
                }
                // A NaN count skips its row's update, leaving that row as it was; a NaN volume
                // turns the category it was added to into NaN.
                if(!double.IsNaN(huanShou.DuoHuanCount)) 
                {
                    _duoHuanTextBlock.Text = (huanShou.DuoHuanCount / total_transaction * 100).ToString("F1") + "%";
                    _duoHuanRectangle.Width = ActualWidth / 5 * 0.7 * (huanShou.DuoHuanCount / maxValue);
                    
                }
                if (!double.IsNaN(huanShou.KongHuanCount))
                {
                    _kongHuanTextBlock.Text = (huanShou.KongHuanCount / total_transaction * 100).ToString("F1") + "%";
                    _kongHuanRectangle.Width = ActualWidth / 5 * 0.7 * (huanShou.KongHuanCount / maxValue);        
                }
                if (!double.IsNaN(huanShou.ShuangKaiCount)) 
                {
                    _shuangKaiTextBlock.Text = (huanShou.ShuangKaiCount / total_transaction * 100).ToString("F1") + "%";
                    _shuangKaiRectangle.Width = ActualWidth / 5 * 0.7 * (huanShou.ShuangKaiCount / maxValue);
                    
                }
                if (!double.IsNaN(huanShou.ShuangPingCount))
                {
                    _shuangPingTextBlock.Text = (huanShou.ShuangPingCount / total_transaction * 100).ToString("F1") + "%";
                    _shuangPingRectangle.Width = ActualWidth / 5 * 0.7 * (huanShou.ShuangPingCount / maxValue);
                    
                }
                if (!double.IsNaN(huanShou.DuoKaiCount)) 
                {
                    _duoKaiTextBlock.Text = (huanShou.DuoKaiCount / total_transaction * 100).ToString("F1") + "%";
                    // The main bar covers the count minus its segment. With ActualWidth 500,
                    // maxValue 200, count 100 and segment 40: main = 70 * 60 / 200 = 21 px, and
                    // segment = 70 * 40 / 200 = 14 px.
                    _duoKaiRectangle.Width = ActualWidth / 5 * 0.7 * ((huanShou.DuoKaiCount - huanShou.DuoKaiYellowCount) / maxValue);
                    _duoKaiYellowRectangle.Width = ActualWidth / 5 * 0.7 * (huanShou.DuoKaiYellowCount / maxValue);
                    
                }
                if (!double.IsNaN(huanShou.KongKaiCount))
                {
                    _kongKaiTextBlock.Text = (huanShou.KongKaiCount / total_transaction * 100).ToString("F1") + "%";
                    _kongKaiRectangle.Width = ActualWidth / 5 * 0.7 * ((huanShou.KongKaiCount - huanShou.KongKaiYellowCount) / maxValue);
                    _kongKaiYellowRectangle.Width = ActualWidth / 5 * 0.7 * (huanShou.KongKaiYellowCount / maxValue);
                    
                }
                if (!double.IsNaN(huanShou.KongPingCount)) 
                {
                    // Ping rows split the same way, but their segment gathers volume plus the
                    // negative position_increase: volume 10 with increase -6 adds 10 to the count
                    // and 4 to the segment, leaving 6 for the main bar.
                    _kongPingTextBlock.Text = (huanShou.KongPingCount / total_transaction * 100).ToString("F1") + "%";
                    _kongPingRectangle.Width = ActualWidth / 5 * 0.7 * ((huanShou.KongPingCount - huanShou.KongPingYellowCount) / maxValue);
                    _kongPingYellowRectangle.Width = ActualWidth / 5 * 0.7 * (huanShou.KongPingYellowCount / maxValue);
                    
                }
                if (!double.IsNaN(huanShou.DuoPingCount))
                {
                    _duoPingTextBlock.Text = (huanShou.DuoPingCount / total_transaction * 100).ToString("F1") + "%";
                    _duoPingRectangle.Width = ActualWidth / 5 * 0.7 * ((huanShou.DuoPingCount - huanShou.DuoPingYellowCount) / maxValue);
                    _duoPingYellowRectangle.Width = ActualWidth / 5 * 0.7 * (huanShou.DuoPingYellowCount / maxValue);
                    
                }
            }
        }

        /// <summary>
        /// Adds one trade to the current security's entry, creating it at zero if absent; every
        /// item lands in exactly one of the eight categories.
        /// </summary>
        private void CalculateHuanShouStatistic(TradeHistroyDataItem item)
        {
            _huanShouStatisticDic.TryGetValue(_security,out var currentHuanShouStatistic);
            if (currentHuanShouStatistic == null)
            {
                currentHuanShouStatistic = new HuanShouStatistic();
                _huanShouStatisticDic.Add(_security, currentHuanShouStatistic);
            }

            item.values.TryGetValue(QuoteFields.latest, out var latestFieldValue);
            item.values.TryGetValue(QuoteFields.latest_transaction_volume, out var latest_transaction_volumeFieldValue);
            item.values.TryGetValue(QuoteFields.volclass, out var volclassFieldValue);
            item.values.TryGetValue(QuoteFields.position_increase, out var position_increaseFieldValue);
            var latest = latestFieldValue.ValueAsDouble();
            var latest_transaction_volume = latest_transaction_volumeFieldValue.ValueAsDouble();
            var volclass = volclassFieldValue.ValueAsDouble();
            var position_increase = position_increaseFieldValue.ValueAsDouble();
            if (!double.IsNaN(latest_transaction_volume))
            {
                total_transaction += latest_transaction_volume;
            }
            
            // volclass 5 marks the duo side; 1 and every other value, NaN included, leave
            // isDuoSide false.
            var isDuoSide = false;
            if (volclass == 5)
            {
                isDuoSide = true;
            }
            else if (volclass == 1)
            {
                isDuoSide = false;
            }
            // Opening: volume equal to the increase is shuang kai; otherwise the side picks duo or
            // kong kai, with volume minus increase as the segment. Volume 10, increase 4, volclass
            // 5 adds 10 to DuoKaiCount and 6 to DuoKaiYellowCount.
            if (position_increase > 0)
            {
                if (latest_transaction_volume != position_increase && isDuoSide)
                {
                    currentHuanShouStatistic.DuoKaiCount += latest_transaction_volume;
                    currentHuanShouStatistic.DuoKaiYellowCount += (latest_transaction_volume - position_increase);
                }
                else if (latest_transaction_volume != position_increase && !isDuoSide)
                {
                    currentHuanShouStatistic.KongKaiCount += latest_transaction_volume;
                    currentHuanShouStatistic.KongKaiYellowCount += (latest_transaction_volume - position_increase);
                }
                else if (latest_transaction_volume == position_increase)
                {
                    currentHuanShouStatistic.ShuangKaiCount += latest_transaction_volume;
                }
            }
            else if (position_increase < 0)
            {
                // Closing: volume that cancels the decrease exactly is shuang ping; otherwise the
                // duo side goes to kong ping and the other side to duo ping, the reverse of the
                // opening branch.
                if (latest_transaction_volume + position_increase != 0 && !isDuoSide)
                {
                    currentHuanShouStatistic.DuoPingCount += latest_transaction_volume;
                    currentHuanShouStatistic.DuoPingYellowCount += (latest_transaction_volume + position_increase);
                }
                else if (latest_transaction_volume + position_increase != 0 && isDuoSide)
                {
                    currentHuanShouStatistic.KongPingCount += latest_transaction_volume;
                    currentHuanShouStatistic.KongPingYellowCount += (latest_transaction_volume + position_increase);
                }
                else if (latest_transaction_volume + position_increase == 0)
                {
                    currentHuanShouStatistic.ShuangPingCount += latest_transaction_volume;
                }
            }
            else
            {
                // Zero change falls here, and so does a NaN position_increase because both
                // comparisons above are false; the side picks duo or kong huan.
                if (isDuoSide)
                {
                    currentHuanShouStatistic.DuoHuanCount += latest_transaction_volume;
                }
                else
                {
                    currentHuanShouStatistic.KongHuanCount += latest_transaction_volume;
                }
            }
        }

        /// <summary>
        /// Four rows and six columns of equal share; rows run huan, shuang, kai, ping from the top,
        /// and each row keeps the label, text, bar, bar, text, label order across the columns.
        /// </summary>
        private UserControl InitContent()
        {
            UserControl mainUC = new UserControl();
            WidgetExtension.SetDefaultFontConfig(mainUC);

            mainGrid.RowDefinitions.Add(new RowDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition());

            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());


            mainGrid.AddChild(_duoHuanLabel, 0, 0);
            mainGrid.AddChild(_duoHuanTextBlock, 1, 0);
            mainGrid.AddChild(_duoHuanRectangle, 2, 0);
            mainGrid.AddChild(_kongHuanRectangle, 3, 0);
            mainGrid.AddChild(_kongHuanTextBlock, 4, 0);
            mainGrid.AddChild(_kongHuanLabel, 5, 0);

            mainGrid.AddChild(_shuangKaiLabel, 0, 1);
            mainGrid.AddChild(_shuangKaiTextBlock, 1, 1);
            mainGrid.AddChild(_shuangKaiRectangle, 2, 1);
            mainGrid.AddChild(_shuangPingRectangle, 3, 1);
            mainGrid.AddChild(_shuangPingTextBlock, 4, 1);
            mainGrid.AddChild(_shuangPingLabel, 5, 1);


            // Right-aligned with the segment first: the main bar sits against the centre and the
            // segment grows to its left, and sp2Left mirrors this on the right side.
            StackPanel sp2Right = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            sp2Right.Children.Add(_duoKaiYellowRectangle);
            sp2Right.Children.Add(_duoKaiRectangle);

            StackPanel sp2Left = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
            sp2Left.Children.Add(_kongKaiRectangle);
            sp2Left.Children.Add(_kongKaiYellowRectangle);

            mainGrid.AddChild(_duoKaiLabel, 0, 2);
            mainGrid.AddChild(_duoKaiTextBlock, 1, 2);
            mainGrid.AddChild(sp2Right, 2, 2);
            mainGrid.AddChild(sp2Left, 3, 2);
            mainGrid.AddChild(_kongKaiTextBlock, 4, 2);
            mainGrid.AddChild(_kongKaiLabel, 5, 2);

            StackPanel sp2Right2 = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            sp2Right2.Children.Add(_kongPingYellowRectangle);
            sp2Right2.Children.Add(_kongPingRectangle);

            StackPanel sp2left2 = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
            sp2left2.Children.Add(_duoPingRectangle);
            sp2left2.Children.Add(_duoPingYellowRectangle);


            mainGrid.AddChild(_kongPingLabel, 0, 3);
            mainGrid.AddChild(_kongPingTextBlock, 1, 3);
            mainGrid.AddChild(sp2Right2, 2, 3);
            mainGrid.AddChild(sp2left2, 3, 3);
            mainGrid.AddChild(_duoPingTextBlock, 4, 3);
            mainGrid.AddChild(_duoPingLabel, 5, 3);

            mainUC.Content = mainGrid;

            return mainUC;

        }

        #region implement function
        /// <summary>
        /// Acts only on two-character market strings, restarting when that string first appears at
        /// index 1 of the current security's market text, e.g. market "BC" inside "ABC"; a null or
        /// bad security is ignored.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                if ( !Security.IsNullOrBad(_security))
                {
                    if (_security.Market.ToString().IndexOf(market) == 1)
                    {
                        RestartDataFeed();
                    }
                }
            }
        }
        /// <summary>
        /// Requests only while visible and for a security whose code is not bad; the reply then
        /// sets up the subscription.
        /// </summary>
        public override void StartDataFeed()
        {           
            if (IsVisible)
            {
                if (!_security.Code.IsBad)
                {
                    RequestTransactionHistoryData();
                }
            }
        }
        /// <summary>
        /// Calls Stop on the jobs and empties the list; the statistic and the display are left as
        /// they are, so the last figures stay on screen.
        /// </summary>
        public override void StopDataFeed()
        {
            _historyPushJobs?.Stop();
            _historyPushJobs.Clear();
        }


        #endregion
    }
}
