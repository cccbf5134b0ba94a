using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.Cache
{
    /// <summary>
    /// One detail-trade subscription of SuperTradeCache: the security, the fields asked for and the
    /// handler each push goes to.
    /// </summary>
    public class SubInfo
    {
        public SubInfo(int request_id, Security code, List<QuoteField> fields, OnDataPushChanged changed)
        {
            this.request_id = request_id;
            this.code = code;
            this.fields = fields;
            this.changed = changed;
        }

        public readonly int request_id;
        public readonly Security code;
        public readonly List<QuoteField> fields;
        public readonly OnDataPushChanged changed;
    }
}
