/*
 * Holds the inputs of a news flash query: business type, tabs, culture, a starting news id, a list
 * count and an optional trade time.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Serialization.Property;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

internal class QueryNewsFlashParameters : IQueryNewsFlashParameters
{
    public string BusinessType { set; get; }
    public IReadOnlyCollection<string> Tabs { get; set; }
    public CultureInfo Culture { get; set; }
    public string StartNewsId { get; set; }
    public int InfoListCount { get; set; }
    public DateTimeOffset? TradeTime { get; set; }
}
