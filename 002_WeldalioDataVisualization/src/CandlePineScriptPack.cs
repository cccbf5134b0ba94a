/*
 * Provides a candle-chart pack that runs a formula script over the cached candle data and draws
 * the resulting indicator lines. The script source is loaded once, taken from EditorSourceCode
 * when that is set and otherwise from the handler's saved indicator source. CalcPlotData checks
 * the plot area and the candle cache, then lets CandlePineScriptFormulaDataHandler compute. The
 * handler raises events that call back into PlotParameterInit and the title refresh.
 * PlotParameterInit lays out the grid, the axes and the X-axis marks from the candle provider's
 * geometry, then rebuilds the handler's visuals on bindChart.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Context.Interface;

namespace Weldalio.DataVisualization
{
    public class CandlePineScriptPack : CandleBasePack, IFormulaGettable
    {
        private readonly CandlePineScriptFormulaDataHandler candleFormulaDataHandler;
        public bool isLoadedPythonCode { get; set; }
        public string pythonCode { get; set; } = string.Empty;
        public IFuncEditor CurFuncEditor { get; set; }
        /// <summary>
        /// Reads and writes the handler's is_run_finish flag directly; the pack keeps no copy.
        /// </summary>
        public bool isRunFinish { get { return candleFormulaDataHandler.is_run_finish; } set { candleFormulaDataHandler.is_run_finish = value; } }
        public string Params { get; set; }
        public string ExtraYAxisParams { get; set; }

        /// <summary>The formula editor's source; when set it is loaded in place of the saved one.</summary>
        public string EditorSourceCode { get; set; } = string.Empty;
        /// <summary>
        /// Alias of isLoadedPythonCode. Clearing it makes the next LoadSourceCode call fetch the
        /// source again.
        /// </summary>
        public bool IsLoadedSourceCode { get => isLoadedPythonCode; set => isLoadedPythonCode = value; }
        public bool IsTestMode { get => candleFormulaDataHandler.IsTestMode; set => candleFormulaDataHandler.IsTestMode = value; }
        public string LineStyleStr { get => candleFormulaDataHandler.LineStyleStr; set => candleFormulaDataHandler.LineStyleStr = value; }
        public string TestModeIndicatorName { get => candleFormulaDataHandler.TestModeIndicatorName; set => candleFormulaDataHandler.TestModeIndicatorName = value; }
        public Dictionary<string, LineInfo> IndicatorLineInfos => candleFormulaDataHandler.IndicatorLineInfos;

        /// <summary>
        /// Passed to GetCustomIndicatorSourceCode to choose between system and user indicator
        /// source.
        /// </summary>
        public bool IsSystem = true;
        private readonly ICandleInnerDataProvider _candleDataProvider;
        public override string PackKey { get; protected set; }
        public override string PackName { get; protected set; }

        public override Security security { get; set; } = Security.BadSecurity;
        public override BaseDataHandler DataHandler => candleFormulaDataHandler;
        public override void ClearData()
        {
            candleFormulaDataHandler.ClearData();
        }

        public override void InitVisual() { }

        public CandlePineScriptPack(string key, string name, ICandleInnerDataProvider candleDataProvider,bool isSystem,bool needSetDiplayName = false)
        {
            PackKey = key;
            PackName = name;
            IsSystem = isSystem;
            _candleDataProvider = candleDataProvider;
            // The handler gets the same candle provider as the pack, so its calculations read the
            // cache that CalcPlotData checks.
            candleFormulaDataHandler = new CandlePineScriptFormulaDataHandler(_candleDataProvider, key, name, "instanceParserUniqueName", false);
            if (needSetDiplayName)
            {
                candleFormulaDataHandler.displayName = name;
            }
            candleFormulaDataHandler.IsTestMode = false;
            // Source is loaded before the event subscriptions. EditorSourceCode is still empty
            // here, so the first load uses the saved source.
            LoadSourceCode();
            // The handler can trigger a full axis and visual rebuild through this pack, and a
            // title refresh through the next line.
            candleFormulaDataHandler.PlotParameterInitEvent += PlotParameterInit;
            candleFormulaDataHandler.TitleUpdateRequestedEvent += OnTitleUpdateRequested;
        }

        private void OnTitleUpdateRequested()
        {
            TitleInfoControlInit();
        }

        public void LoadSourceCode()
        {
            if (!isLoadedPythonCode)
            {
                // A non-empty editor source takes priority over the saved indicator source.
                pythonCode = !string.IsNullOrEmpty(EditorSourceCode) ? EditorSourceCode : candleFormulaDataHandler.GetCustomIndicatorSourceCode(PackName, IsSystem, false, false, true);
                // The flag is set even if the fetched source is empty. CalcPlotData detects that
                // case and retries.
                isLoadedPythonCode = true;
            }
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // we do not calc on push or when plot area is invalid
            if(isPush || !ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return;
            }

            // The security is stored only after the push and plot-area checks pass.
            security = calSecurity;

            if (isPush)
            {
                return;
            }

            // Marked as loaded but empty, so the flag is reset and the source is fetched again
            // before calculating.
            if (string.IsNullOrEmpty(pythonCode) && isLoadedPythonCode)
            {
                isLoadedPythonCode = false;
                LoadSourceCode();
            }

            // The left-count outputs are not used here. Only the presence of candle data decides
            // whether to calculate.
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> sortedCandleData = _candleDataProvider.GetAllCandleCacheData(out int infoLeftCount, out int addtionalLeftCount);

            // no data then we do not calc
            if (sortedCandleData == null || sortedCandleData.Count == 0)
            {
                return;
            }

            try
            {
                // Exceptions from the formula run are logged and swallowed, so a failing script
                // leaves the chart without new results and does not throw to the caller.
                candleFormulaDataHandler.CalcPlotData(security, isPush);
            }
            catch (Exception ex)
            {
                LoggerAi.Error("CandlePineScriptPack.CalcPlotData:" + ex.Message + " " + ex.StackTrace);
            }
        }

        public void PlotterXYInit(bool isYAxisOverflow = false)
        {
            ((DataHandler.BaseXAxisHandler as CandleXAxisHandler)!).LeftDefaultMargin = _candleDataProvider.LeftDefaultMargin;  
            ((DataHandler.BaseXAxisHandler as CandleXAxisHandler)!).StickInterval = _candleDataProvider.stickInterval;
            ((DataHandler.BaseXAxisHandler as CandleXAxisHandler)!).StickWidth = _candleDataProvider.stickWidth;
            ((DataHandler.BaseXAxisHandler as CandleXAxisHandler)!).Candle_period =  _candleDataProvider.KlinePeriod;
            ((DataHandler.BaseXAxisHandler as CandleXAxisHandler)!).NeedSplit = true;

            // Both Y axes are cleared first. An axis that the position setting below does not
            // select stays empty.
            yLeftAxisVisual.DataParameter.Clear();
            yRightAxisVisual.DataParameter.Clear();
            // Grid lines combine the vertical lines from the X handler with the horizontal lines
            // from the Y handler.
            var lines = DataHandler.BaseXAxisHandler.GetVerticalParameter();
            var horizontalParameter = DataHandler.BaseYAxisHandler.GetHorizontalParameter();
            lines.AddRange(horizontalParameter);
            gridLineVisual.ListLineParameter = lines;


            // Setting 0 labels both Y axes, 1 only the left and 2 only the right. Any other value
            // leaves both cleared.
            if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 0)
            {
                yLeftAxisVisual.DataParameter = DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, isYAxisOverflow);
                yRightAxisVisual.DataParameter = DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, isYAxisOverflow);
            }
            else if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 1)
            {
                yLeftAxisVisual.DataParameter = DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, isYAxisOverflow);
            }
            else if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 2)
            {
                yRightAxisVisual.DataParameter = DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, isYAxisOverflow);
            }

            if (XAxisVisiblity)
            {
                // Item1 holds the X-axis label parameters and Item2 the mark lines drawn with
                // them.
                var tuple = (DataHandler.BaseXAxisHandler as CandleXAxisHandler).GetCandleAxisPlotParamer();
                xAxisVisual.DataParameter = tuple.Item1;
                xAxisMarkLinePlotter.ListLineParameter = tuple.Item2;
            }
            else
            {
                xAxisVisual.DataParameter.Clear();
                xAxisMarkLinePlotter.ListLineParameter.Clear();
            }

            // Each axis visual is redrawn immediately after its parameters are replaced.
            gridLineVisual.DoPlot();
            yLeftAxisVisual.DoPlot();
            yRightAxisVisual.DoPlot();
            xAxisVisual.DoPlot();
            xAxisMarkLinePlotter.DoPlot();
        }
        public override void PlotParameterInit(bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return;
            }

            PlotterXYInit();

            // The handler's existing visuals are removed from bindChart before their parameters
            // are rebuilt and the visuals added again.
            candleFormulaDataHandler.RemoveVisual(bindChart);
            candleFormulaDataHandler.InitVisualParameter();
            candleFormulaDataHandler.InitVisual(bindChart);
        }
    }
}
