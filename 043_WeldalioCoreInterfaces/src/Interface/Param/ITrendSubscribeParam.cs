using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Core.Interfaces.Interface.Param
{
    /// <summary>
    /// Trend subscriptions split into those sent now and those left.
    /// </summary>
    public interface ITrendSubscribeParam
    {
        IList<ITrendMarketSubscribeModel> RequstModels { get; set; }

        IList<ITrendMarketSubscribeModel> UnRequstModels { get; set; }
    }
}
