using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.Cache
{
    /// <summary>
    /// One pending detail-trade request of SuperTradeCache: the security, the fields and the date asked
    /// for (empty for the live session), and the handler its snapshot goes to.
    /// </summary>
    public class RequstInfo
    {
        public RequstInfo(int request_id, Security code, List<QuoteField> fields, string Date, OnDataRelyChanged changed)
        {
            this.request_id = request_id;
            this.code = code;
            this.fields = fields;
            this.Date = Date;
            this.changed = changed;
        }

        public readonly int request_id;
        public readonly Security code;
        public readonly List<QuoteField> fields;
        public readonly string Date;
        public readonly OnDataRelyChanged changed;
    }
}
