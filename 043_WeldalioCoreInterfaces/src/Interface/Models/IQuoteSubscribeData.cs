/*
 * Quote push payload: a settable map from each Security to its subscription data.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Models
{
    public interface IQuoteSubscribeData : ISubscribeDataBase
    {
        IDictionary<Security, QuoteSecuritySubscribeData> Data { get; set; }
    }
}
