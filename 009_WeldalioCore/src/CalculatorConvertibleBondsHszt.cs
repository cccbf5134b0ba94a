/*
 * Turns the BusinessStatus text of a security into DefineText.Yes or DefineText.No for the
 * SellBackStatus field, based on a single character position.
 */
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsHszt : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsHszt()
            : base(Weldalio.Core.QuoteFields.SellBackStatus, new QuoteField[] { 
                Weldalio.Core.QuoteFields.BusinessStatus
            }, null)
        {

        }
        public object Calculator(Security security)
        {
            try
            {
                // If GetValue yields null, ToString throws; the catch logs the error and the
                // method falls through to DefineText.NullText.
                string BusinessStatus = Protocols.DataPool.GetValue(security, Weldalio.Core.QuoteFields.BusinessStatus).ToString();

                // Index 2 is the third character. A string shorter than three characters throws
                // and is logged, and any character other than 'T' or 'F' returns
                // DefineText.NullText without logging.
                if (BusinessStatus[2] == 'T')
                {
                    return DefineText.Yes;
                }
                else if (BusinessStatus[2] == 'F')
                {
                    return DefineText.No;
                }
            }
            catch (Exception ex)
            {
                Protocols.Logger.Error("CalculatorConvertibleBondsHszt Calc Error " + ex.ToString(), true);
            }
            return DefineText.NullText;
        }
        #region ICalculatorInterface 成员

        public QuoteField GetCalcField()
        {
            return calc_field;
        }

        #endregion
    }
}
