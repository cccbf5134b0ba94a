/*
 * Pairs a ResultCode with a value; the class constraint restricts T to reference types, so Value
 * can hold null.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IResult<T> where T : class
    {
        ResultCode InvokeCode { get; }
        T Value { get; }
    }
}
