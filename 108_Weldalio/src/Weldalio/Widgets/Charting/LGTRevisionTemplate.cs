/*
 * Builds the layout for a northbound-funds chart module: a titled module block whose drawing grid
 * stacks a text summary of fund figures, the chart with its header, an optional help description
 * and a market-closure notice. A combo box bound to LgtFundsModel switches between the summary
 * (index 0) and the chart. The help button hides both and shows the description, and hiding it
 * again reapplies the combo's selection. The three views are built lazily through cached
 * properties, so the label strings, Description and HeaderTemplate must be in place before
 * CreateLayout first reads them. All dynamic text is bound to the one LgtFundsRevisedViewModel
 * created in the constructor.
 */
using Weldalio.Core.Interfaces;
using Weldalio.DataModel;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Templates;
using GalvoLin.Abstractions;
using PrefabComponent.UI;
using PrefabComponent.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 陆股通模板
    /// </summary>
    public class LGTRevisionTemplate : DefaultChartTemplate
    {
        /// <summary>
        /// Serves both as the label before each day-over-day difference and as a marker.
        /// MakePlainRunText compares its text argument with this value to choose a boolean
        /// converter parameter, so any text equal to it gets the difference formatting.
        /// </summary>
        private static readonly string sTransVolDiff = " (较上一日： ";
        /// <summary>
        /// Label placed before each channel's net-flow figure in MakeNetFlowText, and shared by
        /// both channels.
        /// </summary>
        private static readonly string sNetFlowToday = "  当日净流入：";
        /// <summary>
        /// These label texts are read only when LgtFundsElement is first built, so changing them
        /// after that leaves the cached summary unchanged.
        /// </summary>
        public string sLGTTransVolDiff { get; set; }
        public string sHGTTransVolDiff { get; set; }
        public string sSGTTransVolDiff { get; set; }
        public string sHSGTAjustment { get; set; }
        public string sHGTBalance { get; set; }
        public string sSGTBalance { get; set; }
        /// <summary>
        /// Null by default, in which case the summary has no closing line. It must be set before
        /// the summary is first built to appear at all.
        /// </summary>
        public string sExchangeFlow { get; set; }
        private ModuleBlock moduleBlock;
        /// <summary>
        /// One grid cell that stacks the summary, chart, help and closure views on top of each
        /// other; visibility decides which one shows.
        /// </summary>
        private Grid grid_drawing;
        /// <summary>
        /// Holds the market-closure notice. CreateLayout adds it to grid_drawing last, so it draws
        /// above the other views.
        /// </summary>
        private StackPanel close_reason;
        private WeldalioBorderComboBox lgtFundsInflow;
        private Label help_button;
        private Label lbDate;
        /// <summary>
        /// Caches for the three lazily built views. Once set they are never rebuilt, so the
        /// instance placed in the grid is the same one whose visibility SelectionChanged toggles.
        /// </summary>
        private UIElement _lgtFundsElement;
        private UIElement _chartDataElement;
        private UIElement _helpDescElement;
        /// <summary>
        /// Source object for every binding here. Bindings keep the instance they were created with,
        /// so assigning a new model after the views exist does not rebind them.
        /// </summary>
        public LgtFundsRevisedViewModel LgtFundsModel;
        /// <summary>
        /// Both are created together by InitCloseMarketTip on the first non-empty closure reason
        /// and stay null until then.
        /// </summary>
        private TextMessageBoxViewModel _closeMarketTipViewModel;
        private TextMessageBox _closeMarketTip;

        /// <summary>
        /// The northbound labels by default (SouthFundRevisonToday sets the southbound ones); the
        /// header's chooser, help button and date label and the closure notice start hidden.
        /// </summary>
        public LGTRevisionTemplate(GalvoLin.Charting.ChartPack chart) : base(chart)
        {
            sLGTTransVolDiff = " 陆股通成交额（沪+深）： ";
            sHGTTransVolDiff = " 沪股通成交额： ";
            sSGTTransVolDiff = " 深股通成交额： ";
            sHSGTAjustment = "陆股通当日额度余额大于或等于30%时，显示“额度充足”；小于30%时，实时公布额度余额。";
            sHGTBalance = " 沪股通当日余额：";
            sSGTBalance = " 深股通当日余额：";
            LgtFundsModel = new LgtFundsRevisedViewModel();
            grid_drawing = new Grid();
            close_reason = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
            lgtFundsInflow = new WeldalioBorderComboBox();
            help_button = new Label { Focusable = false, Width = 17, Height = 17, Visibility = Visibility.Collapsed };
            lbDate = new Label { Visibility = Visibility.Collapsed };
        }

        #region 原沪深港通TextBlock内容块绘制函数保留
        /// <summary>
        /// Builds a label-plus-value inline whose value text and colour follow the bound model
        /// property through converters. The visibility of the whole block is driven by the same
        /// property through DoubleToVisibilityConverter. A null property value shows as "--"
        /// through TargetNullValue.
        /// </summary>
        private InlineUIContainer MakeDynamicRunText(string text, string data = "", string fontSizeKey = null)
        {
            fontSizeKey ??= FontKeys.Smaller;
            TextBlock container = new TextBlock();
            Run normalText = new Run
            {
                Text = text,
            };
            normalText.SetFontSizeKey(fontSizeKey);
            normalText.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            container.Inlines.Add(normalText);

            // When data is empty the value run stays blank and unbound.
            Run dataText = new Run();
            if (!string.IsNullOrEmpty(data))
            {
                dataText.SetBinding(Run.TextProperty, new Binding(data)
                {
                    Source = LgtFundsModel,
                    Converter = new DoubleToStringConverter(),
                    ConverterParameter = "--",
                    TargetNullValue = "--",
                });
                dataText.SetBinding(TextBlock.ForegroundProperty, new Binding(data) { Source = LgtFundsModel, Converter = new DoubleToForegroundConverter() });
            }
            dataText.SetFontSizeKey(fontSizeKey);
            container.Inlines.Add(dataText);
            container.SetBinding(TextBlock.VisibilityProperty, new Binding(data) { Source = LgtFundsModel, Converter = new DoubleToVisibilityConverter() });
            return new InlineUIContainer(container);
        }

        /// <summary>
        /// Like MakeDynamicRunText but without the visibility binding. The label run is always C2,
        /// and foregroundKey colours only the value run unless dynamicColor hands its colour to
        /// DoubleToForegroundConverter. Example: MakeTransVolText passes sTransVolDiff with
        /// dynamicColor true, so that difference is coloured by its value while the volume before
        /// it stays Cyan6.
        /// </summary>
        private InlineUIContainer MakePlainRunText(string text, string data = "", string foregroundKey = null,
            string fontSizeKey = null, bool dynamicColor = false)
        {
            foregroundKey ??= BrushKeys.C2; fontSizeKey ??= FontKeys.Smaller;
            TextBlock container = new TextBlock();
            Run normalText = new Run
            {
                Text = text,
            };
            normalText.SetFontSizeKey(fontSizeKey);
            normalText.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            container.Inlines.Add(normalText);

            Run dataText = new Run();
            if (!string.IsNullOrEmpty(data))
            {
                // This is a value comparison, not a reference check. The converter parameter is
                // true only for the day-over-day difference label and false for every other label.
                bool isAjustment = string.Equals(text, sTransVolDiff);
                dataText.SetBinding(Run.TextProperty, new Binding(data)
                {
                    Source = LgtFundsModel,
                    Converter = new DoubleToStringConverter(),
                    ConverterParameter = isAjustment,
                    TargetNullValue = "--",
                });
                if (dynamicColor)
                {
                    dataText.SetBinding(TextBlock.ForegroundProperty, new Binding(data) { Source = LgtFundsModel, Converter = new DoubleToForegroundConverter() });
                }
                else
                {
                    dataText.SetResourceReference(TextBlock.ForegroundProperty, foregroundKey);
                }
            }
            dataText.SetFontSizeKey(fontSizeKey);
            container.Inlines.Add(dataText);
            return new InlineUIContainer(container);
        }

        /// <summary>
        /// Builds one bullet line per channel: a dot, the balance in fixed Cyan6, then today's net
        /// flow, whose colour and visibility follow its value.
        /// </summary>
        private TextBlock MakeNetFlowText(string balanceTip, string todayflowTip, string balanceData, string flowData)
        {
            TextBlock netInfo = new TextBlock { Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap };
            // Adding a UIElement to Inlines wraps it in an InlineUIContainer, so the dot flows
            // with the text.
            netInfo.Inlines.Add(new Ellipse
            {
                Width = 5,
                Height = 5,
                Fill = Theme.Brushes[BrushKeys.C2],
                Margin = new Thickness(0, 0, 0, 2)
            });
            netInfo.Inlines.Add(MakePlainRunText(balanceTip, balanceData, BrushKeys.Cyan6, FontKeys.Smaller, false));
            netInfo.Inlines.Add(MakeDynamicRunText(todayflowTip, flowData, FontKeys.Smaller));
            return netInfo;
        }

        /// <summary>
        /// Builds one bullet line per trading volume: the prefix and volume in Cyan6, then the
        /// difference from the previous day coloured by its value. The literal ")" appended at the
        /// end closes the parenthesis that opens inside sTransVolDiff.
        /// </summary>
        private TextBlock MakeTransVolText(string netBuyData, string hgtBuyData, string prefixTips = "")
        {
            TextBlock description = new TextBlock { Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap };
            description.SetFontSizeKey(FontKeys.Smaller);
            description.SetForegroundKey(BrushKeys.C2);
            description.Inlines.Add(new Ellipse
            {
                Width = 5,
                Height = 5,
                Fill = Theme.Brushes[BrushKeys.C2],
                Margin = new Thickness(0, 0, 0, 2)
            });
            description.Inlines.Add(MakePlainRunText(prefixTips, netBuyData, BrushKeys.Cyan6, FontKeys.Smaller, false));
            description.Inlines.Add(MakePlainRunText(sTransVolDiff, hgtBuyData, BrushKeys.DataRise, FontKeys.Smaller, true));
            description.Inlines.Add(new Run(")"));

            return description;
        }
        #endregion 原沪深港通TextBlock内容块绘制函数保留

        /// <summary>
        /// Plain, unbound, wrapped text. It is static because it uses nothing from the instance,
        /// and it uses C2 and the smaller font unless other keys are given.
        /// </summary>
        private static TextBlock MakeLGTFundsText(string text, string foregroundKey = null, string fontSizeKey = null)
        {
            foregroundKey ??= BrushKeys.C2; fontSizeKey ??= FontKeys.Smaller;
            TextBlock fundsText = new TextBlock
            {
                Margin = new Thickness(0, 4, 0, 0),
                TextWrapping = TextWrapping.Wrap,
                Text = text,
            };
            fundsText.SetFontSizeKey(fontSizeKey);
            fundsText.SetResourceReference(TextBlock.ForegroundProperty, foregroundKey);
            return fundsText;
        }
        /// <summary>
        /// Assembles the summary in fixed order: the quota explanation, the two balance and
        /// net-flow lines, the two channel volumes, the combined volume, and the optional
        /// sExchangeFlow line. The scroll viewer shows a vertical bar only when the text outgrows
        /// the panel. Each data name must match a property on LgtFundsRevisedViewModel, and WPF
        /// reports a wrong path only as a binding trace, not an exception.
        /// </summary>
        private UIElement MakeLgtElement()
        {
            var lgt = new Border { Padding = new Thickness(8, 4, 8, 0) };
            var scrollInfo = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            lgt.SetBackgroundKey(BrushKeys.F1);
            var dock = new DockPanel();
            dock.AddChild(MakeLGTFundsText(sHSGTAjustment));
            dock.AddChild(MakeNetFlowText(sHGTBalance, sNetFlowToday, "HgtBalance", "HgtNetFlowVolume"));
            dock.AddChild(MakeNetFlowText(sSGTBalance, sNetFlowToday, "SgtBalance", "SgtNetFlowVolume"));
            dock.AddChild(MakeTransVolText("HgtTransVolume", "HgtTransVolDiff", sHGTTransVolDiff));
            dock.AddChild(MakeTransVolText("SgtTransVolume", "SgtTransVolDiff", sSGTTransVolDiff));
            dock.AddChild(MakeTransVolText("LGTTransVolume", "LGTTransVolDiff", sLGTTransVolDiff));
            if (!String.IsNullOrEmpty(sExchangeFlow)) dock.AddChild(MakeLGTFundsText(sExchangeFlow, BrushKeys.C3));
            scrollInfo.Content = dock;
            lgt.Child = scrollInfo;
            return lgt;
        }
        /// <summary>
        /// Built on first read and then cached. CreateLayout's first read fixes the label texts
        /// inside it.
        /// </summary>
        public UIElement LgtFundsElement
        {
            get
            {
                if (_lgtFundsElement == null)
                {
                    _lgtFundsElement = MakeLgtElement();
                }
                return _lgtFundsElement;
            }
        }
        /// <summary>
        /// Built on first read. It adds a header label for each series currently in the chart and,
        /// for a DefaultDataHeaderTemplate, puts HeaderDesc on the right of the header. It then
        /// adds the header and the chart to one panel. Series added, or a HeaderTemplate assigned,
        /// after this first read are not picked up.
        /// </summary>
        public UIElement ChartDataElement
        {
            get
            {
                if (_chartDataElement == null)
                {
                    DockPanel chartPanel = new DockPanel();
                    if (HeaderTemplate != null)
                    {
                        foreach (SeriesVisual sv in Chart.Components.SeriesCollection)
                        {
                            AddSeriesLabel(sv);
                        }
                        if (HeaderTemplate is DefaultDataHeaderTemplate dataHeaderTemplate)
                        {
                            dataHeaderTemplate.dock_main.AddChild(HeaderDesc, Dock.Right);
                            HeaderDesc.SetForegroundKey(BrushKeys.C2);
                            HeaderDesc.SetFontSizeKey(FontKeys.Smaller);
                            // IsAsync reads the value off the UI thread, so the description can
                            // appear after the first render.
                            HeaderDesc.SetBinding(TextBlock.TextProperty, new Binding("HeadDescText") { Source = LgtFundsModel, IsAsync = true });
                        }
                        chartPanel.AddChild(HeaderTemplate);
                    }
                    chartPanel.AddChild(Chart);
                    _chartDataElement = chartPanel;
                }
                return _chartDataElement;
            }
        }
        /// <summary>
        /// The first read from anywhere, including SelectionChanged, also turns on the help button
        /// and date label, attaches the click handler and binds the date to FundsTime. Caching
        /// keeps the handler from being attached twice. The description starts collapsed so the
        /// summary or chart shows first.
        /// </summary>
        public UIElement HelpDescElement
        {
            get
            {
                if (_helpDescElement == null)
                {
                    help_button.Visibility = Visibility.Visible;
                    help_button.Content = new WeldalioIcon("DrawingGroup.About");
                    _helpDescElement = UIExtension.CreateIndexDesc(Description);
                    help_button.MouseLeftButtonDown += (sender, e) => { helpButtonMouseDown(); };
                    lbDate.Visibility = Visibility.Visible;
                    var time = new TextBlock();
                    time.SetForegroundKey(BrushKeys.C2);
                    time.SetFontSizeKey(FontKeys.Smaller);
                    time.SetBinding(TextBlock.TextProperty, new Binding("FundsTime") { Source = LgtFundsModel, IsAsync = true });
                    lbDate.Content = time;
                    _helpDescElement.Visibility = Visibility.Collapsed;
                }
                return _helpDescElement;
            }
        }

        /// <summary>
        /// Index 0 shows the summary. Any other index, including -1 when nothing is selected, shows
        /// the chart. The help view is always hidden, which lets helpButtonMouseDown call this with
        /// null event args to return to the selected view. The sender must be a ComboBox.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo.SelectedIndex == 0)
            {
                LgtFundsElement.Visibility = Visibility.Visible;
                ChartDataElement.Visibility = Visibility.Collapsed;
                HelpDescElement.Visibility = Visibility.Collapsed;
            }
            else
            {
                LgtFundsElement.Visibility = Visibility.Collapsed;
                ChartDataElement.Visibility = Visibility.Visible;
                HelpDescElement.Visibility = Visibility.Collapsed;
            }
        }

        public override string TemplateName
        {
            get
            {
                return "陆股通资金模板";
            }
        }

        /// <summary>
        /// Must run once per instance, because the cached views can have only one parent and adding
        /// them to a grid again throws. The order in which children are added sets their drawing
        /// order in the Grid, which puts close_reason above whichever view is visible.
        /// </summary>
        public override FrameworkElement CreateLayout()
        {
            Grid main_grid = new Grid();

            List<Label> controlIcons = new List<Label>();

            this.grid_drawing.Children.Add(LgtFundsElement);
            this.grid_drawing.Children.Add(ChartDataElement);

            // Without a description, the help button and date label are left out of the header and
            // no help view is added.
            if (!string.IsNullOrEmpty(this.Description))
            {
                controlIcons.Add(this.help_button);
                controlIcons.Add(this.lbDate);
                this.desc = HelpDescElement;
                this.grid_drawing.Children.Add(this.HelpDescElement);
            }

            // The chart name has each "40" replaced by "（" and each "41" by "）"; for example,
            // "A40B41" becomes "A（B）".
            moduleBlock = new ModuleBlock(Chart.Name.Replace("40", "（").Replace("41", "）"), this.grid_drawing, controlIcons.ToArray());
            // ItemsSource is bound first so the bound SelectedIndex refers to existing items. The
            // handler is attached before SelectedIndex is bound so that a selection set by that
            // binding reaches it.
            lgtFundsInflow.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FundTypes") { Source = LgtFundsModel });
            lgtFundsInflow.SelectionChanged += SelectionChanged;
            lgtFundsInflow.SetBinding(Selector.SelectedIndexProperty, new Binding("SelectedIndex") { Source = LgtFundsModel });
            moduleBlock.dock_header.AddChild(this.lgtFundsInflow, Dock.Right);

            main_grid.Children.Add(moduleBlock);
            this.grid_drawing.Children.Add(close_reason);
            return main_grid;
        }

        /// <summary>
        /// Toggles the help view. Hiding it reapplies the combo's current selection, and showing it
        /// hides both the summary and the chart. IsVisible is false until the element is actually
        /// rendered, so before layout the first click shows the help.
        /// </summary>
        public void helpButtonMouseDown()
        {
            if (HelpDescElement.IsVisible)
            {
                this.HelpDescElement.Visibility = Visibility.Collapsed;
                SelectionChanged(lgtFundsInflow, null);
            }
            else
            {
                LgtFundsElement.Visibility = Visibility.Collapsed;
                ChartDataElement.Visibility = Visibility.Collapsed;
                this.HelpDescElement.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// A single instance that ChartDataElement places in the chart header; its text comes from
        /// the HeadDescText binding.
        /// </summary>
        public TextBlock HeaderDesc { get; } = new TextBlock();

        /// <summary>
        /// Renames a header entry, and does nothing when no header template is set.
        /// </summary>
        public void ModifyLabelName(string old_name, string new_name)
        {
            if (HeaderTemplate != null)
            {
                HeaderTemplate.ChangeHeader(old_name, new_name);
            }
        }
        /// <summary>
        /// 更新休市标签显示
        /// </summary>
        /// <param name="reason">原因</param>
        /// <param name="showDate">是否显示休市提示前缀</param>
        public void UpdateReasonLabel(string reason, bool showDate = true)
        {
            // A null or empty reason only hides the notice and never creates the tip control.
            if (string.IsNullOrEmpty(reason))
            {
                this.close_reason.Visibility = Visibility.Collapsed;
                return;
            }

            InitCloseMarketTip();

            if (showDate)
            {
                // Example: reason "X" with showDate true becomes the theme's closure prefix, a
                // CRLF line break, then "X".
                reason = Theme.Strings["LGTFundRevision.CloseMarket"] + "\r\n" + reason;
            }

            this._closeMarketTipViewModel.SetContent(reason, new List<string>());
            this._closeMarketTipViewModel.SetBackground(BrushKeys.F3);
            this.close_reason.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 初始化休市信息显示控件
        /// </summary>
        private void InitCloseMarketTip()
        {
            // The guard checks the control, which is created together with its view model. After
            // the first call both exist, and later calls only reuse them.
            if (this._closeMarketTip != null)
            {
                return;
            }
            this._closeMarketTipViewModel = new TextMessageBoxViewModel();
            this._closeMarketTipViewModel.SetPadding(new Thickness(8));
            this._closeMarketTipViewModel.SetContentStyle(FontWeights.Normal.ToOpenTypeWeight(), Theme.Fonts.Smaller
                , BrushKeys.Gray8, TextAlignment.Left);

            // Fixed width of 120 and minimum height of 60 device-independent pixels, centred
            // inside close_reason.
            this._closeMarketTip = new TextMessageBox
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                DataContext = this._closeMarketTipViewModel,
                MinHeight = 60,
                Width = 120
            };
            this.close_reason.Children.Add(this._closeMarketTip);
        }
    }
}
