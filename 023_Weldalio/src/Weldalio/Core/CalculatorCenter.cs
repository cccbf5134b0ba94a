/*
 * Keeps a process-wide registry mapping each quote field to its calculator, and routes computation
 * and dependency lookups for derived fields through it. Calculators are added through
 * RegisterCalculator; every later query checks the registry first and returns null for an
 * unregistered field, so callers must treat null as "not a computed field". Only fields in the
 * special list also expose related request ids, and bond lookups go to a shared graph instance.
 */
using Autofac;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.MarketData;

namespace Weldalio.Core
{
    public class SelfStockAttribute
    {
        public string Date { get; set; }
        public string Price { get; set; }
        public string ForwardPrice { get; set; }
    }
    public static class CalculatorCenter
    {
        /// <summary>
        /// Keyed by the field each calculator reports from GetCalcField; the concurrent dictionary
        /// lets registration and lookup happen on different threads.
        /// </summary>
        private static readonly ConcurrentDictionary<QuoteField, ICalculatorInterface> CalculatorLock = new ConcurrentDictionary<QuoteField, ICalculatorInterface>();
        private static readonly List<QuoteField> specialfields = new List<QuoteField>()
        {
            QuoteFields.ZGJC,
            QuoteFields.ZGJG,
            QuoteFields.ZGZF,
            QuoteFields.ZGJZ,
            QuoteFields.ZGYJ,
            QuoteFields.TLKJ,
            QuoteFields.ZGDM
        };
        public static void RegisterCalculator(ICalculatorInterface calc)
        {
            // Indexer assignment replaces any calculator already registered for the same field, so
            // the last registration wins.
            CalculatorLock[calc.GetCalcField()] = calc;
        }
        public static Security BondsQuery(Security sec)
        {
            return NewUndirectedGraph.Instance.BondsQuery(sec);
        }
        public static bool IsCalclatorId(QuoteField id)
        {
            return CalculatorLock.ContainsKey(id);
        }
        public static bool IsSpecialCalclatorId(QuoteField id)
        {
            // A field counts as special only when it is both registered and listed in
            // specialfields; a listed field with no calculator returns false.
            return CalculatorLock.ContainsKey(id) && specialfields.Contains(id);
        }
        public static ICollection<QuoteField> GetCalcBaseIds(QuoteField id)
        {
            if (CalculatorLock.ContainsKey(id))
            {
                var calc = CalculatorLock[id] as CalculatorBase;
                return calc.GetCalculaterRequestIds();
            }
            else
            {
                return null;
            }
        }
        public static ICollection<QuoteField> GetCalcBaseRelatedIds(QuoteField id)
        {
            if (IsSpecialCalclatorId(id))
            {
                var calc = CalculatorLock[id] as CalculatorBase;
                return calc.GetCalculaterRequestRelatedIds();
            }
            else
            {
                return null;
            }
        }
        public static ICollection<CalculatorReleatedCodeInfo> GetCalcReleatedCodeInfos(QuoteField id)
        {
            if (CalculatorLock.ContainsKey(id))
            {
                var calc = CalculatorLock[id] as CalculatorBase;
                return calc.GetReleatedCodeInfos();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the calculator's result for the security, or null when no calculator is
        /// registered for the field.
        /// </summary>
        public static object Calc(QuoteField field, Security security)
        {
            if (CalculatorLock.ContainsKey(field))
            {
                return CalculatorLock[field].Calculator(security);
            }
            return null;
        }
        public static object Calc(QuoteField field, Security security, Dictionary<Security, Dictionary<Field, object>> data)
        {
            if (CalculatorLock.ContainsKey(field))
            {
                var calc = CalculatorLock[field];
                // Only calculators that also implement ICalculatorFromDicInterface use the
                // prefetched data; any other registered calculator yields null here rather than
                // falling back to the single-argument Calc.
                if (calc is ICalculatorFromDicInterface calc1)
                {
                    return calc1.Calculator(security, data);
                }
            }
            return null;
        }
    }

}
