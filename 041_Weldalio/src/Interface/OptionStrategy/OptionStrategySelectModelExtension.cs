using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Interface
{
    public static class OptionStrategySelectModelExtension
    {
        /// <summary>
        /// The option securities of the chosen legs, in the legs' order.
        /// </summary>
        public static List<Security> GetSecurities(this List<OptionStrategySelectModel> selectModels)
        {
            return selectModels.Select(model => model.OptionSecurity).ToList();
        }
    }
}
