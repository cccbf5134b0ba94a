using System.Linq;
using Weldalio.DataVisualization;
using Xunit;
using List = IronPython.Runtime.PythonList;

namespace Weldalio.Tests.Charting
{
    /// <summary>The series functions a Python formula calls on the chart's bridge object.</summary>
    public class PythonFormulaFunctionTests
    {
        private static List Series(params double[] values)
        {
            var list = new List();
            foreach (var v in values) list.Add(v);
            return list;
        }

        [Fact]
        public void CrossGivesTheBarsWhereTheFirstLineGoesAboveTheSecond()
        {
            var bridge = new PythonFunction();
            var fast = Series(1, 1, 3, 1, 1, 4);
            var slow = Series(2, 2, 2, 2, 2, 2);

            Assert.Equal(new object[] { 2, 5 }, bridge.Cross(fast, slow).ToArray());
            Assert.Equal(new object[] { 2, 5 }, bridge.Cross(fast, 2.0).ToArray());
            Assert.Equal(new object[] { 3 }, bridge.Cross(2.0, fast).ToArray());   // the downward cross
        }

        [Fact]
        public void WindowsAreCutShortAtTheFirstBar()
        {
            var bridge = new PythonFunction();
            var close = Series(1, 2, 3, 4);

            Assert.Equal(new object[] { 1.0, 3.0, 6.0, 9.0 }, bridge.SUM(close, 3).ToArray());
            Assert.Equal(2.0, bridge.LLV(close, 3, 3));
            Assert.Equal(4.0, bridge.HHV(close, 10, 3));
            Assert.Equal(1.0, bridge.LLV(close, 10, 1));
        }

        [Fact]
        public void AOneBarAverageIsTheBarItself()
        {
            var bridge = new PythonFunction();
            Assert.Equal(14.0, bridge.EMA(Series(10, 12, 14), 1, 2));
        }

        [Fact]
        public void AUnitForALineWithNoStyleYetGivesItOne()
        {
            var bridge = new PythonFunction();
            bridge.List_Line_info["ma5"] = new LineInfo { LineName = "ma5" };
            bridge.SetUnit("ma10", "%");
            Assert.Equal("%", bridge.List_Line_info["ma10"].UnitType);
        }
    }
}
