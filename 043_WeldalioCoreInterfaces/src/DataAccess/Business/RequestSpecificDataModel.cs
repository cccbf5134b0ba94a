using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// The parameters of a specific (Telsatix) data query, as the snapshot loaders and the
    /// parameter factory fill them.
    /// </summary>
    public class RequestSpecificDataModel : IQueryTelsatixSpecificParameters
    {
        public SpecificCodeSelectors CodeSelectors { get; set; }
        public List<SpecificIndexes> Indexes { get; set; }
        public SpecificPageInfo PageInfo { get; set; }
        public List<SpecificSort> Sort { get; set; }
        public SpecificFilters Filters { get; set; }
    }
}
