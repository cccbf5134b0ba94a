/*
 * Holds the query parameters for a call-auction request: the securities, quote fields and time
 * range, plus pre-open and post-close flags that start false and are read and written only through
 * their get and set methods.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

namespace Api.Quotes.OrdersLevel;

/// <summary>
/// 竞价查询参数
/// </summary>
internal class CallAuctionParameters : ICallAuctionParameters, ITrendQuotePamameters, ISerializer, ISecuritiesHolder, IFieldsHolder, ITimeRangeHolder
{
    private bool _preOpen = false;

    private bool _postClose = false;

    /// <summary>
    /// Replaces any existing collection with a one-element list, so a second call keeps only the
    /// second security.
    /// </summary>
    public void SetSecurity(Security security)
    {
        Securities = new List<Security>() { security };
    }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    public bool GetPreOpen() => _preOpen;

    public void SetPreOpen(bool value) => _preOpen = value;

    public bool GetPostClose() => _postClose;

    public void SetPostClose(bool value) => _postClose = value;

    public IBaseTimeRange TimeRange { get; set; }

    public IReadOnlyCollection<Security> Securities { get; set; }
}
