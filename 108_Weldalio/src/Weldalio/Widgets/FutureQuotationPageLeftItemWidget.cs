/*
 * Shows one quote tile with a security's name, code, latest price and rise percentage, plus a
 * middle column that holds either a custom field value or a mini trend chart. Setting `security`
 * or `center_show_sort_field` restarts the feed. `StartDataFeed` then subscribes to realtime
 * pushes for the fields built by `GetRequestFields`, and `OnPushed` hands each matching push to
 * `UpdateData` on the UI thread. `UpdateData` rewrites texts and colours, flashes the background
 * when the price moves, and raises `MiddleLenthChangeNotifyEvent` when the middle text outgrows
 * `MiddleWidth`. `AdjustColumnWidth` sizes the three grid columns from `ActualWidth` and
 * `MiddleWidth`, then `SetControlOpacityMask` fades and clips the name and code to the width left
 * for them.
 */
using Jalsavan.Sdk;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Flight.Sdk;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Api.Quotes;
using Weldalio.Interface;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Jalsavan.Sdk.DiyArbitrage;

namespace Weldalio.Widgets {
    public class FutureQuotationPageLeftItemWidget : Widget, ISecuritySettable {
        /// <summary>
        /// Format overrides keyed by an `IwencaiField`'s `ui_text`; `UpdateData` checks this after
        /// `FieldConvertors.TextMap`, so a match here wins.
        /// </summary>
        readonly Dictionary<string, FieldValueFormat> iwencaidic = new Dictionary<string, FieldValueFormat> {
            {"融资融券", FieldValueFormat.FormatMillionUnit},
            {"昨日陆股通净买入额",FieldValueFormat.FormatAmount},
            {"昨日陆股通净买入量",FieldValueFormat.FormatAmount},
            {"昨日陆股通持股量",FieldValueFormat.FormatAmount},
            {"上市至今涨幅",FieldValueFormat.FormatPercentage},
        };

        /// <summary>
        /// Shows the custom middle field. It starts collapsed and becomes visible through
        /// `center_show_sort_field` or `ItemFieldType` Normal.
        /// </summary>
        TextBlock _blkDiyField = new TextBlock {
            Margin = new Thickness(4, 0, 4, 0),
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Bottom,
            Visibility = Visibility.Collapsed
        };

        /// <summary>
        /// Holds both `_blkDiyField` and the lazily created `_miniTrend`, so the middle column
        /// shows whichever one is visible.
        /// </summary>
        private Grid _grdDiyField = new Grid {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Visibility = Visibility.Visible,
            Margin = new Thickness(4, 6, 4, 6),
        };

