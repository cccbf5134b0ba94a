/*
 * Gathers the items a sort excludes, mixing Security and Block objects in one list in the order
 * they are added.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core;

namespace Api.Quotes.OrdersLevel
{
    internal class SortRange : ISortRange
    {

        private readonly List<object> _infosByMK = new List<object>();


        public IReadOnlyList<object> Infos
        {
            get
            {
                // Returns the same list, not a copy, so later AddInfo calls show through it.
                return (IReadOnlyList<object>)_infosByMK;
            }
        }

        public void AddInfo(IEnumerable<Security> securities)
        {
            // Each security becomes its own entry, so passing three securities adds three items.
            _infosByMK.AddRange(securities);
        }

        public void AddInfo(Block block)
        {
            _infosByMK.Add(block);
        }
    }
}
