/*
 * Fluent builder for paging info that stores page size and page start as strings and yields them
 * only as a pair.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;


namespace Weldalio.Api.Quotes.Protocols
{
    class SpecificPageInfoBuilder : ISpecificPageInfoBuilder
    {
        private string? _pageSize;
        private string? _pageBegin;

        public ISpecificPageInfoBuilder PageSize(int pageSize)
        {
            _pageSize = pageSize.ToString();
            return this;
        }

        public ISpecificPageInfoBuilder PageBegin(int pageBegin)
        {
            _pageBegin = pageBegin.ToString();
            return this;
        }

        public SpecificPageInfo? Build()
        {
            // If either PageSize or PageBegin was never called, Build returns null instead of a
            // partial page, so callers must handle null; a value of 0 counts as set because it
            // becomes "0".
            if (!string.IsNullOrEmpty(_pageSize) && !string.IsNullOrEmpty(_pageBegin))
            {
                return new SpecificPageInfo
                {
                    PageSize = _pageSize,
                    PageBegin = _pageBegin
                };
            }
            return null;
        }
    }
}
