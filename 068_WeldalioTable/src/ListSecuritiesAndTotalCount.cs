using Weldalio.Widgets.WeldalioTable.InternalModule.Base;
using System.Collections.Generic;

namespace Weldalio.Table
{
    /// <summary>
    /// TotalCount is set on its own and is not kept in step with ListSecurities. The lists start
    /// empty, but CustomModels starts null.
    /// </summary>
    public class ListSecuritiesAndTotalCount
    {
        public int TotalCount { get; set; }
        public List<Weldalio.Core.Security> ListSecurities { get; set; } = new List<Weldalio.Core.Security>();
        public Dictionary<string,List<Weldalio.Core.Security>> LinkedAreaSecurities { get; set; } = new Dictionary<string, List<Weldalio.Core.Security>>();
        public List<CustomModelBase> CustomModels { get; set; }

        /// <summary>
        /// The page still has to be sorted by the web columns' values.
        /// </summary>
        public bool SortByWebData { get; set; }
    }
}
