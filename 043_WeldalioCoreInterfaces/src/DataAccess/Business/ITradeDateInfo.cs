/*
 * Wraps ITradeDateData together with a nullable status code and a status message string.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface ITradeDateInfo
    {
        ITradeDateData Data { get; }
        int? StatusCode { get; }
        string StatusMsg { get; }
    }
}
