/*
 * Computes one figure per security from a set of quote fields whose roles depend on their position
 * in the constructor's list. Both Calculator overloads follow the same path. They pick fields by
 * the Sizes mode. They sum the first half of the leading fields into value and the second half
 * into value2, and keep one more field as a divisor. Type then chooses one side, a sum, a
 * difference or a percentage, rounded to two places. One overload reads live values from DataPool
 * and the other reads a caller-supplied snapshot keyed by security. Any missing, non-double or
 * failing input yields double.NaN instead of an exception.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class CalculatorCapitalFlow : CalculatorBase, ICalculatorInterface, ICalculatorFromDicInterface
    {
        /// <summary>
        /// The list goes to the base and is also kept as VariableFields, and its order fixes each
        /// field's role. ALL needs at least nine entries, Big five and any other size three, with
        /// the divisor always last.
        /// </summary>
        public CalculatorCapitalFlow(QuoteField calcId, CalculatorCapitalFlowMoneySize size, CalculatorCapitalFlowDataType type, QuoteField[] list)
            : base(calcId, list)
        {
            Sizes = size;
            VariableFields = list;
            Type = type;
        }

        private QuoteField[] VariableFields { get; set; }

        private CalculatorCapitalFlowMoneySize Sizes { get; set; }

        private CalculatorCapitalFlowDataType Type { get; set; }

        /// <summary>
        /// Reads its inputs from DataPool. Example with ALL: fields 0–3 are 10, 20, 30 and 40,
        /// fields 4–7 are 5 each, and the divisor is 200. Then value is 100 and value2 is 20. JingE
        /// gives 80, ZongE gives 120, JingEZhanbi gives 80 * 100 / 200 = 40 and ZongEZhanbi gives
        /// 60.
        /// </summary>
        public object Calculator(Security security)
        {
            try
            {
                double? value = null;
                double? value2 = null;
                object value3 = null;
                if (Sizes == CalculatorCapitalFlowMoneySize.ALL)
                {
                    object value4 = DataPool.GetValue(security, VariableFields[0]);
                    object value5 = DataPool.GetValue(security, VariableFields[1]);
                    object value6 = DataPool.GetValue(security, VariableFields[2]);
                    object value7 = DataPool.GetValue(security, VariableFields[3]);
                    object value8 = DataPool.GetValue(security, VariableFields[4]);
                    object value9 = DataPool.GetValue(security, VariableFields[5]);
                    object value10 = DataPool.GetValue(security, VariableFields[6]);
                    object value11 = DataPool.GetValue(security, VariableFields[7]);
                    // The divisor is read for every Type but checked only for the two percentage
                    // types.
                    value3 = DataPool.GetValue(security, VariableFields[8]);
                    // Both sums are set only when every input passes IsDouble. A single failing
                    // field leaves value and value2 null, and the check below turns that into NaN.
                    // The (double) casts unbox, so each boxed value must really be a double.
                    if (IsDouble(value4) && IsDouble(value5) && IsDouble(value6) && IsDouble(value7) && IsDouble(value8) && IsDouble(value9) && IsDouble(value10) && IsDouble(value11))
                    {
                        value = (double)value4 + (double)value5 + (double)value6 + (double)value7;
                        value2 = (double)value8 + (double)value9 + (double)value10 + (double)value11;
                    }
                }
                else if (Sizes == CalculatorCapitalFlowMoneySize.Big)
                {
                    object value12 = DataPool.GetValue(security, VariableFields[0]);
                    object value13 = DataPool.GetValue(security, VariableFields[1]);
                    object value14 = DataPool.GetValue(security, VariableFields[2]);
                    object value15 = DataPool.GetValue(security, VariableFields[3]);
                    value3 = DataPool.GetValue(security, VariableFields[4]);
                    if (IsDouble(value12) && IsDouble(value13) && IsDouble(value14) && IsDouble(value15))
                    {
                        value = (double)value12 + (double)value13;
                        value2 = (double)value14 + (double)value15;
                    }
                }
                else
                {
                    object value16 = DataPool.GetValue(security, VariableFields[0]);
                    object value17 = DataPool.GetValue(security, VariableFields[1]);
                    value3 = DataPool.GetValue(security, VariableFields[2]);
                    if (IsDouble(value16) && IsDouble(value17))
                    {
                        value = (double)value16;
                        value2 = (double)value17;
                    }
                }
                if (!value.HasValue || !value2.HasValue)
                {
                    return double.NaN;
                }
                // Only JingEZhanbi and ZongEZhanbi divide by value3, so only they demand a
                // positive double divisor. A zero divisor would yield infinity and a negative one
                // would flip the sign.
                if ((Type == CalculatorCapitalFlowDataType.JingEZhanbi || Type == CalculatorCapitalFlowDataType.ZongEZhanbi) && (!IsDouble(value3) || (double)value3 <= 0.0))
                {
                    return double.NaN;
                }
                // A Type not listed in these cases leaves the switch and reaches the NaN at the
                // end.
                switch (Type)
                {
                    case CalculatorCapitalFlowDataType.LiuRu:
                        return RoundValue(value.Value);
                    case CalculatorCapitalFlowDataType.LiuChu:
                        return RoundValue(value2.Value);
                    case CalculatorCapitalFlowDataType.JingE:
                        return RoundValue(value.Value - value2.Value);
                    case CalculatorCapitalFlowDataType.JingEZhanbi:
                        return RoundValue((value.Value - value2.Value) * 100.0 / (double)value3);
                    case CalculatorCapitalFlowDataType.ZongE:
                        return RoundValue(value.Value + value2.Value);
                    case CalculatorCapitalFlowDataType.ZongEZhanbi:
                        return RoundValue((value.Value + value2.Value) * 100.0 / (double)value3);
                }
            }
            catch (Exception)
            {
            }
            // Reached for an unmatched Type and after any exception. One example is an index past
            // the end of VariableFields when the list is shorter than the Sizes mode expects.
            return double.NaN;
        }

        /// <summary>
        /// Math.Round with two digits uses the default midpoint rule, which sends an exact half to
        /// the even neighbour, so 0.125 becomes 0.12.
        /// </summary>
        private double RoundValue(double value)
        {
            return Math.Round(value, 2);
        }

        /// <summary>
        /// Returns the calc_field held by the base class.
        /// </summary>
        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }

        /// <summary>
        /// Same computation as the DataPool overload, but every input comes from data[security], so
        /// the result reflects that snapshot and not current pool values. A security absent from
        /// data gives NaN. A field absent from its row makes the indexer throw
        /// KeyNotFoundException, which the catch also turns into NaN.
        /// </summary>
        public object Calculator(Security security, Dictionary<Security, Dictionary<Field, object>> data)
        {
            try
            {
                if (!data.ContainsKey(security))
                {
                    return double.NaN;
                }
                Dictionary<Field, object> dictionary = data[security];
                double? value = null;
                double? value2 = null;
                object value3 = null;
                if (Sizes == CalculatorCapitalFlowMoneySize.ALL)
                {
                    object obj = dictionary[VariableFields[0]];
                    object obj2 = dictionary[VariableFields[1]];
                    object obj3 = dictionary[VariableFields[2]];
                    object obj4 = dictionary[VariableFields[3]];
                    object obj5 = dictionary[VariableFields[4]];
                    object obj6 = dictionary[VariableFields[5]];
                    object obj7 = dictionary[VariableFields[6]];
                    object obj8 = dictionary[VariableFields[7]];
                    value3 = dictionary[VariableFields[8]];
                    if (IsDouble(obj) && IsDouble(obj2) && IsDouble(obj3) && IsDouble(obj4) && IsDouble(obj5) && IsDouble(obj6) && IsDouble(obj7) && IsDouble(obj8))
                    {
                        value = (double)obj + (double)obj2 + (double)obj3 + (double)obj4;
                        value2 = (double)obj5 + (double)obj6 + (double)obj7 + (double)obj8;
                    }
                }
                else if (Sizes == CalculatorCapitalFlowMoneySize.Big)
                {
                    object obj9 = dictionary[VariableFields[0]];
                    object obj10 = dictionary[VariableFields[1]];
                    object obj11 = dictionary[VariableFields[2]];
                    object obj12 = dictionary[VariableFields[3]];
                    value3 = dictionary[VariableFields[4]];
                    if (IsDouble(obj9) && IsDouble(obj10) && IsDouble(obj11) && IsDouble(obj12))
                    {
                        value = (double)obj9 + (double)obj10;
                        value2 = (double)obj11 + (double)obj12;
                    }
                }
                else
                {
                    object obj13 = dictionary[VariableFields[0]];
                    object obj14 = dictionary[VariableFields[1]];
                    value3 = dictionary[VariableFields[2]];
                    if (IsDouble(obj13) && IsDouble(obj14))
                    {
                        value = (double)obj13;
                        value2 = (double)obj14;
                    }
                }
                if (!value.HasValue || !value2.HasValue)
                {
                    return double.NaN;
                }
                if ((Type == CalculatorCapitalFlowDataType.JingEZhanbi || Type == CalculatorCapitalFlowDataType.ZongEZhanbi) && (!IsDouble(value3) || (double)value3 <= 0.0))
                {
                    return double.NaN;
                }
                switch (Type)
                {
                    case CalculatorCapitalFlowDataType.LiuRu:
                        return RoundValue(value.Value);
                    case CalculatorCapitalFlowDataType.LiuChu:
                        return RoundValue(value2.Value);
                    case CalculatorCapitalFlowDataType.JingE:
                        return RoundValue(value.Value - value2.Value);
                    case CalculatorCapitalFlowDataType.JingEZhanbi:
                        return RoundValue((value.Value - value2.Value) * 100.0 / (double)value3);
                    case CalculatorCapitalFlowDataType.ZongE:
                        return RoundValue(value.Value + value2.Value);
                    case CalculatorCapitalFlowDataType.ZongEZhanbi:
                        return RoundValue((value.Value + value2.Value) * 100.0 / (double)value3);
                }
            }
            catch (Exception)
            {
            }
            return double.NaN;
        }
    }
}
