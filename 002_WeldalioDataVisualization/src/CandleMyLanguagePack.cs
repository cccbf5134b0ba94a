/*
 * Runs a user- or system-defined formula indicator on candle data and draws its results as a chart
 * pack. The constructor creates a formula data handler and loads the formula source once, then
 * subscribes to the handler's request to rebuild plot parameters. Loading prefers code typed in
 * the editor over stored source and runs it through the handler's preprocessing together with the
 * lazily loaded parameter strings. CalcPlotData fetches all cached candles and has the handler
 * evaluate the formula. In test mode it reports success or failure to the attached formula editor.
 * PlotParameterInit lays out the axes and then rebuilds the handler's visuals.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataVisualization.DataHandler.Candle;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// k线我的语言公式指标 
    /// </summary>
    public class CandleMyLanguagePack : CandleBasePack, IFormulaGettable
    {
        /// <summary>
        /// True once pythonCode holds preprocessed code; LoadSourceCode does nothing while it is
        /// set, so it must be reset to false to force a reload.
        /// </summary>
        public bool isLoadedPythonCode { get; set; } = false;
        /// <summary>
        /// The code after preprocessing, as passed to the handler on every calculation.
        /// </summary>
        public string pythonCode { get; set; } = string.Empty;
        /// <summary>
        /// Code from the formula editor; when it is not empty, LoadSourceCode uses it instead of
        /// the stored indicator source.
        /// </summary>
        public string EditorPythonCode { get; set; } = string.Empty;
        public bool IsMyLanguageSyntax { get; set; } = true;
        /// <summary>
        /// Null means not loaded yet; the Params and ExtraYAxisParams getters fill these on first
        /// read, and setting null forces a reload.
        /// </summary>
        private string _params = null;
        private string _extraYAxisParams = null;

        /// <summary>
        /// Reset to empty at the start of each calculation.
        /// </summary>
        protected string empty_title_text = "";

        /// <summary>
        /// 当前公式编辑器
        /// </summary>
        public IFuncEditor CurFuncEditor { get; set; } = null;

        // The interface's names for the editor's source and its load flag; the line styles, the test name and the
        // drawn lines are the handler's.
        public string EditorSourceCode { get => EditorPythonCode; set => EditorPythonCode = value; }

        public bool IsLoadedSourceCode { get => isLoadedPythonCode; set => isLoadedPythonCode = value; }

        public string LineStyleStr { get => candleFormulaDataHandler.LineStyleStr; set => candleFormulaDataHandler.LineStyleStr = value; }

        public string TestModeIndicatorName { get => candleFormulaDataHandler.TestModeIndicatorName; set => candleFormulaDataHandler.TestModeIndicatorName = value; }

        public Dictionary<string, LineInfo> IndicatorLineInfos => candleFormulaDataHandler.IndicatorLineInfos;

        /// <summary>
        /// 是否公式测试模式
        /// </summary>
        private bool _isTestMode = false;
        /// <summary>
        /// Created once in the constructor; every calculation, visual and the forwarded properties
        /// go through this handler.
        /// </summary>
        private readonly CandleFormulaDataHandler candleFormulaDataHandler;
        private readonly ICandleInnerDataProvider _candleDataProvider;

        /// <summary>
        /// 是否计算出数据
        /// </summary>
        public bool isRunFinish
        {
            get { return candleFormulaDataHandler.is_run_finish; }
            set{ candleFormulaDataHandler.is_run_finish = value; }
        }

        /// <summary>
        /// Passed to the parameter and source lookups to tell system formulas from user ones, so it
        /// must be set before any of them run.
        /// </summary>
        public bool IsSystem = true;
        /// <summary>
        /// 我的语言参数信息
        /// </summary>
        public string Params
        {
            get
            {
                // Lazy load keyed by PackName and IsSystem; a value set through the setter is kept
                // until it is set to null again.
                if (_params == null)
                {
                    _params = CandleFormulaDataHandler.GetMyLanguageParamsStr(PackName, false, IsSystem);
                }
                return _params;
            }
            set { _params = value; }
        }

        /// <summary>
        /// 我的语言过滤额外参数
        /// </summary>
        public string ExtraYAxisParams
        {
            get
            {
                // Same lazy pattern as Params.
                if (_extraYAxisParams == null)
                {
                    _extraYAxisParams = CandleFormulaDataHandler.GetMyLanguageExtraYAxisParams(PackName, IsSystem);
                }
                return _extraYAxisParams;
            }
            set { _extraYAxisParams = value; }
        }

        /// <summary>
        /// 是否公式测试模式
        /// </summary>
        public bool IsTestMode
        {
            get
            {
                return _isTestMode;
            }
            set
            {
                _isTestMode = value;
                candleFormulaDataHandler.IsTestMode = value;
                // Only turning test mode on changes the chart: the title bar height goes to zero
                // and HideTopTitleBar is called. Turning it off restores neither.
                if (value == true)
                {
                    bindChart.GetPlotAreaData().TitleBarHeight = 0.0;
                    bindChart.GetElementMask().HideTopTitleBar(false);
                }
            }
        }

        public override string PackKey { get; protected set; }
        public override string PackName { get; protected set; }

        public override BaseDataHandler DataHandler
        {
            get
            {
                return candleFormulaDataHandler;
            }
        }

        /// <summary>
        /// Starts as BadSecurity until CalcPlotData records the security being calculated.
        /// </summary>
        public override Core.Security security { get; set; } = Core.Security.BadSecurity;

        public override void ClearData()
        {
            candleFormulaDataHandler.ClearData();
        }

        /// <summary>
        /// Left empty because PlotParameterInit removes and recreates the handler's visuals on
        /// every call.
        /// </summary>
        public override void InitVisual()
        {
            
        }

        public CandleMyLanguagePack(string key, string name, ICandleInnerDataProvider candleDataProvider, bool is_system, string instanceParserUniqueName, bool needSetDiplayName = false)
        {
            PackKey = key;
            PackName = name;
            // PackName and IsSystem are assigned before LoadSourceCode, because loading reads
            // Params and ExtraYAxisParams, which look them up.
            IsSystem = is_system;
            _candleDataProvider = candleDataProvider;
            candleFormulaDataHandler = new CandleMyLanguageFormulaDataHandler(_candleDataProvider, key, name, instanceParserUniqueName, false);
            if (needSetDiplayName)
                candleFormulaDataHandler.displayName = name;
            LoadSourceCode();
            // Subscribed after loading, so the handler can ask the pack to rebuild axes and
            // visuals when it needs to.
            candleFormulaDataHandler.PlotParameterInitEvent += PlotParameterInit;

        }

        public void LoadSourceCode()
        {
            if (!isLoadedPythonCode)
            {
                // In test mode the current pythonCode is kept as the source and only preprocessed,
                // instead of being replaced from the editor or storage.
                if (!IsTestMode)
                {
                    if (!string.IsNullOrEmpty(EditorPythonCode))
                        pythonCode = EditorPythonCode;
                    else
                        pythonCode = candleFormulaDataHandler.GetCustomIndicatorSourceCode(PackName, IsSystem, false, true, false, false, false);
                }
                // Preprocessing gets the additional fields, the syntax flag and both parameter
                // strings, so those strings are loaded on first use here.
                pythonCode = candleFormulaDataHandler.PreProcessing(pythonCode, AdditionFieldList, IsMyLanguageSyntax, Params, ExtraYAxisParams, false);
                isLoadedPythonCode = true;
            }
        }

        /// <summary>
        /// 计算自定义指标所有数据
        /// </summary>
        /// <param name="security"></param>
        public void CalculateCustomIndicatorAllData(Core.Security security)
        {
            int rightKLoation;
            int rightKCacheLocation;
            var dataContainer = _candleDataProvider.GetAllCandleCacheData(out rightKLoation, out rightKCacheLocation);
            // With no cached candles there is nothing to calculate, and the handler is not called.
            if (dataContainer == null || dataContainer.Count == 0)
                return;
            candleFormulaDataHandler.CalAllCustomIndicatorData(security, dataContainer);
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData)) return;
            security = calSecurity;
            empty_title_text = "";
            // Code that is empty but marked as loaded is reloaded before calculating, so the
            // formula never runs with empty source once loading has happened.
            if (string.IsNullOrEmpty(pythonCode) && isLoadedPythonCode)
            {
                isLoadedPythonCode = false;
                LoadSourceCode();
            }
            int rightKLoation;
            int rightKCacheLocation;
            var dataContainer = _candleDataProvider.GetAllCandleCacheData(out rightKLoation, out rightKCacheLocation);
            if (dataContainer == null || dataContainer.Count == 0)
                return;
            try
            {
                // The right-edge positions from the cache lookup and the isPush flag go to the
                // handler along with the full candle list and the preprocessed code.
                candleFormulaDataHandler.CalculateDataByFormula(PackName, security, dataContainer, rightKLoation, rightKCacheLocation, pythonCode, true, isPush);
                if (IsTestMode && CurFuncEditor != null)
                {
                    if (CurFuncEditor.IsBtnClick)
                        CurFuncEditor.IsBtnClick = false;
                }
            }
            catch (Exception e)
            {
                // A formula error is shown only through the editor in test mode, and the method
                // returns without reporting success; outside test mode the exception is swallowed.
                if (IsTestMode && CurFuncEditor != null)
                    CurFuncEditor.HandlePlotResult(false, e.Message, 0);
                return;
            }
            // Success is reported only when the calculation finished without throwing.
            if (IsTestMode && CurFuncEditor != null)
                CurFuncEditor.HandlePlotResult(true, "", 0);
        }

        public void PlotterXYInit(bool isYAxisOverflow = false)
        {
            (this.DataHandler.BaseXAxisHandler as CandleXAxisHandler).LeftDefaultMargin = this._candleDataProvider.LeftDefaultMargin;
            (this.DataHandler.BaseXAxisHandler as CandleXAxisHandler).StickInterval = this._candleDataProvider.stickInterval;
            (this.DataHandler.BaseXAxisHandler as CandleXAxisHandler).StickWidth = this._candleDataProvider.stickWidth;
            (this.DataHandler.BaseXAxisHandler as CandleXAxisHandler).Candle_period = this._candleDataProvider.KlinePeriod;
            (this.DataHandler.BaseXAxisHandler as CandleXAxisHandler).NeedSplit = true;
            // Both Y-axis label lists are cleared first so a side that the position setting leaves
            // out shows no old labels.
            yLeftAxisVisual.DataParameter.Clear();
            yRightAxisVisual.DataParameter.Clear();
            var gridParams = this.DataHandler.BaseXAxisHandler.GetVerticalParameter();
            var sParams = this.DataHandler.BaseYAxisHandler.GetHorizontalParameter();
            gridParams.AddRange(sParams);
            gridLineVisual.ListLineParameter = gridParams;
            // KLinePositionSetting picks the label sides: 0 gives both, 1 gives left only, 2 gives
            // right only; any other value leaves both empty.
            if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 0)
            {
                yLeftAxisVisual.DataParameter = this.DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, isYAxisOverflow);
                yRightAxisVisual.DataParameter = this.DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, isYAxisOverflow);
            }
            else if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 1)
            {
                yLeftAxisVisual.DataParameter = this.DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, isYAxisOverflow);
            }
            else if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 2)
            {
                yRightAxisVisual.DataParameter = this.DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, isYAxisOverflow);
            }
            // Same X-axis handling as the indicator pack: Item1 is labels, Item2 is mark lines,
            // and a hidden axis is cleared.
            if (XAxisVisiblity)
            {
                var xAxisParameter = this.DataHandler.BaseXAxisHandler as CandleXAxisHandler;
                var tuple = xAxisParameter.GetCandleAxisPlotParamer();
                xAxisVisual.DataParameter = tuple.Item1;
                xAxisMarkLinePlotter.ListLineParameter = tuple.Item2;
            }
            else
            {
                xAxisVisual.DataParameter.Clear();
                xAxisMarkLinePlotter.ListLineParameter.Clear();
            }
        }

        public override void PlotParameterInit(bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData)) return;
            // Push updates do not rebuild visuals while in test mode.
            if (isPush && IsTestMode) return;
            PlotterXYInit();
            // The handler's previous visuals are removed from bindChart before new parameters are
            // built and the visuals are added again.
            candleFormulaDataHandler.RemoveVisual(bindChart);
            candleFormulaDataHandler.InitVisualParameter();
            candleFormulaDataHandler.InitVisual(bindChart);
            if (IsTestMode && CurFuncEditor != null)
            {
                if (CurFuncEditor.IsBtnClick)
                    CurFuncEditor.IsBtnClick = false;
            }
        }
    }
}
