/*
 * Derives the CanSubscription quote value from a security's ExerciseMethod field: "Y" yields
 * DefineText.CanSubscription_1, "N" yields DefineText.CanSubscription_2, and any other value
 * yields DefineText.None.
 */
using System;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Weldalio.Core.DataModel;

namespace Weldalio.Calculators
{
    class CalculatorCanSubscription : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// The base class receives CanSubscription as the produced field and ExerciseMethod as the
        /// sole input.
        /// </summary>
        public CalculatorCanSubscription() : base(QuoteFields.CanSubscription, new QuoteField[]
        {
            QuoteFields.ExerciseMethod,
        })
        {
        }

        public Object Calculator(Security security)
        {
            try
            {
                string str = DataPool.GetValue(security, QuoteFields.ExerciseMethod).ToString();
                

                // Only the exact strings "Y" and "N" match; lowercase or padded values give None.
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
            // When the lookup or ToString throws, the exception is discarded and None is returned
            // instead.
            return DefineText.None;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
