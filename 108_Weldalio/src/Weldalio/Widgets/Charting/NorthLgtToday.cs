/*
 * Shows intraday lines for a combined series and its two component series on one time axis, and
 * lets the user switch between net-buy and net-inflow modes with two radio buttons in the chart
 * header. The constructor builds the axes, the three-series pack, two alternative X-axis pipelines
 * and the template, then restores the saved mode from configuration and attaches the matching
 * pipeline. On startup the header controls are inserted once. A 60-second timer then reloads the
 * packs, refreshes the shown data date and redraws the closed-market text, and the same sequence
 * also runs once right away. Switching mode stops the feed, swaps parse type, axis pipeline and
 * label, saves the choice, then restarts the feed unless the help description is showing or the
 * check only restores display state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;

namespace Weldalio.Widgets.Charting
{
    public class NorthLgtToday : LGgtChartPack
    {
        private readonly DateTimeAxis axisX;

        private readonly ContinuousAxis axisY;

        private readonly PolyLineSeriesVisual lineSeries;
        private readonly PolyLineSeriesVisual lineSeries2;
        private readonly PolyLineSeriesVisual lineSeries3;

        readonly StackPanel _buttonPanel;

        readonly RadioButton _netBuyButton;

        readonly RadioButton _netInflowButton;

        readonly XAxisNormalTimeLine _netBuyAxisx;

        readonly XAxisNormalTimeLine _netInflowAxisx;

        readonly TextBlock _updateDate;


        /// <summary>
        /// Guards the one-time insertion of the date label and buttons into the header on the first
        /// startup.
        /// </summary>
        bool _haveInsertButtonPanel = false;

        /// <summary>
        /// The current mode; each Checked handler compares against it so rechecking the active mode
        /// skips all reconfiguration.
        /// </summary>
        bool _netBuyInChart = true;

        /// <summary>
        /// The last date written to the header label. It starts at DateTime's default, so the first
        /// refresh with any other date writes the label.
        /// </summary>
        DateTime _showDateTime;

        /// <summary>
        /// The date label is collapsed while the template's ActualWidth is below this value (310).
        /// </summary>
        private double _showDateNeedMinWidth = 310;

        private Timer timer;
        public NorthLgtToday()
        {
            axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true,
            };

            axisY = new ContinuousAxis(AxisPosition.Left)
            {
                Name = "数据",
                ShowGridLine = true,
                ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme("{0:0.##}亿"),
                SplitNum = 3,
            };

            lineSeries = new PolyLineSeriesVisual()
            {
                Name = "净买入",
                BrushKey = BrushKeys.Cyan6,
                SeriesType=QuoteFields.lgt_money
            };
           
            lineSeries2 = new PolyLineSeriesVisual()
            {
                Name = "沪股通",
                BrushKey = BrushKeys.Orange6,
                SeriesType = QuoteFields.hgt_money
            };
            lineSeries3 = new PolyLineSeriesVisual()
            {
                Name = "深股通",
                BrushKey = BrushKeys.DarkBlue8,
                SeriesType = QuoteFields.sgt_money
            };

            _buttonPanel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin= new System.Windows.Thickness(0, 0, 5, 0)
            };

            _netBuyButton = new RadioButton()
            {
                Margin = new System.Windows.Thickness(0),
                Content =new TextBlock()
                {
                     Text= "净买入"
                }
            };
            _netInflowButton = new RadioButton()
            {
                Margin = new System.Windows.Thickness(10, 0, 0, 0),
                Content = new TextBlock()
                {
                    Text = "净流入"
                }
            };

            _updateDate = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
             
            };

            Name = "陆股通资金";

            // The pack receives all three line series; lineSeries, whose name is switched between
            // modes, is passed last.
            base.lgtpack = new NewLGTPack(lineSeries2, lineSeries3, lineSeries)
            {
                Direction = DataMode.North
            };

            AddSeriesPack(base.lgtpack);
            AddYAxis(axisY);
            AddXAxis(axisX);

            // The two timelines differ only in their first split (9:25 here, 9:10 for net inflow);
            // exactly one of them is attached as a pipeline at a time.
            _netBuyAxisx = new XAxisNormalTimeLine(this.axisX)
            {
                TimeOffsetSplits = new List<TimeOffset>()
                {
                  new TimeOffset(9,25),
                  new TimeOffset(10,30),
                  new TimeOffset(11,30),
                  new TimeOffset(14,00),
                  new TimeOffset(15,0)
                }
            };

            _netInflowAxisx = new XAxisNormalTimeLine(this.axisX)
            {
                TimeOffsetSplits = new List<TimeOffset>()
                {
                  new TimeOffset(9,10),
                  new TimeOffset(10,30),
                  new TimeOffset(11,30),
                  new TimeOffset(14,00),
                  new TimeOffset(15,0)
                }
            };

            HSGTSpecialTemplate template = new HSGTSpecialTemplate(this)
            {
                Description =
                "沪股通和深股通的统称叫陆股通，也称为北向资金，境外资金通过陆股通购买A股，对市场和行业景气度比较敏感。若资金大幅流入，表明外资进场吸纳筹码；反之则表示外资出逃，需保持谨慎。\r\n" +
                "净买入 = 买入成交额 - 卖出成交额\r\n" +
                "净流入 = 当日限额 - 当日余额\r\n" +
                "净流入包含成交净买额和申报未成交两部分\r\n",
            };
            ChartTemplate = template;
            (ChartTemplate as HSGTSpecialTemplate).help_button.MouseDown += (sender, e) =>
            {
                ChangeChartTemplateStatus();
            };
            AddResponsePipline(new DataHeaderDefaultPipline());
            AddResponsePipline(new NotRecoveragePipeline());
            SelfNodeName = "NorthLgtToday";

            // Only the exact NetInflow string selects inflow mode; any other stored value,
            // including none, falls back to net buy. IsChecked is set here before
            // InitButtonClickEvent attaches the Checked handlers, so no handler runs during
            // construction.
            if (GetDefaultShow() == ReplyParseType.NetInflow.ToString())
            {
                base.lgtpack.ReplyParse = ReplyParseType.NetInflow;
                _netInflowButton.IsChecked = true;
                AddResponsePipline(_netInflowAxisx);
                _netBuyInChart = false;
            }
            else 
            {
                base.lgtpack.ReplyParse = ReplyParseType.NetBuy;
                _netBuyButton.IsChecked = true;
                AddResponsePipline(_netBuyAxisx);
            }

            InitButtonToDockHeader();
            // Resizing the chart redraws the closed-market text.
            this.SizeChanged += RefreshClosedMarketReason;
            OnStartup += NorthLgtToday_OnStartup;
            OnMarketChanged += NorthLgtToday_OnMarketChanged;
            OnShutDown += NorthLgtToday_OnShutDown;
        }

        private void NorthLgtToday_OnShutDown(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        /// <summary>
        /// A market change restarts the feed only while the chart is visible.
        /// </summary>
        private void NorthLgtToday_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (this.IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }

        private async void NorthLgtToday_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            // The show event is sent only in net-buy mode and only while the description panel is
            // hidden.
            if (this._netBuyButton.IsChecked == true
                && !(this.ChartTemplate as HSGTSpecialTemplate).desc.IsVisible)
            {
                WeldalioBratenor.Current.SendShow(25345, "陆股通", "净买入");
            }
            if (!_haveInsertButtonPanel)
            {
                //第一次添加按钮
                DockPanel dockHeader = (from x in ChartTemplate.FindLogicChildren<ModuleBlock>()
                                            select x).FirstOrDefault().dock_header;
                // Keeps the date label's visibility in step with the width rule whenever the
                // header resizes.
                dockHeader.SizeChanged += (sender, e) =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        _updateDate.Visibility = this.ChartTemplate.ActualWidth < this._showDateNeedMinWidth ? Visibility.Collapsed : Visibility.Visible;
                    });
                };

                _updateDate.SetForegroundKey(BrushKeys.C2);

                dockHeader.Children.Add(_updateDate);
                dockHeader.Children.Add(_buttonPanel);
                DockPanel.SetDock(_updateDate, System.Windows.Controls.Dock.Left);
                DockPanel.SetDock(_buttonPanel, System.Windows.Controls.Dock.Right);
                // The label stays collapsed until RefreshTime first writes a date and applies the
                // width rule.
                _updateDate.Visibility = Visibility.Collapsed;
                _haveInsertButtonPanel = true;
            }

            // Dropping the previous timer keeps repeated startups from stacking reload timers.
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            timer = new Timer(60000);
            // Ticks run the load, the date refresh and the closed-market redraw in that order, so
            // the label and text reflect the freshly loaded data.
            timer.Elapsed += async (sender, e) =>
            {
                await StartAsync(packs);
                await RefreshTime();
                DrawTempCloseMarketText();
            };
            timer.Start();
            await StartAsync(packs);
            await RefreshTime();
            DrawTempCloseMarketText();
        }

        /// <summary>
        /// Compares only year, month and day, so a newer time on the same day leaves the label
        /// untouched. On a date change it stores the new date and writes it as yyyyMMdd in
        /// full-width parentheses. The UI update runs through Dispatcher.Invoke because timer ticks
        /// arrive off the UI thread.
        /// </summary>
        private async Task RefreshTime()
        {
            int year = this._showDateTime.Year;
            int month = this._showDateTime.Month;
            int day = this._showDateTime.Day;

            int newYear = this.lgtpack.Datetime.Year;
            int newmonth = this.lgtpack.Datetime.Month;
            int newday = this.lgtpack.Datetime.Day;
            if (year != newYear || month != newmonth || day != newday)
            {
                this._showDateTime = this.lgtpack.Datetime;
                Dispatcher.Invoke(new Action(() =>
                {
                    var dockHeader = ChartTemplate.FindLogicChildren<ModuleBlock>().FirstOrDefault().dock_header;
                    var updateTimeTextBlock = dockHeader.FindLogicChildren<TextBlock>().FirstOrDefault();
                    updateTimeTextBlock.Text = "（" + this._showDateTime.ToString("yyyyMMdd") + "）";
                    _updateDate.Visibility = this.ChartTemplate.ActualWidth < this._showDateNeedMinWidth ? Visibility.Collapsed : Visibility.Visible;
                }));
            }
        }

        void RefreshClosedMarketReason(object sender, System.Windows.SizeChangedEventArgs e)
        {
            DrawTempCloseMarketText();
        }

        private void InitButtonToDockHeader()
        {
            _buttonPanel.Children.Add(_netBuyButton);
            _buttonPanel.Children.Add(_netInflowButton);
           
            InitButtonClickEvent();
        }

        /// <summary>
        /// With the description visible, both buttons are unchecked. Otherwise the flag is set and
        /// the active mode's button is rechecked. Its handler then sees an unchanged mode, skips
        /// reconfiguration and, because of the flag, does not restart the feed.
        /// </summary>
        private void ChangeChartTemplateStatus()
        {
            if ((this.ChartTemplate as HSGTSpecialTemplate).desc.IsVisible)
            {
                _netBuyButton.IsChecked = false;
                _netInflowButton.IsChecked = false;
            }
            else
            {
                _onlyForShowCheckButton = true;
                if (_netBuyInChart)
                {
                    _netBuyButton.IsChecked = true;
                }
                else
                {
                    _netInflowButton.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Set only by ChangeChartTemplateStatus to mark a check that restores display state; each
        /// Checked handler clears it.
        /// </summary>
        bool _onlyForShowCheckButton;
        private void InitButtonClickEvent()
        {
            // Reconfigures only when switching from inflow. It stops the feed, switches the parse
            // type, swaps the axis pipeline, relabels the template and series, and saves the
            // choice under "Select".
            _netBuyButton.Checked += (sender, e) =>
            {
                if (!_netBuyInChart)
                {
                    StopDataFeed();
                    base.lgtpack.ReplyParse = ReplyParseType.NetBuy;
                    this._netInflowButton.IsChecked = false;
                    RemovePiplineFromResponse(this._netInflowAxisx);
                    AddResponsePipline(this._netBuyAxisx);
                    (this.ChartTemplate as HSGTSpecialTemplate).ModifyLabelName("净流入", "净买入");
                    this.lineSeries.Name = "净买入";

                    SetConfig("Select", ReplyParseType.NetBuy.ToString());
                }
                
               
                // While the description is visible, the check triggers the template's help-button
                // action instead of starting the feed.
                if ((this.ChartTemplate as HSGTSpecialTemplate).desc.IsVisible)
                {
                    (this.ChartTemplate as HSGTSpecialTemplate).helpButtonMouseDown();
                }
                else if (!_onlyForShowCheckButton)
                {
                    StartDataFeed();
                }
                // The flag is cleared and the mode recorded after every check, whether or not the
                // mode changed.
                _onlyForShowCheckButton = false;
                _netBuyInChart = true;
            };
            // Mirror of the net-buy handler for inflow mode. It also sends an action event, but
            // only on an actual switch.
            _netInflowButton.Checked += (sender, e) =>
            {
                if (_netBuyInChart)
                {
                    StopDataFeed();
                    base.lgtpack.ReplyParse = ReplyParseType.NetInflow;
                    this._netBuyButton.IsChecked = false;
                    RemovePiplineFromResponse(this._netBuyAxisx);
                    AddResponsePipline(this._netInflowAxisx);
                    (this.ChartTemplate as HSGTSpecialTemplate).ModifyLabelName("净买入","净流入");
                    this.lineSeries.Name = "净流入";

                    SetConfig("Select", ReplyParseType.NetInflow.ToString());
                    WeldalioBratenor.Current.SendActionNew(
                   25345,
                   WeldalioBratenor.NoneKey,
                   WeldalioBratenor.LeftButtonDown,
                   "陆股通",
                   "净流入");
                }
               
                if ((this.ChartTemplate as HSGTSpecialTemplate).desc.IsVisible)
                {
                    (this.ChartTemplate as HSGTSpecialTemplate).helpButtonMouseDown();
                }
                else if (!_onlyForShowCheckButton)
                {
                    StartDataFeed();
                }
                _onlyForShowCheckButton = false;
                _netBuyInChart = false;
            };
        }
    }
}
