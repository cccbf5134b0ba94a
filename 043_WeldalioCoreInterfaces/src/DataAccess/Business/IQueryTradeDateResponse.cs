/*
 * A business response whose read-only Data carries the trade-date answer from QueryTradeDateAsync.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryTradeDateResponse : IBusinessResponse
    {
        ITradeDateData Data { get; }
    }
}
