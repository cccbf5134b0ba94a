using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.PythonClass;
using Weldalio.Sdk;
using LineInfo = Weldalio.DataVisualization.LineInfo;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The formula packs' scripts: where a pack's script file lies, and the script helpers that set its
    /// lines on the run that owns them.
    /// </summary>
    public class FormulaScriptTests
    {
        [Fact]
        public void ASystemPackScriptLiesUnderModulesByChartMainPaneAndKind()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory + "modules\\function\\";

            Assert.Equal(root + "candle\\MACD.py", IndicatorFileHelper.GetFormulaIndicatorPath("MACD", true, true, false, false, false, false));
            Assert.Equal(root + "candle\\Main\\BOLL.py", IndicatorFileHelper.GetFormulaIndicatorPath("BOLL", true, true, true, false, false, false));
            Assert.Equal(root + "trend\\VOL.txt", IndicatorFileHelper.GetFormulaIndicatorPath("VOL", false, true, false, true, false, false));
            // a strategy file wins over the text form
            Assert.Equal(root + "candle\\S1.sgy", IndicatorFileHelper.GetFormulaIndicatorPath("S1", true, true, false, true, true, true));
        }

        [Fact]
        public void AUserPineScriptIndicatorLiesInTheUsersPineScriptFolder()
        {
            string path = IndicatorFileHelper.GetUserCustomIndicatorPath((uint)IndicatorContextType.PineScriptType);

            Assert.StartsWith(AppDomain.CurrentDomain.BaseDirectory + "users\\", path);
            Assert.EndsWith("\\function\\PineScript\\", path);
        }

        [Fact]
        public void TheSetHelperNamesAndShapesTheLinesOfItsRun()
        {
            var lines = new Dictionary<string, LineInfo> { ["MA5"] = new LineInfo { LineName = "MA5" } };
            var names = new Dictionary<string, string>();
            var run = new PythonFunction("MA", new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(),
                new Dictionary<string, Dictionary<DateTime, formula_item_data>>(), ref lines, ref names);
            var set = new Set(run);

            set.name("MA5", "五日均线");
            set.demical("MA5", 2);

            Assert.Equal("五日均线", names["MA5"]);
            Assert.Equal("F2", lines["MA5"].demical);
            set.demical("MA5", "#F1");
            Assert.Equal("#F1", lines["MA5"].demical);
        }

        [Fact]
        public void APythonScriptWithLfLineEndsSubscribesTheFieldOfEveryLine()
        {
            var handler = (CandlePythonFormulaDataHandler)System.Runtime.Serialization.FormatterServices
                .GetUninitializedObject(typeof(CandlePythonFormulaDataHandler));
            var fields = new List<Weldalio.Core.QuoteField>();
            handler.PreProcessing("a = get_by_id(5, 0)\nb = get_by_id(7, 0)\n", fields, false, "", "", false);

            Assert.Equal(2, fields.Count);
            Assert.Contains(fields, f => f.FieldID == 7);
        }

        [Fact]
        public void APythonScriptGettingAFieldByItsLowerCaseNameSubscribesItsId()
        {
            var handler = (CandlePythonFormulaDataHandler)System.Runtime.Serialization.FormatterServices
                .GetUninitializedObject(typeof(CandlePythonFormulaDataHandler));
            var fields = new List<Weldalio.Core.QuoteField>();
            handler.PreProcessing("a = get(\"volume\", 0)\nb = get(\"turnover\", 0)\n", fields, false, "", "", false);

            Assert.Equal(new uint[] { 13, 19 }, fields.ConvertAll(f => f.FieldID));
        }
    }
}
