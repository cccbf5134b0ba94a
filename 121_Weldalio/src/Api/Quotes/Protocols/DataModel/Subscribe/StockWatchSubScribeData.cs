/*
 * Holds pushed stock watch rows, each a string-keyed dictionary linked to its security.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

public class StockWatchSubScribeData : ISubscribeDataBase
{
    /// <summary>
    /// The setter is private, so callers can add to the list but cannot replace it.
    /// </summary>
    public IList<StockWatchSecuritySubscribeData> Data { get; private set; } = new List<StockWatchSecuritySubscribeData>();
}

public class StockWatchSecuritySubscribeData : Dictionary<string,object>
{
    public Security Security { get; set; }
    /// <summary>
    /// Capacity defaults to 20 entries.
    /// </summary>
    public StockWatchSecuritySubscribeData(int capacity = 20) : base(capacity)
    {
    }
}
