using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Xunit;

namespace Weldalio.Tests.Core
{
    /// <summary>
    /// Derived quote fields worked out from the values merged into the DataPool. The calculators are
    /// internal and are made the way CalculatoersPlugin makes them before registering them.
    /// </summary>
    [Collection("DataPool")]
    public class CalculatorTests
    {
        private static ICalculatorInterface Make(string name)
        {
            return (ICalculatorInterface)Activator.CreateInstance(typeof(CalculatorBase).Assembly.GetType("Weldalio.Core." + name, true));
        }

        private static Security Quote(string code, params object[] fieldsAndValues)
        {
            var data = new Dictionary<QuoteField, object> { [QuoteFields.full_code] = code };
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                data[(QuoteField)fieldsAndValues[i]] = fieldsAndValues[i + 1];
            }
            // merged as the quote replies merge it; the calculators read each field from the pool
            // of its trade class
            return DataPool.MergeDataTable(data, false);
        }

        [Fact]
        public void RiseAndAmplitudeAreWorkedOutFromThePooledQuote()
        {
            Security security = Quote("USHA601001", QuoteFields.latest, 10.5, QuoteFields.prev_close, 10.0, QuoteFields.high, 10.6, QuoteFields.low, 9.9);

            Assert.Equal(QuoteFields.rise_amount, Make("CalculatorRiseAmount").GetCalcField());
            Assert.Equal(0.5, (double)Make("CalculatorRiseAmount").Calculator(security), 9);
            Assert.Equal(5.0, (double)Make("CalculatorRisePercentage").Calculator(security), 9);
            Assert.Equal(7.0, (double)Make("CalculatorAmplitude").Calculator(security), 9);
        }

        [Fact]
        public void MissingOrZeroInputsGiveNaNOrZeroInsteadOfThrowing()
        {
            Security noPrice = Quote("USHA601002", QuoteFields.prev_close, 10.0, QuoteFields.high, 10.6);
            Assert.True(double.IsNaN((double)Make("CalculatorRiseAmount").Calculator(noPrice)));
            Assert.True(double.IsNaN((double)Make("CalculatorRisePercentage").Calculator(noPrice)));
            Assert.True(double.IsNaN((double)Make("CalculatorAmplitude").Calculator(noPrice)));

            Security noBase = Quote("USHA601003", QuoteFields.latest, 10.5, QuoteFields.prev_close, 0.0);
            Assert.True(double.IsNaN((double)Make("CalculatorRiseAmount").Calculator(noBase)));
            Assert.Equal(0, Convert.ToDouble(Make("CalculatorRisePercentage").Calculator(noBase)));

            Assert.True(double.IsNaN((double)Make("CalculatorRiseAmount").Calculator(Security.FromString("USHA601009"))));
        }

        [Fact]
        public void AContractNotTradedYetShowsNoChangeRatherThanAFullFall()
        {
            // no trade yet: latest is 0 while the settlement base is known
            Security futures = Quote("UCFSrb2505", QuoteFields.latest, 0.0, QuoteFields.pre_settlement, 3500.0, QuoteFields.prev_close, 3480.0);
            Assert.True(double.IsNaN((double)Make("CalculatorFuturesRiseAmount").Calculator(futures)));
            Assert.True(double.IsNaN((double)Make("CalculatorFuturesRisePercentage").Calculator(futures)));
            Assert.True(double.IsNaN(Convert.ToDouble(Make("CalculatorRisePercentage").Calculator(futures))));

            Security traded = Quote("UCFSrb2506", QuoteFields.latest, 3570.0, QuoteFields.pre_settlement, 3500.0);
            Assert.Equal(2.0, (double)Make("CalculatorFuturesRisePercentage").Calculator(traded), 9);
        }

        [Fact]
        public void AZeroSettlementFallsBackToThePreviousCloseAndNoBaseGivesNaN()
        {
            Security zeroSettlement = Quote("USHA601004", QuoteFields.latest, 10.5, QuoteFields.high, 11.0, QuoteFields.pre_settlement, 0.0, QuoteFields.prev_close, 10.0);
            Assert.Equal(10.0, (double)Make("CalculatorTodayHighestPercentage").Calculator(zeroSettlement), 9);
            Assert.Equal(-5.0, (double)Make("CalculatorTodayHighestPercentageDifference").Calculator(zeroSettlement), 9);

            Security noBase = Quote("USHA601005", QuoteFields.latest, 10.5);
            Assert.True(double.IsNaN((double)Make("CalculatorRiseAmountByPreClose").Calculator(noBase)));
        }

        [Fact]
        public void ConvertibleBondStatusesAreReadFromTheBusinessStatusCharacters()
        {
            Security bond = Quote("USHD113001", QuoteFields.BusinessStatus, "NNTF");
            Assert.Equal(DefineText.Yes, Make("CalculatorConvertibleBondsHszt").Calculator(bond));
            Assert.Equal(DefineText.CannotConvert, Make("CalculatorConvertibleBondsZgzt").Calculator(bond));

            // too short a status: the failed read is logged, and each gives its own placeholder
            Security shortStatus = Quote("USHD113002", QuoteFields.BusinessStatus, "NN");
            Assert.Equal(DefineText.NullText, Make("CalculatorConvertibleBondsHszt").Calculator(shortStatus));
            Assert.Equal("--", Make("CalculatorConvertibleBondsZgzt").Calculator(shortStatus));
        }
    }
}
