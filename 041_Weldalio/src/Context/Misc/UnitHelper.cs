/*
 * Forwards price decimal and unit formatting to the Core UnitHelper and keeps no state. The string
 * and double overloads of GetLastPriceDecimal and UsPriceRule reach the Core overloads chosen by
 * argument type.
 */
using Weldalio.Util;
using CoreUnitHelper = Weldalio.Core.Helpers.UnitHelper;

namespace Weldalio.Context.Misc
{
    internal class UnitHelper : Singleton<UnitHelper>, IUnitHelper
    {
        public int GetLastPriceDecimal(string valuestr)
        {
            return CoreUnitHelper.GetLastPriceDecimal(valuestr);
        }

        public int GetLastPriceDecimal(double valuestr)
        {
            return CoreUnitHelper.GetLastPriceDecimal(valuestr);
        }

        /// <summary>
        /// GetUsPriceRule and UsPriceRule both take a double and return a string but call different
        /// Core methods, so their results need not match.
        /// </summary>
        public string GetUsPriceRule(double value)
        {
            return CoreUnitHelper.GetUsPriceRule(value);
        }

        public int GetUsPriceRuleDecimals(double value)
        {
            return CoreUnitHelper.GetUsPriceRuleDecimals(value);
        }

        public string GetUsUnit(double value)
        {
            return CoreUnitHelper.GetUsUnit(value);
        }

        /// <summary>
        /// The Core helper decides how a unit is recognised and removed from input.
        /// </summary>
        public string GetValWithoutUnit(string input)
        {
            return CoreUnitHelper.GetValWithoutUnit(input);
        }

        public string UsPriceRule(double value)
        {
            return CoreUnitHelper.UsPriceRule(value);
        }

        public string UsPriceRule(string valuestr)
        {
            return CoreUnitHelper.UsPriceRule(valuestr);
        }

        /// <summary>
        /// This returns an int precision, while UsTradePriceRule below returns a string for the
        /// same kind of value.
        /// </summary>
        public int UsTradePrecision(double value)
        {
            return CoreUnitHelper.UsTradePrecision(value);
        }

        public string UsTradePriceRule(double value)
        {
            return CoreUnitHelper.UsTradePriceRule(value);
        }
    }
}
