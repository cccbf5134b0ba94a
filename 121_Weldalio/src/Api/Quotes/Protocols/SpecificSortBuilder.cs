/*
 * Fluent builder that appends sort entries, each an index and a type, in call order.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;


using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols
{
    class SpecificSortBuilder : ISpecificSortBuilder
    {
        private List<SpecificSort>? _specificSorts;

        public ISpecificSortBuilder AddSpecificSort(int idx, string type)
        {
            _specificSorts ??= new List<SpecificSort>();
            _specificSorts.Add(new SpecificSort
            {
                Idx = idx,
                Type = type
            });
            return this;
        }

        /// <summary>
        /// Returns null when no sort was added, otherwise the builder's own list, so later
        /// AddSpecificSort calls also change a list that was already returned.
        /// </summary>
        public List<SpecificSort>? Build()
        {
            return _specificSorts;
        }
    }
}
