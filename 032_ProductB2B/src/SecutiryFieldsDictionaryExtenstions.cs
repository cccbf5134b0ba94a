/*
 * Adds typed lookups to a per-security map of field values. Each lookup returns a number instead
 * of an object, and succeeds only when the security, the field and a convertible value are all
 * present.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.Collections.Generic;

namespace Product.B2B
{
    static class SecutiryFieldsDictionaryExtenstions
    {
        /// <summary>
        /// Returns false and outputs 0 when the security or field is missing or TryValueAsDouble
        /// rejects the value. A null map or a null security throws instead.
        /// </summary>
        public static bool TryGetFieldDoubleValue(this Dictionary<Security, Dictionary<Field, object>> securityFieldsMap, Security security, Field field, out double outDoublePara)
        {
            if (securityFieldsMap.TryGetValue(security, out var fieldsMap)
                  && fieldsMap.TryGetValue(field, out var sharesValueObj)
                    && sharesValueObj.TryValueAsDouble(out var doubleValue))
            {
                outDoublePara = doubleValue;
                return true;
            }
            else
            {
                outDoublePara = default(double);
                return false;
            }
        }
        /// <summary>
        /// Converts by parsing the value's ToString, so a stored 12 or "12" gives 12, while "12.0"
        /// or a null value fails and outputs 0.
        /// </summary>
        public static bool TryGetFieldIntValue(this Dictionary<Security, Dictionary<Field, object>> securityFieldsMap, Security security, Field field, out int outIntPara)
        {
            if (securityFieldsMap.TryGetValue(security, out var fieldsMap)
                  && fieldsMap.TryGetValue(field, out var sharesValueObj)
                    && int.TryParse(sharesValueObj?.ToString(), out var intValue))
            {
                outIntPara = intValue;
                return true;
            }
            else
            {
                outIntPara = default(int);
                return false;
            }
        }
    }
}
