/*
 * Drives a chart widget with one series pack and a panel of quota, net inflow and turnover figures
 * for three codes, which are pulled on demand from a specific-data service. The constructor builds
 * the axes, the series pack, the template and the response pipelines, and then InitEvent wires up
 * visibility, window state, size, startup and market events. Those events, and a periodic timer
 * callback, first call UpdateDateTimeUI to fix the trade date held in lgtpack.Datetime. They then
 * call the request methods and the two UpdateXToUI methods, which write into the template's view
 * model. Each returned value is shown only if its timestamp falls on that trade date, so the date
 * must be refreshed before any data is read.
 */
using Weldalio.Context;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.DataApi;
using Weldalio.UI;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Widgets.Charting
{
    /// <summary>
    /// 陆股通资金组件 的主图图表
    /// </summary>
    public class LgtFundRevisonToday : LGgtChartPack, ITimerCallBackSettable
    {
        #region Priviate Members

        /// <summary>
        /// The three codes sent to the data service; responses are matched to them by exact string
        /// equality in GetStockCodeValue.
        /// </summary>
        private static readonly string HGT_CODE = "16:1A0001";
        private static readonly string SGT_CODE = "32:399001";
        private static readonly string LGT_CODE = "48:883957";
        /// <summary>
        /// Status value that, together with a non-empty message, makes UpdateCloseStateToUI show
        /// that message in the reason label.
        /// </summary>
        private static readonly int CLOSE_LGT_MARKETCODE = 6;

        protected Analysis.Piplines.XAxisNormalTimeLine _netInflowAxisx;

        /// <summary>
        /// Window whose StateChanged event was hooked on Loaded, kept so that Unloaded can unhook
        /// the same instance.
        /// </summary>
        private Window? _stateWindow;
        /// <summary>
        /// Order matters: GetStockCodeValue uses a position in this list both to name the index
        /// whose timestamp is checked and to pick the value. Position 0 is the quota balance, 1 the
        /// net inflow, 2 the turnover and 3 its increase throughout UpdateHSGTDataToUI.
        /// </summary>
        protected virtual List<string> HSGTSpecificIndexes { get; } = new() { "hsgt_quota_balance", "hsgt_net_inflow", "lgt_turnover", "lgt_turnover_increase" };

        /// <summary>
        /// Position 0 is read as the integer status and position 1 as the message shown in the
        /// reason label.
        /// </summary>
        protected virtual List<string> CloseStateSpecificIndexes { get; } = new() { "hsgt_trade_status", "hsgt_trade_status_msg" };

        #endregion

        #region Chart Style

        /// <summary>
        /// Time axis labelled in hours and minutes; the constructor also hands it to the
        /// XAxisNormalTimeLine pipeline.
        /// </summary>
        protected virtual DateTimeAxis axisX { get; } = new DateTimeAxis()
        {
            Name = "时间",
            ValueDisplayScheme = DisplayFormattingFactory.CreateScheme(format: "{0:HH:mm}"),
            IsInterregional = false,
            ShowGridLine = true,
            IsGridLineClose = true,
        };

        /// <summary>
        /// Left value axis split into three parts, labelled with up to four significant digits and
        /// a unit suffix.
        /// </summary>
        protected virtual ContinuousAxis axisY { get; } = new ContinuousAxis(AxisPosition.Left)
        {
            Name = "数据",
            ShowGridLine = true,
            ValueDisplayScheme = DisplayFormattingFactory.CreateSelfJudgementNumberScheme(format: "{0:G4}亿"),
            SplitNum = 3
        };

        /// <summary>
        /// Line series passed to NewLGTPack as its only visual.
        /// </summary>
        protected virtual PolyLineSeriesVisual lineSeries { get; } = new PolyLineSeriesVisual()
        {
            Name = "陆股通成分股资金流向",
            BrushKey = BrushKeys.Orange6,
            SeriesType = QuoteFields.lgt_money
        };

        #endregion

        #region Private Members

        /// <summary>
        /// Reads the view model from the template; it assumes ChartTemplate has been set to an
        /// LGTRevisionTemplate, otherwise the cast yields null and the access throws.
        /// </summary>
        protected LgtFundsRevisedViewModel LGTViewModel
        {
            get
            {
                return (ChartTemplate as LGTRevisionTemplate).LgtFundsModel;
            }
        }

        /// <summary>
        /// Sends a show event whose second label depends on isFirst: the default true is used when
        /// the selection switches to 0, and false at startup when the template description is
        /// hidden.
        /// </summary>
        protected virtual void SendCbsaInfo(bool isFirst = true)
        {
            Weldalio.Sdk.WeldalioBratenor.Current.SendShow(25345, new string[2] { "陆股通资金小窗", isFirst ? "陆股通资金" : "主力净流入" });
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public LgtFundRevisonToday(bool isRevision) : base()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public LgtFundRevisonToday() : base()
        {
            #region Init Chart Style

            Name = "陆股通资金";

            // lgtpack must exist before the pack is added and before ReplyParse is set below;
            // later handlers read and write its Datetime.
            lgtpack = new NewLGTPack(lineSeries);

            lgtpack.Direction = DataMode.North;

            AddSeriesPack(lgtpack);

            AddYAxis(axisY);

            AddXAxis(axisX);

            _netInflowAxisx = new XAxisNormalTimeLine(axisX)
            {
                TimeOffsetSplits = new List<TimeOffset>
                {
                    new TimeOffset(9, 30), new TimeOffset(10, 30), new TimeOffset(11, 30),new TimeOffset(14, 0), new TimeOffset(15, 0)
                }
            };

            var lgtRevisionTemplate = new LGTRevisionTemplate(this)
            {
                Description = "沪股通和深股通的统称叫陆股通，也称为北向资金，境外资金通过陆股通购买A股，对市场和行业景气度比较敏感。\r\n净买入 = 买入成交额 - 卖出成交额\r\n净流入（已用额度）= 当日资金限额 - 当日资金余额，净流入包含成交净买额和申报未成交两部分\r\n可右上角下拉切换陆股通成分股资金流向，该功能非沪深港通实时买卖金额数据，仅供用户参考，辅助判断。"
            };

            // The template must be assigned before LGTViewModel is first read further down,
            // because that property casts ChartTemplate.
            ChartTemplate = lgtRevisionTemplate;

            #endregion

            // Response pipelines are added in this order, with the time-axis pipeline added last,
            // after the reply parse type is set.
            AddResponsePipline(new DataHeaderDefaultPipline());

            AddResponsePipline(new NotRecoveragePipeline());

            SelfNodeName = "LGTRevisonToday";

            lgtpack.ReplyParse = ReplyParseType.MainNetInflow;

            AddResponsePipline(_netInflowAxisx);
            // A stored default of "1" selects index 1; any other value, including none, selects 0.
            LGTViewModel.SelectedIndex = GetDefaultShow() == "1" ? 1 : 0;

            // Each selection change is saved under the "Select" key; only a switch to 0 sends the
            // show event and reloads the funds figures straight away, and other indexes trigger no
            // request here.
            LGTViewModel.SelectedChanged += async (args) =>
            {
                SetConfig("Select", args.ToString());

                if (args == 0)
                {
                    SendCbsaInfo();
                    await UpdateLGTFundsUI();
                }
            };

            LGTViewModel.HeadDescText = "(非陆股通资金)";

            InitEvent();
        }

        /// <summary>
        /// Hooks every event source that starts, stops or triggers a refresh; it is called at the
        /// end of the parameterless constructor.
        /// </summary>
        protected virtual void InitEvent()
        {
            SizeChanged += RefreshClosedMarketReason;

            OnStartup += LgtFundRevison_OnStartup;

            OnMarketChanged += LgtFundRevison_OnMarketChanged;

            #region IsVisibleChanged

            // Showing the template registers the timer and refreshes at once; hiding it
            // unregisters the timer.
            ChartTemplate.IsVisibleChanged += async (s, e) =>
            {
                await ChangeTimerRegistryState((bool)e.NewValue);
            };

            // Loaded hooks the hosting window's StateChanged when a window exists, and Unloaded
            // unhooks it and clears the stored reference.
            Loaded += (s, e) =>
            {
                var window = Window.GetWindow(this);

                if (window != null)
                {
                    window.StateChanged += OnStateChanged;
                    _stateWindow = window;
                }
            };

            Unloaded += (s, e) =>
            {
                var window = _stateWindow;

                if (window != null)
                {
                    window.StateChanged -= OnStateChanged;
                    _stateWindow = null;
                }
            };

            #endregion
        }

        /// <summary>
        /// Keeps the timer registered only while the window is not minimized and the template is
        /// visible, so restoring the window resumes updates and minimizing it stops them.
        /// </summary>
        private async void OnStateChanged(object sender, EventArgs e)
        {
            var window = sender as Window;

            if (window != null)
            {
                await ChangeTimerRegistryState(window.WindowState != WindowState.Minimized && ChartTemplate.IsVisible);
            }
        }

        /// <summary>
        /// Registration is always preceded by unregistration, so each call starts from no
        /// registration before registering this control with interval 60.
        /// </summary>
        private async Task ChangeTimerRegistryState(bool isRegistry = false)
        {
            if (isRegistry)
            {
                GlobalTimers.Instance.UnRegistry(this);

                GlobalTimers.Instance.Registry(this, 60);
                // With selection 0 the trade date is refreshed first, so that IsValidDataofTime
                // compares against the current day, and then the funds figures are loaded;
                // otherwise only the close-state label is refreshed.
                if (LGTViewModel.SelectedIndex == 0)
                {
                    await UpdateDateTimeUI();

                    await UpdateLGTFundsUI();
                }
                else
                {
                    UpdateCloseStateToUI(await RequestClosedMarketStatusAsync());
                }
            }
            else
            {
                GlobalTimers.Instance.UnRegistry(this);
            }
        }

        /// <summary>
        /// Restarts the data feed only while this control is visible.
        /// </summary>
        private void LgtFundRevison_OnMarketChanged(ChartPack arg1, string arg2)
        {
            if (IsVisible)
            {
                StopDataFeed();

                StartDataFeed();
            }
        }

        /// <summary>
        /// Sets the trade date before the packs are started.
        /// </summary>
        private async void LgtFundRevison_OnStartup(ChartPack chart, IEnumerable<SeriesPackBase> packs)
        {
            if (!(ChartTemplate as LGTRevisionTemplate).desc.IsVisible)
            {
                SendCbsaInfo(false);
            }
            await UpdateDateTimeUI();
            await StartAsync(packs);
        }

        /// <summary>
        /// Any size change refreshes the close-state label while either the funds element or the
        /// chart data element is visible.
        /// </summary>
        private async void RefreshClosedMarketReason(object sender, SizeChangedEventArgs e)
        {
            if ((ChartTemplate as LGTRevisionTemplate).LgtFundsElement.IsVisible || (ChartTemplate as LGTRevisionTemplate).ChartDataElement.IsVisible)
            {
                UpdateCloseStateToUI(await RequestClosedMarketStatusAsync());
            }
        }

        #region ITimerCallBackSettable

        /// <summary>
        /// The four checks are independent: the date follows the template's visibility, the series
        /// pack this control's visibility, and the funds and close-state requests the visibility of
        /// their own elements. When the funds element is visible, UpdateLGTFundsUI also requests
        /// the close state, so both requests can run in one tick.
        /// </summary>
        public async void TimerElapedCallBack()
        {
            if (ChartTemplate.IsVisible)
            {
                await UpdateDateTimeUI();
            }

            if (IsVisible)
            {
                await StartAsync(new List<SeriesPackBase>() { lgtpack });
            }

            if ((ChartTemplate as LGTRevisionTemplate).LgtFundsElement.IsVisible)
            {
                await UpdateLGTFundsUI();
            }

            if ((ChartTemplate as LGTRevisionTemplate).ChartDataElement.IsVisible)
            {
                UpdateCloseStateToUI(await RequestClosedMarketStatusAsync());
            }
        }

        #endregion

        #region request

        /// <summary>
        /// Requests the figures and then the close state; an exception from either is reported to
        /// the APM center and logged rather than thrown, and if the first request fails the close
        /// state is not refreshed on that call.
        /// </summary>
        protected async Task UpdateLGTFundsUI()
        {
            try
            {
                UpdateHSGTDataToUI(await RequestHSGTDataAsync());

                UpdateCloseStateToUI(await RequestClosedMarketStatusAsync());
            }
            catch (Exception exp)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(LgtFundRevisonToday), Business = nameof(UpdateLGTFundsUI) }, exp);
                Logger.Error($"{nameof(LgtFundRevisonToday)} {nameof(UpdateLGTFundsUI)} " + exp.Message, true);
            }
        }

        private async Task UpdateDateTimeUI()
        {
            // Year 1 marks a Datetime that was never set (the default DateTime). Only the day of
            // the month is compared with today, so a stored day 5 and a current day 6 trigger a
            // new request. The label shows the date as eight digits inside full-width parentheses.
            if (lgtpack.Datetime.Year == 1 || DateTime.Now.Day != lgtpack.Datetime.Day)
            {
                lgtpack.Datetime = await BusinessDataExtension.RequestTradeTime();
                LGTViewModel.FundsTime = $"（{lgtpack.Datetime.ToString("yyyyMMdd")}）";
            }
        }

        /// <summary>
        /// 请求 :sh883957,sh883956不在界面展示
        /// </summary>
        private async Task<ResponseSpecificData?> RequestClosedMarketStatusAsync()
        {
            // Asks for both close-state indexes for the single code LGT_CODE.
            var request = new RequestSpecificDataModel()
            {
                CodeSelectors = new SpecificCodeSelectors()
                {
                    Include = [new SpecificCodeFilter() { Type = "stock_code", Values = [LGT_CODE] }]
                },
                Indexes = [new SpecificIndexes() { IndexId = CloseStateSpecificIndexes[0] }, new SpecificIndexes() { IndexId = CloseStateSpecificIndexes[1] }]
            };
            return await DataApiHelper.RequestTelsatixSpecificDataAsync(request, "b2cweb-hsgtconnect");
        }

        /// <summary>
        /// 请求：hgtcode,sgtcode,lgtcode
        /// </summary>
        private async Task<ResponseSpecificData?> RequestHSGTDataAsync()
        {
            // Asks for every index in HSGTSpecificIndexes for all three codes in one request.
            var request = new RequestSpecificDataModel()
            {
                CodeSelectors = new SpecificCodeSelectors()
                {
                    Include = [new SpecificCodeFilter() { Type = "stock_code", Values = [HGT_CODE, SGT_CODE, LGT_CODE] }]
                },
                Indexes = this.HSGTSpecificIndexes.Select(it => new SpecificIndexes() { IndexId = it }).ToList()
            };
            return await DataApiHelper.RequestTelsatixSpecificDataAsync(request, "b2cweb-hsgtconnect");
        }

        /// <summary>
        /// value 为空，时间不是本日数据
        /// </summary>
        /// <param name="responses"></param>
        /// <param name="code"></param>
        /// <param name="index"></param>
        /// <param name="responseIndexes"></param>
        /// <param name="isHSGT"></param>
        /// <returns></returns>
        private string? GetStockCodeValue(IEnumerable<ResponseSpecificMataData>? responses, string code, int index, List<ResponseSpecificMetaIndex>? responseIndexes, bool isHSGT = true)
        {
            // Returns null when the code is absent, its data is missing, the index's timestamp is
            // not on the trade date or the position is out of range; returns "" when the matching
            // entry has a null Value.
            ResponseSpecificMataData? data = responses?.FirstOrDefault(it => it.Code.Equals(code));
            if (data == default || data.Data == default) { return default; }

            var specificIndex = string.Empty;

            // isHSGT selects which list names the index; ElementAt throws if index is past the end
            // of that list.
            specificIndex = isHSGT ? HSGTSpecificIndexes.ElementAt(index) : CloseStateSpecificIndexes.ElementAt(index);
            var responseIndex = responseIndexes?.FirstOrDefault(it => it.IndexId == specificIndex);

            if (!IsValidDataofTime(responseIndex))
            {
                return default;
            }
            var dds = data.Data;
            // Values are taken by position, so the entries in data.Data are expected to follow the
            // order of the requested indexes.
            if (dds.Count > 0 && index < dds.Count)
            {
                return dds[index].Value ?? "";
            }

            return default;
        }

        /// <summary>
        /// Returns false for a null index, a timestamp that is not a whole number, or a time on a
        /// different calendar day from lgtpack.Datetime; only the year, month and day are compared.
        /// </summary>
        private bool IsValidDataofTime(ResponseSpecificMetaIndex? responseIndex)
        {
            if (responseIndex == default) { return default; }
            DateTime responseTime;

            if (long.TryParse(responseIndex.TimeStamp, out long responseTimeStamp))
            {
                responseTime = Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(responseTimeStamp);
                if (responseTime.Year == lgtpack.Datetime.Year && responseTime.Month == lgtpack.Datetime.Month && responseTime.Day == lgtpack.Datetime.Day)
                {
                    return true;
                }
            }
            return default;
        }

        /// <summary>
        /// e.g [44,29.64,-1.54]  hgt sgt 已用额度  净流入
        /// </summary>
        /// <param name="specificData"></param>
        private void UpdateHSGTDataToUI(ResponseSpecificData? specificData)
        {
            // A null response leaves the view model unchanged, while a response without Data or
            // Indexes sets every figure to NaN below.
            if (specificData == default) { return; }
            if (specificData.Data != default && specificData.Indexes != default)
            {
                var data = specificData.Data;

                var indexes = specificData.Indexes;

                // Each balance has three outcomes. A number sets the balance and then tries the
                // net inflow, falling back to NaN. Non-null text that does not parse, including ""
                // from a null Value, sets the balance to positive infinity. Null sets both to NaN.
                var hgtbalance = GetStockCodeValue(data, HGT_CODE, 0, indexes, true);

                if (double.TryParse(hgtbalance, out var hgtbalances))
                {
                    LGTViewModel.HgtBalance = hgtbalances;
                    if (double.TryParse(GetStockCodeValue(data, HGT_CODE, 1, indexes, true), out var hgtnetflow))
                    {
                        LGTViewModel.HgtNetFlowVolume = hgtnetflow;
                    }
                    else
                    {
                        LGTViewModel.HgtNetFlowVolume = double.NaN;
                    }
                }
                else if (hgtbalance != default)
                {
                    LGTViewModel.HgtBalance = double.PositiveInfinity;
                    LGTViewModel.HgtNetFlowVolume = double.NaN;
                }
                else
                {
                    LGTViewModel.HgtBalance = double.NaN;
                    LGTViewModel.HgtNetFlowVolume = double.NaN;
                }

                // The second code gets the same three-way handling as the first.
                var sgtbalance = GetStockCodeValue(data, SGT_CODE, 0, indexes, true);

                if (double.TryParse(sgtbalance, out var sgtbalances))
                {
                    LGTViewModel.SgtBalance = sgtbalances;
                    if (double.TryParse(GetStockCodeValue(data, SGT_CODE, 1, indexes, true), out var sgtnetflow))
                    {
                        LGTViewModel.SgtNetFlowVolume = sgtnetflow;
                    }
                    else
                    {
                        LGTViewModel.SgtNetFlowVolume = double.NaN;
                    }
                }
                else if (sgtbalance != default)
                {
                    LGTViewModel.SgtBalance = double.PositiveInfinity;
                    LGTViewModel.SgtNetFlowVolume = double.NaN;
                }
                else
                {
                    LGTViewModel.SgtBalance = double.NaN;
                    LGTViewModel.SgtNetFlowVolume = double.NaN;
                }
                // Turnover and its increase are read at positions 2 and 3 for each code, giving
                // NaN whenever the value is missing, outside the trade date or not numeric.
                LGTViewModel.LGTTransVolume = double.TryParse(GetStockCodeValue(data, LGT_CODE, 2, indexes, true), out var lgtresVolume) ? lgtresVolume : double.NaN; //陆股通成交金额
                LGTViewModel.HgtTransVolume = double.TryParse(GetStockCodeValue(data, HGT_CODE, 2, indexes, true), out var hgtresVolume) ? hgtresVolume : double.NaN; //沪股通成交金额
                LGTViewModel.SgtTransVolume = double.TryParse(GetStockCodeValue(data, SGT_CODE, 2, indexes, true), out var sgtresVolume) ? sgtresVolume : double.NaN; //深股通成交金额
                LGTViewModel.LGTTransVolDiff = double.TryParse(GetStockCodeValue(data, LGT_CODE, 3, indexes, true), out var lgtrMonry) ? lgtrMonry : double.NaN; //陆股通增幅
                LGTViewModel.HgtTransVolDiff = double.TryParse(GetStockCodeValue(data, HGT_CODE, 3, indexes, true), out var hgtrMonry) ? hgtrMonry : double.NaN; //沪股通增幅
                LGTViewModel.SgtTransVolDiff = double.TryParse(GetStockCodeValue(data, SGT_CODE, 3, indexes, true), out var sgtrMonry) ? sgtrMonry : double.NaN; //深股通增幅
                return;
            }

            // Reached only when Data or Indexes is null.
            LGTViewModel.HgtBalance = double.NaN;
            LGTViewModel.HgtNetFlowVolume = double.NaN;

            LGTViewModel.SgtBalance = double.NaN;
            LGTViewModel.SgtNetFlowVolume = double.NaN;

            LGTViewModel.LGTTransVolume = double.NaN;
            LGTViewModel.HgtTransVolume = double.NaN;
            LGTViewModel.SgtTransVolume = double.NaN;
            LGTViewModel.LGTTransVolDiff = double.NaN;
            LGTViewModel.HgtTransVolDiff = double.NaN;
            LGTViewModel.SgtTransVolDiff = double.NaN;

        }

        /// <summary>
        /// A null response clears the label; otherwise the message is shown only when the status
        /// parses as an integer equal to CLOSE_LGT_MARKETCODE and the message is non-empty. Status
        /// "6" with a message shows it, while status "6" with "" or status "3" clears it. Null Data
        /// or Indexes come back from GetStockCodeValue as null and also clear the label.
        /// </summary>
        private void UpdateCloseStateToUI(ResponseSpecificData? specificData)
        {
            if (specificData == default)
            {
                (ChartTemplate as LGTRevisionTemplate).UpdateReasonLabel(string.Empty, true);
                return;
            }
            var data = specificData.Data;

            var indexes = specificData.Indexes;

            var marketStatus = GetStockCodeValue(data, LGT_CODE, 0, indexes, false);

            bool isSuccess = int.TryParse(marketStatus, out int state);

            var stateMsg = GetStockCodeValue(data, LGT_CODE, 1, indexes, false);//统一使用陆股通市场状态

            if (isSuccess && state == CLOSE_LGT_MARKETCODE && !string.IsNullOrEmpty(stateMsg))
            {
                (ChartTemplate as LGTRevisionTemplate).UpdateReasonLabel(stateMsg, true);

                return;
            }

            (ChartTemplate as LGTRevisionTemplate).UpdateReasonLabel(string.Empty, true);
        }

        #endregion
    }
}
