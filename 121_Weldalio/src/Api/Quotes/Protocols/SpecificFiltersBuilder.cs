/*
 * Fluent builder for one filter: SpecificOperator records a symbol and a value, and Build pairs
 * that operator with the given index subscript.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;


namespace Weldalio.Api.Quotes.Protocols
{
    class SpecificFiltersBuilder : ISpecificFiltersBuilder
    {
        private SpecificOperator _operator { get; set; }
        /// <summary>
        /// A later call replaces the earlier operator, so only the last one reaches Build.
        /// </summary>
        public ISpecificFiltersBuilder SpecificOperator(string symbol, object value)
        {
            _operator = new SpecificOperator
            {
                Value = value,
                Symbol = symbol
            };
            return this;
        }

        public SpecificFilters Build(int indexSubscript)
        {
            return new SpecificFilters {IndexSubscript = indexSubscript, Operator = _operator};
        }
    }
}
