/*
 * Collects the items of a sort range, securities and blocks alike, in one list of objects kept in
 * insertion order.
 */
using Weldalio.Core;

using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Sort
{
    class SortRage : ISortRange
    {
        /// <summary>
        /// A read-only view of the backing list, so readers must test each item's type.
        /// </summary>
        public IReadOnlyList<object> Infos => _infos;
        List<object> _infos { get; set; } = new List<object>();
        public void AddInfo(IEnumerable<Security> securities)
        {
            _infos.AddRange(securities);
        }

        public void AddInfo(Block block)
        {
            _infos.Add(block);
        }
    }
}
