/*
 * Pairs indicator data with an instance ID; the response counts as bad whenever that data is null.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    public class IndicatorResponseMessage : IResponse
    {
        public int InstanceID { get; set; }
        public IndicatorData IndicatorResponse { get; set; }

        public bool IsBad => IndicatorResponse == null;
    }
}
