/*
 * Shows the first ask and bid level of one futures contract: price, volume, the volume change
 * since the previous update, and a two-colour bar comparing the two volumes. Setting Security
 * starts the feed when the widget is visible. StartDataFeed first awaits a one-off snapshot
 * request, which also carries the previous settlement. It then subscribes to pushes without that
 * field. Both paths end in UpdateQuotation on the UI thread, which fills the labels found through
 * _fieldValueDic and keeps the last volumes per contract for the diff labels and bar widths.
 * Language changes that arrive while hidden are queued and replayed when the widget becomes
 * visible.
 */
using NotifyMessageCode = Weldalio.Widgets.B2B.NotifyMessageCode;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UGC.Service;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Builds its whole visual tree in code: fields create the controls, the constructor wraps
    /// mainGrid in a UserControl, and InitView and InitData wire layout, events and field mappings.
    /// </summary>
    public class FutureOneBidAskWidget : Widget, ISecuritySettable, ISetFields, IWeekEventLanguage
    {
        /// <summary>
        /// Four auto-height rows by four equal star columns. Row 0 holds the progress bar, row 2
        /// the ask level and row 3 the bid level, and row 1 stays empty.
        /// </summary>
        Grid mainGrid = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };

        /// <summary>
        /// The bid and ask bars are 3 pixels high. Their widths are set in UpdateQuotation from the
        /// two first-level volumes.
        /// </summary>
        private Rectangle _bidBar = new Rectangle { Height = 3 };
        private Rectangle _askBar = new Rectangle { Height = 3 };
        /// <summary>
        /// Holds the two bars side by side in auto-width columns, ask in column 0 and bid in column
        /// 1, so their widths add up to the bar's rendered width.
        /// </summary>
        private Grid _progressBar = new Grid();

        Label lblAskPrice1Name = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = FontWeights.Bold
        };
        TextBlock txtAskPrice1 = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        Label lblAskPrice1 = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = FontWeights.Bold
        };
        Label lblAskCount1 = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        /// <summary>
        /// Shows the signed change of the first ask volume since the last update;
        /// SetFirstAskAndBidDiffCount fills it.
        /// </summary>
        Label _askCountDiff1Label = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
        };

        Label lblBidPrice1Name = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = FontWeights.Bold
        };
        TextBlock txtBidPrice1 = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        Label lblBidPrice1 = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = FontWeights.Bold
        };
        Label lblBidCount1 = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
        };

        Label _bidCountDiff1Label = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        /// <summary>
        /// Starts as BadSecurity, so StartDataFeed does nothing until a valid contract is assigned.
        /// </summary>
        Security _security = Security.BadSecurity;

        /// <summary>
        /// Maps the two price fields to their caption labels, whose text is translated in InitData
        /// and again on language change.
        /// </summary>
        Dictionary<Field, Label> _fieldNameDic = new Dictionary<Field, Label>();
        /// <summary>
        /// Maps each displayed quote field to the label that shows its value. Its keys also become
        /// the subscription field list, and fields missing from it are ignored in UpdateQuotation.
        /// </summary>
        Dictionary<Field, Label> _fieldValueDic = new Dictionary<Field, Label>();

        /// <summary>
        /// Shared by the snapshot request and the push subscription. RequestQuotation adds
        /// pre_settlement and SubscribQuotation removes it again, so the list differs between the
        /// two calls.
        /// </summary>
        private List<QuoteField> _subscribeFields = new List<QuoteField>();
        /// <summary>
        /// Active push subscriptions. They are stopped and cleared before every new subscription
        /// and in StopDataFeed, so only one set of jobs feeds the widget.
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();

        /// <summary>
        /// Records the id of the thread that runs the field initializers, which is the constructing
        /// thread. IsUiThread compares against it.
        /// </summary>
        private int UiThread = Thread.CurrentThread.ManagedThreadId;
        private readonly object _deferred_lock = new object();
        /// <summary>
        /// Language-change notices received while hidden. Each code is stored at most once, and the
        /// list is emptied when the widget becomes visible.
        /// </summary>
        private List<NotifyMessageCode> nofity_messages = new List<NotifyMessageCode>();

        public Security Security
        {
            get { return _security; }
            // Assigning the same or an invalid security is ignored, so the feed is not restarted
            // needlessly.
            set
            {
                if (_security == value || Security.IsNullOrBad(value))
                    return;

                _security = value;

                // The widget is shown only for markets where ShouldHiddenFiveQuotation returns
                // true and whose contract code does not contain "8888". In every other case it
                // collapses.
                if (value.Market.ShouldHiddenFiveQuotation() && !_security.Code.ToString().Contains("8888"))
                    Visibility = Visibility.Visible;
                else Visibility = Visibility.Collapsed;


                // Clears any hover underline left on the price text from the previous contract.
                RemoveTextBlockDecoration();

                // A collapsed or unloaded widget does not start the feed here.
                if (IsVisible) StartDataFeed();
            }
        }
        /// <summary>
        /// Undoes the underline added by TextBlock_MouseEnter on both price texts.
        /// </summary>
        private void RemoveTextBlockDecoration()
        {
            txtAskPrice1.TextDecorations = null;
            txtBidPrice1.TextDecorations = null;
        }

        /// <summary>
        /// Always reports false, and assignments are discarded.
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
        /// True only on the thread that constructed the widget. RequestQuotation uses it to decide
        /// whether it must marshal through the Dispatcher.
        /// </summary>
        public bool IsUiThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == UiThread; }
        }
        /// <summary>
        /// Last first-level volumes keyed by upper-case "CODE_ASK1" and "CODE_BID1" strings, for
        /// example "ABC_ASK1" for code abc. They feed both the diff labels and the bar widths.
        /// </summary>
        private Dictionary<string, int> _lastSecurityToBuySellCount = new Dictionary<string, int>();
        /// <summary>
        /// Previous settlement, taken only from snapshot replies, not from pushes. It is passed to
        /// the order helper when a price is clicked.
        /// </summary>
        double preSettlement = 0.0;
        public FutureOneBidAskWidget(ViewableModule parent_module)
             : base(parent_module)
        {
            // The layout must exist before InitView adds rows, columns and children to mainGrid.
            Child = CreateDefaultLayout();

            InitView();
            InitData();

            // Becoming visible only replays queued language notices; it does not start the data
            // feed.
            IsVisibleChanged += OnVisibleChanged;
        }

        /// <summary>
        /// e.NewValue holds the new IsVisible value. Only the hidden-to-visible transition is
        /// handled.
        /// </summary>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                handle_nofify_messages();
            }
        }

        /// <summary>
        /// Attached only to the two price labels, whose Content is the price TextBlock. It opens
        /// the order helper at the label's screen position with the clicked price.
        /// </summary>
        private async void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Does nothing unless the order-assistant option is enabled and the contract is not
            // blocked for this order type. The same two checks guard the hover handlers.
            if (!Helpers.GetSpecialConfig(Functions.FutureOrderAssistant, false))
                return;
            if (Weldalio.Sdk.FutureHelper.IsForbidQuamevikOrder(_security, out var unavailableSecurity))
                return;

            // Reacts only to a left click while the right button is up.
            if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
            {
                Label parent = sender as Label;
                TextBlock txt = parent.Content as TextBlock;
                // Gets the label's top-left corner relative to the main window's client area and
                // then shifts it to screen coordinates.
                var point = parent.TranslatePoint(new Point(0, 0), System.Windows.Application.Current.MainWindow);
                if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    // When maximized, the offset of the working area of the screen under the
                    // cursor is used instead of the window's Left and Top.
                    var screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                    point.X = point.X + screen.WorkingArea.X;
                    point.Y = point.Y + screen.WorkingArea.Y;
                }
                else
                {
                    // In normal state the window's Left and Top give the offset; for example, a
                    // point at (40,10) in a window at (100,200) becomes (140,210).
                    point.X = point.X + System.Windows.Application.Current.MainWindow.Left;
                    point.Y = point.Y + System.Windows.Application.Current.MainWindow.Top;
                }
                // unavailableSecurity comes from the IsForbidQuamevikOrder call above and is
                // converted asynchronously into the code passed to the helper.
                string code = await FutureHelper.GetQuamevikOrderCode(unavailableSecurity);
                // A comma-joined argument string: the screen point text, the order code, the
                // clicked price text and the previous settlement.
                string args = point.ToString() + "," + code + "," + txt.Text + "," + preSettlement.ToString();
                var arg = new FutureHelperCommandArg
                {
                    CommandType = FutureCommandType.金融期货下单助手,
                    MessageType = CommandMessageType.Create,
                    MessageArg = new object[] { args },
                };
                // Sends the create command to the future helper with the main window as the
                // command target.
                ConsoleCommands.future_helper_command.command.Execute(arg, System.Windows.Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Removes the hover underline. It is skipped under the same conditions as the click
        /// handler, so an underline shows only when clicking would act.
        /// </summary>
        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!Helpers.GetSpecialConfig(Functions.FutureOrderAssistant, false))
                return;
            if (Weldalio.Sdk.FutureHelper.IsForbidQuamevikOrder(_security, out var unavailableSecurity))
                return;
            (sender as TextBlock).TextDecorations = null;
        }

        /// <summary>
        /// Underlines the price text on hover to show that it can be clicked.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!Helpers.GetSpecialConfig(Functions.FutureOrderAssistant, false))
                return;
            if (Weldalio.Sdk.FutureHelper.IsForbidQuamevikOrder(_security, out var unavailableSecurity))
                return;
            (sender as TextBlock).TextDecorations = TextDecorations.Underline;
        }

        /// <summary>
        /// Lays out the grid, puts the price TextBlocks inside their labels, builds the bar and
        /// attaches the mouse handlers.
        /// </summary>
        private void InitView()
        {
            //Grid
            mainGrid.SetBackgroundKey(BrushKeys.F1);

            mainGrid.AddRows(
                GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto);

            mainGrid.AddColumns(
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star));

            // The TextBlocks carry the price text and the hover underline, while the surrounding
            // labels receive the clicks.
            lblAskPrice1.Content = txtAskPrice1;
            lblBidPrice1.Content = txtBidPrice1;

            _progressBar.AddRows(GridLength.Auto);
            _progressBar.AddColumns(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto));

            // The bid bar uses the rise brush and the ask bar the fall brush.
            _bidBar.SetResourceReference(Rectangle.FillProperty, BrushKeys.DataRise);
            _askBar.SetResourceReference(Rectangle.FillProperty, BrushKeys.DataFall);
            _progressBar.Children.Add(_bidBar);
            _progressBar.Children.Add(_askBar);

            Grid.SetRow(_bidBar, 0);
            Grid.SetColumn(_bidBar, 1);
            Grid.SetRow(_askBar, 0);
            Grid.SetColumn(_askBar, 0);

            // The bar sits at column 0, row 0 and spans all four columns.
            GridAddChild(mainGrid, _progressBar, 0, 0, 4, 1);

            //Ask
            GridAddChild(mainGrid, lblAskPrice1Name, lblAskPrice1, 0, 2);

            // In each level row, columns 0 and 1 hold the caption and price, column 2 the volume
            // and column 3 the volume change.
            GridAddChild(mainGrid, lblAskCount1, 2, 2);
            GridAddChild(mainGrid, _askCountDiff1Label, 3, 2);

            GridAddChild(mainGrid, lblBidPrice1Name, lblBidPrice1, 0, 3);
            GridAddChild(mainGrid, lblBidCount1, 2, 3);
            GridAddChild(mainGrid, _bidCountDiff1Label, 3, 3);

            txtAskPrice1.MouseEnter += TextBlock_MouseEnter;
            txtAskPrice1.MouseLeave += TextBlock_MouseLeave;
            txtBidPrice1.MouseEnter += TextBlock_MouseEnter;
            txtBidPrice1.MouseLeave += TextBlock_MouseLeave;
            lblAskPrice1.MouseDown += Label_MouseDown;
            lblBidPrice1.MouseDown += Label_MouseDown;
            AddPaddingToLabel();
        }
        /// <summary>
        /// Pads only labels that are direct children of mainGrid; the bar grid and the TextBlocks
        /// inside the price labels are not affected.
        /// </summary>
        private void AddPaddingToLabel()
        {
            foreach (var child in mainGrid.Children)
            {
                if (child is Label label)
                {
                    label.Padding = new Thickness(3);
                }
            }
        }
        /// <summary>
        /// Fills the field-to-label maps, sets the captions, fixes colours for single-colour fields
        /// and builds the subscription list. It must run before any request, because
        /// _subscribeFields starts empty.
        /// </summary>
        private void InitData()
        {
            _fieldNameDic.Add(QuoteFields.ask_price_1, lblAskPrice1Name);
            _fieldNameDic.Add(QuoteFields.bid_price_1, lblBidPrice1Name);

            _fieldValueDic.Add(QuoteFields.ask_price_1, lblAskPrice1);
            _fieldValueDic.Add(QuoteFields.ask_count_1, lblAskCount1);
            _fieldValueDic.Add(QuoteFields.bid_price_1, lblBidPrice1);
            _fieldValueDic.Add(QuoteFields.bid_count_1, lblBidCount1);

            // Captions are the fields' display names, translated to the current language.
            foreach (var item in _fieldNameDic)
            {
                var fieldname = item.Key.GetFieldDisplayName();
                fieldname = fieldname.GetCurrentLanguageText();
                item.Value.Content = fieldname;
            }

            // Fields with a single fixed colour get their foreground once here. Other colour
            // formats are computed on every update in UpdateQuotation.
            foreach (var item in _fieldValueDic)
            {
                FieldValueColor _colorFormat;
                // Fields missing from ColorMap default to FieldValueColor.None.
                if (!FieldConvertors.ColorMap.TryGetValue(item.Key, out _colorFormat)) _colorFormat = FieldValueColor.None;

                if (FieldColorKeyCoverter.is_single_color(_colorFormat))
                    item.Value.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(_colorFormat));
            }

            // The cast assumes every key in _fieldValueDic is a QuoteField.
            foreach (var item in _fieldValueDic)
                _subscribeFields.Add(item.Key as QuoteField);
        }

        /// <summary>
        /// Adds an element at the given cell with optional spans; both spans default to 1.
        /// </summary>
        static void GridAddChild(Grid grid, UIElement element, int column, int row, int column_span = 1, int row_span = 1)
        {
            grid.Children.Add(element);
            Grid.SetColumn(element, column);
            Grid.SetColumnSpan(element, column_span);
            Grid.SetRow(element, row);
            Grid.SetRowSpan(element, row_span);
        }

        /// <summary>
        /// Places a caption and its value in adjacent columns of the same row.
        /// </summary>
        static void GridAddChild(Grid grid, UIElement element1, UIElement element2, int column, int row)
        {
            grid.Children.Add(element1);
            Grid.SetColumn(element1, column);
            Grid.SetRow(element1, row);

            grid.Children.Add(element2);
            Grid.SetColumn(element2, column + 1);
            Grid.SetRow(element2, row);
        }

        /// <summary>
        /// Replays the language change queued while hidden. The list is cleared afterwards, so each
        /// queued change is applied once.
        /// </summary>
        void handle_nofify_messages()
        {
            foreach (var message in nofity_messages)
            {
                if (message == NotifyMessageCode.ThemeLanguageChanged)
                {
                    LanguageChanged();
                }
            }
            nofity_messages.Clear();
        }

        /// <summary>
        /// Replaces any existing push jobs with a fresh subscription for the current contract. It
        /// subscribes only while visible, so a hidden widget ends up with no jobs.
        /// </summary>
        void SubscribQuotation()
        {
            push_jobs?.Stop();
            push_jobs.Clear();
            if (IsVisible == true)
            {
                // pre_settlement was added by RequestQuotation for the snapshot. It is removed so
                // that pushes carry only the displayed fields.
                if (_subscribeFields.Contains(QuoteFields.pre_settlement))
                {
                    _subscribeFields.Remove(QuoteFields.pre_settlement);
                }
                var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security>() { _security }, _subscribeFields);
                foreach (var job in jobs)
                {
                    // Every job created here reports to QuotationPushed.
                    job.Pushed += QuotationPushed;
                }
                push_jobs.AddRange(jobs);
            }
        }

        /// <summary>
        /// Runs on the push thread. It extracts this contract's values and applies them
        /// synchronously on the UI thread.
        /// </summary>
        private void QuotationPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Pushes that changed nothing for the current contract are ignored.
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(_security))
            {
                return;
            }
            // Parses the push with the same field list the subscription used.
            GenericSubscribePushData data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, this._subscribeFields);
            Dictionary<Field, object> datalist = data.find_data_by_security(_security);
            if (datalist == null)
                return;

            // Invoke blocks the push thread until the UI update is done.
            this.Dispatcher.Invoke(() => { UpdateQuotation(datalist, true); });
        }

        /// <summary>
        /// Shared by snapshot replies (is_push false) and pushes (is_push true). It sets text, font
        /// size and colour for each mapped field, then resizes the bars from the stored volumes.
        /// </summary>
        void UpdateQuotation(Dictionary<Field, object> datalist, bool is_push)
        {

            // Only snapshots update preSettlement, because the push subscription excludes that
            // field.
            if (!is_push && datalist.TryGetValue(QuoteFields.pre_settlement, out object _content))
            {
                preSettlement = _content.ValueAsDouble();
            }
            // Keys without a label in _fieldValueDic, such as pre_settlement, produce no display
            // change.
            foreach (var item in datalist)
            {
                var key = item.Key;
                var txt = item.Value.ValueAsString();

                Label _target_label;
                _fieldValueDic.TryGetValue(key, out _target_label);
                if (_target_label != null)
                {
                    // The two price labels hold TextBlocks. The volume labels hold plain text and
                    // also update their diff labels.
                    bool isTextBlockContent = _target_label.Content is TextBlock;

                    // Pushed values that IsPushNoUpdate flags are skipped, so the label keeps its
                    // previous text and colour.
                    if (is_push && item.Value is double && ((double)item.Value).ValueAsDouble().IsPushNoUpdate()
                        || is_push && item.Value is string && ((string)item.Value).ValueAsString().IsPushNoUpdate())
                        continue;

                    FieldValueFormat _textFormat;
                    // Fields missing from TextMap are formatted as plain text.
                    if (!FieldConvertors.TextMap.TryGetValue(key, out _textFormat)) _textFormat = FieldValueFormat.Text;

                    FieldValueColor _colorFormat;
                    // The converter receives the whole dictionary, so a field's text can depend on
                    // other fields pushed with it.
                    string txt1 = FieldTextConverter.Convert(Security, key, datalist, _textFormat);
                    // Text of 7 or more characters, such as "12345.6", switches to the smaller
                    // font key, so long prices still fit the star-width column.
                    if (isTextBlockContent)
                    {
                        (_target_label.Content as TextBlock).Text = txt1;
                        (_target_label.Content as TextBlock).SetFontSizeKey(txt1.Length >= 7 ? "FontSize.Smaller" : "FontSize.Normal");
                    }
                    else
                    {
                        /// 买卖一数量处理
                        if (key.Equals(QuoteFields.ask_count_1))
                        {
                            // The diff must be computed before the volume label changes, because
                            // it compares the new volume with the one stored in
                            // _lastSecurityToBuySellCount.
                            object _temp;
                            datalist.TryGetValue(key, out _temp);
                            string stock = string.Format("{0}_{1}", Security.Code.ToString(), "ask1").ToUpperInvariant();
                            SetFirstAskAndBidDiffCount(_askCountDiff1Label, _temp, stock);
                        }
                        if (key.Equals(QuoteFields.bid_count_1))
                        {
                            object _temp;
                            datalist.TryGetValue(key, out _temp);
                            string stock = string.Format("{0}_{1}", Security.Code.ToString(), "bid1").ToUpperInvariant();
                            SetFirstAskAndBidDiffCount(_bidCountDiff1Label, _temp, stock);
                        }
                        // The volume text replaces the label's content directly.
                        _target_label.Content = txt1;
                        _target_label.SetFontSizeKey(txt1.Length >= 7 ? "FontSize.Smaller" : "FontSize.Normal");
                        // The commission ratio field always keeps the normal font size, whatever
                        // its length.
                        if (key.Equals(QuoteFields.futures_commission_ratio))
                        {
                            _target_label.SetFontSizeKey("FontSize.Normal");
                        }
                    }
                    // Fields without a ColorMap entry get None. Single-colour fields were already
                    // coloured in InitData and are skipped here.
                    if (!FieldConvertors.ColorMap.TryGetValue(key, out _colorFormat)) _colorFormat = FieldValueColor.None;

                    if (!FieldColorKeyCoverter.is_single_color(_colorFormat))
                    {
                        // The fixed status text is always drawn with brush C2, whatever the colour
                        // format.
                        if (txt1 == "停牌")
                        {
                            _target_label.SetForegroundKey(BrushKeys.C2);
                        }
                        else if (_colorFormat == FieldValueColor.K线颜色_自定义 && key.FieldID == QuoteFields.index_futures_average.FieldID)
                        {
                            // For this average field, the custom colour is applied only when the
                            // same update carries pre_settlement; otherwise the old colour
                            // remains.
                            if (datalist.ContainsKey(QuoteFields.pre_settlement))
                            {
                                if (isTextBlockContent)
                                    (_target_label.Content as TextBlock).SetForegroundKey(FieldColorKeyCoverter.Convert(Security, key, datalist, _colorFormat, FieldColorKeyCoverter.ConvertStatus.UseParent));
                                else _target_label.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, key, datalist, _colorFormat, FieldColorKeyCoverter.ConvertStatus.UseParent));
                            }
                        }
                        else
                        {
                            if (isTextBlockContent)
                                (_target_label.Content as TextBlock).SetForegroundKey(FieldColorKeyCoverter.Convert(Security, key, datalist, _colorFormat, FieldColorKeyCoverter.ConvertStatus.UseParent));
                            else _target_label.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, key, datalist, _colorFormat, FieldColorKeyCoverter.ConvertStatus.UseParent));
                        }

                    }
                }
            }

            // Missing keys give 0. Because of this, the bars reflect the volumes last stored by
            // SetFirstAskAndBidDiffCount, not necessarily values from this update.
            _lastSecurityToBuySellCount.TryGetValue(string.Format("{0}_{1}", Security.Code.ToString(), "ask1").ToUpperInvariant(), out int askCount);
            _lastSecurityToBuySellCount.TryGetValue(string.Format("{0}_{1}", Security.Code.ToString(), "bid1").ToUpperInvariant(), out int bidCount);
            // Converted to double, so the ratio below is fractional. When both volumes are 0, the
            // result is NaN, which WPF treats as an automatic width.
            double totalCount = askCount + bidCount;
            var width = _progressBar.RenderSize.Width;
            // Example: ask 30, bid 70, bar width 200 gives an ask width of 60 and a bid width of
            // 140.
            _askBar.Width = askCount / totalCount * _progressBar.RenderSize.Width;
            _bidBar.Width = bidCount / totalCount * _progressBar.RenderSize.Width;
        }

        /// <summary>
        /// Shows the change of one first-level volume and stores the new value under key for the
        /// next update and for the bar widths.
        /// </summary>
        private void SetFirstAskAndBidDiffCount(Label currentLabel, object currentValue, string key)
        {
            // Converted values equal to int.MaxValue or int.MinValue are treated as 0.
            int currentDataValue = currentValue.ValueAsInt32();
            if (currentDataValue == int.MaxValue || currentDataValue == int.MinValue)
            {
                currentDataValue = 0;
            }
            int lastDataValue;
            // The stored value is read and removed. When no value is stored, the previous value is
            // set to the current one, so the first update shows no change.
            if (_lastSecurityToBuySellCount.ContainsKey(key))
            {
                _lastSecurityToBuySellCount.TryGetValue(key, out lastDataValue);
                _lastSecurityToBuySellCount.Remove(key);
            }
            else lastDataValue = currentDataValue;
            // Example: stored 120, new 150 gives 30, shown as "+30" with the rise brush. New 100
            // gives "-20" with the fall brush, and 0 shows empty text with the unchanged brush.
            int result = currentDataValue - lastDataValue.ValueAsInt32();
            string t = result == 0 ? string.Empty : result.ToString();
            if (result > 0)
            {
                currentLabel.SetForegroundKey(BrushKeys.DataRise);
                t = "+" + t;
            }
            else if (result < 0)
            {
                currentLabel.SetForegroundKey(BrushKeys.DataFall);
            }
            else currentLabel.SetForegroundKey(BrushKeys.DataUnchanged);
            currentLabel.Content = t;
            // Replaces the stored value with the current one; removing first keeps Add from
            // throwing on a duplicate key.
            _lastSecurityToBuySellCount.Remove(key);
            _lastSecurityToBuySellCount.Add(key, int.Parse(currentDataValue.ToString()));
        }
        /// <summary>
        /// Requests a one-off snapshot that includes pre_settlement and applies it on the UI
        /// thread. It runs before SubscribQuotation in StartDataFeed.
        /// </summary>
        async Task RequestQuotation()
        {
            // The Contains check keeps repeated requests from adding the field twice.
            if (!_subscribeFields.Contains(QuoteFields.pre_settlement))
            {
                _subscribeFields.Add(QuoteFields.pre_settlement);
            }
            // The awaited response sequence is parsed into per-security data with the same field
            // list.
            IEnumerable<DataResponseV2> rsp = await NewProtocol.DataCenter.RequestRealtimeV2(_security, _subscribeFields);


            var qrd = new RealtimeReplyData(rsp, this._subscribeFields);
            // Resets the response sequence after parsing.
            rsp.Reset();

            // An empty reply leaves the display unchanged.
            if (qrd.data.Count == 0)
                return;

            // Runs directly when already on the constructing thread; otherwise it blocks on
            // Dispatcher.Invoke until the update is done.
            if (IsUiThread)
                HandleBegininvoke(qrd);
            else this.Dispatcher.Invoke(new Action<RealtimeReplyData>(this.HandleBegininvoke), qrd);
        }

        /// <summary>
        /// Applies the snapshot under _deferred_lock. Any exception, including a reply with no
        /// entry for the current security, is caught and ignored, so the display keeps its earlier
        /// values.
        /// </summary>
        void HandleBegininvoke(RealtimeReplyData reply)
        {
            try
            {
                lock (_deferred_lock)
                {
                    UpdateQuotation(reply.data[_security], false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Re-translates each caption from its current text.
        /// </summary>
        void LanguageChanged()
        {
            foreach (var item in _fieldNameDic)
                item.Value.Content = item.Value.Content.ToString().GetCurrentLanguageText();
        }

        public void SetFields(string Key)
        {
        }

        /// <summary>
        /// Wraps mainGrid in a UserControl and applies the default font settings to it.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl userControl = new UserControl { Content = mainGrid };
            userControl.SetDefaultFontConfig();
            return userControl;
        }

        /// <summary>
        /// Restarts the feed for the current contract. A failed snapshot is swallowed, and the push
        /// subscription still follows.
        /// </summary>
        public override async void StartDataFeed()
        {
            // Nothing happens until a valid security has been set.
            if (Security.IsNullOrBad(_security))
                return;
            try
            {
                StopDataFeed();
                // The request is awaited, so its reply, including the previous settlement, is
                // parsed before SubscribQuotation runs below.
                await RequestQuotation();
            }
            catch (Exception)
            {
            }
            // Runs after the awaited request, so pushes start only once the snapshot has been
            // handled or has failed.
            SubscribQuotation();
        }

        /// <summary>
        /// Stops and drops all current push jobs; StartDataFeed calls this before subscribing
        /// again.
        /// </summary>
        public override void StopDataFeed()
        {
            push_jobs?.Stop();
            push_jobs.Clear();
        }

        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Applies the language change at once when visible; otherwise it queues one notice for
        /// OnVisibleChanged.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            if (IsVisible == true)
            {
                LanguageChanged();
            }
            else
            {
                // The IndexOf check keeps the code from being queued twice, so several changes
                // while hidden cause one re-translation.
                if (nofity_messages.IndexOf(NotifyMessageCode.ThemeLanguageChanged) == -1)
                {
                    nofity_messages.Add(NotifyMessageCode.ThemeLanguageChanged);
                }
            }
            // Always reports the event as handled.
            return true;
        }
    }
}
