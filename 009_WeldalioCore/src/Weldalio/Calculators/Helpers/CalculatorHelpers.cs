/*
 * Two helpers check a text value for securities whose market passes IsOneOfNewThreeOrBeiJing. Both
 * return false for a null or bad security, any other market, or a null or empty value; otherwise
 * they test only the first character.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Calculators.Helpers
{
    class CalculatorHelpers
    {
        internal static bool IsSuingTransaction(Security security, string value)
        {
            if (Security.IsNullOrBad(security) || !security.Market.IsOneOfNewThreeOrBeiJing() || string.IsNullOrEmpty(value))
            {
                return false;
            }
            // Only the first character counts, and the test is case-sensitive: "FX" gives true,
            // while "fX" or "TF" give false.
            return value[0] == 'F';
        }

        internal static bool IsListedCompany(Security security, string value)
        {
            if (Security.IsNullOrBad(security) || !security.Market.IsOneOfNewThreeOrBeiJing() || string.IsNullOrEmpty(value))
            {
                return false;
            }
            // Same guard as IsSuingTransaction, so "T1" gives true but "t1" gives false, and any
            // market outside IsOneOfNewThreeOrBeiJing gives false.
            return value[0] == 'T';
        }
    }
}
