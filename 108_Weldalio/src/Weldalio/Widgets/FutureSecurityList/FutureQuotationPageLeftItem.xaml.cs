/*
 * Renders one row of a futures quotation list as a bordered WPF element with three columns: name
 * and code on the left, an optional middle field (a custom text value or an embedded mini trend
 * chart) and the latest price and rise percentage on the right. The control is driven by its
 * ItemVM dependency property. It hooks the view model's UIUpdateAction so each view-model update
 * calls UpdataUI, which copies values into the text blocks, briefly flashes the background on
 * price changes and feeds the mini trend. Column widths, the latest-price font size and a fading
 * opacity mask on long names are recalculated as the size, middle width or field type change.
 * Service events for main-contract loading and watchlist changes are hooked in the constructor and
 * unhooked in Dispose.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Jalsavan.Sdk;
using Weldalio.Util;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets.FutureSecurityList
{
    public sealed class FutureQuotationPageLeftItem : System.Windows.Controls.Border, IDisposable
    {
        private Grid _gridMain;
        private readonly TextBlock _blkDiyField;
        private readonly DockPanel _midPanel;
        private readonly TextBlock _securityName;
        private readonly TextBlock _securityCode;
        private readonly TextBlock _securityLatest;
        private readonly TextBlock _securityRisePercentage;
        private readonly StackPanel _nameStack;
        private readonly StackPanel _codeStack;
        private readonly Border _mainContBorder;
        private readonly TextBlock _text;
        private Widget _miniTrend;

        /// <summary>
        /// The two movable stops of the fade mask; SetControlOpacityMask moves their offsets to
        /// follow the ratio of column width to text width.
        /// </summary>
        private GradientStop _gradientStopOne;
        private GradientStop _gradientStoptwo;
        private LinearGradientBrush _opacityMask;

        /// <summary>
        /// Fixed width of the right column holding latest price and rise percentage; it also sets
        /// the latest-price font size limit in SetLastPriceFont.
        /// </summary>
        private const double RIGHT_WIDTH = 80;
        public const double ITEM_HEIGHT = 55;
        private const double RIGHT_PADDING = 4;
        /// <summary>
        /// Decimal places both prices are rounded to before they are compared for the rise/fall
        /// flash.
        /// </summary>
        private const int DECIMAL_PARSE_COUNTBIT = 6;

        /// <summary>
        /// Colour key last passed to the mini trend's ReplotTrendLine, so the line is only
        /// replotted when the rise colour actually changes.
        /// </summary>
        private string _riseForegroundKey;
        /// <summary>
        /// One-shot 0.5 second timer that puts the background back to transparent after a price
        /// flash.
        /// </summary>
        private readonly DispatcherTimer _timer;

        private void UpdataUI(bool isPushData)
        {
            // Without a security nothing can be shown or pushed to the trend, so the whole refresh
            // is skipped.
            if (ItemVM == null || ItemVM.Security == null)
                return;

            // The flash and the trend point use the text still on screen as the old price, so they
            // must run before _securityLatest.Text is overwritten below.
            if (ItemVM.IsVMLoaded)
            {
                ShowPriceBackgroundChange(_securityLatest.Text, ItemVM.Latest);
                if (_miniTrend != null && _miniTrend.IsVisible)
                {
                    Dictionary<QuoteField, FieldValue> fieldValues = new Dictionary<QuoteField, FieldValue>();
                    // The pushed point carries the server time as a local Unix timestamp string
                    // plus the latest price.
                    var dateTimer = WeldalioHelper.DateTimeToLocalUnixTimeStamp(DateTimeService.ServerTime).ToString();
                    fieldValues.Add(QuoteFields.date_time, new FieldValue(dateTimer));
                    fieldValues.Add(QuoteFields.latest, new FieldValue(ItemVM.Latest));
                    List<TrendPushDataItemV2> dataArray = new List<TrendPushDataItemV2>();
                    // Rebuilds the server time without its milliseconds, so the trend point is
                    // keyed to a whole second, e.g. 10:15:30.742 becomes 10:15:30.
                    DateTime basePoint = new DateTime(DateTimeService.ServerTime.Year, DateTimeService.ServerTime.Month
                    , DateTimeService.ServerTime.Day, DateTimeService.ServerTime.Hour
                    , DateTimeService.ServerTime.Minute, DateTimeService.ServerTime.Second, DateTimeService.ServerTime.Kind);
                    dataArray.Add(new TrendPushDataItemV2(basePoint, fieldValues));
                    TrendPushDataV2 pushData = new TrendPushDataV2(dataArray, ItemVM.Security);
                    (_miniTrend as IMiniTrendRequestSettable)?.InsertPushedData(pushData);
                }
            }
            _securityLatest.Text = ItemVM.Latest;
            _securityLatest.SetForegroundKey(ItemVM.LatestForegroundKey);
            _securityLatest.TextDecorations = null;
            // The latest price is underlined only when the user setting reads "true" and the price
            // is at the upper or lower limit; unparsable prices become NaN before the check.
            if (personal_center.instance.GetValue("quotation_set/flag/rise_down_flag") == "true" && Helpers.IsLimitUpOrLimitDown(ItemVM.Latest.ToDouble(double.NaN), ItemVM.Upperlim, ItemVM.Lowerlim))
            {
                _securityLatest.TextDecorations = TextDecorations.Underline;
            }

            // Clearing the flag forces SetLastPriceFont to measure again, so an item that is not
            // yet loaded gets its font sized again once real prices arrive.
            if (!ItemVM.IsVMLoaded)
            {
                _isSettedFont = false;
            }
            SetLastPriceFont();
            _securityRisePercentage.Text = ItemVM.RisePercentage;
            _securityRisePercentage.SetForegroundKey(ItemVM.RisePercentageForegroundKey);
            // _riseForegroundKey is only updated while the trend is visible, so a colour change
            // made while it is hidden is still seen and replotted after it appears.
            if (ItemVM.IsVMLoaded && ItemVM.RisePercentageForegroundKey != _riseForegroundKey)
            {
                if (_miniTrend != null && _miniTrend.IsVisible)
                {
                    _riseForegroundKey = ItemVM.RisePercentageForegroundKey;
                    (_miniTrend as IMiniTrendRequestSettable)?.ReplotTrendLine(_riseForegroundKey);
                }
            }

            _blkDiyField.Text = ItemVM.DiyField;
            _blkDiyField.SetForegroundKey(ItemVM.DiyFieldForegroundKey);
            // MiddleWidth only grows: the text is measured only when it is longer than on the last
            // update, and its width is kept only if it is wider. E.g. the length goes from 5 to 8
            // characters and measures 62 against the default 56, so MiddleWidth becomes 62 and its
            // change callback resizes the columns.
            if (_blkDiyField.Text.Length > _middleValueLenth)
            {
                FormattedText middleText = Helpers.MakeFormattedText(_blkDiyField.Text, Brushes.White, _blkDiyField.FontSize);
                if (middleText.Width > MiddleWidth)
                    MiddleWidth = middleText.Width;
            }
            _middleValueLenth = _blkDiyField.Text.Length;
            _securityName.Text = ItemVM.Name;
            _securityName.ToolTip = ItemVM.Name;
            _securityName.SetForegroundKey(ItemVM.NameForegroundKey);

            // The main-contract badge is shown only for futures or spot markets whose security is
            // the main contract; OnMainCodeLoaded repeats this check when that data loads.
            if (ItemVM.Security.Market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(ItemVM.Security))
            {
                _mainContBorder.Visibility = Visibility.Visible;
            }
            else
            {
                _mainContBorder.Visibility = Visibility.Collapsed;
            }

            _securityCode.Text = ItemVM.Code;
            _securityCode.ToolTip = ItemVM.Code;
            _securityCode.SetForegroundKey(ItemVM.CodeForegroundKey);

            // Only pushed updates show the mini trend and give it the security; any other update
            // hides it.
            if (isPushData)
            {
                if (ItemFieldType == LeftItemFieldType.MiniTrend)
                {
                    var settable = _miniTrend as ISecuritySettable;
                    if (settable != null) settable.Security = ItemVM.Security;
                }
                if (_miniTrend != null)
                    _miniTrend.Visibility = ItemFieldType == LeftItemFieldType.MiniTrend ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                if (_miniTrend != null)
                    _miniTrend.Visibility = Visibility.Collapsed;
            }

            SetControlOpacityMask();
        }

        /// <summary>
        /// Applies ItemFieldType to the middle column: None hides the whole middle panel, MiniTrend
        /// swaps the custom text for the trend chart and any other value shows the text.
        /// </summary>
        private void UpdateMiddlePanel()
        {
            _midPanel.Visibility = ItemFieldType == LeftItemFieldType.None ? Visibility.Collapsed : Visibility.Visible;
            _blkDiyField.Visibility = ItemFieldType == LeftItemFieldType.MiniTrend ? Visibility.Collapsed : Visibility.Visible;
            if (ItemFieldType == LeftItemFieldType.MiniTrend)
            {
                TryInitMiniTrend();
                var settable = _miniTrend as ISecuritySettable;
                // The trend gets a security and is made visible only once the view model is
                // loaded; until then UpdataUI keeps it hidden.
                if (settable != null && ItemVM.IsVMLoaded) settable.Security = ItemVM.Security;
            }

            if (_miniTrend != null && ItemVM.IsVMLoaded)
                _miniTrend.Visibility = ItemFieldType == LeftItemFieldType.MiniTrend ? Visibility.Visible : Visibility.Collapsed;

            SetControlOpacityMask();
        }



        public ItemViewModel ItemVM
        {
            get { return (ItemViewModel)GetValue(ItemVMProperty); }
            set { SetValue(ItemVMProperty, value); }
        }

        public static readonly DependencyProperty ItemVMProperty =
            DependencyProperty.Register("ItemVM", typeof(ItemViewModel),
                typeof(FutureQuotationPageLeftItem), new FrameworkPropertyMetadata(null, OnItemVMChanged));

        /// <summary>
        /// Moves the UIUpdateAction hook from the old view model to the new one, so updates from an
        /// old row's model no longer reach this control, and then refreshes at once as a non-push
        /// update.
        /// </summary>
        private static void OnItemVMChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FutureQuotationPageLeftItem;
            if (control != null)
            {
                var oldItemVM = e.OldValue as ItemViewModel;
                if (oldItemVM != null)
                {
                    oldItemVM.UIUpdateAction -= control.UpdataUI;
                }

                var itemVM = e.NewValue as ItemViewModel;
                if (itemVM != null)
                {
                    itemVM.UIUpdateAction += control.UpdataUI;
                }
                control.UpdataUI(false);
            }
        }

        public double MiddleWidth
        {
            get { return (double)GetValue(MiddleWidthProperty); }
            set { SetValue(MiddleWidthProperty, value); }
        }

        public static readonly DependencyProperty MiddleWidthProperty =
            DependencyProperty.Register("MiddleWidth", typeof(double),
                typeof(FutureQuotationPageLeftItem), new FrameworkPropertyMetadata(56d, OnAdjustMiddleWidth));

        /// <summary>
        /// Any change of MiddleWidth, including the growth made in UpdataUI, recomputes the three
        /// column widths at once.
        /// </summary>
        private static void OnAdjustMiddleWidth(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FutureQuotationPageLeftItem)d).AdjustColumnWidth();
        }


        public LeftItemFieldType ItemFieldType
        {
            get { return (LeftItemFieldType)GetValue(LeftItemFieldTypeProperty); }
            set { SetValue(LeftItemFieldTypeProperty, value); }
        }
        /// <summary>
        /// Defaults to CommodityCode, which SetControlOpacityMask resolves through the parent list
        /// widget.
        /// </summary>
        public static readonly DependencyProperty LeftItemFieldTypeProperty =
            DependencyProperty.Register("ItemField", typeof(LeftItemFieldType),
                typeof(FutureQuotationPageLeftItem), new FrameworkPropertyMetadata(LeftItemFieldType.CommodityCode, OnItemFieldChange));
        private static void OnItemFieldChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FutureQuotationPageLeftItem control = (FutureQuotationPageLeftItem)d;
            // The middle panel is rebuilt through the dispatcher queue rather than inside the
            // property callback.
            control.Dispatcher.BeginInvoke(new Action(() =>
            {
                control.UpdateMiddlePanel();
            }));
        }

        /// <summary>
        /// Builds all child elements first, then lays them out in InitItemPanel, then hooks size
        /// and service events; the timer gets its interval and Tick handler last, before any update
        /// can start it.
        /// </summary>
        public FutureQuotationPageLeftItem()
        {
            _gridMain = new Grid() { Margin = new Thickness(8, 0, 12, 0)};

            TextBlock text = new TextBlock() { Margin = new Thickness(0),  HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom , Visibility = Visibility.Collapsed };
            _blkDiyField = text;

            DockPanel panel = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Visibility = Visibility.Visible, Margin = new Thickness(0,0,0,6)};
            _midPanel = panel;

            _securityName = new TextBlock();
            _securityCode = new TextBlock();
            _securityLatest = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 6, 0, 0) };
            _securityRisePercentage = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 0, 6) };

            _nameStack = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 6, 0, 0) };
            _codeStack = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 6) };
            _mainContBorder = new Border() { CornerRadius = new CornerRadius(1), BorderThickness = new Thickness(1), Margin = new Thickness(4, 1, 0, 0), VerticalAlignment = VerticalAlignment.Center, Height = 12, Visibility = Visibility.Collapsed };
            _text = new TextBlock() { Text = "主力", FontSize = 8, Margin = new Thickness(1, 0, 1, 1), TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            _gradientStopOne = new GradientStop() { Color = Colors.Black };
            // The second stop is black at alpha 25 of 255, so the far end of a clipped name is
            // nearly transparent.
            _gradientStoptwo = new GradientStop() { Color = Color.FromArgb(25, Colors.Black.R, Colors.Black.G, Colors.Black.B) };        
            _riseForegroundKey = string.Empty;
            _timer = new DispatcherTimer();
            Background = Brushes.Transparent;
            InitItemPanel();

            SizeChanged += FutureQuotationPageLeftItem_SizeChanged;
            AppService.GetService<IConsoleEventService>().MainCodeLoaded += OnMainCodeLoaded;
            AppService.GetService<ISelfStockFun>().SelfStockChanged += SelfStock_SelfStockChanged;
            _timer.Interval = TimeSpan.FromSeconds(0.5);
            _timer.Tick += OnTimerTick;
        }

        /// <summary>
        /// Stopping first makes the flash last one interval only.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            _timer.Stop();
            if (Background != Brushes.Transparent)
            {
                Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Shows the rise or fall brush until the next timer tick puts the background back to
        /// transparent.
        /// </summary>
        private void StartBackgroundAnimation(Brush brush)
        {
            _timer.Start();
            Background = brush;
        }

        private void FutureQuotationPageLeftItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Layout work is skipped while hidden, because its measurements would come from a
            // control that is not on screen.
            if (IsVisible)
            {
                AdjustColumnWidth();
                SetLastPriceFont();
            }
        }

        /// <summary>
        /// True once the latest-price font has been sized for a numeric price; UpdataUI clears it
        /// while the view model is not loaded.
        /// </summary>
        private bool _isSettedFont;
        /// <summary>
        /// Length of the custom middle text from the previous update, used by UpdataUI to decide
        /// whether to measure again.
        /// </summary>
        private int _middleValueLenth;
        /// <summary>
        /// Finds the largest font, from the theme's normal size downward, at which the latest price
        /// plus RIGHT_PADDING fits in the right column. E.g. with an 80-wide column, text 78 wide
        /// at size 14 gives 82, which does not fit, while 72 at size 13 gives 76, so 13 is used.
        /// </summary>
        private void SetLastPriceFont()
        {
            if (_isSettedFont)
                return;

            double maxFontSize = Theme.Fonts[FontKeys.Normal];
            var lastPriceStr = _securityLatest.Text;
            double lastPrice;
            // A missing or non-numeric price gets the normal size and leaves the flag unset, so
            // the next call measures again.
            if (string.IsNullOrEmpty(lastPriceStr)||!double.TryParse(lastPriceStr , out lastPrice))
            {
                _securityLatest.FontSize = maxFontSize;
                return;
            }

            _isSettedFont = true;
            while (maxFontSize > 0)
            {
                var formattedText = Helpers.MakeFormattedText(lastPriceStr, Brushes.White, maxFontSize);
                var columnWidth = _gridMain.ColumnDefinitions[2].Width.Value;
                if (formattedText.Width + RIGHT_PADDING < columnWidth)
                    break;
                maxFontSize--;
            }
            // If no size fits, the font is left as it was.
            if (maxFontSize <= 0)
                return;
            _securityLatest.FontSize = maxFontSize;
        }

        /// <summary>
        /// The name column takes what remains after the grid margins, the right column and the
        /// middle column. E.g. ActualWidth 300 minus 8 and 12 of margin, 80 and a MiddleWidth of 56
        /// leaves 144.
        /// </summary>
        public void AdjustColumnWidth()
        {
            if (double.IsNaN(ActualWidth) || ActualWidth <= 0)
                return;

            var nameColumnWidth = ActualWidth - _gridMain.Margin.Left - _gridMain.Margin.Right - RIGHT_WIDTH - MiddleWidth;

            // When the row is too narrow to leave a positive name width, the columns keep their
            // current widths.
            if (double.IsNaN(nameColumnWidth) || nameColumnWidth <= 0)
                return;
            // BeginInit and EndInit group the three width changes into one update; the opacity
            // mask is then worked out again for the new name width.
            BeginInit();
            _gridMain.ColumnDefinitions[2].Width = new GridLength(RIGHT_WIDTH);
            _gridMain.ColumnDefinitions[1].Width = new GridLength(MiddleWidth);
            _gridMain.ColumnDefinitions[0].Width = new GridLength(nameColumnWidth);
            EndInit();
            SetControlOpacityMask();
        }

        private void InitItemPanel()
        {
            // All three columns start at RIGHT_WIDTH so that column 2 has a usable width for
            // SetLastPriceFont before AdjustColumnWidth first runs.
            _gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(RIGHT_WIDTH) });
            _gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(RIGHT_WIDTH) });
            _gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(RIGHT_WIDTH) });
            _gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _securityName.SetFontSizeKey(FontKeys.Normal);
            _securityCode.SetFontSizeKey(FontKeys.Normal);
            _securityLatest.FontWeight = FontWeights.Bold;
            _securityLatest.SetFontSizeKey(FontKeys.Normal);
            _securityRisePercentage.SetFontSizeKey(FontKeys.Normal);

            _nameStack.Children.Add(_securityName);
            _text.SetForegroundKey(BrushKeys.DataFieldValue);
            _mainContBorder.SetBorderBrushKey(BrushKeys.DataFieldValue);
            _mainContBorder.Child = _text;
            _nameStack.Children.Add(_mainContBorder);
            _gridMain.AddChild(_nameStack, 0, 2, 0);
            _codeStack.Children.Add(_securityCode);
            _gridMain.AddChild(_codeStack, 0, 2, 1);
            _blkDiyField.SetFontSizeKey(FontKeys.Normal);
            // The custom text docks to the bottom of the middle panel; the mini trend, when
            // created, docks to the top and fills the rest.
            DockPanel.SetDock(_blkDiyField, System.Windows.Controls.Dock.Bottom);
            _midPanel.Children.Add(_blkDiyField);
            _gridMain.AddChild(_midPanel, 1, 1, 0, 2);

            DockPanel dpLatest = new DockPanel();
            dpLatest.AddChild(_securityLatest, System.Windows.Controls.Dock.Right);
            _gridMain.AddChild(dpLatest, 2, 0);
            _gridMain.AddChild(_securityRisePercentage, 2, 1);
            Child = _gridMain;
        }

        /// <summary>
        /// Creates the mini trend widget once and keeps it. Its own subscription is turned off
        /// because UpdataUI feeds it points through InsertPushedData.
        /// </summary>
        private void TryInitMiniTrend()
        {
            if (_miniTrend == null)
            {
                _miniTrend = ModuleHost.CreateWidget(WidgetKeys.FuturesMiniTrendNew);
                _miniTrend.HorizontalAlignment = HorizontalAlignment.Stretch;
                _miniTrend.VerticalAlignment = VerticalAlignment.Stretch;
                _miniTrend.SetBackgroundKey(BrushKeys.Transparent);
                var child = _miniTrend as IMiniTrendRequestSettable;
                if (child != null) child.IsSubscribe = false;
                DockPanel.SetDock(_miniTrend, System.Windows.Controls.Dock.Top);
                _midPanel.Children.Add(_miniTrend);
            }
        }

        /// <summary>
        /// Flashes the rise or fall brush when the displayed price text changes. E.g. "3500" to
        /// "3501" flashes rise. Nothing flashes when the old text is not a number, when the
        /// enclosing ListBoxItem is selected, when the new text does not parse, or when both round
        /// to the same value at 6 decimals.
        /// </summary>
        private void ShowPriceBackgroundChange(string oldvalue, string newvalue)
        {
            if (oldvalue != newvalue)
            {
                double oldDouble = double.NaN;
                if (!double.TryParse(oldvalue, out oldDouble))
                    return;
                if (double.IsNaN(oldDouble))
                    return;
                var nearestParentWithType = Helpers.GetNearestParentWithType<ListBoxItem>(this);
                if(nearestParentWithType!= null &&nearestParentWithType.IsSelected)
                {
                    return;
                }
                double newDouble = 0;
                if (double.TryParse(newvalue, out newDouble))
                {
                    if (Math.Round(newDouble, DECIMAL_PARSE_COUNTBIT) > Math.Round(oldDouble, DECIMAL_PARSE_COUNTBIT))
                        StartBackgroundAnimation(Theme.LinearGradientBrushes["AnimationRise"]);
                    else if (Math.Round(newDouble, DECIMAL_PARSE_COUNTBIT) < Math.Round(oldDouble, DECIMAL_PARSE_COUNTBIT))
                        StartBackgroundAnimation(Theme.LinearGradientBrushes["AnimationFall"]);
                }
            }
        }
        /// <summary>
        /// Runs when main-contract data loads, so a row drawn before that data existed gets its
        /// badge shown or hidden without waiting for a price update.
        /// </summary>
        private void OnMainCodeLoaded()
        {
            if (ItemVM == null || Security.IsNullOrBad(ItemVM.Security))
            {
                return;
            }

            if (ItemVM.Security.Market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(ItemVM.Security))
            {
                _mainContBorder.Visibility = Visibility.Visible;
            }
            else
            {
                _mainContBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Works out how wide the name and code may be, fades them out toward the right edge when
        /// they are wider, and clips them to that width.
        /// </summary>
        private void SetControlOpacityMask()
        {
            //检测动态列宽
            double columnWidth = 0;
            LeftItemFieldType temp = ItemFieldType;
            // CommodityCode on the item defers to the field type of the nearest parent
            // FutureSecurityListWidget, when there is one.
            if (temp == LeftItemFieldType.CommodityCode)
            {
                var parentControls = Weldalio.Sdk.Helpers.FindVisualParents<FutureSecurityListWidget>(this);
                if (parentControls != null)
                {
                    var parent = parentControls.FirstOrDefault();
                    if (parent != null)
                        temp = parent.ItemFieldType;
                }
            }

            // When there is no middle content (None or CommodityCode), the name and code may also
            // use the middle column's width.
            if (temp != LeftItemFieldType.None && temp != LeftItemFieldType.CommodityCode)
                columnWidth = _gridMain.ColumnDefinitions[0].Width.Value;
            else
                columnWidth = _gridMain.ColumnDefinitions[0].Width.Value + _gridMain.ColumnDefinitions[1].Width.Value;

            var nameText = Helpers.MakeFormattedText(_securityName.Text, Brushes.White, _securityName.FontSize);
            var nameCodeWidth = nameText.Width;
            // The badge's width counts toward the name line: its left and right margins, the
            // measured badge text, the text margins and 1 for the border.
            if (_mainContBorder.Visibility == Visibility.Visible)
            {
                FormattedText mainContBorderWidth = Helpers.MakeFormattedText(_text.Text, Brushes.White, _text.FontSize);
                nameCodeWidth += _mainContBorder.Margin.Left + _mainContBorder.Margin.Right + mainContBorderWidth.Width + _text.Margin.Left + _text.Margin.Right + 1; //边框默认宽度设为1
            }
            var codeText = Helpers.MakeFormattedText(_securityCode.Text, Brushes.White, _securityCode.FontSize);
            var tem = Math.Max(nameCodeWidth, codeText.Width);
            // The fade starts halfway into the visible part and reaches full fade at the column
            // edge. E.g. a 100-wide column and 160-wide text give offsets 0.3125 and 0.625.
            if (tem > columnWidth)
            {
                var fromPoint = columnWidth / tem / 2;
                var toPoint = columnWidth / tem;
                // The brush is built once with fixed stops at 0 and 1 plus the two shared movable
                // stops; later calls only move those two stops.
                if (_opacityMask == null)
                {
                    _opacityMask = new LinearGradientBrush()
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(1, 0),
                        GradientStops = new GradientStopCollection()
                        {
                            new GradientStop { Offset = 0, Color = Colors.Black },
                            new GradientStop { Offset = 1, Color = Color.FromArgb(25, Colors.Black.R, Colors.Black.G, Colors.Black.B) }
                        }
                    };
                    _opacityMask.GradientStops.Add(_gradientStopOne);
                    _opacityMask.GradientStops.Add(_gradientStoptwo);
                }
                _gradientStopOne.Offset = fromPoint;
                _gradientStoptwo.Offset = toPoint;
            }
            // Each text gets the mask only if it is wider than the column itself; while no text
            // has ever overflowed, the brush is still null and both get no mask.
            _nameStack.OpacityMask = nameCodeWidth > columnWidth ? _opacityMask : null;
            _securityCode.OpacityMask = codeText.Width > columnWidth ? _opacityMask : null;

            // The clip uses the current ActualHeight, so it is only as accurate as the last layout
            // pass.
            _nameStack.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, columnWidth, _nameStack.ActualHeight) };
            _securityCode.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, columnWidth, _securityCode.ActualHeight) };
        }

        /// <summary>
        /// When the watchlist changes, the name is recoloured from the watchlist colour key and the
        /// key is written back to the view model, so later refreshes keep the new colour.
        /// </summary>
        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            if (ItemVM == null)
                return;
            ItemVM.NameForegroundKey = Helpers.GetSelfStockBrushColorKey(ItemVM.Security);
            _securityName.SetForegroundKey(Helpers.GetSelfStockBrushColorKey(ItemVM.Security));
        }

        /// <summary>
        /// Unhooks the two application service events added in the constructor.
        /// </summary>
        public void Dispose()
        {
            AppService.GetService<IConsoleEventService>().MainCodeLoaded -= OnMainCodeLoaded;            
            AppService.GetService<ISelfStockFun>().SelfStockChanged -= SelfStock_SelfStockChanged;
        }
    }
}
