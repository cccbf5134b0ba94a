using System;
using System.Collections.Generic;
using DataProtocolHandlers;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public class SortArgs
    {
        public int begin;
        public int count;
        public SortOrder order;
        public Field sort_by;
        public ExcludeOption excludeOption;
        public List<string> excludeCodes;
        /// <summary>
        /// Not set by the constructor; stays null unless assigned.
        /// </summary>
        public List<Security> ExcludeSecurities { get; set; }
        public ExcludeBlockIds excludeBlockIds;
        /// <summary>
        /// A request is unusable when begin or count is negative or no sort field is given; order
        /// and exclusions are not checked.
        /// </summary>
        public bool IsBad
        {
            get
            {
                if (count < 0 || begin < 0 || sort_by is null)
                    return true;
                return false;
            }
        }
        public SortArgs(int begin,
            int count,
            SortOrder order,
            Field sort_by,
            ExcludeOption excludeOption = ExcludeOption.None,
            List<string> excludeCodes = null,
            ExcludeBlockIds excludeBlockIds = ExcludeBlockIds.None)
        {
            this.begin = begin;
            this.count = count;
            this.order = order;
            this.sort_by = sort_by;
            this.excludeOption = excludeOption;
            this.excludeCodes = excludeCodes;
            this.excludeBlockIds = excludeBlockIds;
        }
    }
}
