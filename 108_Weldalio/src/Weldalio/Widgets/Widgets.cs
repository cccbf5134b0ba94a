/*
 * Shows one security as a bottom-bar quote strip and lays several of these strips out side by
 * side. The strip draws its name and up to four quote values (latest, rise amount, rise
 * percentage, transaction amount) on a QuoteBarDrawingBoard. DoRequest fetches a snapshot and then
 * subscribes to pushes, and both feed ParseData. ParseData stores the formatted text and calls
 * CalcWidthAndUpdateUI, which measures each string, sums the widths and re-plots.
 * NewQuoteBarManager docks the strips and uses their measured widths to decide how many fit and
 * whether any strip is reduced or collapsed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor;
using Weldalio.LayoutManager;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Its width is derived from measured text, so maxWidth and afterReduceWidth are only
    /// meaningful after CalcWidthAndUpdateUI has run at least once.
    /// </summary>
    public class NewQuoteBar : Widget, INewThemeColorChangedInterface, IWeekEventLanguage
    {
        public static string defaultFont = FontKeys.Normal;

        private readonly double defaultHeight = 26;
        /// <summary>
        /// This gap is passed with every drawn value and counted once per shown value in the width
        /// sums: four times when expanded, twice when reduced.
        /// </summary>
        private readonly double horizontalMargin = 8;
        /// <summary>
        /// A vertical gradient from gradientStop0 at the top to gradientStop1 at the bottom; the
        /// two stops are changed in place and listeners receive clones of this brush.
        /// </summary>
        private System.Windows.Media.LinearGradientBrush linearGradientBrush = new System.Windows.Media.LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(0, 1) };
        private System.Windows.Media.GradientStop gradientStop0 = new System.Windows.Media.GradientStop { Offset = 0, Color = Theme.SolidColorBrushes[BrushKeys.F2].Color };
        private System.Windows.Media.GradientStop gradientStop1 = new System.Windows.Media.GradientStop { Offset = 1, Color = Theme.SolidColorBrushes[BrushKeys.Red2].Color };
        private QuoteBarDrawingBoard drawingBoard = new QuoteBarDrawingBoard();
        /// <summary>
        /// Holds the live push jobs of the current subscription; StopSubscription stops and empties
        /// it before any new subscription is added.
        /// </summary>
        private List<DataPushJob> pushJob = new List<DataPushJob>();
        /// <summary>
        /// prev_close is requested and subscribed along with the others, but ParseData never reads
        /// it.
        /// </summary>
        private List<QuoteField> allFields = new List<QuoteField> { QuoteFields.latest, QuoteFields.rise_amount, QuoteFields.rise_percentage, QuoteFields.transaction_amount, QuoteFields.prev_close };
        private bool _isShowAll = true;     //是否显示全部，目前显示3种状态：展示四个、展示两个、收起来
        private string _name = "";
        /// <summary>
        /// Last accepted display text for each value; a push whose text is "--" does not overwrite
        /// these.
        /// </summary>
        private string latestStr = "";
        private string riseAmountStr = "";
        private string risePerStr = "";
        private string transactionAmountStr = "";
        /// <summary>
        /// Brush key chosen from the rise percentage; it colours the three price values and picks
        /// the gradient's bottom colour.
        /// </summary>
        private string _oldForeground = BrushKeys.C2;
        /// <summary>
        /// Marks the first security assignment, which is handled differently in the security
        /// setter.
        /// </summary>
        private bool isNew = true;
        private Security _security = Security.BadSecurity;

        public delegate void ForegroundChangedHandle(LinearGradientBrush linearGradientBrush);

        public event ForegroundChangedHandle ForegroundChanged;    //下划线颜色发生了改变

        //展示列表发生改变
        public bool isShowAll
        {
            get => _isShowAll;
            private set
            {
                // Relayout runs only on an actual change. The field is written before
                // CalcWidthAndUpdateUI, because that method reads the isShowAll property again
                // through the name setter.
                if (_isShowAll != value)
                {
                    _isShowAll = value;
                    CalcWidthAndUpdateUI(value);        //用于更新quoteField展示以及宽度
                }
            }
        }

        public QuoteBarState state
        {
            get => _state;
            set
            {
                // Only the three listed states change visibility and expansion; any other value is
                // stored but changes nothing else.
                if (value != _state)
                {
                    _state = value;
                    switch (_state)
                    {
                        case QuoteBarState.VisibilityAndShowAll:        //可视化且展开
                            this.Visibility = Visibility.Visible;
                            isShowAll = true;
                            break;
                        case QuoteBarState.VisbilityAndReduce:            //可视化但表头收起
                            this.Visibility = Visibility.Visible;
                            isShowAll = false;
                            break;
                        case QuoteBarState.CollapsedAndShowAll:            //收起并展开
                            this.Visibility = Visibility.Collapsed;
                            isShowAll = true;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Starts expanded and visible, matching _isShowAll = true.
        /// </summary>
        QuoteBarState _state = QuoteBarState.VisibilityAndShowAll;

        /// <summary>
        /// Created with the popup in MakeChartPopup; the security setter forwards new securities to
        /// it while it exists.
        /// </summary>
        public ISecuritySettable PopupChart;

        public string name
        {
            get => _name;
            set
            {
                // The stored name is already truncated by SubName, so the width measured below is
                // that of the shortened text.
                _name = SubName(value);
                var brush = Theme.Brushes[BrushKeys.SecurityName];
                var fontColorName = Theme.Fonts.MakeFormattedText(name, brush, Theme.Fonts[FontKeys.Normal]);
                nameWidth = fontColorName.Width;

                // The board width excludes padding. For example, an expanded maxWidth of 284 with
                // 16 + 16 padding gives a board 252 wide.
                drawingBoard.Width = isShowAll ? maxWidth - Padding.Left - Padding.Right : afterReduceWidth - Padding.Left - Padding.Right;
                drawingBoard.ReplotName(fontColorName);
            }
        }

        //最大的宽度，也就是Padding加上展示的列表 name +  最新价 + 涨跌额 + 涨跌幅 + 成交额    (除去这俩文字描述)
        public double maxWidth
        {
            get
            {
                // With name 60, latest 40, rise amount 30, rise percentage 40 and transaction 50,
                // margins 4 × 8 and padding 32, this gives 284. Reduced, it is 60 + 40 + 40 + 16 +
                // 32 = 188, and reduceWidth is 30 + 50 + 16 = 96, the difference between the two.
                return nameWidth + latestWidth + riseAmountWidth + risePerWidth + transactionAmountWidth + 4 * horizontalMargin +
                    Padding.Left + Padding.Right;
            }
        }
        //全展示状态下，减去涨跌额与涨跌幅以及成交量的宽度
        public double reduceWidth => riseAmountWidth + transactionAmountWidth + (2 * horizontalMargin);

        //收起columns的宽度  name + 最新价  + 涨跌幅 
        public double afterReduceWidth => nameWidth + latestWidth + risePerWidth + 2 * horizontalMargin + Padding.Left + Padding.Right;

        //根据涨跌更改渐变的渐变颜色
        private string oldForeground
        {
            get => _oldForeground;
            set
            {
                if (_oldForeground != value)
                {
                    // A DataFall key gives a green bottom stop; every other key gives red.
                    // Listeners are notified only when the key really changes.
                    gradientStop1.Color = value == BrushKeys.DataFall ? Theme.SolidColorBrushes[BrushKeys.Green2].Color : Theme.SolidColorBrushes[BrushKeys.Red2].Color;
                    _oldForeground = value;
                    // Clone gives listeners their own copy, detached from the stops this bar keeps
                    // mutating.
                    ForegroundChanged?.Invoke(linearGradientBrush.Clone());
                }
            }
        }

        /// <summary>
        /// All value widths stay zero until the first CalcWidthAndUpdateUI, so early width sums
        /// hold only the name, margins and padding.
        /// </summary>
        private double latestWidth = 0;
        private double riseAmountWidth = 0;
        private double risePerWidth = 0;
        private double transactionAmountWidth = 0;
        private double nameWidth = 0;

        public Security security
        {
            get => _security;
            set
            {
                // Reassigning an equal security does nothing, so it neither re-requests nor
                // touches the popup.
                if (_security.Equals(value))
                    return;

                _security = value;

                // On the first assignment DoRequest runs only when the bar is not visible; on
                // every later change it always runs.
                if (isNew)
                {
                    //短路 先DataRequest 再 isVisibility 再subscription
                    if (!IsVisible)
                        DoRequest();

                    isNew = false;
                }
                else
                    DoRequest();

                // Keeps an already created popup chart showing the same security as the bar.
                if (PopupChart != null)
                    PopupChart.Security = value;
            }
        }

        /// <summary>
        /// The handlers, padding and gradient stops are set up once here. The 16-pixel left and
        /// right padding is part of every width sum.
        /// </summary>
        public NewQuoteBar() : base(null)
        {
            MouseEnter += HandleMouseEnter;
            MouseLeave += HandleMouseLeave;
            MouseDown += HandleMouseDown;

            Child = drawingBoard;
            Padding = new Thickness(16, 0, 16, 0);
            Height = defaultHeight;

            linearGradientBrush.GradientStops.Add(gradientStop0);
            linearGradientBrush.GradientStops.Add(gradientStop1);

            SetBackgroundKey(BrushKeys.F2);
        }

        public void FontSizechange()
        {
            // Assigning the name to itself re-measures it with the current font; the values are
            // then re-measured as well.
            name = name;
            CalcWidthAndUpdateUI(isShowAll);
        }

        private bool HasChinese(string str)
        {
            // Matches any character in the common CJK ideograph range.
            return System.Text.RegularExpressions.Regex.IsMatch(str, @"[\u4e00-\u9fa5]");
        }

        /// <summary>
        /// Chinese names of 6 or more characters keep their first 5 characters plus "...". Other
        /// names of 12 or more keep their first 10, so "ABCDEFGHIJKL" becomes "ABCDEFGHIJ...".
        /// </summary>
        private String SubName(String name)
        {
            var newName = name;
            if (HasChinese(name))
            {
                if (name.Length >= 6)
                {
                    newName = name.Substring(0, 5);
                    newName += "...";
                }
            }
            else
            {
                if (name.Length >= 12)
                {
                    newName = name.Substring(0, 10);
                    newName += "...";
                }
            }
            return newName;
        }

        public void HandleThemeColorChanged()
        {
            // The gradient stops are rebuilt on the UI thread from the new theme, keeping the
            // green or red choice from the current colour key. The relayout afterwards picks up
            // the new brushes and font metrics.
            Dispatcher.Invoke(() =>
             {
                 gradientStop0.Color = Theme.SolidColorBrushes[BrushKeys.F2].Color;
                 if (oldForeground == BrushKeys.DataFall)
                     gradientStop1.Color = Theme.SolidColorBrushes[BrushKeys.Green2].Color;
                 else
                     gradientStop1.Color = Theme.SolidColorBrushes[BrushKeys.Red2].Color;
                 ForegroundChanged?.Invoke(linearGradientBrush.Clone());
             });

            CalcWidthAndUpdateUI(isShowAll);
        }

        public override bool isLogicSealMember { get; set; }

        //触发收到新模块显示
        //公共模块开始接受行情数据的时候
        public override void StartDataFeed()
        {
            DoRequest();
        }

        //公共模块关闭接受行情数据的时候
        public override void StopDataFeed()
        {
            StopSubscription();
        }

        //触发市场改变结束
        public override void MarketChanged(string market)
        {
            // Requests again only for a usable security whose market text contains the given
            // market string starting at index 1.
            if (!Security.IsNullOrBad(security) && security.Market.ToString().IndexOf(market) == 1)
                DoRequest();
        }

        private void CalcWidthAndUpdateUI(bool isShowAll)
        {
            // Dispatcher.Invoke runs synchronously on the UI thread, so a push-thread caller waits
            // until measuring and plotting are done.
            Dispatcher.Invoke(() =>
                {
                    // The measurements are taken between BeginEdit and EndEdit on the board;
                    // plotting happens after EndEdit.
                    drawingBoard.BeginEdit();

                    // The three price values use the rise/fall colour, while the transaction
                    // amount always uses the neutral field-value colour.
                    var foregroundBrush = Theme.Brushes[_oldForeground];
                    var transactionBrush = Theme.Brushes[BrushKeys.DataFieldValue];

                    var fontColorLatest = Theme.Fonts.MakeFormattedText(latestStr, foregroundBrush, Theme.Fonts[FontKeys.Normal]);
                    latestWidth = fontColorLatest.Width;

                    var fontColorRiseAmount = Theme.Fonts.MakeFormattedText(riseAmountStr, foregroundBrush, Theme.Fonts[FontKeys.Normal]);
                    riseAmountWidth = fontColorRiseAmount.Width;

                    var fontColorRisePer = Theme.Fonts.MakeFormattedText(risePerStr, foregroundBrush, Theme.Fonts[FontKeys.Normal]);
                    risePerWidth = fontColorRisePer.Width;

                    var fontColorTransactionAmount = Theme.Fonts.MakeFormattedText(transactionAmountStr, transactionBrush, Theme.Fonts[FontKeys.Normal]);
                    transactionAmountWidth = fontColorTransactionAmount.Width;

                    drawingBoard.EndEdit();

                    List<ValueDrawingModel> list;

                    // Expanded shows four values and sizes the board from maxWidth. Reduced shows
                    // only latest and rise percentage and uses afterReduceWidth, so the drawn
                    // items and the width sums always match.
                    if (isShowAll)
                    {
                        list = new List<ValueDrawingModel> {
                            new(fontColorLatest, horizontalMargin),
                            new(fontColorRiseAmount, horizontalMargin),
                            new(fontColorRisePer, horizontalMargin),
                            new(fontColorTransactionAmount, horizontalMargin) };

                        drawingBoard.Width = maxWidth - Padding.Left - Padding.Right;
                    }
                    else
                    {
                        list = new List<ValueDrawingModel> {
                            new(fontColorLatest, horizontalMargin),
                            new(fontColorRisePer, horizontalMargin) };

                        drawingBoard.Width = afterReduceWidth - Padding.Left - Padding.Right;
                    }

                    // Re-runs the name setter so the name is re-measured and the board width is
                    // set again from the freshly computed value widths.
                    name = name;
                    drawingBoard.ReplotValue(list);
                }); 
        }

        /// <summary>
        /// Only the four displayed fields are handled; other keys in the dictionary are skipped.
        /// </summary>
        private void ParseData(Dictionary<Field, object> data, bool isPush = false)
        {
            string str = string.Empty;
            foreach (KeyValuePair<Field, object> keyValuePair in data)
            {
                if (keyValuePair.Key.FieldID == QuoteFields.latest.FieldID)
                {
                    str = FieldTextConverter.Convert(security, keyValuePair.Key, data, FieldValueFormat.CellText);
                    // A snapshot always overwrites the text, even with "--". A push that yields
                    // "--" keeps the previous value, so a partial push does not blank the bar.
                    if (!isPush || !(str == "--"))
                        latestStr = str;
                }
                //涨跌额
                if (keyValuePair.Key.FieldID == QuoteFields.rise_amount.FieldID)
                {
                    str = FieldTextConverter.Convert(security, keyValuePair.Key, data, FieldValueFormat.CellTextWithSymbol);
                    if (!isPush || !(str == "--"))
                        riseAmountStr = str;
                }
                //涨跌幅
                if (keyValuePair.Key.FieldID == QuoteFields.rise_percentage.FieldID)
                {
                    str = FieldTextConverter.Convert(security, keyValuePair.Key, data, FieldValueFormat.CellTextWithPercent);
                    if (!isPush || !(str == "--"))
                        risePerStr = str;

                    // The colour key is set on the UI thread because its setter mutates a gradient
                    // stop and raises ForegroundChanged.
                    Dispatcher.Invoke(() =>
                    {
                        oldForeground = FieldColorKeyCoverter.Convert(security, keyValuePair.Key, data, FieldValueColor.Text, FieldColorKeyCoverter.ConvertStatus.ColorKey);
                    });
                }
                //成交额
                if (keyValuePair.Key.FieldID == QuoteFields.transaction_amount.FieldID)
                {
                    str = FieldTextConverter.Convert(security, keyValuePair.Key, data, FieldValueFormat.CellTextWithUnit);
                    if (!isPush || !(str == "--"))
                        transactionAmountStr = str;
                }
            }
            // One relayout runs after all fields of the dictionary are read, not one per field.
            CalcWidthAndUpdateUI(isShowAll);
        }

        public async Task DoRequest()
        {
            //不需要设置最小高度至少2，因为行情栏DataRequest时没有调用根据比例计算，在比例计算时就设为了2
            if (ActualHeight <= 0) return;

            // Any previous subscription is dropped before awaiting, so pushes for an old security
            // cannot interleave with the new snapshot.
            StopSubscription();

            var response = await NewProtocol.DataCenter.RequestRealtimeV2(200, security.Market, new List<Code>() { security.Code }, allFields);

            var dataResponse = new RealtimeReplyData(response, security, allFields);

            // The bar subscribes only after a snapshot that contains this security. On failure it
            // logs and stays unsubscribed.
            if (dataResponse.data.Count > 0 && dataResponse.data.TryGetValue(security, out var data))
            {
                ParseData(data);

                DoSubscription();
            }
            else
                Logger.Error($"底部指数栏请求错误:{security}", true);
        }

        public void StopSubscription()
        {
            // Stops every job and then forgets them, so a later DoSubscription starts from an
            // empty list.
            pushJob?.Stop();
            pushJob.Clear();
        }

        private void DoSubscription()
        {
            StopSubscription();

            // A hidden bar does not subscribe and keeps showing its last values until it is
            // requested again.
            if (IsVisible)
            {
                var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security>(1) { _security }, allFields);

                foreach (DataPushJob job in jobs)
                    job.Pushed += OnPushed;

                pushJob.AddRange(jobs);
            }
        }

        private void OnPushed(DataPushJob pushJob, DataResponse rspV2)
        {
            // Pushes that carry no change for this bar's security are ignored.
            if (!(rspV2 as DataResponseV2).AsPushChanged().ContainsKey(_security))
                return;
            var dataResonponse = new GenericSubscribePushData(rspV2 as DataResponseV2, allFields);
            Dictionary<Field, object> dictionary = dataResonponse.find_data_by_security(_security);
            if (dictionary == null)
                return;
            // Parsed as a push, so "--" values do not replace text that is already shown.
            ParseData(dictionary, true);
        }

        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // The displayed name is translated and passed through the setter again, so it is
            // re-truncated and re-measured.
            name = Theme.Languages.GetCurrentLanguageText(name, false, false);
            return true;
        }

        #region chart

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            if (Equals(chartPopup, null))
                return;
            chartPopup.IsOpen = false;
        }

        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            // The popup is built once on the first hover and reused. Leaving the bar only closes
            // it.
            if (chartPopup == null)
            {
                chartPopup = MakeChartPopup();
                chartPopup.PlacementTarget = this;
            }
            chartPopup.IsOpen = true;
            WeldalioBratenor.Current.SendActionAnywhere(25148, PageNames.GlobalPage, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Buried, (this.name + "(底部指数栏弹窗)"));
        }

        public Popup chartPopup;

        //左键
        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The check is done on the button's name: only the right button is ignored, and every
            // other button navigates.
            if (e.ChangedButton.ToString().Equals("Right"))
                return;
            GoToPageBySecurity(security);
            WeldalioBratenor.Current.SendActionAnywhere(25043, PageNames.GlobalPage, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Buried, name);
        }

        //goToQuotePage
        private void GoToPageBySecurity(Security sec)
        {
            Security new_sec = sec;
            // A null or bad security leaves the page unchanged.
            if (!Security.IsNullOrBad(new_sec))
            {
                var args = new KeyboardElfResultCastArgs
                {
                    new_security = new_sec,
                    from_type = where_from_type.NonSecurityWidget
                };

                // The quotation page is opened first, and then the security is cast to it as a
                // keyboard-elf result against the main window.
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.Click);
                ModuleHost.Product.MainWidget.GotoPage("quotationpage");
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            }
        }

        //图表展开
        private Popup MakeChartPopup()
        {
            var popup = new Popup();
            var chart = Helpers.MakeChartNumber01(ChartGroupBarTypes.InstANDQuotation);
            // The cast result is kept in PopupChart, so later security changes reach the chart
            // even while the popup is closed.
            PopupChart = chart as ISecuritySettable;
            chart.CastGroup = WidgetGroups.InLayout;
            (chart as ISecuritySettable).Security = security;
            BorderExtension.SetBorderBrushKey(chart, BrushKeys.L4);
            chart.BorderThickness = new Thickness(1);

            // A fixed 560 × 390 popup opened above the bar. StaysOpen is true, so only
            // HandleMouseLeave closes it.
            popup.Width = 560;
            popup.Height = 390;
            popup.Placement = PlacementMode.Top;
            popup.StaysOpen = true;
            popup.Child = chart;

            return popup;
        }

        #endregion
    }


    /// <summary>
    /// Lines up NewQuoteBar strips left to right and answers layout questions about them.
    /// </summary>
    public class NewQuoteBarManager : UserControl
    {
        /// <summary>
        /// LastChildFill is false, so the last strip keeps its own width instead of stretching to
        /// fill the rest.
        /// </summary>
        DockPanel rootDock = new DockPanel { LastChildFill = false };

        //主  DockPanel -> NewQuoteBar 
        public NewQuoteBarManager()
        {
            VerticalContentAlignment = VerticalAlignment.Center;
            this.Content = rootDock;
            rootDock.SetBackgroundKey(BrushKeys.F2);
        }

        public void AddQuoteBar(NewQuoteBar item)
        {
            rootDock.Children.Add(item);
        }
        public void RemoveQuoteBar(NewQuoteBar item)
        {
            // The push subscription is stopped before the strip leaves the panel.
            item.StopSubscription();
            rootDock.Children.Remove(item);
        }

        //是否有收起的QuoteBar(用于更新显示所有还是收起）
        public bool IsOneReduce()
        {
            // quoteBars returns a fresh list, so Reverse reorders only this copy; the result is
            // true if any strip is reduced.
            var newList = quoteBars;
            newList.Reverse();
            foreach (NewQuoteBar quoteBar in newList)
            {
                if (!quoteBar.isShowAll)
                    return true;
            }
            return false;
        }

        //可以展示最多的数量的QuoteBar
        public CountAndWidth GetCanVisibilityCount(double usableWidth)
        {
            // Counts strips in dock order while their reduced widths still fit. With 400 available
            // and widths 188, 150 and 100, the first two fit (338), the third would make 438, and
            // the loop stops at count 2.
            var counts = 0;
            double countWidths = 0;

            foreach (var quoteBar in this.quoteBars)
            {
                //total 小于 宽度上限
                if (quoteBar.afterReduceWidth > 0 && (countWidths + quoteBar.afterReduceWidth) <= usableWidth)
                {
                    countWidths += quoteBar.afterReduceWidth;
                    counts++;
                }
                else
                    break;
            }
            return new CountAndWidth { count = counts, width = countWidths };
        }

        //是否一个Widgets隐藏
        public bool IsOneCollapsed()
        {
            // True as soon as any strip is collapsed.
            foreach (NewQuoteBar widget in quoteBars)
            {
                if (widget.Visibility == Visibility.Collapsed) return true;
            }
            return false;
        }

        public List<NewQuoteBar> quoteBars
        {
            get
            {
                // Built fresh from the dock's children on every call; the "as" cast yields null
                // for any child that is not a NewQuoteBar.
                var quoteBars = new List<NewQuoteBar>();
                foreach (var widget in rootDock.Children)
                    quoteBars.Add(widget as NewQuoteBar);

                return quoteBars;
            }
        }

    }
}
