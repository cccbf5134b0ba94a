/*
 * A business response whose Data holds the limit-up and limit-down statistics returned by
 * QueryLimitUpperInfoAsync.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryLimitUpperResponse : IBusinessResponse
    {
        ILimitUpAndLimitDownStatistics Data { get; set; }
    }
}
