using System.Collections.Generic;
using System.Linq;

using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using GenericSubscribePushData = Weldalio.Api.Quotes.GenericSubscribePushData;

namespace Weldalio.Widgets
{
    // The cache members the security grid calls and its file does not hold.
    public partial class GridCache
    {
        /// <summary>
        /// The cell changes a push brings to the shown securities: each one with data in the push goes through the
        /// push update (with its limit prices from the data pool); the others bring none.
        /// </summary>
        public List<CellChangeData> cellchanged_list(List<Security> securities, GenericSubscribePushData push_data)
        {
            var changes = new List<CellChangeData>();
            foreach (var security in securities)
            {
                var fields_data = push_data.find_data_by_security(security);
                if (fields_data == null)
                    continue;
                var upperlim = DataPool.GetDoubleValue(security, QuoteFields.upperlim);
                var lowerlim = DataPool.GetDoubleValue(security, QuoteFields.lowerlim);
                changes.Add(update_single_security_push_data(security, fields_data, upperlim, lowerlim));
            }
            return changes;
        }

        /// <summary>The column's own field (as the header set it) that a reply's field of the same column stands for.</summary>
        private T FindSourceField<T>(Field field) where T : Field
        {
            return DataColumnIndexs.Keys.OfType<T>().FirstOrDefault(it => it.Equals(field));
        }
    }
}
