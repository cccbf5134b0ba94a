using System;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A candle sub-chart that runs a Python formula indicator (the candle chart group makes it for
    /// a Python pack): the twin of <see cref="CandlePineScriptPack"/> over the built
    /// <see cref="CandlePythonFormulaDataHandler"/>.
    /// </summary>
    public class CandleFormulaPack : CandleBasePack, IFormulaGettable
    {
        private readonly CandlePythonFormulaDataHandler _formulaHandler;
        private readonly ICandleInnerDataProvider _candleDataProvider;
        private bool _isSourceLoaded;

        public CandleFormulaPack(string key, string name, ICandleInnerDataProvider candleDataProvider, bool isSystem, IndicatorLanguageType languageType)
        {
            PackKey = key;
            PackName = name;
            IsSystem = isSystem;
            LanguageType = languageType;
            _candleDataProvider = candleDataProvider;
            _formulaHandler = new CandlePythonFormulaDataHandler(candleDataProvider, key, name, key);
            _formulaHandler.PlotParameterInitEvent += PlotParameterInit;
            _formulaHandler.TitleUpdateRequestedEvent += () => TitleInfoControlInit();
            LoadSourceCode();
        }

        public override string PackKey { get; protected set; }

        public override string PackName { get; protected set; }

        public override Security security { get; set; } = Security.BadSecurity;

        public override BaseDataHandler DataHandler => _formulaHandler;

        public bool IsSystem { get; }

        public IndicatorLanguageType LanguageType { get; }

        /// <summary>
        /// The formula's source, read from the shipped or the user's indicator files.
        /// </summary>
        public string pythonCode { get; private set; } = string.Empty;

        public bool isRunFinish
        {
            get => _formulaHandler.is_run_finish;
            set => _formulaHandler.is_run_finish = value;
        }

        public IFuncEditor CurFuncEditor { get; set; }
        public string Params { get; set; }
        public string ExtraYAxisParams { get; set; }

        /// <summary>The formula editor's source; when set it is loaded in place of the saved one.</summary>
        public string EditorSourceCode { get; set; } = string.Empty;
        public bool IsLoadedSourceCode { get => _isSourceLoaded; set => _isSourceLoaded = value; }
        public bool IsTestMode { get => _formulaHandler.IsTestMode; set => _formulaHandler.IsTestMode = value; }
        public string LineStyleStr { get => _formulaHandler.LineStyleStr; set => _formulaHandler.LineStyleStr = value; }
        public string TestModeIndicatorName { get => _formulaHandler.TestModeIndicatorName; set => _formulaHandler.TestModeIndicatorName = value; }
        public System.Collections.Generic.Dictionary<string, LineInfo> IndicatorLineInfos => _formulaHandler.IndicatorLineInfos;

        /// <summary>
        /// Reads the source once; an empty source is read again on the next calculation.
        /// </summary>
        private void LoadSourceCode()
        {
            if (_isSourceLoaded && !string.IsNullOrEmpty(pythonCode))
            {
                return;
            }
            pythonCode = !string.IsNullOrEmpty(EditorSourceCode) ? EditorSourceCode : _formulaHandler.GetCustomIndicatorSourceCode(PackName, IsSystem, false, false, false);
            _isSourceLoaded = true;
        }

        public override void ClearData()
        {
            _formulaHandler.ClearData();
        }

        public override void InitVisual() { }

        /// <summary>
        /// The formula runs on a full calculation over the cached candles, not on pushes; a failing
        /// user formula is logged and leaves the chart as it was.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            if (isPush || !ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return;
            }
            security = calSecurity;
            LoadSourceCode();
            var candles = _candleDataProvider.GetAllCandleCacheData(out _, out _);
            if (candles == null || candles.Count == 0)
            {
                return;
            }
            try
            {
                _formulaHandler.CalcPlotData(security, isPush);
            }
            catch (Exception ex)
            {
                LoggerAi.Error("CandleFormulaPack.CalcPlotData:" + ex.Message + " " + ex.StackTrace);
            }
        }

        public override void PlotParameterInit(bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return;
            }
            PlotCandleAxes(_candleDataProvider);
            gridLineVisual.DoPlot();
            yLeftAxisVisual.DoPlot();
            yRightAxisVisual.DoPlot();
            xAxisVisual.DoPlot();
            xAxisMarkLinePlotter.DoPlot();
            _formulaHandler.RemoveVisual(bindChart);
            _formulaHandler.InitVisualParameter();
            _formulaHandler.InitVisual(bindChart);
        }
    }
}
