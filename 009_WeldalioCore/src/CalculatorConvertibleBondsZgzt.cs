/*
 * Maps the fourth character of the BusinessStatus text to DefineText.Convert or
 * DefineText.CannotConvert for the ConvertStatus field.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsZgzt : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgzt()
            : base(Weldalio.Core.QuoteFields.ConvertStatus, new QuoteField[] { 
                Weldalio.Core.QuoteFields.BusinessStatus
            }, null)
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                string BusinessStatus = DataPool.GetValue(security, Weldalio.Core.QuoteFields.BusinessStatus).ToString();

                // Index 3 is the fourth character. A shorter string or a null value throws, gets
                // logged, and returns the literal "--". Any character other than 'T' or 'F' also
                // returns "--", without logging. The Hszt calculator reads index 2 of the same
                // field instead.
                if (BusinessStatus[3] == 'T')
                {
                    return DefineText.Convert;
                }
                else if (BusinessStatus[3] == 'F')
                {
                    return DefineText.CannotConvert;
                }
            }
            catch (Exception ex)
            {

                Logger.Error("CalculatorConvertibleBondsZgzt Calc Error " + ex.ToString(), true);
            }
            return "--";
        }
        #region ICalculatorInterface 成员

        public QuoteField GetCalcField()
        {
            return calc_field;
        }

        #endregion
    }
}
