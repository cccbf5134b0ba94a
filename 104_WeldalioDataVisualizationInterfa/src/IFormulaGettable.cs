namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A formula-driven pack or handler whose script run the formula editor waits for.
    /// </summary>
    public interface IFormulaGettable
    {
        bool isRunFinish { get; set; }

        /// <summary>The lines the formula drew last, by name.</summary>
        System.Collections.Generic.Dictionary<string, Weldalio.DataVisualization.LineInfo> IndicatorLineInfos { get; }

        /// <summary>The source the formula editor hands in; it replaces the saved source on the next load.</summary>
        string EditorSourceCode { get; set; }

        /// <summary>Cleared to make the next calculation load the source again.</summary>
        bool IsLoadedSourceCode { get; set; }

        string Params { get; set; }

        string ExtraYAxisParams { get; set; }

        /// <summary>The line styles the pre-parse takes with the source.</summary>
        string LineStyleStr { get; set; }

        bool IsTestMode { get; set; }

        /// <summary>The name a test run's messages carry, in place of the pack's.</summary>
        string TestModeIndicatorName { get; set; }

        /// <summary>The editor that is told each test run's result.</summary>
        Weldalio.Sdk.IFuncEditor CurFuncEditor { get; set; }
    }
}