        TextBlock _securityName = new TextBlock();
        TextBlock _securityCode = new TextBlock();
        /// <summary>
        /// Latest price; its font may be shrunk by `SetLastPriceFont` to fit column 2.
        /// </summary>
        TextBlock _securityLatest = new TextBlock {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 6, 0, 0)
        };
        TextBlock _securityRisePercentage = new TextBlock {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 0, 0, 6)
        };
        Grid _gridMain;
        StackPanel _nameStack;
        StackPanel _codeStack;
        /// <summary>
        /// Main-contract badge beside the name. The `security` setter and `OnMainCodeLoaded` toggle
        /// it with the same rule.
        /// </summary>
        Border _mainContBorder = new Border {
            CornerRadius = new CornerRadius(1),
            BorderThickness = new Thickness(1),
            Margin = new Thickness(4, 1, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Height = 12,
            Visibility = Visibility.Collapsed
        };
        TextBlock _text = new TextBlock {
            Text = "主力",
            FontSize = 8,
            Margin = new Thickness(1, 0, 1, 1),
            TextAlignment = TextAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };

        /// <summary>
        /// Base fields for every subscription; `GetRequestFields` copies this list before adding
        /// market-specific fields, so it is never modified.
        /// </summary>
        readonly List<QuoteField> _reqFields = new List<QuoteField> {
            QuoteFields.security_name,
            QuoteFields.full_code,
            QuoteFields.latest,
            QuoteFields.rise_percentage,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
            QuoteFields.stop_brand
        };

        /// <summary>
        /// Starts as `BadSecurity`, so `StartDataFeed` refuses to subscribe until a real security
        /// is assigned.
        /// </summary>
        Security _security = Security.BadSecurity;
        /// <summary>
        /// The current subscription jobs; `do_subscription` replaces them and `StopDataFeed` stops
        /// them.
        /// </summary>
        List<DataPushJob> _pushJobs = new List<DataPushJob>();
        /// <summary>
        /// An opacity mask uses only the brush's alpha, so opaque black means fully visible and the
        /// alpha-25 copy used below means about 10% visible.
        /// </summary>
        Color color = Colors.Black;
        private LinearGradientBrush opacityMask;
        Widget _miniTrend;
        string _riseForegroundKey = string.Empty;
        /// <summary>
        /// One-shot half-second timer: `StartBackgroundAnimation` starts it and `OnTimerTick` stops
        /// it, so a price flash lasts about 0.5 s.
        /// </summary>
        readonly DispatcherTimer _timer;

        public FutureQuotationPageLeftItemWidget() {
            // Builds the layout first, because the field initialisers above only create the
            // controls and `CreateNewGrid` places them.
            _gridMain = CreateNewGrid();
            Child = _gridMain;

            opacityMask = new LinearGradientBrush {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0),
                GradientStops = new GradientStopCollection {
                    new GradientStop {
                        Offset = 0,
                        Color = color,
                    },
                    new GradientStop {
                        Offset = 1,
                        Color = Color.FromArgb(25, color.R, color.G, color.B),
                    },
                },
            };

            this.Loaded += OnThemeColorLoaded;
            this.SizeChanged += FutureQuotationPageLeftItemWidget_SizeChanged;

            // Static events keep this widget referenced until `Dispose` removes these handlers.
            ConsoleEvents.MainCodeLoaded += OnMainCodeLoaded;
            NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;

            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(0.5);
            _timer.Tick += OnTimerTick;
        }

        private void OnTimerTick(object sender, EventArgs e) {
            _timer.Stop();
            // Resets the flash brush set by `StartBackgroundAnimation`.
            if (Background != Brushes.Transparent) Background = Brushes.Transparent;
        }

        private void StartBackgroundAnimation(Brush brush) {
            _timer.Start();
            Background = brush;
        }

        LeftItemFieldType _itemFieldType = LeftItemFieldType.Normal;
        /// <summary>
        /// Three modes. MiniTrend creates the trend widget once, hides the text block and gives the
        /// trend the current security. HeardAndTail hides both. Any other value shows the text
        /// block and hides the trend. Assigning the current value returns early, so nothing is
        /// recreated.
        /// </summary>
        public LeftItemFieldType ItemFieldType {
            get => _itemFieldType;
            set {
                if (_itemFieldType == value) return;
                _itemFieldType = value;

                if (_itemFieldType == LeftItemFieldType.MiniTrend) {
                    //初始化分時區
                    if (_miniTrend == null) {
                        // The created widget is cast to `IMiniTrendRequestSettable` and
                        // `ISecuritySettable`, so it must implement both; timer-request mode lets
                        // `TimerRequestTrendAsyac` drive its refresh.
                        _miniTrend = ModuleHost.CreateWidget(WidgetKeys.FuturesMiniTrend);
                        _miniTrend.HorizontalAlignment = HorizontalAlignment.Stretch;
                        _miniTrend.VerticalAlignment = VerticalAlignment.Stretch;
                        _miniTrend.SetBackgroundKey(BrushKeys.Transparent);
                        (_miniTrend as IMiniTrendRequestSettable).IsTimerRequestMode = true;

                        _grdDiyField.Children.Add(_miniTrend);
                    }

                    _blkDiyField.Visibility = Visibility.Collapsed;
                    (_miniTrend as ISecuritySettable).security = _security;
                    _miniTrend.Visibility = Visibility.Visible;
                } else if (_itemFieldType == LeftItemFieldType.HeardAndTail) {
                    _blkDiyField.Visibility = Visibility.Collapsed;

                    if (_miniTrend != null) {
                        _miniTrend.Visibility = Visibility.Collapsed;
                    }
                } else {
                    _blkDiyField.Visibility = Visibility.Visible;
                    if (_miniTrend != null) {
                        _miniTrend.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        public Security security {
            get => _security;
            // Assigning the same security returns early. Otherwise the badge is re-evaluated, the
            // trend gets the new security, and the feed restarts so the subscription follows it.
            set {
                if (_security == value) return;

                _security = value;

                if (_security.Market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(security)) {
                    _mainContBorder.Visibility = Visibility.Visible;
                } else {
                    _mainContBorder.Visibility = Visibility.Collapsed;
                }

                if (_miniTrend != null) {
                    (_miniTrend as ISecuritySettable).security = _security;
                }
                this.RestartDataFeed();
            }
        }

        Field _center_show_sort_field = QuoteFields.zero;
        public Field center_show_sort_field {
            // Write-only. `QuoteFields.zero` means no custom field and hides the text block; any
            // other value shows it and restarts the feed so `GetRequestFields` includes the field.
            set {
                if (_center_show_sort_field.Equals(value)) return;

                _center_show_sort_field = value;
                if (value == QuoteFields.zero) {
                    _blkDiyField.Visibility = Visibility.Collapsed;
                } else {
                    _blkDiyField.Visibility = Visibility.Visible;
                }
                RestartDataFeed();
            }
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Set by the owner; `AdjustColumnWidth` uses it as column 1's width and `UpdateData`
        /// compares measured middle text against it.
        /// </summary>
        public double MiddleWidth = 0;
        bool _isSettedFont = false;
        /// <summary>
        /// Raised from `UpdateData` when a pushed middle value becomes wider than `MiddleWidth`, so
        /// the owner can recompute widths.
        /// </summary>
        public Action MiddleLenthChangeNotifyEvent;
        /// <summary>
        /// Character count of the last middle text, used to measure only when the text gets longer.
        /// </summary>
        int _middleValueLenth = 0;

        /// <summary>
        /// Returns 0 in Normal and HeardAndTail modes; in any other mode it measures the current
        /// middle text at the text block's font size.
        /// </summary>
        public double CalcMiddleTextWidth() {
            return (new Func<double>(() => {
                if (_itemFieldType == LeftItemFieldType.Normal || _itemFieldType == LeftItemFieldType.HeardAndTail) return 0;
                var l = Helpers.MakeFormattedText(_blkDiyField.Text, Brushes.White, _blkDiyField.FontSize).Width;
                return l;
            }))();
        }

        /// <summary>
        /// Latches via `_isSettedFont` once a numeric price has been sized, so later pushes skip
        /// the measuring loop until `UpdateData` gets a non-push snapshot. Non-numeric text such as
        /// a placeholder resets the font key and does not latch.
        /// </summary>
        private void SetLastPriceFont() {
            if (_isSettedFont) return;
            var lastprice_str = _securityLatest.Text;
            //判断lastprice_str是否是数字
            double result;
            if (string.IsNullOrEmpty(lastprice_str) || !double.TryParse(lastprice_str, out result)) {
                _securityLatest.SetFontSizeKey(FontKeys.Normal);
                return;
            }
            _isSettedFont = true;
            var normsize = Theme.Fonts[FontKeys.Normal];
            var minwidth = 1;
            var realsize = normsize;
            // Steps down one unit at a time from the theme's normal size until the text plus 4 px
            // of slack fits column 2. For example, with a column of 80 and text 78 wide at size
            // 14, 82 is not below 80, so size 13 is tried next.
            for (; realsize >= minwidth; realsize--) {
                //模拟最新价实际字符串
                var tmptext = Helpers.MakeFormattedText(lastprice_str, Brushes.White, realsize);
                //最新价在模拟最新价的size下实际宽度
                var latestpricetextwidth = tmptext.Width;
                //latestde控件的可用总宽度
                var realwidth = _gridMain.ColumnDefinitions[2].Width.Value;
                if ((latestpricetextwidth + 4) < realwidth) {
                    break;
                }
            }
            // When no size fits, the loop leaves `realsize` at 0 and the font is left as it was.
            if (realsize <= 0) return;
            _securityLatest.FontSize = realsize;
        }

        public void AdjustColumnWidth() {
            // Runs before the first layout pass as well, when `ActualWidth` is still 0 or NaN, so
            // it bails out.
            if (double.IsNaN(ActualWidth) || ActualWidth <= 0) return;
            double latestpriceWidth = 80;
            //全域宽度 - margin - 右侧新price宽 - 中
            double lefttitleWidth = ActualWidth - _gridMain.Margin.Left - _gridMain.Margin.Right - latestpriceWidth - MiddleWidth;
            // If the price and middle widths take all the space, the columns keep their old
            // widths.
            if (double.IsNaN(lefttitleWidth) || lefttitleWidth <= 0) return;

            // Batches the three column changes into one layout update.
            _gridMain.BeginInit();
            _gridMain.ColumnDefinitions[2].Width = new GridLength(latestpriceWidth, GridUnitType.Pixel);
            _gridMain.ColumnDefinitions[1].Width = new GridLength(MiddleWidth, GridUnitType.Pixel);
            _gridMain.ColumnDefinitions[0].Width = new GridLength(lefttitleWidth, GridUnitType.Pixel);

            _gridMain.EndInit();
            // Column widths changed, so the fade and clip region for the name and code must be
            // recomputed.
            SetControlOpacityMask();
        }

        private Grid CreateNewGrid() {
            // The right margin of 12 versus the left of 8 feeds into the width arithmetic in
            // `AdjustColumnWidth`.
            var gridMain = new Grid { Margin = new Thickness(8, 0, 12, 0) };
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Pixel)});//OPT-63854 重构合约栏左侧区域(行情-合约栏，期权-自选栏，期权-自选编辑浮层)
            // Columns start at 1 px and get real widths only from `AdjustColumnWidth`.
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Pixel)});
            gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Pixel)});//最新价

            gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _securityName.SetFontSizeKey(FontKeys.Normal);
            _securityCode.SetFontSizeKey(FontKeys.Normal);

            _securityLatest.FontWeight = FontWeights.Bold;
            _securityLatest.SetFontSizeKey(FontKeys.Normal);
            _securityRisePercentage.SetFontSizeKey(FontKeys.Normal);

            _nameStack = new StackPanel {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 6, 0, 0)
            };
            _nameStack.Children.Add(_securityName);

            _text.SetForegroundKey(BrushKeys.DataFieldValue);
            _mainContBorder.SetBorderBrushKey(BrushKeys.DataFieldValue);
            _mainContBorder.Child = _text;

            _nameStack.Children.Add(_mainContBorder);

            gridMain.AddChild(_nameStack, 0, 2, 0);

            _codeStack = new StackPanel {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 0, 6)
            };
            _codeStack.Children.Add(_securityCode);
            gridMain.AddChild(_codeStack, 0, 2, 1);

            _blkDiyField.SetFontSizeKey(FontKeys.Normal);
            _grdDiyField.Children.Add(_blkDiyField);
            // The middle grid spans both rows, so the trend or the custom value uses the full
            // height of the tile.
            gridMain.AddChild(_grdDiyField, 1, 1, 0, 2);

            DockPanel dpanel = new DockPanel();
            dpanel.AddChild(_securityLatest, Dock.Right);
            gridMain.AddChild(dpanel, 2, 0);
            gridMain.AddChild(_securityRisePercentage, 2, 1);

            // Transparent background is also the state `OnTimerTick` returns to after a flash.
            SetBackgroundKey(BrushKeys.Transparent);
            return gridMain;
        }

        void FutureQuotationPageLeftItemWidget_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Column sizing must run first, because `SetLastPriceFont` reads column 2's width.
            AdjustColumnWidth();
            SetLastPriceFont();
        }
        public override void StartDataFeed() {
            // A bad security, a hidden widget or a drag in progress all skip subscribing.
            if (Security.IsNullOrBad(_security) || !IsVisible) return;
            if (IsInDragMode) return;
            do_subscription();
        }

        bool _isInDragMode = false;
        /// <summary>
        /// While true, `StartDataFeed` and `StopDataFeed` do nothing, so the existing subscription
        /// survives the drag, and the trend widget pauses its own requests.
        /// </summary>
        public bool IsInDragMode {
            get => _isInDragMode;
            set {
                _isInDragMode = value;
                if (_miniTrend != null) {
                    (_miniTrend as IMiniTrendRequestSettable).IsStopRequest = value;
                }
            }
        }

        List<QuoteField> GetRequestFields() {
            // Works on a copy so `_reqFields` stays the same base list for every call.
            var reqfields = new List<QuoteField>(_reqFields);

            //期货时，单独判断昨结和开盘价字段
            if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption()) {
                if (!reqfields.Contains(QuoteFields.pre_settlement)) {
                    reqfields.Add(QuoteFields.pre_settlement);
                }
                if (!reqfields.Contains(QuoteFields.open)) {
                    reqfields.Add(QuoteFields.open);
                }
            } else {
                if (reqfields.Contains(QuoteFields.pre_settlement)) {
                    reqfields.Remove(QuoteFields.pre_settlement);
                }
                if (reqfields.Contains(QuoteFields.open)) {
                    reqfields.Remove(QuoteFields.open);
                }
            }
            //期权或者跨品种
            if (_security.Market.IsArbitrageMarket() || _security.Market.IsOption()) {
                if (!reqfields.Contains(QuoteFields.original_code)) {
                    reqfields.Add(QuoteFields.original_code);
                }
            } else {
                if (reqfields.Contains(QuoteFields.original_code)) {
                    reqfields.Remove(QuoteFields.original_code);
                }
            }

            //自定义的额外字段
            if (!reqfields.Contains(_center_show_sort_field)) {
                if (_center_show_sort_field is QuoteField qf && qf != QuoteFields.zero) {
                    reqfields.Add(qf);
                }
            }
            return reqfields;
        }
        void do_subscription() {
            // Stops and drops the previous jobs first, so at most one live subscription exists per
            // widget.
            _pushJobs?.Stop();
            _pushJobs?.Clear();
            // A hidden tile keeps no subscription; it resubscribes on the next `StartDataFeed`.
            if (!IsVisible) {
                return;
            }

            var reqfields = GetRequestFields();
            var new_jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(
                new List<Security> { _security }, reqfields.Distinct())  ;
            foreach (var job in new_jobs) {
                job.Pushed += OnPushed;
            }

            _pushJobs.AddRange(new_jobs);
        }

        void OnPushed(DataPushJob pushJob, DataResponse rsp_v2) {
            // Pushes that do not mention the current security are ignored; this also drops pushes
            // that arrive after the security changed.
            var pushChanged = (rsp_v2 as DataResponseV2).AsPushChanged();

            if (!pushChanged.ContainsKey(_security)) {
                return;
            }

            // The reply is built with the per-security list from GetRequestFields.
            var reply = new GenericSubscribePushData((rsp_v2 as DataResponseV2), GetRequestFields());
            // `Invoke` runs the update on the widget's dispatcher thread and blocks the caller
            // until it finishes; `PushNotifyEvent` fires after the texts are set.
            Dispatcher.Invoke((Action)(() => {
                UpdateData(reply.FindDataBySecurity(_security), true, _center_show_sort_field);
                PushNotifyEvent?.Invoke();
            }));
        }

        public override void StopDataFeed() {
            // During a drag the subscription is kept alive on purpose.
            if (IsInDragMode) return;
            _pushJobs?.Stop();
            _pushJobs?.Clear();
        }

        /// <summary>
        /// While dragging, only the price flash is suppressed; the texts still update.
        /// </summary>
        public bool IsDraging { get; set; } = false;
        public Action PushNotifyEvent;
        private double percent;
        /// <summary>
        /// Starts at `DateTime.MinValue`, so the first flash always passes the one-second throttle.
        /// </summary>
        private DateTime BackGroundChangeTime;

        //传来的数据dic 不可能是null值
        public async void UpdateData(Dictionary<Field, object> dic, bool is_push, Field addfield) {

            if (dic == null) return;

            if (!is_push) {
                _securityName.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, QuoteFields.security_name, dic, FieldValueColor.Name));
                _securityCode.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, QuoteFields.full_code, dic, FieldValueColor.Code));
            }

            if (dic.ContainsKey(QuoteFields.security_name)) {
                // Custom arbitrage contracts get their display name from
                // `DiyArbitrageContractManager` rather than from the pushed data.
                if (_security.Market.IsDiyArbitrageMarket()) {
                    //从接口获取自定义合约信息，赋值界面
                    var arb = await DiyArbitrageContractManager.GetDiyArbitrageContract(_security);
                    _securityName.Text = arb.Name;
                    _securityName.ToolTip = arb.Name;//详见任务OPT-34340
                } else {
                    var securityName = FieldTextConverter.Convert(_security,
                        QuoteFields.security_name, dic, FieldValueFormat.Normal);
                    _securityName.Text = securityName;
                    _securityName.ToolTip = securityName;//详见任务OPT-34340
                }
            }
            if (dic.ContainsKey(QuoteFields.full_code)) {
                var codeSecurity = _security;
                string code = string.Empty;
                // Options and OTC funds look up a display code asynchronously, custom arbitrage
                // uses the manager's tip text, and all others format the plain code.
                if (_security.Market.IsOption() || _security.IsOtcFund()) {
                    code = await CodeDBManager.AsyncGetOptionCodeByKey(security, true);
                } else if (_security.Market.IsDiyArbitrageMarket()) {
                    code = await DiyArbitrageContractManager.GetInFixShowTip(_security);
                } else {
                    code = FieldTextConverter.Convert(_security, QuoteFields.full_code, _security.Code.ToString(), FieldValueFormat.Normal,dic);
                }
                // The rest of dic belongs to a security the tile no longer shows.
                if (codeSecurity != _security) return;
                _securityCode.Text = code;
                _securityCode.ToolTip = code;//详见任务OPT-34340
            }
            // For arbitrage and option securities, a non-empty original code replaces the code
            // text set above, while the tooltip keeps the full code.
            if (dic.ContainsKey(QuoteFields.original_code)) {
                if (security.Market.IsArbitrageMarket() || security.Market.IsOption()) {
                    var original_code = dic[QuoteFields.original_code].ValueAsString();
                    if (!string.IsNullOrEmpty(original_code) && (security.Market.IsOption() || security.Market.IsArbitrageMarket())) {
                        _securityCode.Text = original_code;
                    }
                }
            }
            if (dic.ContainsKey(QuoteFields.latest)) {
                if (is_push) {
                    //非交易时间推送nan，过滤
                    if (double.IsNaN(dic[QuoteFields.latest].ValueAsDouble())) return;
                    if (!IsDraging) {
                        //展示背景最新价背景色
                        show_price_background_change(_securityLatest.Text, FieldTextConverter.Convert(_security, QuoteFields.latest, dic, FieldValueFormat.FormatLatest));
                    }
                }
                _securityLatest.Text = FieldTextConverter.Convert(_security,
                    QuoteFields.latest, dic, FieldValueFormat.FormatLatest);

                _securityLatest.SetForegroundKey(
                    FieldColorKeyCoverter.Convert(_security, QuoteFields.latest, dic, FieldValueColor.RisePercentage));

                // Cleared on every price update, so the underline stays only while the price sits
                // at the upper or lower limit.
                _securityLatest.TextDecorations = null;
                if (Helpers.IsRiseDownFlagShow) {
                    double curPrice = Helpers.getValue(dic, QuoteFields.latest);
                    double upLimit = Helpers.getValue(dic, QuoteFields.upperlim);
                    double downLimit = Helpers.getValue(dic, QuoteFields.lowerlim);
                    if (Helpers.IsLimitUpOrLimitDown(curPrice, upLimit, downLimit)) {
                        _securityLatest.TextDecorations = TextDecorations.Underline;
                    }
                }

                if (!is_push) {
                    // A full snapshot may change the price's length, so the font is measured
                    // again.
                    _isSettedFont = false;
                }

                SetLastPriceFont();
            }
            if (dic.ContainsKey(QuoteFields.rise_percentage)) {
                //修复期货分时区太长；更新了风险数据(ths定制数据源)，风险数据不会被push下来,push下来会通过自定义插入   
                percent = dic[QuoteFields.rise_percentage].ValueAsDouble();
                // A NaN rise percentage in a push ends the update before the custom field is set.
                if (is_push && double.IsNaN(percent)) return;
                _securityRisePercentage.Text = FieldTextConverter.Convert(_security,
                    QuoteFields.rise_percentage, dic, FieldValueFormat.FormatPercentageDirectly);

                var risePercentageForegroundKey = FieldColorKeyCoverter.Convert(_security, QuoteFields.rise_percentage, dic, FieldValueColor.Latest);

                _securityRisePercentage.SetForegroundKey(risePercentageForegroundKey);
                // The trend line is replotted only when the rise colour key changes.
                // `_riseForegroundKey` starts empty, so the first push with a visible trend always
                // replots.
                if (is_push && risePercentageForegroundKey !=_riseForegroundKey && _miniTrend != null && _miniTrend.IsVisible) {
                    _riseForegroundKey = risePercentageForegroundKey;

                    (_miniTrend as IMiniTrendRequestSettable).ReplotTrendLine(risePercentageForegroundKey);
                }
            }

            //设置自定义字段数据显示
            if (dic.ContainsKey(addfield) && addfield != QuoteFields.zero) {
                // Format falls back to Normal and colour to GeneralText when no map has the field.
                FieldValueFormat format = FieldValueFormat.Normal;
                FieldValueColor color = FieldValueColor.GeneralText;
                //从数据管理自定义名称转换计数格式
                if (FieldConvertors.TextMap.TryGetValue(addfield, out FieldValueFormat tmp1)) {
                    format = tmp1;
                }
                //若是从iwencai获取的特定格式字段，重新赋值计数格式
                if (addfield is IwencaiField iwencaifield && iwencaidic.TryGetValue(iwencaifield.ui_text, out FieldValueFormat tmp2)) {
                    format = tmp2;
                }
                //从数据管理自定义名称转换颜色
                if (FieldConvertors.ColorMap.TryGetValue(addfield, out FieldValueColor tmp3)) {
                    color = tmp3;
                }
                if (_center_show_sort_field != QuoteFields.zero && _center_show_sort_field != null) {
                    _blkDiyField.Text = FieldTextConverter.Convert(_security, addfield, dic, format);
                    _blkDiyField.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, addfield, dic, color));
                }
                //推送时MiniTrendBlockControl会通知宽度变动
                if (is_push) {
                    // Measures only when the text got longer than last time, and notifies only if
                    // that width exceeds `MiddleWidth`. For example, going from 4 to 5 characters
                    // and measuring 46 px against a `MiddleWidth` of 40 raises the event.
                    if (_blkDiyField.Text.Length > _middleValueLenth) {
                        var w = Helpers.MakeFormattedText(_blkDiyField.Text, Brushes.White, _blkDiyField.FontSize).Width;
                        if (w > MiddleWidth) {
                            MiddleLenthChangeNotifyEvent?.Invoke();
                        }
                    }
                    _middleValueLenth = _blkDiyField.Text.Length;
                } else {
                    // A snapshot only records the length; no width notification is raised.
                    _middleValueLenth = _blkDiyField.Text.Length;
                }
            }
        }

        /// <summary>
        /// Flashes only when the text changed, the old text parses as a number, the tile's list
        /// item is not selected, and at least one second has passed since the last flash. For
        /// example, "3520" to "3521" uses the rise brush. Values equal after rounding to 6 decimals
        /// do not flash.
        /// </summary>
        private void show_price_background_change(string oldvalue, string newvalue) {
            if (oldvalue != newvalue && !string.IsNullOrEmpty(oldvalue)) {
                var oldValue = double.NaN;
                if (!double.TryParse(oldvalue, out oldValue)) return;
                if (double.IsNaN(oldValue)) return;

                var lbi = this.GetNearestParentWithType<ListBoxItem>();
                if (lbi != null && lbi.IsSelected) return;

                if ((DateTime.Now - BackGroundChangeTime).TotalSeconds <= 1) return;

                // The throttle time is stamped before the new value is parsed, so an unparseable
                // new value still uses up the one-second window.
                BackGroundChangeTime = DateTime.Now;
                double newvalueDouble = 0;
                if (double.TryParse(newvalue, out newvalueDouble)) {
                    if (Math.Round(newvalueDouble, 6) > Math.Round(oldValue, 6)) {
                        StartBackgroundAnimation(Theme.LinearGradientBrushes["AnimationRise"]);
                    } else if (Math.Round(newvalueDouble, 6) < Math.Round(oldValue, 6)) {
                        StartBackgroundAnimation(Theme.LinearGradientBrushes["AnimationFall"]);
                    }
                }
            }
        }

        public void OnThemeColorLoaded(object obj, EventArgs e) {
        }

        public override void MarketChanged(string market) {
            // Restarts only for a two-character market whose first occurrence in this security's
            // market string starts at index 1.
            if (market.Length == 2 && !Security.IsNullOrBad(_security)) {
                if (_security.Market.ToString().IndexOf(market) == 1) {
                    this.RestartDataFeed();
                }
            }
        }

        /// <summary>
        /// Main-contract data can arrive after the security was set, so the badge rule is
        /// re-applied here.
        /// </summary>
        private void OnMainCodeLoaded() {
            if (Security.IsNullOrBad(security)) return;
            if (security.Market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(security)) {
                _mainContBorder.Visibility = Visibility.Visible;
            } else {
                _mainContBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void SetControlOpacityMask() {
            //输入那个控件已经确定
            var outwidth = 0.0;

            // When the middle column shows nothing, the name and code may extend into it, so its
            // width is added to the available width.
            if ((_miniTrend != null && _miniTrend.Visibility == Visibility.Visible) || _blkDiyField.Visibility == Visibility.Visible) {
                outwidth = _gridMain.ColumnDefinitions[0].Width.Value;
            } else {
                outwidth = _gridMain.ColumnDefinitions[0].Width.Value + _gridMain.ColumnDefinitions[1].Width.Value;
            }

            var namewidth = Helpers.MakeFormattedText(_securityName.Text, Brushes.White, _securityName.FontSize).Width;

            if (_mainContBorder.Visibility == Visibility.Visible) {
                var fontsize = _text.FontSize;
                var formattext = Helpers.MakeFormattedText(_text.Text, Brushes.White, fontsize);
                // The badge's margins, text width and 1 px border count toward the name's width.
                namewidth += _mainContBorder.Margin.Left + _mainContBorder.Margin.Right + formattext.Width + _text.Margin.Left + _text.Margin.Right + 1;//1为边框宽度
            }

            FormattedText codeformattext = Helpers.MakeFormattedText(_securityCode.Text, Brushes.White, _securityCode.FontSize);
            // A single mask serves both name and code, so it is shaped from the wider of the two.
            var maxwidth = Math.Max(namewidth, codeformattext.Width);

            //截断
            if (maxwidth > outwidth) {
                // Gradient offsets are fractions of the element's own width. With an available
                // width of 100 and a content width of 160, the text is fully opaque up to 0.3125
                // and fades to alpha 25 at 0.625, which is the visible edge.
                double rate = (double)outwidth / maxwidth / 2;
                double rate2 = (double)outwidth / maxwidth;
                Color color2 = Color.FromArgb(25, color.R, color.G, color.B);

                opacityMask.GradientStops.Clear();
                opacityMask.GradientStops.Add(new GradientStop {
                    Offset = 0,
                    Color = color,
                });
                opacityMask.GradientStops.Add(new GradientStop {
                    Offset = rate,
                    Color = color,
                });

                opacityMask.GradientStops.Add(new GradientStop {
                    Offset = rate2,
                    Color = color2,
                });

                opacityMask.GradientStops.Add(new GradientStop {
                    Offset = 1,
                    Color = color2,
                });
            }

            // The mask applies only to the element that actually overflows, while both are always
            // clipped to the available width using their current rendered height.
            _nameStack.OpacityMask = namewidth > outwidth ? opacityMask : null;
            _securityCode.OpacityMask = codeformattext.Width > outwidth ? opacityMask : null;
            _nameStack.Clip = new RectangleGeometry {
                Rect = new Rect {
                    X = 0,
                    Y = 0,
                    Width = outwidth,
                    Height = _nameStack.ActualHeight
                }
            };
            _securityCode.Clip = new RectangleGeometry {
                Rect = new Rect {
                    X = 0,
                    Y = 0,
                    Width = outwidth,
                    Height = _securityCode.ActualHeight
                }
            };
        }

        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args) {
            // Recolours the name whenever the self-selected stock list changes, since the name
            // colour depends on membership.
            _securityName.SetForegroundKey(this.security.GetSecurityNameBrushColorKey());
        }

        /// <summary>
        /// Removes the static event handlers added in the constructor; without this the static
        /// events keep the widget referenced.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            ConsoleEvents.MainCodeLoaded -= OnMainCodeLoaded;
            NewProtocol.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
        }

        /// <summary>
        /// Shows placeholders for a security that no longer has live data. Custom arbitrage
        /// contracts still fetch their name and code from the manager, while others show the given
        /// code with a placeholder name.
        /// </summary>
        public async void ShowOutOfDateSecurity(string code) {

            //全复权跨品种合约编码
            _securityCode.Text = security.Market.IsDiyArbitrageMarket() ? "" : code;

            if (security.Market.IsDiyArbitrageMarket()) {
                var arb = await DiyArbitrageContractManager.GetDiyArbitrageContract(security);
                _securityName.Text = arb.Name;
                _securityName.ToolTip = arb.Name;//详见任务OPT-34340
                _securityName.SetForegroundKey(BrushKeys.SecurityName);

                var fullcode = await DiyArbitrageContractManager.GetInFixShowTip(_security);
                _securityCode.Text = fullcode;
                _securityCode.ToolTip = fullcode;//详见任务OPT-34340
            } else {
                _securityName.Text = ChartHelpers.BadValue;
                _securityName.ToolTip = ChartHelpers.BadValue;
            }
            _securityLatest.Text = ChartHelpers.BadValue;
            _securityRisePercentage.Text = ChartHelpers.BadValue;
            _securityLatest.SetForegroundKey(BrushKeys.C2);
            _securityRisePercentage.SetForegroundKey(BrushKeys.C2);
            _blkDiyField.Text = ChartHelpers.BadValue;
        }

        /// <summary>
        /// Forwards the timer-driven trend refresh only when the trend exists and is visible, so it
        /// does nothing in the other modes.
        /// </summary>
        public async Task TimerRequestTrendAsyac() {
            if (_miniTrend == null || !_miniTrend.IsVisible) return;
            await (_miniTrend as IMiniTrendRequestSettable).TimerRequestTrendAsyac();
        }
    }
}
