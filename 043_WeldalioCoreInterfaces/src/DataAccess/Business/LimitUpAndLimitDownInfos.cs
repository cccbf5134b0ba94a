/*
 * Limit statistics come in two sets, limit-up and limit-down. Each set holds today's and
 * yesterday's figures, and each day holds three counts and a locking rate.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    //涨停分析和跌停分析
    public interface ILimitUpAndLimitDownStatistics
    {
        ILimitTwoDayInfo LimitUpInfo { get; set; }
        ILimitTwoDayInfo LimitDownInfo { get; set; }
    }

    //涨停集和跌停集
    public interface ILimitTwoDayInfo
    {
        public ILimitInfo Today { get; set; }
        public ILimitInfo Yesterday { get; set; }
    }

    //今日前日的数据
    public interface ILimitInfo
    {
        /// <summary>
        /// The counts are declared double, like lockingRate, not int.
        /// </summary>
        public double FaledLimitCount { get; set; }
        public double ToLimitPriceCount { get; set; }
        public double HistoryLimitPriceCount { get; set; }
        public double lockingRate { get; set; }
    }
}
