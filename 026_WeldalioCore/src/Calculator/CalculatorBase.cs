using System;
using System.Collections.Generic;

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

    public class CalculatorReleatedCodeInfo
    {
        public ICollection<QuoteField> Fields;
        public ICollection<Security> Securities;
    }
}
