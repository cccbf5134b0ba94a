using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core.Calculator.Calculators
{
    /// <summary>
    /// 每股净资产: shareholders' equity per share of total capital stock, the per-share rule of its
    /// siblings (calc_MGSY, calc_mggjj, calc_mgwfplr). NaN when a read fails.
    /// </summary>
    class calculator_calc_JZCMG : CalculatorBase, ICalculatorInterface
    {
        public calculator_calc_JZCMG()
            : base(QuoteFields.JZCMG, new QuoteField[] { QuoteFields.total_shareholders_equity, QuoteFields.total_capital_stock }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                double total_capital_stock = Protocols.DataPool.GetDoubleValue(security, QuoteFields.total_capital_stock);
                double equity = Protocols.DataPool.GetDoubleValue(security, QuoteFields.total_shareholders_equity);
                return equity / total_capital_stock;
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
