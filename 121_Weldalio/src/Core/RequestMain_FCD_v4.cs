/*
 * Keeps one process-wide registry from a quote field to the calculator that computes it, held in a
 * ConcurrentDictionary. Callers register calculators first. Other code then asks whether a field
 * is computed, which input fields or related codes it needs, and runs it for a security. Each
 * query returns null when the field has no calculator.
 */
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core
{
    public static class CalculatorCenter
    {
        /// <summary>
        /// Holds one calculator per field, so registering a second calculator for the same field
        /// replaces the first.
        /// </summary>
        private static readonly ConcurrentDictionary<QuoteField, ICalculatorInterface> calcs = new ConcurrentDictionary<QuoteField, ICalculatorInterface>();

        public static void RegisterCalculator(ICalculatorInterface calc)
        {
            calcs[calc.GetCalcField()] = calc;
        }

        public static Security BondsQuery(Security sec)
        {
            return NewUndirectedGraph.Instance.BondsQuery(sec);
        }

        public static bool IsCalclatorId(QuoteField id)
        {
            return calcs.ContainsKey(id);
        }
        //关联区间涨跌幅
        private static readonly List<QuoteField> speicalcalcs = new List<QuoteField>() { QuoteFields.ZGJC, QuoteFields.ZGJG, QuoteFields.ZGZF, QuoteFields.ZGJZ, QuoteFields.ZGYJ, QuoteFields.TLKJ, QuoteFields.ZGDM};
        /// <summary>
        /// True only for a field that is both registered and in the list above.
        /// </summary>
        public static bool IsSpecialCalclatorId(QuoteField id)
        {
            return calcs.ContainsKey(id) && speicalcalcs.Contains(id);
        }
        /// <summary>
        /// The calculator must derive from CalculatorBase. The `as` cast gives null otherwise, and
        /// the call on it then throws.
        /// </summary>
        public static ICollection<QuoteField> GetCalcBaseIds(QuoteField id)
        {
            if (calcs.ContainsKey(id))
            {
                return (calcs[id] as CalculatorBase).GetCalculaterRequestIds();
            }
            return null;
        }

        public static ICollection<QuoteField> GetCalcBaseRelatedIds(QuoteField id)
        {
            if (IsSpecialCalclatorId(id))
            {
                return (calcs[id] as CalculatorBase).GetCalculaterRequestRelatedIds();
            }
            return null;
        }

        public static ICollection<CalculatorReleatedCodeInfo> GetCalcReleatedCodeInfos(QuoteField id)
        {
            if (calcs.ContainsKey(id))
            {
                return (calcs[id] as CalculatorBase).GetReleatedCodeInfos();
            }
            return null;
        }

        public static object Calc(QuoteField field, Security security)
        {
            if (calcs.ContainsKey(field))
            {
                return calcs[field].Calculator(security);
            }
            return null;
        }

        /// <summary>
        /// Returns null both for an unregistered field and for a calculator that does not implement
        /// ICalculatorFromDicInterface.
        /// </summary>
        public static object Calc(QuoteField field, Security security, Dictionary<Security, Dictionary<Field, object>> data)
        {
            if (calcs.ContainsKey(field))
            {
                var fromDic = calcs[field] as ICalculatorFromDicInterface;
                if(fromDic != null)
                    return fromDic.Calculator(security, data);
            }
            return null;
        }
    }
}
