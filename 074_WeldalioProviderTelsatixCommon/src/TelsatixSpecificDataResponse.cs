/*
 * Holds the result of a specific data request: an error code, a message that defaults to empty,
 * and the data.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Provider.TelsatixCommon
{
    class TelsatixSpecificDataResponse : ITelsatixSpecificDataResponse
    {
        public BussinessResponseCode ErrorCode { get; set; }

        public string ErrorMsg { get; set; } = string.Empty;

        public ResponseSpecificData Data { get; set; }
    }
}
