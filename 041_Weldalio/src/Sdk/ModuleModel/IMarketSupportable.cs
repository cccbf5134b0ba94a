using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget that lists only the securities of the markets its page gives it.
    /// </summary>
    public interface IMarketSupportable
    {
        List<Market> support_markets { get; set; }
    }
}
