using System;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Calculators
{
    /// <summary>
    /// 盘后转让状态 and 投票权差异: string fields computed like CalculatorTGTQ, from the field's own
    /// pool value: its text, or "--" when the pool holds none.
    /// </summary>
    class CalculatorPanHouTransferState : CalculatorBase, ICalculatorInterface
    {
        public CalculatorPanHouTransferState() : this(QuoteFields.PanHouTransferState)
        {
        }

        protected CalculatorPanHouTransferState(QuoteField field) : base(field, new QuoteField[] { field })
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                var text = DataPool.GetValue(security, calc_field)?.ToString();
                return string.IsNullOrEmpty(text) ? "--" : text;
            }
            catch (Exception)
            {
                return "--";
            }
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }

    class CalculatorVoteRightDifference : CalculatorPanHouTransferState
    {
        public CalculatorVoteRightDifference() : base(QuoteFields.VoteRightDifference)
        {
        }
    }
}
