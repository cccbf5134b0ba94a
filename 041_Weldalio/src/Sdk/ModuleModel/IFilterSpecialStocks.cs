/*
 * Declares one operation that excludes stocks by an option, listed securities and block ids.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{ 
    public interface IFilterSpecialStocks
    {
        void FilterSpecialStocks(ExcludeOption excludeOption, IEnumerable<Security> excludeCodes, ExcludeBlockIds excludeBlockIds);
    }

}
