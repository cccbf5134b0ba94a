/*
 * Generic call result that pairs a ResultCode with a reference-type payload; the constructor
 * leaves InvokeCode at the enum's zero value.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Api.Quotes.OrdersLevel;

/// <summary>
/// 业务调用结果
/// </summary>
internal class BusinessResult<T> : IResult<T> where T : class
{
    public ResultCode InvokeCode { get; set; }

    public T Value { get; set; }

    public BusinessResult()
    {
        InvokeCode = default;
    }
}
