using System.Collections.Generic;
using Weldalio.Calculators;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Core
{
    /// <summary>
    /// The calculators as the program reaches them: CalculatoersPlugin registers them with
    /// CalculatorCenter, which works a field out of the values merged into the DataPool.
    /// </summary>
    [Collection("DataPool")]
    public class CalculatorsPluginTests
    {
        static CalculatorsPluginTests()
        {
            new CalculatoersPlugin().Run(null);
        }

        private static Security Quote(string code, params object[] fieldsAndValues)
        {
            var data = new Dictionary<QuoteField, object> { [QuoteFields.full_code] = code };
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
                data[(QuoteField)fieldsAndValues[i]] = fieldsAndValues[i + 1];
            return DataPool.MergeDataTable(data, false);
        }

        [Fact]
        public void RegisteredCalculatorsWorkFieldsOutOfThePool()
        {
            var security = Quote("USHA600100", QuoteFields.total_shareholders_equity, 5e9, QuoteFields.total_capital_stock, 2e9,
                QuoteFields.DPCHZJ, 3.0, QuoteFields.DPDHZJ, 4.5);

            Assert.True(CalculatorCenter.IsCalclatorId(QuoteFields.JZCMG));
            Assert.Equal(new[] { QuoteFields.total_shareholders_equity, QuoteFields.total_capital_stock }, CalculatorCenter.GetCalcBaseIds(QuoteFields.JZCMG));
            Assert.Equal(2.5, (double)CalculatorCenter.Calc(QuoteFields.JZCMG, security), 9);
            Assert.Equal(7.5, (double)CalculatorCenter.Calc(QuoteFields.ADD_DPCHZJ_DPDHZJ, security), 9);
            Assert.Equal(3.0, CalculatorCenter.Calc(QuoteFields.DPCHZJ, security));
            Assert.Null(CalculatorCenter.Calc(QuoteFields.latest, security));   // no calculator for it
        }

        [Fact]
        public void FlagCalculatorsMapOnlyAnExactYOrN()
        {
            var yes = Quote("USHA600101", QuoteFields.ExerciseMethod, "Y", QuoteFields.TypesOfSecurities, "N", QuoteFields.option_callput_flag, "N");
            Assert.Equal(DefineText.CanSubscription_1, CalculatorCenter.Calc(QuoteFields.CanSubscription, yes));
            Assert.Equal(DefineText.IOPVStatus_2, CalculatorCenter.Calc(QuoteFields.IOPVStatus, yes));
            Assert.Equal(DefineText.CanSubscription_2, CalculatorCenter.Calc(QuoteFields.CanRedemption, yes));

            var lower = Quote("USHA600102", QuoteFields.ExerciseMethod, "y");
            Assert.Equal(DefineText.None, CalculatorCenter.Calc(QuoteFields.CanSubscription, lower));
            // nothing pooled: the failed read gives None, not an exception
            Assert.Equal(DefineText.None, CalculatorCenter.Calc(QuoteFields.IOPVStatus, lower));
        }

        [Fact]
        public void MissingInputsGiveNaNOrThePlaceholder()
        {
            var security = Quote("USHA600103", QuoteFields.DPCHZJ, 3.0, QuoteFields.VoteRightDifference, "W");

            Assert.True(double.IsNaN((double)CalculatorCenter.Calc(QuoteFields.ADD_DPCHZJ_DPDHZJ, security)));
            Assert.True(double.IsNaN((double)CalculatorCenter.Calc(QuoteFields.JZCMG, security)));
            Assert.Equal("W", CalculatorCenter.Calc(QuoteFields.VoteRightDifference, security));
            Assert.Equal("--", CalculatorCenter.Calc(QuoteFields.PanHouTransferState, security));
        }
    }
}
