using Weldalio.Core.Data;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.V4;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core
{
    /// <summary>
    /// Holds the base fields a calculated field depends on, plus optional related fields and
    /// related-code registrations. The getters hand out the live lists, so changes made by callers
    /// reach the calculator.
    /// </summary>
    public class CalculatorBase
    {
        public readonly QuoteField calc_field;
        private readonly List<QuoteField> ids = new List<QuoteField>();
        private readonly List<QuoteField> relatedIds = new List<QuoteField>();
        List<CalculatorReleatedCodeInfo> RegisorInfos = new List<CalculatorReleatedCodeInfo>();
        public CalculatorBase(QuoteField field, ICollection<QuoteField> base_ids, ICollection<QuoteField> base_Spids = null)
        {
            this.calc_field = field;
            if (base_ids != null)
            {
                ids.AddRange(base_ids);
            }
            if(base_Spids != null)
            {
                relatedIds.AddRange(base_Spids);
            }
        }
        /// <summary>
        /// Only a boxed double passes; float, decimal and integer values return false.
        /// </summary>
        public bool IsDouble(object value)
        {
            if (value != DBNull.Value && value != null)
            {
                if (value is double)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only a boxed int or long passes; short, uint and other integer types return false.
        /// </summary>
        public bool IsInt(object value)
        {
            if (value != null)
            {
                if (value is int || value is long)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// NaN is rejected, but infinities pass.
        /// </summary>
        public bool IsNormalDouble(object value)
        {
            if (IsDouble(value) && !double.IsNaN((double)value))
            {
                return true;
            }
            return false;
        }
        public void RegestorReleatedCodeInfo(CalculatorReleatedCodeInfo info)
        {
            RegisorInfos.Add(info);
        }
        public ICollection<CalculatorReleatedCodeInfo> GetReleatedCodeInfos() { return RegisorInfos; }
        public ICollection<QuoteField> GetCalculaterRequestIds() { return ids; }
        public ICollection<QuoteField> GetCalculaterRequestRelatedIds() { return relatedIds; }
    }

    public static class CalculatorCenter
    {
        private static readonly ConcurrentDictionary<QuoteField, ICalculatorInterface> calcs = new ConcurrentDictionary<QuoteField, ICalculatorInterface>();

        /// <summary>
        /// There is one calculator per field, so registering another for the same field replaces
        /// the earlier one.
        /// </summary>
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
        /// Needs both a registration and membership in the list above; listing a field without
        /// registering it is not enough.
        /// </summary>
        public static bool IsSpecialCalclatorId(QuoteField id)
        {
            return calcs.ContainsKey(id) && speicalcalcs.Contains(id);
        }
        public static ICollection<QuoteField> GetCalcBaseIds(QuoteField id)
        {
            if (calcs.ContainsKey(id))
            {
                // The registered calculator must derive from CalculatorBase for this lookup and
                // the two below. Otherwise the cast yields null and the call throws.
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

        /// <summary>
        /// Returns null for an unregistered field, so null also means there is no calculator.
        /// </summary>
        public static object Calc(QuoteField field, Security security)
        {
            if (calcs.ContainsKey(field))
            {
                return calcs[field].Calculator(security);
            }
            return null;
        }

        public static object Calc(QuoteField field, Security security, Dictionary<Security, Dictionary<Field, object>> data)
        {
            if (calcs.ContainsKey(field))
            {
                // A calculator that lacks the dictionary interface returns null, the same as an
                // unregistered field.
                var fromDic = calcs[field] as ICalculatorFromDicInterface;
                if(fromDic != null)
                    return fromDic.Calculator(security, data);
            }
            return null;
        }
    }
    public class CalculatorReleatedCodeInfo
    {
        public ICollection<QuoteField> Fields;
        public ICollection<Security> Securities;
    }
}
