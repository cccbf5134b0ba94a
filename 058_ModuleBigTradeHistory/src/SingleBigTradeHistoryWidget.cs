/*
 * Shows a fixed-width, scrollable list of a security's individual trades, with one reusable row
 * panel per visible line and an optional volume-range filter. Loading runs as a chain. A realtime
 * request fetches the previous close used to colour prices, then a history request fills
 * BigDataList with as many trades as fit, and a subscription appends each pushed trade. FirstIndex
 * and FilterFirstIndex choose the window of BigDataList or FilterDataList that ShowDataToView
 * paints, and scrolling above the oldest loaded trade fetches older records. The trade under the
 * selected row is sent to grouped sibling widgets through UpdateSelectChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using TradeHistoryReplyData = Weldalio.Sdk.Quotes.TradeHistoryReplyData;
using Theme = Weldalio.UI.Theme;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Module.BigTradeHistory
{
    /// <summary>
    /// Implements ISecuritySettable so a host can swap the displayed security; the row widgets are
    /// DelaPanel instances kept in PanelesList and repainted on every redraw rather than rebuilt.
    /// </summary>
    public class SingleBigTradeHistoryWidget : Widget, ISecuritySettable
    {
        #region Define variable
        /// <summary>
        /// Realtime request that fetches the previous close; it is cancelled before each new
        /// request and cleared once its reply has been handled.
        /// </summary>
        private Requestor _code_name_requestor;
        /// <summary>
        /// Header texts for the time, price, volume and per-trade count columns, set on
        /// GridHeaderPanle in InitPageGrid; PRICE and DEAL_TIME are also compared with property
        /// names when building grid columns.
        /// </summary>
        private const string DEAL_TIME = "时间";
        private const string PRICE = "成交";
        private const string COUNT = "现量";
        private const string BIDS_COUNT = "笔数";
        /// <summary>
        /// Key code sent through OS.SendKeyboardEvent when Escape is pressed inside a filter text
        /// box.
        /// </summary>
        private const byte VK_F1 = 0x70;
        TextBlock txt_last = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
        TextBlock txt_title = new TextBlock();
        DockPanel dockpanel_title = new DockPanel() { VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Running cumulative transaction_count that turns each trade's cumulative count into a
        /// per-trade count for the initial load, the filter load and pushes; PreBidCountUp plays
        /// the same role for older records fetched when scrolling up, so the two sequences never
        /// disturb each other.
        /// </summary>
        private int PreBidCount = 0;
        private int PreBidCountUp = 0;
        /// <summary>
        /// Live trade subscription; replaced by request_transaction_history_data and
        /// RequestAllHistoryData, and cancelled by StopDataFeed.
        /// </summary>
        private TransactionHistorySubscriptor _history_subscriptor;
        /// <summary>
        /// The single outstanding history request; every sender cancels the previous one first, so
        /// only the newest request can deliver a reply to DoHistoryData.
        /// </summary>
        private Requestor _history_requestor;
        private TextBox DownTexbox;
        private TextBox UpTexbox;
        /// <summary>
        /// Column header row; its fixed height of 28 is subtracted when OnSizeChanged computes how
        /// many trade rows fit.
        /// </summary>
        DelaPanel GridHeaderPanle = new DelaPanel() { Height = 28 };
        /// <summary>
        /// Row panels in display order. The list only grows, and panels beyond RowCount are
        /// collapsed with Index -1.
        /// </summary>
        private List<DelaPanel> PanelesList = new List<DelaPanel>();
        /// <summary>
        /// Vertical WrapPanel hosting the rows; it is focusable so it can receive the arrow and
        /// page keys routed to GridKeyDown.
        /// </summary>
        WrapPanel WrapDealPanel = new WrapPanel() { Orientation = Orientation.Vertical, Focusable = true };
        private string code_name = String.Empty;
        /// <summary>
        /// Previous close; it stays NaN until the realtime reply arrives, and insert_to_dr paints
        /// nothing while it is NaN.
        /// </summary>
        private double pre_close = double.NaN;
        /// <summary>
        /// Index into BigDataList of the trade shown in the top row; it is only set through
        /// FirstIndex, which clamps and redraws.
        /// </summary>
        private int _FirstIndex = 0;
        private int _FilterFirstIndex = 0;
        /// <summary>
        /// Target row height in pixels; the actual row height is stretched so that RowCount rows
        /// fill the space exactly.
        /// </summary>
        private double row_height = 25;
        /// <summary>
        /// Used as both MinWidth and MaxWidth, which fixes the widget width.
        /// </summary>
        private double PageWidth = 370;
        /// <summary>
        /// Holds the filter checkbox and the two threshold boxes; it is shown only for some market
        /// families in security_request_data.
        /// </summary>
        private StackPanel SecondPanle;
        CheckBox CheckBigBox = new CheckBox();
        private List<transaction_list> item_source_list = new List<transaction_list>();
        /// <summary>
        /// Common or Filter, driven by CheckBigBox; filtering is in effect only when IsFilterMode
        /// also finds a nonzero threshold.
        /// </summary>
        private BigMode CurrentMode;
        /// <summary>
        /// Set once the history for filtering has been requested. Later ticks refilter cached data
        /// instead of requesting again, and OnSizeChanged stops re-requesting when the view grows.
        /// </summary>
        private bool IsAlreadyFilterMode = false;
        /// <summary>
        /// Numeric format string built from the market's decimal digits in request_code_name, such
        /// as "F2"; it is empty until then.
        /// </summary>
        private string _price_format = String.Empty;
        /// <summary>
        /// Lower (_DownVolumeCount) and upper (_UpVolumeCount) volume thresholds from the text
        /// boxes; zero means that bound is unset.
        /// </summary>
        private int _DownVolumeCount = 0;
        private int _UpVolumeCount = 0;
        /// <summary>
        /// Starts as Security.BadSecurity, for which request_code_name does nothing.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// True while a request for older trades is pending. Up, PageUp and wheel-up moves are
        /// ignored meanwhile, and the flag is cleared by every history reply, by a failure or by a
        /// restart.
        /// </summary>
        private bool IsKeyOrPageUp = false;
        /// <summary>
        /// Fields for the realtime request; only prev_close is read from the reply.
        /// </summary>
        private List<Field> _fields = new List<Field>
        {
            QuoteField.full_code,
            QuoteField.prev_close
        };

        /// <summary>
        /// Fields requested for every history record and push; SaveaDataToDir reads latest,
        /// latest_transaction_volume, volclass and transaction_count by indexer, and DoHistoryData
        /// reads transaction_count from the first record.
        /// </summary>
        private List<Field> TradeFields = new List<Field>()
        {
            QuoteField.date_time,
            QuoteField.transaction_amount,
            QuoteField.volclass,
            QuoteField.latest_transaction_volume,
            QuoteField.latest,
            QuoteField.transaction_count
        };

        /// <summary>
        /// All loaded trades keyed by time. DoHistoryData sorts the list ascending after each load,
        /// while pushes are appended at the end.
        /// </summary>
        private List<KeyValuePair<DateTime, transaction_list>> BigDataList = new List<KeyValuePair<DateTime, transaction_list>>();
        /// <summary>
        /// Subset of BigDataList that matches the volume thresholds; it is rebuilt by
        /// UpdateConditionCache and extended by matching pushes.
        /// </summary>
        private List<KeyValuePair<DateTime, transaction_list>> FilterDataList = new List<KeyValuePair<DateTime, transaction_list>>();
        private double TimeFontSize = Theme.GetFontSize("FontSize.Normal");
        /// <summary>
        /// Tip text and its rounded border. The tip slides in at the bottom when new trades arrive
        /// while the view is scrolled back, and clicking it jumps to the newest trades.
        /// </summary>
        private TextBlock TipBlock = new TextBlock() { Padding = new Thickness(5, 2, 5, 2) };
        private Border Tipborder = new Border() { CornerRadius = new CornerRadius(3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };
        private  DockPanel MainDockPanel = new DockPanel();
        private int OldSelectIndex = -1;
        /// <summary>
        /// Record count of the last history request; DoHistoryData compares it with the reply size
        /// to decide whether the first record is dropped.
        /// </summary>
        private int RequestCount = 0;
        /// <summary>
        /// Number of visible rows computed by OnSizeChanged; PreRowCount holds the previous value
        /// so that growth can be detected.
        /// </summary>
        private int RowCount;
        private int PreRowCount;
        /// <summary>
        /// Guards writes to the shared Helpers.IsDown flag in SetIsDown.
        /// </summary>
        private Object _lock = new Object();
        #endregion

        /// <summary>
        /// Builds the fixed-width layout, wires the sizing, loading and visibility handlers and
        /// styles the tip. Data is first requested from the Loaded handler, and that request does
        /// nothing until OnSizeChanged has produced at least one row.
        /// </summary>
        public SingleBigTradeHistoryWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            txt_last.SetResourceReference(TextBlock.TextProperty, "Common.PageUpOrDown");
            TipBlock.SetResourceReference(TextBlock.TextProperty, "BigTradeHistory.Tip");
            InitPageGrid();
            InitTitleBar();
            // A size change recomputes the row count and may trigger the first data request.
            SizeChanged += (sender, e) =>
            {
                OnSizeChanged();
            };

            Loaded += (sender, e) =>
            {
                security_request_data();
            };

            Tipborder.SetBackgroundKey("Brush.ControlPressed");
            TipBlock.SetForegroundKey("Brush.Text");
            Tipborder.Child = TipBlock;
            // Clicking the tip scrolls to the newest trades. The setter clamps Count - RowCount to
            // zero or more, and ShowDataToView then hides the tip because the view sits at the
            // bottom.
            Tipborder.PreviewMouseDown += (sender, e) =>
            {
                if (IsFilterMode())
                {
                    FilterFirstIndex = FilterDataList.Count - RowCount;
                }
                else
                {
                    FirstIndex = BigDataList.Count - RowCount;
                }
            };

            IsVisibleChanged += SingleBigTradeHistoryWidget_IsVisibleChanged;
            MinWidth = PageWidth;
            MaxWidth = PageWidth;
            BorderThickness = new Thickness(1);
            this.SetBorderBrushKey("Brush.ContainerBorder");
        }

        /// <summary>
        /// When the widget becomes visible again, any previously selected row is deselected.
        /// </summary>
        void SingleBigTradeHistoryWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            int Index = GetIndex();
            if (Index >= 0 && (bool)e.NewValue)
            {
                PanelesList[Index].UnFocus();
            }
        }

        /// <summary>
        /// Filtering applies only in Filter mode with at least one threshold set; with both
        /// thresholds zero the full list is shown even while the checkbox is ticked.
        /// </summary>
        private bool IsFilterMode()
        {
            if (CurrentMode.Equals(BigMode.Common) || (UpVolumeCount == 0 && DownVolumeCount == 0))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Handles keys previewed by the row panel: PageUp and PageDown move by RowCount, and Up
        /// and Down move by one row.
        /// </summary>
        private void GridKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Left and Right as handled keeps them from reaching other handlers.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }

            if (e.Key == Key.PageUp)
            {
                if (!IsKeyOrPageUp)//避免太快点击PageUp,导致FirstIndex == PrevFirstIndex
                {
                    DoKeyUp(RowCount);
                }
            }
            else if (e.Key == Key.PageDown)
            {
                DoKeyDown(RowCount);
            }
            else if (e.Key == Key.Up)
            {
                if (!IsKeyOrPageUp)//避免太快点击PageUp,导致FirstIndex == PrevFirstIndex
                {
                    DoKeyUp(1);
                }
            }
            else if (e.Key == Key.Down)
            {
                DoKeyDown(1);
            }
        }

        /// <summary>
        /// Moves the selection up by count rows. There are three outcomes: the selection moves
        /// within the view; at the very top of an unfiltered list, older trades are fetched;
        /// otherwise the window scrolls up by count and the top row is selected. Does nothing when
        /// no row is selected.
        /// </summary>
        private void DoKeyUp(int count, bool IsMouseWheel = false)
        {
            var Index = GetIndex();
            if (Index < 0)
            {
                return;
            }

            // Example: with row 5 selected and count 1, row 4 gets the selection; with count 20
            // and row 5, NewIndex is -15 and the view must scroll instead.
            var NewIndex = Index - count;
            if (NewIndex >= 0 && NewIndex < PanelesList.Count)
            {
                PanelesList[Index].UnFocus();
                PanelesList[NewIndex].SetFocus();
                UpdateSelectChanged();
                return;
            }

            // Only the top of the whole unfiltered list triggers a fetch; the filtered list never
            // fetches older records.
            if (Index == 0 && FirstIndex == 0 && !IsFilterMode())
            {
                // An empty bottom row means the loaded trades do not fill the view, so no fetch is
                // made.
                if (PanelesList[RowCount - 1].timeLab.Text == "")
                {
                    return;
                }

                if (BigDataList.Count <= 0)
                {
                    return;
                }

                IsKeyOrPageUp = true;
                // Asks for count + 2 records anchored at the oldest loaded trade's time.
                // DoHistoryData drops the first record when the reply is full and always drops the
                // last, so with count 1 three records are requested and one is added.
                var args = new TradeHistoryRequestArgs(_security, BigDataList[FirstIndex].Key, count + 2, TradeFields);
                RequestCount = count + 2;
                if (_history_requestor != null)
                {
                    _history_requestor.Cancel();
                    _history_requestor = null;
                }

                _history_requestor = Weldalio.Sdk.DataService.Current.Provider.SendRequest(args);

                // The reply is handled as KeyUp, so PreBidCountUp, not PreBidCount, seeds the
                // per-trade counts of these older records.
                _history_requestor.DoneUI((_, data) =>
                {
                    DoHistoryData(data as TradeHistoryReplyData, KeyAction.KeyUp);
                });

                // On failure the flag is cleared so that later up moves are accepted again.
                _history_requestor.FailUI((_, data) =>
                {
                    IsKeyOrPageUp = false;
                });

                return;
            }

            // Scrolling goes through the setter, which clamps at zero, so a large count near the
            // top stops at the first trade.
            if (IsFilterMode())
            {
                FilterFirstIndex -= count;
            }
            else
            {
                FirstIndex -= count;
            }

            PanelesList[Index].UnFocus();
            PanelesList[0].SetFocus();
            UpdateSelectChanged();
            // Records an upward move in the shared flag.
            SetIsDown(false);
        }

        /// <summary>
        /// Moves the selection down by count rows. When the move would pass the last visible row,
        /// the window scrolls down by count (clamped by the index setter) and the bottom row stays
        /// selected. Does nothing when no row is selected.
        /// </summary>
        private void DoKeyDown(int count, bool IsMouseWheel = false)
        {
            var Index = GetIndex();
            if (Index < 0)
            {
                return;
            }

            var NewIndex = Index + count;
            // Example: with RowCount 20 and row 18 selected, PageDown (count 20) gives NewIndex
            // 38, so the window advances 20 trades and row 19 is selected.
            if (NewIndex >= RowCount)
            {
                if (IsFilterMode())
                {
                    FilterFirstIndex += count;
                }
                else
                {
                    FirstIndex += count;
                }

                SetIsDown(true);
                PanelesList[Index].UnFocus();
                PanelesList[RowCount - 1].SetFocus();
            }
            else
            {
                PanelesList[Index].UnFocus();
                PanelesList[NewIndex].SetFocus();
            }

            UpdateSelectChanged();
        }

        /// <summary>
        /// Recomputes RowCount from the available height and adds or hides row panels. It then
        /// either requests data or re-anchors the view at the newest trades.
        /// </summary>
        private void OnSizeChanged()
        {
            if (ActualHeight == 0 || ActualWidth == 0)
            {
                return;
            }

            // Space left for rows: the total height minus the title bar, the 28-pixel header and 2
            // more pixels.
            double Height = ActualHeight - dockpanel_title.ActualHeight - GridHeaderPanle.Height - 2;
            if (Height <= 0 || Double.IsNaN(Height))
            {
                return;
            }

            // Example: 240 pixels left gives RowCount 9 (240 / 25 = 9.6, truncated) and an item
            // height of about 26.7, so nine rows fill the space exactly.
            RowCount = (int)(Height / row_height);
            if (RowCount > 0)
            {
                WrapDealPanel.ItemHeight = Height / RowCount;
            }

            WrapDealPanel.ItemWidth = ActualWidth;
            if (RowCount >= 0)
            {
                if (RowCount > PanelesList.Count)
                {
                    // Panels are only added, never removed; when the view shrinks, the extras are
                    // simply collapsed below.
                    Helpers.LoopAction(RowCount - PanelesList.Count, () =>
                    {
                        DelaPanel dr = new DelaPanel();
                        PanelesList.Add(dr);
                        WrapDealPanel.Children.Add(dr);
                    });
                }

                int i = 0;
                foreach (DelaPanel dr in PanelesList)
                {
                    if (i < RowCount)
                    {
                        dr.Visibility = Visibility.Visible;
                        dr.Index = i;
                    }
                    else
                    {
                        dr.Visibility = Visibility.Collapsed;
                        dr.Index = -1;
                    }

                    i++;
                }
            }

            // A fresh request is made only when the view grew, fewer trades are loaded than rows
            // fit, and filtering has never requested its history; otherwise the current list is
            // re-anchored to its newest trades.
            if (RowCount > PreRowCount && (BigDataList.Count < RowCount) && !IsAlreadyFilterMode)
            {
                security_request_data();
            }
            else
            {
                if (IsFilterMode())
                {
                    FilterFirstIndex = FilterDataList.Count - RowCount;
                }
                else
                {
                    FirstIndex = BigDataList.Count - RowCount;
                }
            }

            PreRowCount = RowCount;
            UpdateSelectChanged();
        }

        /// <summary>
        /// Places the tip over the main panel in one grid cell, so the tip floats at the bottom
        /// centre over the rows.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            Grid grid = new Grid();
            grid.Children.Add(MainDockPanel);
            grid.Children.Add(Tipborder);
            layout.Content = grid;
            return layout;
        }

        /// <summary>
        /// Explicit interface member that forwards to the security property.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// Setting a different security hides the tip and, only while the widget is visible,
        /// restarts loading; otherwise loading waits for Loaded or StartDataFeed.
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                if (value == _security)
                {
                    return;
                }
                _security = value;
              	Tipborder.Visibility = Visibility.Collapsed;
              	if (!IsVisible) return;
                security_request_data();
            }
        }

        /// <summary>
        /// Shows the filter controls for Shanghai/Shenzhen A shares, B shares, bonds and funds, and
        /// hides them for other markets while keeping their space. It then starts the load chain
        /// through request_code_name.
        /// </summary>
        private void security_request_data()
        {
            if (_security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.IsOneOfStockB() || _security.Market.IsOneofBonds()
                || _security.Market.IsOneOfFund())
            {
                SecondPanle.Visibility = Visibility.Visible;
            }
            else
            {
                SecondPanle.Visibility = Visibility.Hidden;
            }

            request_code_name();
        }

        /// <summary>
        /// Empties both lists and loads the newest RowCount trades, then opens the live
        /// subscription. The history reply is handled as KeyAction.None and each push as
        /// KeyAction.Subscribe. Runs only from the realtime reply handler, once the previous close
        /// is known.
        /// </summary>
        private void request_transaction_history_data()
        {
            BigDataList.Clear();
            FilterDataList.Clear();
            TradeHistoryRequestArgs trans_requestargs = new TradeHistoryRequestArgs(_security, RowCount, TradeFields);
            RequestCount = RowCount;
            // A fresh load discards any pending older-trades state.
            IsKeyOrPageUp = false;
            if (_history_requestor != null)
            {
                _history_requestor.Cancel();
                _history_requestor = null;
            }

            _history_requestor = DataService.Current.Provider.SendRequest(trans_requestargs);

            _history_requestor.DoneUI((_, data) =>
            {
                DoHistoryData(data as TradeHistoryReplyData, KeyAction.None);
            });

            var _requestargs = new TransactionHistorySubscriptionArgs("big_transaction_history_module.request_transaction_history_data", _security, TradeFields);
            if (_history_subscriptor != null)
            {
                _history_subscriptor.Cancel();
                _history_subscriptor = null;
            }

            // The push handler is invoked on the UI thread through SetPushHandlerByUiThread.
            _history_subscriptor = Weldalio.Sdk.DataService.Current.Provider.SendSubscription(_requestargs).
                SetPushHandlerByUiThread((_, data) =>
                {
                    done_subscribe_data(data, KeyAction.Subscribe);
                }) as TransactionHistorySubscriptor;
        }

        /// <summary>
        /// Paints one trade into a row: the rise brush above the previous close, the fall brush
        /// below it, and the highlight brush within 0.000001 of it. An unparsable price counts as
        /// 0. Afterwards the volume mask is set from m_count and intbids.
        /// </summary>
        private void insert_to_dr(transaction_list item, DelaPanel panle)
        {
            if (Double.IsNaN(pre_close))
            {
                return;
            }

            string Color = "Brush.Fall";
            double price = 0;
            double.TryParse(item.m_price, out price);
            if ((price - pre_close > -0.000001) && (price - pre_close < 0.000001))
            {
                Color = "Brush.TextHighlight";
            }
            else if (price > pre_close)
            {
                Color = "Brush.Rise";
            }
            panle.SetData(item.m_time, to_text_convert(item, "price"), item.m_bidscount, Color);
            panle.SetMask(item.m_count, item.intbids);
        }

        /// <summary>
        /// Handles a live push: only the first record of the push is stored, and ShowPushData then
        /// either moves the view or shows the tip.
        /// </summary>
        public void done_subscribe_data(PushData data, KeyAction KeyAction)
        {
            TransactionHistoryPushData pushdata = data as TransactionHistoryPushData;
            DateTime time = pushdata.data[0].Item1;
            SaveaDataToDir(pushdata.data[0], KeyAction);
            ShowPushData();
        }

        /// <summary>
        /// Decides whether a push moves the view. A view that sat at the previous bottom follows to
        /// the new bottom; otherwise the tip appears and the view stays where it is.
        /// </summary>
        private void ShowPushData()
        {
            if (IsFilterMode())
            {
                int tempIndex = FilterFirstIndex;
                int indexCount = FilterDataList.Count - RowCount;
                // In filter mode, a push that failed the filter leaves FilterFirstIndex equal to
                // indexCount, so the view stays without a tip; the tip shows only when the user
                // has scrolled further back.
                if (indexCount > 1 && FilterFirstIndex != (indexCount - 1))
                {
                    if (FilterFirstIndex < (indexCount - 1))
                    {
                        ShowTipMessage();
                    }

                    return;
                }

                FilterFirstIndex = FilterDataList.Count - RowCount;
                // Skips the broadcast when the window did not move.
                if (tempIndex == FilterFirstIndex)
                {
                    return;
                }

                UpdateSelectChanged();
            }
            else
            {
                int tempIndex = FirstIndex;
                // Example: after a push BigDataList holds 51 trades with RowCount 20, so
                // indexCount is 31. A view at 30 was at the old bottom and follows to 31, while a
                // view at 10 stays and shows the tip. With indexCount 1 or less, the view always
                // jumps to the bottom.
                int indexCount = BigDataList.Count - RowCount;
                if (indexCount > 1 && (FirstIndex != indexCount - 1))
                {
                    ShowTipMessage();
                    return;
                }

                FirstIndex = BigDataList.Count - RowCount;
                if (tempIndex == FirstIndex)
                {
                    return;
                }

                UpdateSelectChanged();
            }
        }

        /// <summary>
        /// Top-row index into BigDataList; assigning it clamps to 0..Count - RowCount and repaints.
        /// Example: 50 trades and 20 rows allow 0 to 30, so 35 becomes 30; with 10 trades the upper
        /// bound is negative and the index becomes 0.
        /// </summary>
        private int FirstIndex
        {
            get
            {
                return _FirstIndex;
            }

            set
            {
                _FirstIndex = Math.Max(0, Math.Min(value, BigDataList.Count - RowCount));
                ShowDataToView(_FirstIndex, BigDataList);
            }
        }

        /// <summary>
        /// Same clamping and repaint as FirstIndex, applied to FilterDataList.
        /// </summary>
        private int FilterFirstIndex
        {
            get
            {
                return _FilterFirstIndex;
            }

            set
            {
                _FilterFirstIndex = Math.Max(0, Math.Min(value, FilterDataList.Count - RowCount));
                ShowDataToView(_FilterFirstIndex, FilterDataList);
            }
        }

        /// <summary>
        /// Positions the unfiltered window after a history reply. KeyUp and PageUp step back,
        /// KeyDown steps forward, Filter refilters or shows the newest trades, Subscribe leaves the
        /// window alone, and any other action jumps to the newest trades. Does nothing while no
        /// rows exist.
        /// </summary>
        private void GetFirstIndex(KeyAction KeyAction)
        {
            if (RowCount <= 0)
            {
                return;
            }

            switch (KeyAction)
            {
                case KeyAction.KeyUp:
                    FirstIndex = FirstIndex - 1;
                    break;

                case KeyAction.KeyDown:
                    FirstIndex = FirstIndex + 1;
                    break;

                case KeyAction.PageUp:
                    FirstIndex = FirstIndex - RowCount;
                    break;

                case KeyAction.Filter:
                    if (IsFilterMode())
                    {
                        UpdateConditionCache(UpVolumeCount, DownVolumeCount);
                    }
                    else
                    {
                        FirstIndex = BigDataList.Count - RowCount;
                    }
                    break;

                case KeyAction.Subscribe:
                    break;

                default:
                    FirstIndex = BigDataList.Count - RowCount;
                    break;
            }
        }

        /// <summary>
        /// Fills each visible row from DataList starting at CacheIndex and clears the rows past its
        /// end. The clamping in the index setters keeps i + CacheIndex below Count. The tip is
        /// hidden when the active list is shown at its newest trades.
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, transaction_list>> DataList)
        {
            if (PanelesList.Count <= 0)
            {
                return;
            }

            int Count = DataList.Count;
            for (int i = 0; i < RowCount; i++)
            {
                // Stops when there are more rows than created panels.
                if (i >= PanelesList.Count)
                {
                    return;
                }

                DelaPanel Pane = PanelesList[i];
                if (i < Count)
                {
                    insert_to_dr(DataList[i + CacheIndex].Value, Pane);
                }
                else
                {
                    Pane.ClearAll();
                }
            }

            if (IsFilterMode())
            {
                if (FilterFirstIndex == FilterDataList.Count - RowCount)
                {
                    Tipborder.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (FirstIndex == BigDataList.Count - RowCount)
                {
                    Tipborder.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Shows the tip once and slides it up over one second, from one tip height below to its
        /// place; a tip that is already visible is left alone, so the animation does not restart.
        /// </summary>
        private void ShowTipMessage()
        {
            if (Tipborder.Visibility == System.Windows.Visibility.Visible)
            {
                return;
            }

            Tipborder.Visibility = System.Windows.Visibility.Visible;
            TranslateTransform transform = new TranslateTransform();
            DoubleAnimation animation = new DoubleAnimation();
            Duration duration = new Duration(TimeSpan.FromSeconds(1));
            Tipborder.RenderTransform = transform;
            transform.Y = Tipborder.ActualHeight;
            animation.To = 0;
            animation.Duration = duration;
            transform.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        private void ClearAllRowData()
        {
            foreach (DelaPanel Pane in PanelesList)
            {
                Pane.ClearAll();
            }
        }

        /// <summary>
        /// Returns the row position of the focused panel, or -1 when no row is selected.
        /// </summary>
        private int GetIndex()
        {
            foreach (DelaPanel pane in PanelesList)
            {
                if (pane.IsFocus)
                {
                    return pane.Index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Writes Helpers.IsDown under _lock: true after scrolling down, false after scrolling up.
        /// </summary>
        private void SetIsDown(bool flag)
        {
            lock (_lock)
            {
                Helpers.IsDown = flag;
            }
        }

        /// <summary>
        /// Preview click handler: clears the selection, then selects the first visible panel under
        /// the mouse and moves keyboard focus to WrapDealPanel so that later keys reach
        /// GridKeyDown. A click outside all rows leaves nothing selected and broadcasts nothing.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool FoundOne = false;
            int Index = GetIndex();
            if (Index >= 0)
            {
                PanelesList[Index].UnFocus();
            }

            foreach (DelaPanel pane in PanelesList)
            {
                if (pane.Visibility == System.Windows.Visibility.Visible)
                {
                    // The mouse position is converted into the panel's own coordinates before hit
                    // testing.
                    Point offsetParent = pane.TranslatePoint(new Point(0, 0), this);
                    Point offsetMouse = Mouse.GetPosition(this);
                    if (pane.InputHitTest(new Point(offsetMouse.X - offsetParent.X, offsetMouse.Y - offsetParent.Y)) != null && !FoundOne)
                    {
                        pane.SetFocus();
                        FoundOne = true;
                        WrapDealPanel.Focus();
                    }
                    else
                    {
                        pane.UnFocus();
                    }
                }
            }

            if (FoundOne)
            {
                UpdateSelectChanged();
            }
        }

        /// <summary>
        /// On a double-click over the rows, records a goto_page operation, opens the quotation page
        /// and casts the current security through keyboard_elf_result_cast.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point offsetParent = WrapDealPanel.TranslatePoint(new Point(0, 0), this);
            Point offsetMouse = Mouse.GetPosition(this);
            if (WrapDealPanel.InputHitTest(new Point(offsetMouse.X - offsetParent.X, offsetMouse.Y - offsetParent.Y)) != null)
            {
                var args = new KeyboardElfResultCastArgs()
                {
                    new_security = _security,
                    from_type = where_from_type.big_transaction_history
                };

                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.unknown, BratenorUserInput.unknown);
                //先打包成oa事件，再goto_page,
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, ParentWindow);
            }
        }

        /// <summary>
        /// Wheel down moves the selection down and wheel up moves it up, through the same methods
        /// as the arrow keys.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Key j = Key.None;
            if (e.Delta < 0)
            {
                j = Key.PageDown;
            }
            else
            {
                j = Key.PageUp;
            }

            int wheelCount = 1;
            // With RowCount 1, wheelCount becomes 0 and the selection does not move.
            if (wheelCount >= RowCount)
            {
                wheelCount = RowCount - 1;
            }

            if (j == Key.PageUp && !IsKeyOrPageUp)//避免太快点击PageUp,导致FirstIndex == PrevFirstIndex
            {
                DoKeyUp(wheelCount, true);
            }
            else if (j == Key.PageDown)
            {
                DoKeyDown(wheelCount, true);
            }
        }

        /// <summary>
        /// First step of the load chain. It cancels any pending realtime request and then, for a
        /// good security with rows to fill, asks for the previous close; on success it starts
        /// request_transaction_history_data. A reply without the security stops the chain, and a
        /// failure shows its message in a message box.
        /// </summary>
        private void request_code_name()
        {
            if (_code_name_requestor != null)
            {
                _code_name_requestor.Cancel();
                _code_name_requestor = null;
            }

            if (security.IsBad || RowCount <= 0)
            {
                return;
            }

            Security[] items = new Security[] { _security };
            var args = new RealtimeRequestArgs(items, _fields);
            _code_name_requestor = DataService.Current.Provider.SendRequest(args);
            _code_name_requestor.DoneUI((req, data) =>
            {
                var RealtimeData = data as RealtimeReplyData;
                if (!RealtimeData.data.ContainsKey(_security))
                {
                    return;
                }

                pre_close = RealtimeData.data[_security][QuoteField.prev_close].ValueAs<double>();
                request_transaction_history_data();
                req.Cancel();
                _code_name_requestor = null;
            });

            _code_name_requestor.FailUI((_, data) =>
            {
                MessageBox.Show(data.message);
            });

            // Example: a market with 3 decimal digits gives "F3".
            _price_format = "F" + _security.Market.Info.DecimalDigits.ToString();
        }

        /// <summary>
        /// Returns display text for the trade field chosen by text_id; unknown ids give an empty
        /// string.
        /// </summary>
        public string to_text_convert(transaction_list trade, string text_id)
        {
            switch (text_id)
            {
                case "time":
                    return trade.m_time;

                case "price":
                    if (trade.m_price == string.Empty || trade.m_price.Length == 0)
                    {
                        return trade.m_price;
                    }

                    var val = Convert.ToDouble(trade.m_price);
                    var str = string.Empty;
                    // Without a market format, the price is padded to width 7 with two decimals,
                    // so 3.5 becomes "   3.50".
                    if (string.IsNullOrEmpty(_price_format))
                    {
                        str = String.Format("{0,7:f2}", val);
                    }
                    else
                    {
                        str = val.ToString(_price_format);
                    }

                    return str;

                case "count":
                    return trade.m_count;

                default:
                    return "";
            }
        }

        /// <summary>
        /// Fills the header labels, stacks the title bar, header and rows from the top of
        /// MainDockPanel, and wires the keyboard, wheel and mouse handlers. Key input reaches
        /// GridKeyDown through WrapDealPanel, which OnMouseLeftButtonDown focuses.
        /// </summary>
        private void InitPageGrid()
        {
            GridHeaderPanle.timeLab.HorizontalAlignment = HorizontalAlignment.Center;
            GridHeaderPanle.priceLab.HorizontalAlignment = HorizontalAlignment.Center;
            GridHeaderPanle.bitcountLab.SetForegroundKey("Brush.Text");
            GridHeaderPanle.timeLab.TextAlignment = TextAlignment.Center;
            GridHeaderPanle.timeLab.Text = DEAL_TIME;
            GridHeaderPanle.priceLab.Text = PRICE;
            GridHeaderPanle.countLab.Text = COUNT;
            GridHeaderPanle.bitcountLab.Text = BIDS_COUNT;

            DockPanel.SetDock(dockpanel_title, Dock.Top);
            DockPanel.SetDock(GridHeaderPanle, Dock.Top);
            DockPanel.SetDock(WrapDealPanel, Dock.Top);
            MainDockPanel.Children.Add(dockpanel_title);
            MainDockPanel.Children.Add(GridHeaderPanle);
            MainDockPanel.Children.Add(WrapDealPanel);
            WrapDealPanel.PreviewKeyDown += new KeyEventHandler(GridKeyDown);
            WrapDealPanel.PreviewMouseWheel += new MouseWheelEventHandler(OnMouseWheel);
            // The double-click path uses the bubbling MouseLeftButtonDown with ClickCount 2, while
            // single clicks are handled in the preview handler.
            MouseLeftButtonDown += (sender, e) => { if (e.ClickCount == 2) OnMouseDoubleClick(sender, e); };
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
        }

        /// <summary>
        /// Builds the filter strip: a checkbox plus lower and upper volume boxes, all hidden until
        /// security_request_data reveals them.
        /// </summary>
        private void InitTitleBar()
        {
            dockpanel_title.LastChildFill = true;
            SecondPanle = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Hidden };
            CheckBigBox = new CheckBox() { Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, IsTabStop = false };
            CheckBigBox.SetContentKey("BigTradeHistory.Filter");
            TextBlock XXTipblock = new TextBlock() { Margin = new Thickness(10, 0, 5, 0) };
            XXTipblock.SetResourceReference(TextBlock.TextProperty, "BigTradeHistory.DDXX");
            DownTexbox = MakeTexBox();
            // Any edit hides the tip and applies the new lower bound at once; text that does not
            // parse becomes 0, which clears the bound.
            DownTexbox.TextChanged += (sender, e) =>
                {
                    Tipborder.Visibility = Visibility.Collapsed;
                    int down = 0;
                    int.TryParse(DownTexbox.Text, out down);
                    DownVolumeCount = down;
                };

            TextBlock SXTipBlock = new TextBlock() { Margin = new Thickness(10, 0, 5, 0) };
            SXTipBlock.SetResourceReference(TextBlock.TextProperty, "BigTradeHistory.DDSX");
            UpTexbox = MakeTexBox();
            UpTexbox.TextChanged += (sender, e) =>
            {
                Tipborder.Visibility = Visibility.Collapsed;
                int up = 0;
                int.TryParse(UpTexbox.Text, out up);
                UpVolumeCount = up;
            };

            // Unticking disables the boxes and returns to the full list at its newest trades; the
            // thresholds are kept for the next tick.
            CheckBigBox.Unchecked += (sender, e) =>
            {
                DownTexbox.IsEnabled = false;
                UpTexbox.IsEnabled = false;
                CurrentMode = BigMode.Common;
                FirstIndex = BigDataList.Count - RowCount;
            };

            // The first tick requests history for filtering; later ticks refilter the cached
            // BigDataList.
            CheckBigBox.Checked += (sender, e) =>
            {
                DownTexbox.IsEnabled = true;
                UpTexbox.IsEnabled = true;
                CurrentMode = BigMode.Filter;
                if (!IsAlreadyFilterMode)
                {
                    RequestAllHistoryData();
                }
                else
                {
                    UpdateConditionCache(UpVolumeCount, DownVolumeCount);
                }

                IsAlreadyFilterMode = true;
            };

            SecondPanle.Children.Add(CheckBigBox);
            SecondPanle.Children.Add(XXTipblock);
            SecondPanle.Children.Add(DownTexbox);
            SecondPanle.Children.Add(SXTipBlock);
            SecondPanle.Children.Add(UpTexbox);
            Border SecondPanleBorder = new Border() { Child = SecondPanle, Padding = new Thickness(0, 3, 0, 3) };
            DockPanel.SetDock(SecondPanleBorder, Dock.Left);
            dockpanel_title.Children.Add(SecondPanleBorder);
            SecondPanleBorder.SetBorderBrushKey("Brush.GridLine");
        }

        /// <summary>
        /// DataGrid column factory: binds a text column to the generated property, centres the
        /// price column and right-aligns the others with 3 pixels of right padding. Every column
        /// except time is coloured through color_convert with type_id 0.
        /// </summary>
        private void BindTemplateColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn tcol = new DataGridTextColumn();
            Style CellStyle = Theme.MakeCellStyleCopy();
            Style MyStyle = new Style(typeof(TextBlock));
            MyStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

            Binding bind = new Binding(e.PropertyName);
            tcol.Binding = bind;
            DataGridColumnHeader Header = new DataGridColumnHeader() { Content = e.PropertyName };
            if (e.PropertyName == PRICE)
            {
                Header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                MyStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            }
            else
            {
                Header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                MyStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                MyStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0, 0, 3, 0)));
            }

            tcol.Header = Header;

            Binding cbind = new Binding(e.PropertyName);
            color_convert MyConverter = new color_convert();
            cbind.Converter = MyConverter;
            MyConverter.type_id = 0;
            if (e.PropertyName != DEAL_TIME)
            {
                CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, cbind));
            }

            tcol.CellStyle = CellStyle;
            tcol.ElementStyle = MyStyle;
            e.Column = tcol;
        }

        /// <summary>
        /// DataGrid template column that shows an image and a text docked right, each bound to the
        /// same property through SpecialConvert: _id 2 for the image source, 1 for the text and 3
        /// for the foreground.
        /// </summary>
        private void BindTemplateColumnWithCount(DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridColumnHeader Header = new DataGridColumnHeader() { Content = e.PropertyName };
            Header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
            DataGridTemplateColumn tcol = new DataGridTemplateColumn() { Header = Header };
            DataTemplate mydt = new DataTemplate();
            FrameworkElementFactory fefLabel = new FrameworkElementFactory(typeof(DockPanel));
            fefLabel.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            fefLabel.SetValue(DockPanel.LastChildFillProperty, false);
            FrameworkElementFactory tb = new FrameworkElementFactory(typeof(TextBlock));

            tb.SetValue(DockPanel.DockProperty, Dock.Right);
            FrameworkElementFactory img = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
            img.SetValue(DockPanel.DockProperty, Dock.Right);
            SpecialConvert econvert = new SpecialConvert();
            Binding ebind = new Binding(e.PropertyName) { Converter = econvert };
            econvert._id = 3;
            tb.SetValue(TextBlock.ForegroundProperty, ebind);

            SpecialConvert sconvert = new SpecialConvert();
            Binding sbind = new Binding(e.PropertyName) { Converter = sconvert };
            sconvert._id = 1;
            tb.SetValue(TextBlock.TextProperty, sbind);

            SpecialConvert iconvert = new SpecialConvert();
            Binding ibind = new Binding(e.PropertyName) { Converter = iconvert };
            iconvert._id = 2;
            img.SetValue(System.Windows.Controls.Image.SourceProperty, ibind);
            img.SetValue(System.Windows.Controls.Image.HeightProperty, (double)(12));
            img.SetValue(System.Windows.Controls.Image.MarginProperty, new Thickness(2, 2, 2, 1));
            img.SetValue(System.Windows.Controls.Image.VerticalAlignmentProperty, VerticalAlignment.Center);
            fefLabel.AppendChild(img);
            fefLabel.AppendChild(tb);
            mydt.VisualTree = fefLabel;
            tcol.CellTemplate = mydt;
            e.Column = tcol;
        }

        /// <summary>
        /// Maps the trade's bids text ("1", "5" or "0") to a drawing resource key; any other value
        /// gives an empty key.
        /// </summary>
        private string GetMark(transaction_list trade)
        {
            if (trade.bids == "1")
            {
                return "DrawingGroup.TradeDownArrowGreen";
            }

            if (trade.bids == "5")
            {
                return "DrawingGroup.TradeUpArrowRise";
            }

            if (trade.bids == "0")
            {
                return "DrawingGroup.TradeUpArrowWhite";
            }

            return "";
        }

        /// <summary>
        /// Gives a 5-pixel left margin for the marked bids values "1", "5" and "0", and none
        /// otherwise.
        /// </summary>
        private Thickness GetThickness(transaction_list trade)
        {
            if (trade.bids == "1")
            {
                return new Thickness(5, 1, 1, 1);
            }

            if (trade.bids == "5" || trade.bids == "0")
            {
                return new Thickness(5, 1, 1, 1);
            }

            return new Thickness(0);
        }

        /// <summary>
        /// Template column that renders a label whose content and font size both come from the
        /// property through SpecialConvert, with _id 4 and 5.
        /// </summary>
        private void BindTemplateColumnWithTime(DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridColumnHeader Header = new DataGridColumnHeader() { Content = e.PropertyName };
            Header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            DataGridTemplateColumn tcol = new DataGridTemplateColumn() { Header = Header };

            Style CellStyle = Theme.MakeCellStyleCopy();
            DataTemplate mydt = new DataTemplate();
            FrameworkElementFactory label = new FrameworkElementFactory(typeof(Label));
            label.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);

            Binding contentBinding = new Binding(e.PropertyName);
            SpecialConvert sconvert = new SpecialConvert();
            contentBinding.Converter = sconvert;
            sconvert._id = 4;
            label.SetValue(Label.ContentProperty, contentBinding);

            label.SetValue(Label.PaddingProperty, new Thickness(0));

            Binding fontBinding = new Binding(e.PropertyName);
            SpecialConvert sizeconvert = new SpecialConvert();
            fontBinding.Converter = sizeconvert;
            sizeconvert._id = 5;
            label.SetValue(Label.FontSizeProperty, fontBinding);

            mydt.VisualTree = label;
            tcol.CellTemplate = mydt;
            e.Column = tcol;
        }

        /// <summary>
        /// Creates a threshold box that stays disabled until filtering is ticked and holds at most
        /// 7 characters. It accepts digits only, as judged by formulas.isNumberic, with no leading
        /// zero and no spaces; Escape sends a VK_F1 key event.
        /// </summary>
        public TextBox MakeTexBox()
        {
            TextBox box = new TextBox() { Text = "", MinWidth = 70, IsTabStop = false, IsEnabled = false, MaxLength = 7 };
            box.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    OS.SendKeyboardEvent(VK_F1, 0, 0, 0);
                }

                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };

            box.PreviewTextInput += (sender, e) =>
            {
                if (!formulas.isNumberic(e.Text))
                {
                    e.Handled = true;
                }

                // A "0" typed into an empty box is rejected, so the value never starts with zero.
                if (box.Text.Length == 0 && e.Text == "0")
                {
                    box.Text = "";
                    e.Handled = true;
                }
            };

            return box;
        }

        /// <summary>
        /// Replaces both the request and the subscription: a history request built with zero
        /// counts, handled as KeyAction.Filter, plus a fresh subscription.
        /// </summary>
        private void RequestAllHistoryData()
        {
            if (_history_subscriptor != null)
            {
                _history_subscriptor.Cancel();
                _history_subscriptor = null;
            }

            if (_history_requestor != null)
            {
                _history_requestor.Cancel();
                _history_requestor = null;
            }

            IsKeyOrPageUp = false;
            TradeHistoryRequestArgs trans_requestargs = new TradeHistoryRequestArgs(_security, 0, 0, TradeFields);
            _history_requestor = DataService.Current.Provider.SendRequest(trans_requestargs);

            _history_requestor.DoneUI((_, data) =>
            {
                DoHistoryData(data as TradeHistoryReplyData, KeyAction.Filter);
            });

            var _requestargs = new TransactionHistorySubscriptionArgs("big_transaction_history_module.request_transaction_history_data", _security, TradeFields);

            _history_subscriptor = Weldalio.Sdk.DataService.Current.Provider.SendSubscription(_requestargs).
                SetPushHandlerByUiThread((_, data) =>
                {
                    done_subscribe_data(data, KeyAction.Subscribe);
                }) as TransactionHistorySubscriptor;
        }

        /// <summary>
        /// Merges a history reply into BigDataList. The first record's transaction_count seeds the
        /// matching baseline, so that record would show a per-trade count of 0. It is dropped for
        /// the initial load when the reply holds more than was requested, and for older pages when
        /// the reply is full. After storing, the list is resorted by time, GetFirstIndex positions
        /// the window and the selection is broadcast.
        /// </summary>
        public void DoHistoryData(TradeHistoryReplyData reply, KeyAction KeyAction)
        {
            int ReplyCount = reply.data.Count;
            // An empty reply clears the pending flag; for the initial load, setting FirstIndex to
            // 0 repaints and so clears every row.
            if (ReplyCount == 0)
            {
                IsKeyOrPageUp = false;
                if (KeyAction == KeyAction.None)
                {
                    FirstIndex = 0;
                }

                return;
            }

            // Example: a first record with cumulative count 1200 sets the baseline to 1200, and a
            // next record at 1203 then shows 3.
            var pre_bid_count = reply.data[0].Item2[QuoteField.transaction_count].ValueAs<double>();
            if (!Double.IsNaN(pre_bid_count))
            {
               	if(KeyAction.Equals(KeyAction.PageUp)||KeyAction.Equals(KeyAction.KeyUp))  
                	PreBidCountUp = (int)pre_bid_count;
                else
                	PreBidCount = (int)pre_bid_count;
            }

            if (KeyAction.Equals(KeyAction.None) && ReplyCount > RequestCount)
                reply.data.RemoveAt(0);

            // Older pages also lose their last record; with count + 2 requested and both ends
            // removed, count records join the list.
            if (KeyAction == KeyAction.KeyUp || KeyAction == KeyAction.PageUp)
            {
                if (ReplyCount >= RequestCount)
                    reply.data.RemoveAt(0);
                reply.data.RemoveAt(reply.data.Count - 1);
            }

            // The filter load replaces the whole list; other loads append to it.
            if (KeyAction == KeyAction.Filter)
            {
                BigDataList.Clear();
            }

            foreach (var perTradeHistory in reply.data)
            {
                SaveaDataToDir(perTradeHistory, KeyAction);
            }

            // Sorting by time ascending puts older pages, which were appended at the end, in front
            // of the newer trades.
            BigDataList.Sort((KeyValuePair<DateTime, transaction_list> rep1, KeyValuePair<DateTime, transaction_list> rep2) =>
            {
                return rep1.Key > rep2.Key ? 1 : (rep1.Key == rep2.Key ? 0 : -1);
            });

            GetFirstIndex(KeyAction);
            IsKeyOrPageUp = false;
            UpdateSelectChanged();
        }

        /// <summary>
        /// Converts one raw record into a transaction_list and appends it to BigDataList, and also
        /// to FilterDataList when it is a push that passes the filter. Missing (NaN) values become
        /// empty text. The per-trade count is the cumulative count minus the previous record's,
        /// using PreBidCountUp for older pages and PreBidCount otherwise.
        /// </summary>
        public void SaveaDataToDir(Tuple<DateTime, Dictionary<Field, FieldValue>> trade_data, KeyAction KeyAction)
        {
            DateTime date_time = trade_data.Item1;
            var my_trade = new transaction_list("", "", "", "");
            var my_price = trade_data.Item2[QuoteField.latest].ValueAs<double>();
            var my_count = trade_data.Item2[QuoteField.latest_transaction_volume].ValueAs<double>();
            var my_bids = trade_data.Item2[QuoteField.volclass].ValueAs<double>();
            var my_bidscount = trade_data.Item2[QuoteField.transaction_count].ValueAs<double>();
            string check_price = string.Empty;
            string check_count = string.Empty;
            string check_bids = string.Empty;
            string check_bidscount = string.Empty;
            if (!double.IsNaN(my_price))
            {
                check_price = my_price.ToString();
            }

            if (!double.IsNaN(my_count))
            {
                check_count = my_count.ToString();
            }

            if (!double.IsNaN(my_bids))
            {
                check_bids = my_bids.ToString();
            }

            if (!double.IsNaN(my_bidscount))
            {
                check_bidscount = my_bidscount.ToString();
            }

            my_trade.m_bidscount = string.Empty;
            my_trade.intbids = (int)my_bids;
            if (!double.IsNaN(my_bidscount))
            {
                int bidscount = Convert.ToInt32(my_bidscount);
                if (KeyAction.Equals(KeyAction.PageUp)||KeyAction.Equals(KeyAction.KeyUp))
                {
                    // Example: a baseline of 1200 and a record at 1205 give "5", and the baseline
                    // moves to 1205.
                    int renew_bidscount = bidscount - PreBidCountUp;
                    PreBidCountUp = bidscount;
                    my_trade.m_bidscount = renew_bidscount.ToString();
                    my_trade.BidCount = bidscount;
                }
                else
                {
                    int renew_bidscount = bidscount - PreBidCount;
                    PreBidCount = bidscount;
                    my_trade.m_bidscount = renew_bidscount.ToString();
                    my_trade.BidCount = bidscount;
                }
            }

            if (date_time.ToString().Length >= 0)
            {
                string del_str = date_time.ToString("HH:mm:ss");
                my_trade.m_time = del_str;
                // A date in 1970, the Unix epoch year, yields blank time text.
                if (date_time.Year == 1970)
                {
                    my_trade.m_time = "";
                }
            }

            my_trade.bids = my_bids.ToString();
            int del_count = 0;
            if (check_count != "")
            {
                del_count = (int)my_count;
            }

            my_trade.Count = del_count;
            string bigCount = string.Empty;
            // Hong Kong and US markets show raw volume, with 10000 or more shown in thousands, so
            // 25400 becomes "25K". Futures and spot show raw volume. Other markets show volume
            // divided by ShareCountPerUnit, so 3000 with a unit of 100 gives "30".
            if (_security.Market == Markets.HongkongStock ||
                _security.Market == Markets.UsaNyse ||
                _security.Market == Markets.UsaAmes ||
                _security.Market == Markets.UsaNasdaqQ ||
                _security.Market == Markets.UsaNasdaqS ||
                _security.Market == Markets.HongkongStockG)
            {
                bigCount = del_count < 10000 ? del_count.ToString() : ((del_count / 1000) + "K");
            }
            else if (_security.Market.IsFutureOrSpot())
            {
                bigCount = del_count.ToString();
            }
            else
            {
                bigCount = (del_count / (long)security.Market.Info.ShareCountPerUnit).ToString();
            }

            // Volume, in units of ShareCountPerUnit for every market, is the value the filter
            // thresholds compare against.
            my_trade.Volume = (del_count / (int)security.Market.Info.ShareCountPerUnit);
            my_trade.m_count = bigCount;
            // Without a price, the volume text is blanked too.
            if (check_price.Length == 0)
            {
                my_trade.m_count = string.Empty;
            }

            my_trade.m_price = check_price;
            BigDataList.Add(new KeyValuePair<DateTime, transaction_list>(date_time, my_trade));
            // Only pushes are added here; loaded history reaches FilterDataList through
            // UpdateConditionCache.
            if (KeyAction.Equals(KeyAction.Subscribe) && IsFilterData(UpVolumeCount, DownVolumeCount, date_time, my_trade))
            {
                FilterDataList.Add(new KeyValuePair<DateTime, transaction_list>(date_time, my_trade));
            }
        }

        /// <summary>
        /// Tests a single trade against the thresholds by the same rules as UpdateConditionCache.
        /// Both bounds set means down ≤ Volume ≤ up, only down means Volume ≥ down, only up means
        /// Volume ≤ up, and neither means no match.
        /// </summary>
        private bool IsFilterData(int up, int down, DateTime time, transaction_list item)
        {
            if (up == 0 && down == 0)
            {
                return false;
            }

            if ((up > 0) && (down > 0))
            {
                if ((item.Volume >= down) && (item.Volume <= up))
                {
                    return true;
                }
            }
            else if (down > 0 && up == 0)
            {
                if (item.Volume >= down)
                {
                    return true;
                }
            }
            else if ((down == 0) && (up > 0))
            {
                if (item.Volume <= up)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Setting either bound immediately recomputes the filtered list with the current value of
        /// the other bound.
        /// </summary>
        private int DownVolumeCount
        {
            get
            {
                return _DownVolumeCount;
            }
            set
            {
                _DownVolumeCount = value;
                UpdateConditionCache(UpVolumeCount, value);
            }
        }

        private int UpVolumeCount
        {
            get
            {
                return _UpVolumeCount;
            }
            set
            {
                _UpVolumeCount = value;
                UpdateConditionCache(value, DownVolumeCount);
            }
        }

        /// <summary>
        /// Rebuilds FilterDataList from BigDataList for the given bounds and, when filtering is
        /// active, shows its newest trades. With both bounds zero, the full list is shown at its
        /// newest trades instead and FilterDataList keeps its old content. Example: down 500 and up
        /// 0 keep the trades with Volume 500 or more.
        /// </summary>
        private void UpdateConditionCache(int up, int down)
        {
            if (up == 0 && down == 0)
            {
                FirstIndex = (BigDataList.Count - RowCount);
                return;
            }

            FilterDataList.Clear();
            foreach (var tradeHistory in BigDataList)
            {
                if ((up > 0) && (down > 0))
                {
                    if ((tradeHistory.Value.Volume >= down) && (tradeHistory.Value.Volume <= up))
                    {
                        FilterDataList.Add(new KeyValuePair<DateTime, transaction_list>(tradeHistory.Key, tradeHistory.Value));
                    }
                }
                else if (down > 0 && up == 0)
                {
                    if (tradeHistory.Value.Volume >= down)
                    {
                        FilterDataList.Add(new KeyValuePair<DateTime, transaction_list>(tradeHistory.Key, tradeHistory.Value));
                    }
                }
                else if ((down == 0) && (up > 0))
                {
                    if (tradeHistory.Value.Volume <= up)
                    {
                        FilterDataList.Add(new KeyValuePair<DateTime, transaction_list>(tradeHistory.Key, tradeHistory.Value));
                    }
                }
            }

            if (IsFilterMode())
            {
                int filter_first_index = (FilterDataList.Count - RowCount);
                FilterFirstIndex = filter_first_index;
            }
        }

        /// <summary>
        /// Finds the trade under the selected row in the active list. It sends that trade's
        /// timestamp, price, raw volume and per-trade count to every ITradeTimeSettable in the
        /// parent layout that is also IGroupable, shares this widget's CastGroup and is not this
        /// widget. Nothing is sent without a selection or when the row lies past the list's end.
        /// </summary>
        private void UpdateSelectChanged()
        {
            int index = GetIndex();
            if (index < 0)
            {
                return;
            }

            int firstindex = IsFilterMode() ? FilterFirstIndex : FirstIndex;
            List<KeyValuePair<DateTime, transaction_list>> datalist = IsFilterMode() ? FilterDataList : BigDataList;
            var relatied_index = index + firstindex;
            if (relatied_index < 0 || relatied_index >= datalist.Count)
            {
                return;
            }

            var date_trade = datalist[relatied_index];
            var del_time = (int)date_trade.Key.to_timestamp();
            foreach (var child in Helpers.find_visual_children<ITradeTimeSettable>(ParentLayout))
            {
                if (child is IGroupable)
                {
                    var wgt = child as IGroupable;
                    if (wgt.CastGroup == CastGroup && wgt != this)
                    {
                        // Unparsable price or count text is sent as 0.
                        var price = 0.0;
                        double.TryParse(date_trade.Value.m_price, out price);
                        var mybidscount = 0;
                        int.TryParse(date_trade.Value.m_bidscount, out mybidscount);
                        child.SetCurTime(del_time, price, date_trade.Value.Count, mybidscount);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing while no rows fit; otherwise restarts the load chain.
        /// </summary>
        public override void StartDataFeed()
        {
            if (RowCount == 0)
            {
                return;
            }

            security_request_data();
        }

        /// <summary>
        /// Cancels the realtime request, the history request and the subscription, empties both
        /// lists and resets filtering to its unticked state. Clearing the checkbox also runs its
        /// Unchecked handler if it was ticked, which disables the threshold boxes.
        /// </summary>
        public override void StopDataFeed()
        {
            if (_history_requestor != null)
            {
                _history_requestor.Cancel();
            }

            if (_history_subscriptor != null)
            {
                _history_subscriptor.Cancel();
                _history_subscriptor = null;
            }

            if (_code_name_requestor != null)
            {
                _code_name_requestor.Cancel();
            }

            BigDataList.Clear();
            FilterDataList.Clear();
            Tipborder.Visibility = Visibility.Collapsed;
            CheckBigBox.IsChecked = false;
            CurrentMode = BigMode.Common;
            IsAlreadyFilterMode = false;
            RequestCount = 0;
            IsKeyOrPageUp = false;
        }

        /// <summary>
        /// When the two-character market code appears at position 1 of the current security's
        /// market text, clears every row and calls RestartDataFeed.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !_security.IsBad)
            {
                if (_security.Market.ToString().IndexOf(market) == 1)
                {
                    ClearAllRowData();
                    RestartDataFeed();
                }
            }
        }
    }
}
