using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Markets a subscription is about (the stock-watch subscriptions, which the session's
    /// subscribe diff reads by market).
    /// </summary>
    public interface IMarketsHolder
    {
        IEnumerable<Market> Markets { get; set; }
    }
}
