using System.Collections.Generic;

using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;

namespace Weldalio.Common
{
    /// <summary>
    /// Sorts the A/H comparison's securities by their A/H premium (QuoteFields.ah_premium_rate) in the reply data,
    /// largest first when descending; a security without a premium sorts after every other, in either direction.
    /// </summary>
    public class hk_ah_list_comparer : IComparer<Security>
    {
        private readonly Dictionary<Security, Dictionary<Field, object>> _data;
        private readonly bool _is_decend;

        public hk_ah_list_comparer(Dictionary<Security, Dictionary<Field, object>> data, bool is_decend)
        {
            _data = data;
            _is_decend = is_decend;
        }

        public int Compare(Security x, Security y)
        {
            double px = Premium(x), py = Premium(y);
            if (double.IsNaN(px) || double.IsNaN(py))
                return double.IsNaN(px) ? (double.IsNaN(py) ? 0 : 1) : -1;
            return _is_decend ? py.CompareTo(px) : px.CompareTo(py);
        }

        private double Premium(Security security)
        {
            if (security != null && _data != null && _data.TryGetValue(security, out var fields)
                && fields.TryGetValue(QuoteFields.ah_premium_rate, out var value) && value.TryValueAsDouble(out double premium))
                return premium;
            return double.NaN;
        }
    }
}
