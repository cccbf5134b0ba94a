/*
 * Result of a limit statistics query: ErrorCode and ErrorMsg describe failures, and Data holds the
 * parsed statistics once request and parsing succeed.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Provider.NewsFlash
{
    /// <summary>
    /// 涨跌停数据解析response
    /// </summary>
    internal class LimmitUpperResponse : IQueryLimitUpperResponse
    {
        public BussinessResponseCode ErrorCode { get; set; }

        public string ErrorMsg { get; set; } = string.Empty;

        public string UpdateTime { get; set; }

        public ILimitUpAndLimitDownStatistics Data { get; set; }
    }
}
