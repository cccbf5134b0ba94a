/*
 * Overridable product defaults for guest users; DefaultProductConfig keeps them unchanged.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public abstract class ProductConfigService : IContextService
    {
        /// <summary>
        /// Each instance gets its own list holding one name.
        /// </summary>
        public virtual List<string> GuestNames { get; set; } = new List<string> { "guest" };

        public virtual string GuestSelfStockFileName { get; set; } = "StockBlock.ini";
    }

    public sealed class DefaultProductConfig : ProductConfigService
    {
    }
}
