using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core.Calculator.Calculators
{
    /// <summary>
    /// 定盘之差 (SACH): the value the pool holds for the field, as a number; NaN when there is none.
    /// </summary>
    class calculator_calc_DPCHZJ : CalculatorBase, ICalculatorInterface
    {
        public calculator_calc_DPCHZJ()
            : base(QuoteFields.DPCHZJ, new QuoteField[] { QuoteFields.DPCHZJ }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                return Protocols.DataPool.GetDoubleValue(security, QuoteFields.DPCHZJ);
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

    /// <summary>
    /// 定盘对冲资金 (SACH): the value the pool holds for the field, as a number; NaN when there is none.
    /// </summary>
    class calculator_calc_DPDHZJ : CalculatorBase, ICalculatorInterface
    {
        public calculator_calc_DPDHZJ()
            : base(QuoteFields.DPDHZJ, new QuoteField[] { QuoteFields.DPDHZJ }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                return Protocols.DataPool.GetDoubleValue(security, QuoteFields.DPDHZJ);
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

    /// <summary>
    /// The sum of DPCHZJ and DPDHZJ; NaN when either is missing.
    /// </summary>
    class calculator_calc_ADD_DPCHZJ_DPDHZJ : CalculatorBase, ICalculatorInterface
    {
        public calculator_calc_ADD_DPCHZJ_DPDHZJ()
            : base(QuoteFields.ADD_DPCHZJ_DPDHZJ, new QuoteField[] { QuoteFields.DPCHZJ, QuoteFields.DPDHZJ }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                return Protocols.DataPool.GetDoubleValue(security, QuoteFields.DPCHZJ)
                    + Protocols.DataPool.GetDoubleValue(security, QuoteFields.DPDHZJ);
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
