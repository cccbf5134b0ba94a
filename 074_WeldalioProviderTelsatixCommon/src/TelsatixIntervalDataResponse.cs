/*
 * Holds the result of an interval data request: an error code, a message that defaults to empty,
 * and the data.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Provider.TelsatixCommon
{
    class TelsatixIntervalDataResponse : ITelsatixIntervalDataResponse
    {
        public BussinessResponseCode ErrorCode { get; set; }

        public string ErrorMsg { get; set; } = string.Empty;

        public ResponseIntervalData Data { get; set; }
    }
}
