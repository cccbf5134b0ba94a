/*
 * Derives the IOPVStatus quote value from a security's TypesOfSecurities field: "Y" becomes
 * DefineText.IOPVStatus_1, "N" becomes DefineText.IOPVStatus_2, and other values become
 * DefineText.None.
 */
using System;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Weldalio.Core.DataModel;

namespace Weldalio.Calculators
{
    class CalculatorIOPVStatus : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// The base class receives IOPVStatus as the calculated field and TypesOfSecurities as its
        /// one input.
        /// </summary>
        public CalculatorIOPVStatus() : base(QuoteFields.IOPVStatus, new QuoteField[]
        {
            QuoteFields.TypesOfSecurities,
        })
        { 
        }


        public object Calculator(Security security)
        {
            try
            {
                string str = DataPool.GetValue(security, QuoteFields.TypesOfSecurities).ToString();

                // An exact, case-sensitive match is required, so "y" maps to None.
                if (str == "Y")
                {
                    return DefineText.IOPVStatus_1;
                }
                else if (str == "N")
                {
                    return DefineText.IOPVStatus_2;
                }
                else
                {
                    return DefineText.None;
                }
            }
            catch (Exception e)
            {
            }
            // Any exception thrown while reading or converting the value ends here with None.
            return DefineText.None;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
