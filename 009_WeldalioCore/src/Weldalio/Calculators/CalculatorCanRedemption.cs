/*
 * Derives the CanRedemption quote value from a security's option_callput_flag field, mapping "Y"
 * to DefineText.CanSubscription_1, "N" to DefineText.CanSubscription_2, and anything else to
 * DefineText.None.
 */
using System;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Weldalio.Core.DataModel;

namespace Weldalio.Calculators
{
    class CalculatorCanRedemption : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// The base class receives CanRedemption as the output field and option_callput_flag as the
        /// only input field.
        /// </summary>
        public CalculatorCanRedemption() : base(QuoteFields.CanRedemption, new QuoteField[]
        {
            QuoteFields.option_callput_flag,
        })
        { 
        }

        public Object Calculator(Security security)
        {
            try
            {
                string str = DataPool.GetValue(security, QuoteFields.option_callput_flag).ToString();
                

                // The comparison is exact and case-sensitive, so "y" or " Y" fall through to
                // DefineText.None.
                if (str == "Y")
                {
                    return DefineText.CanSubscription_1;
                }
                else if (str == "N")
                {
                    return DefineText.CanSubscription_2;
                }
                else
                {
                    return DefineText.None;
                }
            }
            catch (Exception e)
            {
            }
            // This is reached only after a swallowed exception, such as ToString on a null value.
            return DefineText.None;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
