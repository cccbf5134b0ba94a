/*
 * Maps the fourth character of BusinessStatus to a conversion-status label. 'T' gives
 * DefineText.T3, 'F' gives DefineText.T4, and anything else, including an exception, returns the
 * literal "--".
 */
using System;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 转股状态
    /// 1：为T时返回"允许转股",
    /// 2：为F时返回"不允许转股",
    /// </summary>
    public class CalculatorConvertibleBondsZgzt : CalculatorBase, ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgzt()
            : base(QuoteFields.ConvertStatus, new QuoteField[] { QuoteFields.BusinessStatus })
        { }
        public object Calculator(Security security)
        {
            try
            {
                var temp =DataPool.GetValue(security,QuoteFields.BusinessStatus).ToString();
                // Index 3 is the character after the one that CalculatorConvertibleBondsHszt reads
                // at index 2. Shorter strings throw, are logged and fall through to "--".
                if (temp[3] == 'T')
                {
                    return DefineText.T3;
                }
                else if (temp[3] == 'F')
                {
                    return DefineText.T4;
                }
            }
            catch (Exception e)
            {
                Logger.Error("CalculatorConvertibleBondsZgzt Calc Error "+e, true);
            }
            return "--";
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
