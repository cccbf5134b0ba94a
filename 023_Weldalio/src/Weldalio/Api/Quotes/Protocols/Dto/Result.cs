using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.Dto
{
    /// <summary>
    /// Wraps a value with a result code, which is OK unless set otherwise.
    /// </summary>
    class Result<T> : IResult<T> where T : class
    {
        public ResultCode InvokeCode { get; set; } = ResultCode.OK;

        public T Value { get; set; }
    }
}
