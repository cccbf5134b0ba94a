/*
 * Holds one operator (a symbol and a value) and wraps it with an index subscript in a
 * SpecificFilters. A later SpecificOperator call overwrites the earlier one, and Build with no
 * operator set gives a null Operator.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Api.Quotes.OrdersLevel
{
    internal class SpecificFiltersBuilder : ISpecificFiltersBuilder
    {
        private SpecificOperator FilterOperator { get; set; } = null;
        public ISpecificFiltersBuilder SpecificOperator(string symbol, object value)
        {
            this.FilterOperator = new SpecificOperator { Value = value, Symbol = symbol };
            return this;
        }

        public SpecificFilters Build(int indexSubscript)
        {
            return new SpecificFilters()
            {
                IndexSubscript = indexSubscript,
                Operator = this.FilterOperator
            };
        }
    }
}
