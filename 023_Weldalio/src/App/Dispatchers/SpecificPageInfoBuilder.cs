/*
 * Builds paging info from a page size and a starting page, both stored as strings.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace App.Dispatchers
{
    internal class SpecificPageInfoBuilder : ISpecificPageInfoBuilder
    {
        private string pageSize = null;
        private string pageBegin = null;
        public ISpecificPageInfoBuilder PageSize(int pageSize)
        {
            this.pageSize = pageSize.ToString();
            return this;
        }

        public ISpecificPageInfoBuilder PageBegin(int pageBegin)
        {
            this.pageBegin = pageBegin.ToString();
            return this;
        }

        public SpecificPageInfo Build()
        {
            // Both values must be set, or Build returns null instead of a partial object. Int
            // formatting never gives empty text, so any set value passes, including 0 or a
            // negative.
            if(!string.IsNullOrEmpty(this.pageSize) && !string.IsNullOrEmpty(this.pageBegin))
            {
                return new SpecificPageInfo() { PageSize = this.pageSize, PageBegin = this.pageBegin };
            }

            return null;
        }
    }
}
