/*
 * Holds parsed indicator descriptions and plot data as untyped object lists behind the reply
 * interface.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class CandleIndicatorData : ICandleIndicatorReplyData
{
    public List<object> Describes { get; set; }
    public List<object> PlotData { get; set; }
}
