/*
 * Renders a futures order board: a column of ask levels above a column of bid levels, where each
 * row shows a price, a count, an optional volume bar and a change figure. SetFields builds the
 * rows and registers every cell in _mapFieldtoTextBlock under its quote field. Setting Security
 * then starts a one-off snapshot request (GetRequest) and a realtime push subscription. Both paths
 * end on the UI thread in UpdateBidAskBoardData, which snapshots the previous price-to-count
 * pairs, writes the new values, and then lets CalculateBidAskDiff and UpdateBidAskBoardDiff turn
 * price-matched count changes into the signed figures of the change column. Layout options such as
 * BidAskCount, Enabled and the brief key are read only while SetFields builds the rows.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Microsoft.Expression.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Weldalio.UGC.Service;
using Weldalio.DataModel.Business;
using static Weldalio.Table.PushJobsExtension;
namespace Weldalio.Widgets
{
    /// <summary>
    /// The widget keeps no separate data model. The Value stored on each cell's TextBlockWithLayout
    /// also serves as the last received value, and change tracking reads it back on the next
    /// update.
    /// </summary>
    public class FuturesBidAskBoardWidget : Widget,ISecuritySettable,ISetFields, IProgressBarEnable , IBidAskCountSettable
    {

        /// <summary>
        /// Holds the quote fields requested by both the snapshot and the push subscription;
        /// SetCurrentFields fills it once in the constructor. The diff fields are not in it, so the
        /// change cells are written only by UpdateBidAskBoardDiff.
        /// </summary>
        private List<QuoteField> _fields = new List<QuoteField>();
        /// <summary>
        /// Minimum row height in pixels. When the computed row height falls below it, the
        /// SizeChanged handler sets the rows to NaN so they size to their content.
        /// </summary>
        private static readonly double DEFAULT_HEIGHT = 20;
        /// <summary>
        /// Lock held while the snapshot reply from GetRequest is written into the board.
        /// </summary>
        private object _sync = new object();
        private Task _requestSecurityTask;
        private StackPanel _mainPanel = new StackPanel()
        {
            Orientation = Orientation.Vertical,
            HorizontalAlignment = HorizontalAlignment.Stretch,
        };
        private StackPanel _bidStackPanel = new StackPanel()
        {
            Orientation = Orientation.Vertical,
        };
        private StackPanel _askStackPanel = new StackPanel()
        {
            Orientation = Orientation.Vertical,
        };
        /// <summary>
        /// Maps each price, count and diff field to the cell that shows it. CreateBidAskBoard fills
        /// it. UpdateBidAskBoardData updates the Value and DisplayPrice entries, and
        /// GetLatestBidAskCount reads the Values back as the previous state.
        /// </summary>
        private Dictionary<Field, TextBlockWithLayout> _mapFieldtoTextBlock = new Dictionary<Field, TextBlockWithLayout>();
        /// <summary>
        /// Filled from prev_close by GetRequest.
        /// </summary>
        private double _preClose;
        private Label _bidBoardTitle = null;
        private Label _askBoardTitle = null;
        /// <summary>
        /// Volume bar of each row, keyed by that row's count field. The bar is registered even when
        /// Enabled is false and the rectangle is never added to the grid.
        /// </summary>
        private Dictionary<Field, Rectangle> _bidAskProgressBar = new Dictionary<Field, Rectangle>();
        /// <summary>
        /// Previous price-to-count pairs of each side, rebuilt by GetLatestBidAskCount before every
        /// update. They let a new count be compared with the count that stood at the same price,
        /// whatever level that price was on.
        /// </summary>
        private Dictionary<double, double> _mapBidPriceToVolume;
        private Dictionary<double, double> _mapAskPriceToVolume;
        /// <summary>
        /// Maps a level index (0 is level 1) to that level's count change in the current update.
        /// double.NaN marks a level whose current count or price is not positive.
        /// </summary>
        private Dictionary<int, double> _mapBidIndexToDiff;
        private Dictionary<int, double> _mapAskIndexToDiff;
        private string _pageKey;
        private WidgetMode ModuleType;   //0 : default , 1 : brief
        /// <summary>
        /// Chooses whether count cells show counts (hand) or amounts (money). Only these two values
        /// change the cell text.
        /// </summary>
        private Weldalio.Sdk.bid_count_show_type _bidAskCountShowType = Weldalio.Sdk.bid_count_show_type.hand;
        StackPanel _bidAskStackPanelContainer;
        /// <summary>
        /// Set when Security changes and cleared by the next UpdateBidAskBoardDiff. While it is
        /// set, the change column shows large-amount text instead of diffs, because the stored
        /// previous counts belong to the old security.
        /// </summary>
        private bool _isChangedCode = false;
        private bool _progressBarEnabled;
        private List<DataPushJob> _pushJobs = new List<DataPushJob>();
        /// <summary>
        /// Holds the last dictionary passed to UpdateBidAskBoardData; the price click handler reads
        /// the open price from it.
        /// </summary>
        private Dictionary<Field, object> _lastCachedFieldsMap = new Dictionary<Field, object>();

        /// <summary>
        /// Column widths handed to the LabelConfigs in CreateBidAskBoard. InitBrieftlayout narrows
        /// them before it builds the rows.
        /// </summary>
        private double priceWidth = 60;
        private double countWidth = 60;
        private double diffWidth = 65;
        /// <summary>
        /// Padding of the level-number cell. Both layouts replace this value before they build
        /// rows.
        /// </summary>
        private Thickness IndexPadding = new Thickness(1, 0, 1, 0);
        private String FontSizeKey = FontKeys.Normal;

        /// <summary>
        /// Per-level field tables, where index 0 is level 1. Rows are mapped into them by position,
        /// so BidAskCount must not exceed their length of ten.
        /// </summary>
        private QuoteField[] BidBoardCountFields = new QuoteField[] { QuoteFields.bid_count_1, QuoteFields.bid_count_2, QuoteFields.bid_count_3, QuoteFields.bid_count_4, QuoteFields.bid_count_5, QuoteFields.bid_count_6, QuoteFields.bid_count_7, QuoteFields.bid_count_8, QuoteFields.bid_count_9, QuoteFields.bid_count_10 };
        private QuoteField[] AskBoardCountFields = new QuoteField[] { QuoteFields.ask_count_1, QuoteFields.ask_count_2, QuoteFields.ask_count_3, QuoteFields.ask_count_4, QuoteFields.ask_count_5, QuoteFields.ask_count_6, QuoteFields.ask_count_7, QuoteFields.ask_count_8, QuoteFields.ask_count_9, QuoteFields.ask_count_10 };
        private QuoteField[] BidBoardPriceFields = new QuoteField[] { QuoteFields.bid_price_1, QuoteFields.bid_price_2 , QuoteFields.bid_price_3, QuoteFields.bid_price_4, QuoteFields.bid_price_5, QuoteFields.bid_price_6, QuoteFields.bid_price_7, QuoteFields.bid_price_8, QuoteFields.bid_price_9, QuoteFields.bid_price_10 };
        private QuoteField[] AskBoradPriceFields = new QuoteField[] { QuoteFields.ask_price_1, QuoteFields.ask_price_2, QuoteFields.ask_price_3, QuoteFields.ask_price_4, QuoteFields.ask_price_5, QuoteFields.ask_price_6, QuoteFields.ask_price_7, QuoteFields.ask_price_8, QuoteFields.ask_price_9, QuoteFields.ask_price_10 };
        private QuoteField[] BidBoardDiffFields = new QuoteField[] { QuoteFields.bid_count_diff_1, QuoteFields.bid_count_diff_2, QuoteFields.bid_count_diff_3, QuoteFields.bid_count_diff_4, QuoteFields.bid_count_diff_5, QuoteFields.bid_count_diff_6, QuoteFields.bid_count_diff_7, QuoteFields.bid_count_diff_8, QuoteFields.bid_count_diff_9, QuoteFields.bid_count_diff_10 };
        private QuoteField[] AskBoardDiffFields = new QuoteField[] { QuoteFields.ask_count_diff_1, QuoteFields.ask_count_diff_2, QuoteFields.ask_count_diff_3, QuoteFields.ask_count_diff_4, QuoteFields.ask_count_diff_5, QuoteFields.ask_count_diff_6, QuoteFields.ask_count_diff_7, QuoteFields.ask_count_diff_8, QuoteFields.ask_count_diff_9, QuoteFields.ask_count_diff_10 };
        /// <summary>
        /// Extra fields requested alongside the levels: latest, the price limits, outstanding
        /// shares and transaction volume.
        /// </summary>
        private QuoteField[] LimitUpperAndLowerFiledId = new QuoteField[] { QuoteFields.latest, QuoteFields.upperlim, QuoteFields.lowerlim, QuoteFields.outstanding_shares, QuoteFields.transaction_volume };
        /// <summary>
        /// Pairs each count field with the price field of the same level. UpdateBidAskBoardData
        /// uses it to compute count × price, and to tell count cells apart from price cells.
        /// </summary>
        private Dictionary<Field, Field> BidAskCountToPriceFieldDic = new()
        {
            { QuoteFields.bid_count_1, QuoteFields.bid_price_1 },
            { QuoteFields.bid_count_2, QuoteFields.bid_price_2 },
            { QuoteFields.bid_count_3, QuoteFields.bid_price_3 },
            { QuoteFields.bid_count_4, QuoteFields.bid_price_4 },
            { QuoteFields.bid_count_5, QuoteFields.bid_price_5 },
            { QuoteFields.bid_count_6, QuoteFields.bid_price_6 },
            { QuoteFields.bid_count_7, QuoteFields.bid_price_7 },
            { QuoteFields.bid_count_8, QuoteFields.bid_price_8 },
            { QuoteFields.bid_count_9, QuoteFields.bid_price_9 },
            { QuoteFields.bid_count_10, QuoteFields.bid_price_10 },
            { QuoteFields.ask_count_1, QuoteFields.ask_price_1 },
            { QuoteFields.ask_count_2, QuoteFields.ask_price_2 },
            { QuoteFields.ask_count_3, QuoteFields.ask_price_3 },
            { QuoteFields.ask_count_4, QuoteFields.ask_price_4 },
            { QuoteFields.ask_count_5, QuoteFields.ask_price_5 },
            { QuoteFields.ask_count_6, QuoteFields.ask_price_6 },
            { QuoteFields.ask_count_7, QuoteFields.ask_price_7 },
            { QuoteFields.ask_count_8, QuoteFields.ask_price_8 },
            { QuoteFields.ask_count_9, QuoteFields.ask_price_9 },
            { QuoteFields.ask_count_10, QuoteFields.ask_price_10 },
        };

        /// <summary>
        /// The current instrument. Assigning the instance already held does nothing; any other
        /// value marks the code as changed, shows or hides the widget by the market's rule, and
        /// restarts the feed.
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                if (_security == value)
                    return;
                _security = value;
                _isChangedCode = true;
                // Visibility is set before StartDataFeed runs, because that method only subscribes
                // while IsVisible is true.
                if (!_security.Market.ShouldHiddenFiveQuotation())
                    this.Visibility = Visibility.Visible;
                else
                    this.Visibility = Visibility.Collapsed;
                StartDataFeed();
            }
        }
        /// <summary>
        /// Starts as Security.BadSecurity, which StartDataFeed and GetRequest treat as having no
        /// instrument.
        /// </summary>
        private Security _security = Security.BadSecurity;

        /// <summary>
        /// Turns on the volume bar column. CreateBidAskBoard reads it, so it only affects rows
        /// built by a later SetFields call.
        /// </summary>
        public Boolean Enabled
        {
            set
            {
                _progressBarEnabled = value;
            }
            get { return _progressBarEnabled; }
        }

        /// <summary>
        /// Number of levels per side, 5 by default. It is read when SetFields builds the rows and
        /// is limited to ten by the field tables.
        /// </summary>
        public int BidAskCount
        {
            set { _bidAskCount = value; }
            get { return _bidAskCount; }
        }
        private int _bidAskCount = 5;

        /// <summary>
        /// The widget stays collapsed until a Security with a visible market is set. The rows are
        /// not built here; SetFields builds them later.
        /// </summary>
        public FuturesBidAskBoardWidget(ViewableModule viewableModule):base(viewableModule)
        {
            Visibility = Visibility.Collapsed;
            this.Child = CreateDefaultLayout();
            SetCurrentFields();
            SizeChanged += FuturesBidAskBoardWidget_SizeChanged;
        }

        /// <summary>
        /// The height available is split evenly among the rows on both sides. For example, a
        /// five-level board of 300 px gives rows of 30 px.
        /// </summary>
        private void FuturesBidAskBoardWidget_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            //  将盘口的成交价成交量撑开铺满五档高度
            var size = ((FuturesBidAskBoardWidget)sender).RenderSize;
            var height = size.Height / (_bidStackPanel.Children.Count + _askStackPanel.Children.Count);

            // Example: 150 px over ten rows gives 15 px, which is under DEFAULT_HEIGHT, so the
            // rows get NaN and fall back to their natural height.
            if (height < DEFAULT_HEIGHT) height = double.NaN;
            // Only the StackPanel wrappers of the rows are resized; the grid inside each one keeps
            // its auto-height row.
            foreach (var item in _bidStackPanel.Children)
            {
                if (item is StackPanel element)
                {
                    element.Height = height;
                }
            }
            foreach (var item in _askStackPanel.Children)
            {
                if (item is StackPanel element)
                {
                    element.Height = height;
                }
            }
        }
        /// <summary>
        /// Appends the fields to _fields in a fixed order, without replacing earlier entries.
        /// </summary>
        private void SetCurrentFields()
        {
            _fields.Add(QuoteFields.prev_close);
            _fields.Add(QuoteFields.stop_brand);
            _fields.Add(QuoteFields.open);
            _fields.Add(QuoteFields.pre_settlement);
            foreach (var quoteField in BidBoardCountFields)
            {
                _fields.Add(quoteField);
            }
            foreach (var quoteField in AskBoardCountFields)
            {
                _fields.Add(quoteField);
            }
            foreach (var quoteField in BidBoardPriceFields)
            {
                _fields.Add(quoteField);
            }
            foreach (var quoteField in AskBoradPriceFields)
            {
                _fields.Add(quoteField);
            }
            foreach (var quoteField in LimitUpperAndLowerFiledId)
            {
                _fields.Add(quoteField);
            }
        }
        /// <summary>
        /// Wraps _mainPanel in a UserControl with the default font settings. The panel stays empty
        /// until SetFields adds the boards.
        /// </summary>
        UserControl CreateDefaultLayout()
        {
            UserControl control = new UserControl() { Content = _mainPanel };
            control.SetDefaultFontConfig();
            return control;
        }
        /// <summary>
        /// Always reports false and ignores any assignment.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        /// <summary>
        /// A market change rebuilds the feed through RestartDataFeed.
        /// </summary>
        public override void MarketChanged(string market)
        {
            RestartDataFeed();
        }
        /// <summary>
        /// The old subscription is stopped before the visibility check, so a restart while the
        /// widget is hidden leaves it with no feed. Only a visible widget gets a new snapshot and
        /// subscription.
        /// </summary>
        public override void StartDataFeed()
        {
            // A null or bad security returns before StopDataFeed, so any running subscription
            // stays in place.
            if (Security.IsNullOrBad(_security))
            {
                return;
            }
            StopDataFeed();
            if (!(IsVisible))
            {
                return;
            }
            // The snapshot task is only stored, not awaited, so the subscription starts at once
            // while the snapshot is still in flight.
            _requestSecurityTask = GetRequest();
            SubscribeRealTimeData();
        }

        /// <summary>
        /// Replaces the current subscription with one for _security over _fields. Pushes arrive at
        /// HandleRealtimeSubscribedDataFromPush.
        /// </summary>
        private void SubscribeRealTimeData()
        {
            // PushStop runs first so that _pushJobs never holds more than the one new job.
            PushStop();
            if (IsVisible)
            {
                var dataPushJob = NewProtocol.DataCenter.SubscribeRealtimeV2(_security, from field in _fields select field );
                dataPushJob.Pushed += HandleRealtimeSubscribedDataFromPush;
                _pushJobs.Add(dataPushJob);
            }
        }

        /// <summary>
        /// Handles a push for the subscribed fields. A push whose changed set lacks the current
        /// Security is dropped, which also filters out late pushes for an earlier security. Only
        /// updates that hold both level-1 counts reach the board.
        /// </summary>
        private void HandleRealtimeSubscribedDataFromPush(DataPushJob pushJob, DataResponse data_response)
        {
            if (!(data_response as DataResponseV2).AsPushChanged().ContainsKey(Security))
                return;
            GenericSubscribePushData reply = new GenericSubscribePushData(data_response as DataResponseV2, _fields);
            Dictionary<Field, object> data = reply.find_data_by_security(Security);
            if (data == null) return;
            // A push without both level-1 counts is treated as partial and is not drawn.
            if (data.Any() && data.ContainsKey(QuoteFields.ask_count_1) && data.ContainsKey(QuoteFields.bid_count_1))
            {
                // Dispatcher.Invoke blocks the push thread until the board has been updated on the
                // UI thread.
                Dispatcher.Invoke(() =>
                {
                    // A change-only push may lack outstanding_shares and stop_brand, so both are
                    // read from the reply's full data. stop_brand drives the level-2 amount rule
                    // in UpdateBidAskBoardData.
                    if (!data.ContainsKey(QuoteFields.outstanding_shares))
                    {
                        data[QuoteFields.outstanding_shares] = reply.find_data_by_security_and_field(Security, QuoteFields.outstanding_shares);
                    }
                    if (!data.ContainsKey(QuoteFields.stop_brand))
                    {
                        data[QuoteFields.stop_brand] = reply.find_data_by_security_and_field(Security, QuoteFields.stop_brand);
                    }
                    UpdateBidAskBoardData(data);
                });
            }
            else
            {
                if (data.ContainsKey(QuoteFields.stop_brand))
                {
                    data[QuoteFields.stop_brand] = reply.find_data_by_security_and_field(Security, QuoteFields.stop_brand);
                }
            }
            
        }
        /// <summary>
        /// Stops the push jobs through the list's Stop extension, then empties the list so the next
        /// subscription starts from none.
        /// </summary>
        private void PushStop()
        {
            _pushJobs?.Stop();
            _pushJobs.Clear();
        }

        /// <summary>
        /// Fetches one full snapshot so the board fills before the first push arrives. The security
        /// is captured before the await and compared afterwards, and the reply is discarded if
        /// Security changed in between. An empty reply is ignored, and exceptions from the update
        /// step are logged instead of thrown.
        /// </summary>
        private async Task GetRequest()
        {
            if (Security.IsNullOrBad(_security))
                return;
            var security = _security;
            // The request uses the captured security, not the field, so a change during the await
            // cannot mix two instruments.
            var reply1 = await NewProtocol.DataCenter.RequestRealtimeV2(security, _fields);
            if (!security.Equals(_security))
                return;
            RealtimeReplyData reply = new RealtimeReplyData(reply1, _fields, null);
            var dic = reply.data.FirstOrDefault();
            if (reply.data.Count == 0)
                return;
            try
            {
                if (dic.Value.ContainsKey(QuoteFields.prev_close))
                {
                    // TryValueAsDouble writes directly into _preClose through its out parameter.
                    dic.Value[QuoteFields.prev_close].TryValueAsDouble(out _preClose);
                }
                if (dic.Value.ContainsKey(QuoteFields.stop_brand))
                {
                    var strStopBrand = dic.Value[QuoteFields.stop_brand].ValueAsString();
                    if (strStopBrand.Length > 2)
                    {
                        strStopBrand = strStopBrand.Substring(0, 2);
                    }
                }
                // UpdateBidAskBoardData touches UI elements, so it runs on the dispatcher thread,
                // and it does so under _sync.
                Dispatcher.Invoke(() =>
                {
                    lock (_sync)
                    {
                        UpdateBidAskBoardData(dic.Value);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.Error(this.GetType().Name + ": " + e.ToString(), true);
            }
        }

        /// <summary>
        /// Writes one update into the board. GetLatestBidAskCount must run before the loop, because
        /// the loop overwrites the cell Values it reads as the previous state. After the loop, the
        /// per-level changes are worked out and drawn.
        /// </summary>
        private void UpdateBidAskBoardData(Dictionary<Field, object> data)
        {
            // Only the first character of stop_brand is used. A missing or empty value leaves the
            // special level-2 rule switched off.
            String strStopBrand = "";
            String stopBrand_indextor = "";
            if (data.ContainsKey(QuoteFields.stop_brand))
            {
                strStopBrand = data[QuoteFields.stop_brand].ValueAsString();
                if (strStopBrand.Length > 0)
                {
                    stopBrand_indextor = strStopBrand.Substring(0, 1);
                }
            }
            GetLatestBidAskCount();
            var tmpData = data;
            // Largest count seen so far in this pass; the bar widths are scaled against it.
            double maxBidAskCount = 0;
            foreach (var pr in tmpData)
            {
                if (_mapFieldtoTextBlock.TryGetValue(pr.Key, out var textBlockWithLayout))
                {
                    var textBlock = textBlockWithLayout.TextBlock;
                    var labelConfig = textBlockWithLayout.LabelConfig;
                  
                    // The numeric value is stored on the cell before any formatting. The next
                    // update reads it back as the previous value. Writing the entry back keeps the
                    // map holding the updated value.
                    textBlockWithLayout.Value = pr.Value.ValueAsDouble();
                    _mapFieldtoTextBlock[pr.Key] = textBlockWithLayout;
                    if (labelConfig != null)
                    {
                        Field correspondingPriceField = null;
                        // Only count fields have a price partner, so this branch handles count
                        // cells and the else branch handles price cells.
                        if(BidAskCountToPriceFieldDic.TryGetValue(pr.Key, out correspondingPriceField)) 
                        {
                            object priceObj;
                            // If the level's price is missing from this update, the count cell
                            // keeps its previous text, even though its Value was already replaced
                            // above.
                            if(tmpData.TryGetValue(correspondingPriceField, out priceObj))
                            {
                                // The amount of a level is count × price. Example: a count of 120
                                // at a price of 2,600 gives 312,000.
                                var volume = textBlockWithLayout.Value * priceObj.ValueAsDouble();
                                if (!string.IsNullOrEmpty(stopBrand_indextor))
                                {
                                    // When stop_brand starts with C, U, A or O, level 2 on either
                                    // side is valued at that side's level-1 price, provided that
                                    // price is above zero.
                                    if (stopBrand_indextor == "C" || stopBrand_indextor == "U" || stopBrand_indextor == "A" || stopBrand_indextor == "O")
                                    {
                                        if (pr.Key.FieldID == QuoteFields.ask_count_2.FieldID)
                                        {
                                            if (tmpData.TryGetValue(QuoteFields.ask_price_1, out var nextPriceObj))
                                            {
                                                var value = nextPriceObj.ValueAsDouble();
                                                if (value > 0)
                                                {
                                                    volume = textBlockWithLayout.Value * value;
                                                }                                       
                                            }
                                        }
                                        else if (pr.Key.FieldID == QuoteFields.bid_count_2.FieldID)
                                        {
                                            if (tmpData.TryGetValue(QuoteFields.bid_price_1, out var nextPriceObj))
                                            {
                                                var value = nextPriceObj.ValueAsDouble();
                                                if (value > 0)
                                                {
                                                    volume = textBlockWithLayout.Value * value;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The formatted amount, reused for the tooltip, for DisplayPrice
                                // and for the money-mode text.
                                var strPrice = FieldTextConverter.Convert(FieldDataType.Decimal, volume, null);
                                
                                // Amounts of 30,000,000 or more are marked: bold text (except in
                                // Hong Kong markets), a tooltip, and a DisplayPrice with the 元
                                // suffix. UpdateBidAskBoardDiff shows DisplayPrice in the change
                                // column when it has no diffs to show. Smaller amounts clear all
                                // three marks.
                                if (volume >= 30000000)
                                {   
                                    if (!Security.Market.IsOneOfHongkong())
                                        textBlock.FontWeight = FontWeights.Bold;
                                    textBlock.ToolTip = strPrice + "元";
                                    textBlockWithLayout.DisplayPrice = strPrice + "元";
                                }
                                else
                                {
                                    textBlock.FontWeight = FontWeights.Normal;
                                    textBlock.ToolTip = null;
                                    textBlockWithLayout.DisplayPrice = string.Empty;
                                }
                                // In hand mode the cell shows the formatted count, and the row's
                                // bar is sized against the largest count met so far in this pass.
                                if (_bidAskCountShowType == Weldalio.Sdk.bid_count_show_type.hand)
                                {
                                    textBlock.Text = FieldTextConverter.Convert(Security, pr.Key, tmpData, labelConfig.ValueFormat);
                                    _bidAskProgressBar.TryGetValue(pr.Key, out Rectangle progressBar);
                                    if (progressBar != null)
                                    {
                                        // The count is parsed back from the text just shown. If
                                        // the text does not parse, the bar is treated as 0, and
                                        // Tag keeps the whole number for later rescaling.
                                        Double.TryParse(textBlock.Text, out double count_num);
                                        progressBar.Tag = (int)count_num;
                                        // A new maximum gets the full width, and every other bar
                                        // that already has a width is rescaled from its Tag.
                                        // Example in field order: 10 sets max to 10 and width 35;
                                        // 20 sets max to 20, takes width 35 and rescales the first
                                        // bar to 17.5; 5 then gets 8.75. Bars still at width 0 are
                                        // skipped by the rescale.
                                        if (count_num > maxBidAskCount)
                                        {
                                            maxBidAskCount = count_num;
                                            progressBar.Width = progressBar.MaxWidth;
                                            foreach (var rect in _bidAskProgressBar)
                                            {
                                                if (rect.Value != null && rect.Value != progressBar && rect.Value.Width != 0)
                                                {
                                                    rect.Value.Width = ((int)rect.Value.Tag / maxBidAskCount) * rect.Value.MaxWidth;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            progressBar.Width = (count_num / maxBidAskCount) * progressBar.MaxWidth;
                                        }
                                    }
                                    _bidAskProgressBar[pr.Key] = progressBar;
                                }
                                else if (_bidAskCountShowType == Weldalio.Sdk.bid_count_show_type.money)
                                {
                                    textBlock.Text = strPrice;
                                    textBlock.FontWeight = FontWeights.Normal;
                                    textBlock.ToolTip = null;
                                    textBlockWithLayout.DisplayPrice = string.Empty;
                                }
                                _mapFieldtoTextBlock[pr.Key] = textBlockWithLayout;
                            }
                        }
                        else
                        {
                            // Price cells get plain weight and no tooltip, and their text is
                            // formatted through the cell's ValueFormat.
                            textBlock.FontWeight = FontWeights.Normal;
                            textBlock.ToolTip = null;
                            textBlockWithLayout.DisplayPrice = string.Empty;
                            textBlock.Text = FieldTextConverter.Convert(Security, pr.Key, tmpData, labelConfig.ValueFormat);
                        }
                    }
                    // A single-colour config uses its fixed brush. Otherwise the colour is derived
                    // from the field and the whole update in bid/ask board mode. The level-1
                    // prices are then set bold.
                    if (labelConfig != null)
                    {
                        if (FieldColorKeyCoverter.is_single_color(labelConfig.ValueColor))
                        {
                            textBlock.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(labelConfig.ValueColor));
                        }
                        else
                        {
                            textBlock.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, pr.Key, tmpData, labelConfig.ValueColor, FieldColorKeyCoverter.ConvertStatus.BidAskBoard));
                        }
                        if (pr.Key.Equals(QuoteFields.ask_price_1) || pr.Key.Equals(QuoteFields.bid_price_1))
                        {
                            textBlock.FontWeight = FontWeights.Bold;
                        }
                    }
                }           
            }
            // CalculateBidAskDiff counts the rows it could not match into this counter.
            int count_find_failed = 0;
            // The diffs are computed after the loop has written the new Values, but they are
            // compared against the snapshot taken before the loop.
            CalculateBidAskDiff(data, ref count_find_failed);
            UpdateBidAskBoardDiff(data, count_find_failed);
            // Kept for the price click handler, which reads the open price from it.
            _lastCachedFieldsMap = data;
        }
        /// <summary>
        /// For each level on both sides, looks up the current price in the previous price-to-count
        /// map and stores current count minus previous count under that level's index. Matching by
        /// price means a book that shifted by a level still compares like with like. Example: bid
        /// level 2 was 30 at 2,600; now level 1 is 42 at 2,600, so _mapBidIndexToDiff[0] becomes
        /// 12. Each level that yields no non-zero diff raises count_find_failed, except when both
        /// count and price are bad.
        /// </summary>
        public void CalculateBidAskDiff(Dictionary<Field, object> data, ref int count_find_failed)
        {
            // Both sides use the bid panel's row count; the two panels are always built with the
            // same BidAskCount.
            int count = _bidStackPanel.Children.Count;
            for (int i = 0; i < count; i++)
            {
                double lastCount;
                if (data.TryGetValue(BidBoardCountFields[i], out object countObj) && data.TryGetValue(BidBoardPriceFields[i], out object priceObj))
                {
                    if (countObj.IsBad() && priceObj.IsBad()) { continue; }
                    var curCount = countObj.ValueAsDouble();
                    var curPrice = priceObj.ValueAsDouble();
                    if (curCount > 0 && curPrice > 0)
                    {
                        if (_mapBidPriceToVolume.TryGetValue(curPrice, out lastCount))
                        {
                            double countDiff = 0;
                            if (lastCount > 0)
                            {
                                countDiff = curCount - lastCount;
                                // An unchanged count leaves no entry for its level, so the change
                                // cell is cleared later.
                                if (countDiff == 0)
                                {
                                    count_find_failed++;
                                    continue;
                                }
                                _mapBidIndexToDiff[i] = countDiff;
                            }
                            else
                            {
                                count_find_failed++;
                                continue;
                            }
                        }
                        else
                        {
                            count_find_failed++;
                            continue;
                        }
                    }
                    else
                    {
                        _mapBidIndexToDiff[i] = double.NaN;
                        count_find_failed++;
                    }
                }
                else
                {
                    count_find_failed++;
                    continue;
                }
            }
            for (int i = 0; i < count; i++)
            {
                double lastCount;
                if (data.TryGetValue(AskBoardCountFields[i], out object countObj) && data.TryGetValue(AskBoradPriceFields[i], out object priceObj))
                {
                    if (countObj.IsBad() && priceObj.IsBad()) { continue; }
                    var curCount = countObj.ValueAsDouble();
                    var curPrice = priceObj.ValueAsDouble();
                    if (curCount > 0 && curPrice > 0)
                    {
                        if (_mapAskPriceToVolume.TryGetValue(curPrice, out lastCount))
                        {
                            double countDiff = 0;
                            if (lastCount > 0)
                            {
                                countDiff = curCount - lastCount;
                                if (countDiff == 0)
                                {
                                    count_find_failed++;
                                    continue;
                                }
                                _mapAskIndexToDiff[i] = countDiff;

                            }
                            else
                            {
                                count_find_failed++;
                                continue;
                            }
                        }
                        else
                        {
                            count_find_failed++;
                            continue;
                        }
                    }
                    else
                    {
                        _mapAskIndexToDiff[i] = double.NaN;
                        count_find_failed++;
                    }
                }
                else
                {
                    count_find_failed++;
                    continue;
                }
            }
        }
        /// <summary>
        /// Writes the change column. If the security just changed, or no level on either side
        /// produced a diff, each change cell shows its count cell's DisplayPrice or nothing.
        /// Otherwise, when neither side has any entry, the cells keep their old text; when there
        /// are entries, each level shows its signed diff or is cleared.
        /// </summary>
        public void UpdateBidAskBoardDiff(Dictionary<Field, object> data, int count_find_failed)
        {
            int count = _bidStackPanel.Children.Count;
            // Example with five levels: ten failed lookups equal 5 × 2, so the amount text is
            // shown instead of diffs.
            if (_isChangedCode || count_find_failed == count * 2)
            {
                var tmpData = data;
                // The flag is cleared here, so only the first update after a security change takes
                // this branch for that reason.
                _isChangedCode = false;
                for (uint i = 0; i < count; i++)
                {
                    var pr = _mapFieldtoTextBlock.TryGetValue(BidBoardDiffFields[i], out TextBlockWithLayout TbText);
                    if (pr)
                    {
                        var displayText = TbText.TextBlock;
                        if (displayText != null)
                        {
                            // Only the large-amount text stored on the count cell is shown; any
                            // other level is blanked.
                            if (_mapFieldtoTextBlock.TryGetValue(BidBoardCountFields[i], out TextBlockWithLayout TbText2) && !string.IsNullOrEmpty(TbText2.DisplayPrice))
                            {
                                displayText.Text = TbText2.DisplayPrice;
                                continue;
                            }                            
                            displayText.Text = "";                            
                        }
                    }
                }
                for (uint i = 0; i < count; i++)
                {
                    var pr = _mapFieldtoTextBlock.TryGetValue(AskBoardDiffFields[i], out TextBlockWithLayout TbText);
                    if (pr)
                    {
                        var displayText = TbText.TextBlock;
                        if (displayText != null)
                        {
                            if (_mapFieldtoTextBlock.TryGetValue(AskBoardCountFields[i], out TextBlockWithLayout TbText2) && !string.IsNullOrEmpty(TbText2.DisplayPrice))
                            {
                                displayText.Text = TbText2.DisplayPrice;
                                continue;
                            }                         
                            displayText.Text = "";
                        }
                    }
                }

            }
            else
            {
                // With no entries on either side, the diff text from the previous update stays on
                // screen.
                if (_mapBidIndexToDiff.Count == 0 && _mapAskIndexToDiff.Count == 0)
                {
                    return;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        var pr = _mapFieldtoTextBlock.TryGetValue(BidBoardDiffFields[i], out TextBlockWithLayout TbText);
                        if (pr)
                        {
                            var displayText = TbText.TextBlock;
                            double index = 0;
                            var found = _mapBidIndexToDiff.TryGetValue(i, out index);
                            if (found)
                            {
                                var labelConfig = TbText.LabelConfig;
                                if (labelConfig != null)
                                {
                                    if (Double.IsNaN(index))
                                    {
                                        displayText.Text = String.Empty;
                                    }
                                    else
                                    {
                                        String strIndex = String.Empty;
                                        // The diff is formatted through the diff cell's
                                        // ValueFormat and gets a + sign when positive. Its colour
                                        // is the rise brush for positive diffs and the fall brush
                                        // for negative ones; zero diffs never get an entry.
                                        strIndex = FieldTextConverter.Convert(Security, BidBoardDiffFields[i], index.ToString(), labelConfig.ValueFormat, data);
                                        if (index > 0)
                                        {
                                            strIndex = "+" + strIndex;
                                        }
                                        displayText.Text = strIndex;
                                        displayText.SetForegroundKey(index > 0 ? BrushKeys.DataRise : BrushKeys.DataFall);
                                    }
                                }                        
                            }
                            else
                            {
                                // A level with no entry for this update is blanked, so an old diff
                                // does not linger next to a new count.
                                displayText.Text = "";
                            }
                        }
                    }
                    for (int i = 0; i < count; i++)
                    {
                        var pr = _mapFieldtoTextBlock.TryGetValue(AskBoardDiffFields[i], out TextBlockWithLayout TbText);
                        if (pr)
                        {
                            var displayText = TbText.TextBlock;
                            double index = 0;
                            var found = _mapAskIndexToDiff.TryGetValue(i, out index);
                            if (found)
                            {
                                var labelConfig = TbText.LabelConfig;
                                if (labelConfig != null)
                                {
                                    if (Double.IsNaN(index))
                                    {
                                        displayText.Text = String.Empty;
                                    }
                                    else
                                    {
                                        String strIndex = String.Empty;
                                        strIndex = FieldTextConverter.Convert(Security, AskBoardDiffFields[i], index.ToString(), labelConfig.ValueFormat, data);
                                        if (index > 0)
                                        {
                                            strIndex = "+" + strIndex;
                                        }
                                        displayText.Text = strIndex;
                                        displayText.SetForegroundKey(index > 0 ? BrushKeys.DataRise : BrushKeys.DataFall);
                                    }
                                }                        
                            }
                            else
                            {
                                displayText.Text = "";
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates the four maps on first use, then empties them. This runs at the start of every
        /// update, so diffs never carry over from an earlier update.
        /// </summary>
        private void ClearBidAskBoardDiffCache()
        {
            if (_mapBidPriceToVolume == null)
                _mapBidPriceToVolume = new Dictionary<double, double>();
            if (_mapAskPriceToVolume == null)
                _mapAskPriceToVolume = new Dictionary<double, double>();
            if (_mapBidIndexToDiff == null)
                _mapBidIndexToDiff = new Dictionary<int, double>();
            if (_mapAskIndexToDiff == null)
                _mapAskIndexToDiff = new Dictionary<int, double>();
            _mapBidPriceToVolume.Clear();
            _mapAskPriceToVolume.Clear();
            _mapBidIndexToDiff.Clear();
            _mapAskIndexToDiff.Clear();
        }
        /// <summary>
        /// Returns the last stored Value of a cell, or -1 when the field has no cell or the Value
        /// is NaN, so callers can filter with &gt; 0.
        /// </summary>
        private double GetFieldValueFromMap(Field id)
        {
            if(_mapFieldtoTextBlock.TryGetValue(id, out var textBlockWithLayout)) 
            {
                double Num = textBlockWithLayout.Value;
                if (double.IsNaN(Num))
                    return -1;
                return Num;
            }
            return -1;
        }
        /// <summary>
        /// Rebuilds the previous-state maps from the cell Values, which still hold the last update
        /// at this point. Only levels with a positive count and price are kept. If two levels share
        /// a price, the later level overwrites the earlier one.
        /// </summary>
        private void GetLatestBidAskCount()
        {
            ClearBidAskBoardDiffCache();
            int count = _bidStackPanel.Children.Count;
            for (uint index = 0; index < count; index++)
            {
                double bidcount = GetFieldValueFromMap(BidBoardCountFields[index]);
                double bidprice = GetFieldValueFromMap(BidBoardPriceFields[index]);

                if (bidcount > 0 && bidprice > 0)
                {
                    _mapBidPriceToVolume[bidprice] = bidcount;
                }
            }
            int askcount = _askStackPanel.Children.Count;
            for (uint index = 0; index < askcount; index++)
            {
                double askcount1 = GetFieldValueFromMap(AskBoardCountFields[index]);
                double askprice = GetFieldValueFromMap(AskBoradPriceFields[index]);
                if (askcount1 > 0 && askprice > 0)
                {
                    _mapAskPriceToVolume[askprice] = askcount1;
                }
            }
        }
        /// <summary>
        /// Stops the subscription, drops the reference to the snapshot task and blanks the change
        /// column. Dropping the reference does not cancel a GetRequest that is still running.
        /// </summary>
        public override void StopDataFeed()
        {
            PushStop();
            if (_requestSecurityTask != null)
            {
                _requestSecurityTask = null;
            }
            foreach (var quoteField in BidBoardDiffFields)
            {
                if (_mapFieldtoTextBlock.TryGetValue(quoteField, out var textBlockWithLayout))
                    textBlockWithLayout.TextBlock.Text = "";
            }
            foreach (var quoteField in AskBoardDiffFields)
            {
                if (_mapFieldtoTextBlock.TryGetValue(quoteField, out var textBlockWithLayout))
                    textBlockWithLayout.TextBlock.Text = "";
            }
        }
        /// <summary>
        /// Builds the board. The key "brief" selects the compact layout, and any other key selects
        /// the default one. The rows are appended to _mainPanel and use BidAskCount and Enabled as
        /// they stand at this call.
        /// </summary>
        public void SetFields(string Key)
        {
            _pageKey = Key;
            if (Key == "brief")
            {
                InitBrieftlayout();
            }
            else
            {
                InitDefaultlayout();
            }
        }
        /// <summary>
        /// Default layout: the ask rows sit on top, numbered from BidAskCount down to 1, and the
        /// bid rows below, numbered from 1 up. Each side has a narrow title label on its left and a
        /// bottom border.
        /// </summary>
        private void InitDefaultlayout()
        {
            IndexPadding = new Thickness(3, 1, 1, 1);
            Border bidDockBorder = new Border();
            bidDockBorder.SetBorderBrushKey(BrushKeys.L2);
            bidDockBorder.BorderThickness = new Thickness(0, 0, 0, 1);
            DockPanel bidDockPanel = new DockPanel();

            _askBoardTitle = new Label() { Width = 20, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            _askBoardTitle.SetContentKey("BidAskBoard.AskOrder");
            _askBoardTitle.SetBorderBrushKey(BrushKeys.L2);
            _askBoardTitle.BorderThickness = new Thickness(0, 0, 1, 0);
            // Descending order registers these rows under the ask fields, and the ascending call
            // below registers its rows under the bid fields.
            _askStackPanel = CreateBidAskBoard(IndexSort.discending, _bidAskCount);
            _askStackPanel.Name = "SoldBoardList";
            bidDockPanel.AddChild(_askBoardTitle, Dock.Left);
            bidDockPanel.AddChild(_askStackPanel, Dock.Right);
            bidDockBorder.Child = bidDockPanel;

            _mainPanel.Children.Add(bidDockBorder);

            Border askDockBorder = new Border();
            askDockBorder.SetBorderBrushKey(BrushKeys.L2);
            askDockBorder.BorderThickness = new Thickness(0, 0, 0, 1);
            DockPanel askDockPanel = new DockPanel();

            askDockBorder.Child = askDockPanel;
            _bidBoardTitle = new Label() { Width = 20, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
            _bidBoardTitle.SetContentKey("BidAskBoard.BidOrder");
            _bidBoardTitle.SetBorderBrushKey(BrushKeys.L2);
            _bidBoardTitle.BorderThickness = new Thickness(0, 0, 1, 0);
            _bidStackPanel = CreateBidAskBoard(IndexSort.ascending, _bidAskCount);
            _bidStackPanel.Name = "BuyBoardList";
            askDockPanel.AddChild(_bidBoardTitle, Dock.Left);
            askDockPanel.AddChild(_bidStackPanel, Dock.Right);
            _mainPanel.Children.Add(askDockBorder);
        }
        /// <summary>
        /// Applies a column's LabelConfig to a cell. The width is set only when the config has one,
        /// and the font size key is skipped in brief mode, where CreateBidAskBoard sets a smaller
        /// key. The config is stored in Tag, and the tooltip is set when the config enables it.
        /// </summary>
        private void UpdateTextBlockLayout(TextBlock textBlock, LabelConfig labelConfig)
        {
            if(!double.IsNaN(labelConfig.Width))
				textBlock.Width = labelConfig.Width;
            if (ModuleType != WidgetMode.Brief)           
				textBlock.SetFontSizeKey(labelConfig.FontSizeKey);

            textBlock.Tag = labelConfig;
            if (labelConfig.is_show_tip && labelConfig.tooltip != null)
            {
                textBlock.ToolTip = labelConfig.tooltip;
            }
        }
        /// <summary>
        /// Builds the rows of one side and registers their cells. With ascending order the rows are
        /// numbered 1..n and mapped to the bid fields; with discending order they are numbered n..1
        /// and mapped to the ask fields. Either way, level 1 of each side ends up next to the other
        /// side.
        /// </summary>
        StackPanel CreateBidAskBoard(IndexSort sorting, int bidAskPricesAndCounts)
        {
            _bidAskStackPanelContainer = new StackPanel();
            if (Security.IsNullOrBad(Security))
                _ = Helpers._Security;
            LabelConfig priceColumn = new LabelConfig(priceWidth, false, FieldValueColor.F4, FieldValueFormat.Native, FieldValueColor.F2, false) { TextAlignment = TextAlignment.Right };
            LabelConfig countColumn = new LabelConfig(countWidth, false, FieldValueColor.F3, FieldValueFormat.S11111, FieldValueColor.F2, false) { TextAlignment = TextAlignment.Right };
            LabelConfig diffColumn = new LabelConfig(diffWidth, false, FieldValueColor.F7, FieldValueFormat.S11111, FieldValueColor.F2, false) { TextAlignment = TextAlignment.Left };
            diffColumn.fontsize = Weldalio.UI.Theme.Fonts.Smaller;
            diffColumn.FontSizeKey = FontKeys.Smaller;
            // rowIndex drives the number shown and j the index into the field tables, and they
            // move together. For example, with five levels in descending order both start at 5 and
            // step down to 1.
            int rowIndex = sorting == IndexSort.ascending ? 1 : bidAskPricesAndCounts;
            int j = sorting == IndexSort.ascending ? 1 : bidAskPricesAndCounts;
            for (int i = 0; i < bidAskPricesAndCounts; i++)
            {                  
                Grid gridRow = new Grid();
                // With the bar enabled, the row has a 20 px number column and four star columns at
                // 99:95:68:78 for price, count, bar and change. Without it, there is a 30 px
                // number column and 75:105:100 for price, count and change.
                if (_progressBarEnabled)
                {
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20, GridUnitType.Pixel) });
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(99, GridUnitType.Star) });                 
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(95, GridUnitType.Star) });
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(68, GridUnitType.Star) });
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(78, GridUnitType.Star) });
                }
                else
                {
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30, GridUnitType.Pixel) });
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(75, GridUnitType.Star) }); 
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(105, GridUnitType.Star) });
                    gridRow.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
                }
                gridRow.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Auto) });

                TextBlock textBlockColumn1 = new TextBlock();
                textBlockColumn1.Text = $"{(sorting == IndexSort.ascending ? rowIndex++ : rowIndex--)}";
                textBlockColumn1.Padding = IndexPadding;
                textBlockColumn1.MinWidth = 20;
                Grid.SetColumn(textBlockColumn1, 0);
                Grid.SetRow(textBlockColumn1, 0);
                gridRow.Children.Add(textBlockColumn1);

                TextBlock tbPriceColumn2 = new TextBlock() { Padding = new Thickness(1, 0, 1, 0), TextAlignment = TextAlignment.Right};
                TextBlock tbCountColumn3 = new TextBlock() { Padding = new Thickness(1, 0, 5, 0), TextAlignment = TextAlignment.Right};
                TextBlock tbDiffColumn4 = new TextBlock() { Padding = new Thickness(1, 0, 0, 0), TextAlignment = TextAlignment.Left};
                tbPriceColumn2.MouseEnter += (object sender, MouseEventArgs e) =>
                {
                    var txtBlock = sender as TextBlock;if (txtBlock != null) { txtBlock.TextDecorations = TextDecorations.Underline; }
                };

                if (_progressBarEnabled)
                    tbDiffColumn4.Padding = new Thickness(5, 0, 0, 0);
                tbPriceColumn2.MouseLeave += (object sender, MouseEventArgs e) =>
                {
                    var txtBlock = sender as TextBlock;if (txtBlock != null) { txtBlock.TextDecorations = null; }
                };
                // Clicking a price opens a helper tip, but only when the special config
                // Functions89 is on and IsForbidQuamevikOrder returns false for this security.
                tbPriceColumn2.MouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
                {
                    if (Helpers.GetSpecialConfig(Functions.Functions89)
                    && FutureHelper.IsForbidQuamevikOrder(_security, out var sec) == false)
                    {
                        TextBlock currentTextBlock = sender as TextBlock;
                        if (currentTextBlock != null)
                        {
                            // The cell's point relative to the main window is turned into screen
                            // coordinates. When the window is maximized, the working-area origin
                            // of the cursor's screen is added; otherwise the window's Left and Top
                            // are added.
                            System.Windows.Point pt = currentTextBlock.TranslatePoint(new System.Windows.Point(0, 0), Application.Current.MainWindow);
                            // 全屏返回相对全局的坐标
                            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                            {
                                System.Drawing.Rectangle rect = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position).WorkingArea;

                                pt.X = pt.X + rect.X;
                                pt.Y = pt.Y + rect.Y;
                            }
                            else
                            {
                                pt.X = pt.X + Application.Current.MainWindow.Left;
                                pt.Y = pt.Y + Application.Current.MainWindow.Top;
                            }
                            var tradeCode = await FutureHelper.GetQuamevikOrderCode(sec);
                            var currentText = currentTextBlock.Text;
                            _lastCachedFieldsMap.TryGetValue(QuoteFields.open, out var cacheOpenPrice);
                            // The argument is one comma-joined string: the point, the trade code,
                            // the clicked price text and the cached open price (empty when none is
                            // cached).
                            string arg = $"{pt.ToString()},{tradeCode},{currentText},{cacheOpenPrice}";
                            FutureHelperCommandArg cmdArg = new FutureHelperCommandArg()
                            {
                                CommandType = FutureCommandType.ShowTip,
                                MessageType = CommandMessageType.PointParam,
                                MessageArg = new object[] { arg }
                            };
                            ConsoleCommands.future_helper_command.command.Execute(cmdArg, Application.Current.MainWindow);
                        }
                    }
                };
                diffColumn.fontsize = Weldalio.UI.Theme.Fonts.Smaller;
                diffColumn.FontSizeKey = FontKeys.Smaller;
                StackPanel panelAsk = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Stretch }; // 一整行
                Grid.SetColumn(tbPriceColumn2, 1);
                Grid.SetRow(tbPriceColumn2, 0);
                gridRow.Children.Add(tbPriceColumn2);
                Grid.SetColumn(tbCountColumn3, 2);
                Grid.SetRow(tbCountColumn3, 0);
                gridRow.Children.Add(tbCountColumn3);
                TextBlockWithLayout tbPrice = new TextBlockWithLayout(tbPriceColumn2, priceColumn);
                TextBlockWithLayout tbCount = new TextBlockWithLayout(tbCountColumn3, countColumn);
                TextBlockWithLayout tbDiff = new TextBlockWithLayout(tbDiffColumn4, diffColumn);
                UpdateTextBlockLayout(tbPriceColumn2, priceColumn);
                UpdateTextBlockLayout(tbCountColumn3, countColumn);
                UpdateTextBlockLayout(tbDiffColumn4, diffColumn);

                // The bar is a 5 px high rectangle, right-aligned in a 35 px panel and starting at
                // width 0. UpdateBidAskBoardData sets its width up to MaxWidth. Bid bars use the
                // rise brush and ask bars the fall brush.
                DockPanel process = new DockPanel() { Width = 35 };
                Rectangle rect = new Rectangle() { Height = 5, Width = 0, MaxWidth = 35, HorizontalAlignment = HorizontalAlignment.Right };               
                if (_progressBarEnabled)
                {
                    rect.SetResourceReference(Shape.FillProperty, sorting.Equals(IndexSort.ascending) ? BrushKeys.DataRise : BrushKeys.DataFall);
                    process.Children.Add(rect);
                    DockPanel.SetDock(rect, Dock.Right);
                    Grid.SetColumn(process, 3);
                    Grid.SetRow(process, 0);
                    gridRow.Children.Add(process);
                    Grid.SetColumn(tbDiffColumn4, 4);
                }
                else
                {
                    Grid.SetColumn(tbDiffColumn4, 3);
                }

                // Registers the level's price, count and diff cells under their fields and the bar
                // under the count field. The row panel's Tag is set to the price field.
                if (sorting == IndexSort.ascending)
                {
                    //  价格，量，挡位字段进行对应
                    _mapFieldtoTextBlock[BidBoardPriceFields[j - 1]] = tbPrice;
                    _mapFieldtoTextBlock[BidBoardCountFields[j - 1]] = tbCount;
                    _mapFieldtoTextBlock[BidBoardDiffFields[j - 1]] = tbDiff;
                    _bidAskProgressBar[BidBoardCountFields[j - 1]] = rect;
                    panelAsk.Tag = BidBoardPriceFields[j - 1];
                    j++;
                }
                else
                {
                    _mapFieldtoTextBlock[AskBoradPriceFields[j - 1]] = tbPrice;
                    _mapFieldtoTextBlock[AskBoardCountFields[j - 1]] = tbCount;
                    _mapFieldtoTextBlock[AskBoardDiffFields[j - 1]] = tbDiff;
                    _bidAskProgressBar[AskBoardCountFields[j - 1]] = rect;
                    panelAsk.Tag = AskBoradPriceFields[j - 1];
                    j--;
                }
                Grid.SetRow(tbDiffColumn4, 0);
                gridRow.Children.Add(tbDiffColumn4);

                // Brief mode shrinks the font of every text cell, including the number.
                // UpdateTextBlockLayout skips its own font key in this mode, so this setting
                // stays.
                if (ModuleType == WidgetMode.Brief)
                {
                    foreach (var elemnt in gridRow.Children)
                    {
                        if (elemnt is TextBlock textBlock)
                        {
                            textBlock.SetFontSizeKey("FontSize.Smaller");
                        }
                    }
                }

                panelAsk.Children.Add(gridRow);
                _bidAskStackPanelContainer.Children.Add(panelAsk);
            }
            return _bidAskStackPanelContainer;
        }
        /// <summary>
        /// Brief layout: narrower columns and a smaller font, then two boxed boards without titles.
        /// ModuleType is set before the rows are built, because CreateBidAskBoard and
        /// UpdateTextBlockLayout both read it.
        /// </summary>
        private void InitBrieftlayout()
        {
            priceWidth = 55;
            countWidth = 60;
            diffWidth = 50;
            IndexPadding = new Thickness(3, 1, 1, 1);
            ModuleType = WidgetMode.Brief;
            FontSizeKey = FontKeys.Smaller;
            Border bidDockBorder = new Border();
            bidDockBorder.SetBorderBrushKey(BrushKeys.L2);
            bidDockBorder.BorderThickness = new Thickness(1, 1, 0, 0);
            DockPanel bidDockPanel = new DockPanel() { LastChildFill = true };

            // The top board is built in descending order, so its rows are registered under the ask
            // fields while the panel is stored in _bidStackPanel. The lower board holds the bid
            // fields. Both have the same row count, and that count is what the other methods take
            // from these two fields.
            _bidStackPanel = CreateBidAskBoard(IndexSort.discending, _bidAskCount);
            DockPanel.SetDock(_bidStackPanel, Dock.Right);
            bidDockPanel.Children.Add(_bidStackPanel);
            bidDockBorder.Child = bidDockPanel;
            _mainPanel.Children.Add(bidDockBorder);

            Border askDockBorder = new Border();
            askDockBorder.SetBorderBrushKey(BrushKeys.L2);
            askDockBorder.BorderThickness = new Thickness(1, 1, 0, 0);
            DockPanel askDockPanel = new DockPanel();

            bidDockPanel.LastChildFill = true;
            _askStackPanel = CreateBidAskBoard(IndexSort.ascending, _bidAskCount);

            DockPanel.SetDock(_askStackPanel, Dock.Right);
            askDockPanel.Children.Add(_askStackPanel);
            askDockBorder.Child = askDockPanel;

            _mainPanel.Children.Add(askDockBorder);
        }
    }  
}
