/*
 * Maps the third character of a security's BusinessStatus text to a sell-back label. 'T' gives
 * DefineText.T1, 'F' gives DefineText.T2, and any other character, a missing value or a thrown
 * exception gives DefineText.T0.
 */
using System;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 回售状态
    /// 1：为T时(含T)返回"可回售",
    /// 2：为F时返回"不可回售",
    /// </summary>
    public class CalculatorConvertibleBondsHszt : CalculatorBase, ICalculatorInterface
    {
        public CalculatorConvertibleBondsHszt()
            : base(QuoteFields.SellBackStatus, new QuoteField[] { QuoteFields.BusinessStatus })
        { }
        public object Calculator(Security security)
        {
            try
            {
                var temp =DataPool.GetValue(security,QuoteFields.BusinessStatus).ToString();
                // Index 2 is the third character. A string shorter than three characters throws
                // here, is logged below and ends in T0. Example: "ABTX" yields T1.
                if (temp[2] == 'T')
                {
                    return DefineText.T1;
                }
                else if (temp[2] == 'F')
                {
                    return DefineText.T2;
                }
            }
            catch (Exception e)
            {
                Logger.Error("CalculatorConvertibleBondsHszt Calc Error "+e, true);
            }
            return DefineText.T0;
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
