using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.Dto
{
    /// <summary>
    /// Wraps a value with a result code, which is Success unless set otherwise.
    /// </summary>
    class Result<T> : IResult<T> where T : class
    {
        public ResultCode InvokeCode { get; set; } = ResultCode.Success;

        public T Value { get; set; }
    }
}
