using Weldalio.Core;
using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Moves between the trend and candle views by date.
    /// </summary>
    public interface IChangeTrendCanldeSettable
    {
        /// <summary>
        /// 根据前一个周期日期，查询前一个日期的前一个周期日期
        /// </summary>
        /// <param name="CurTime"></param>
        /// <returns></returns>
        DateTime GetPreCrossDatetime(DateTime CurTime);

        /// <summary>
        /// 根据当前时间，查询前一个周期
        /// </summary>
        /// <param name="CurTime"></param>
        /// <returns></returns>
        DateTime GetPreDatetimeInCache(DateTime CurTime);

        /// <summary>
        /// Which chart types the group currently shows.
        /// </summary>
        ChartGroupBarTypes CurrentChartTypes { get; set; }

        /// <summary>
        /// 获取当前高度线位置的时间
        /// </summary>
        /// <returns></returns>
        DateTime GetCrossDateTime();

        /// <summary>
        /// 指定日期定位
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="preDateTime"></param>
        /// <param name="period"></param>
        void MoveToDate(DateTime dateTime, DateTime preDateTime, Period OriginPeriod,bool isShowCorssLine,double priceValue);

        /// <summary>
        /// 指定日期定位ֵ
        /// </summary>
        /// <param name="dateTime">日期</param>
        /// <param name="pointY">指定日期点的纵坐标</param>
        void MoveToDateAndPointY(DateTime dateTime,double pointY);

        /// <summary>
        /// Sets the intermediate date for the given period.
        /// </summary>
        void SetIntermediateTime(Period period, DateTime intermediateDate);

        /// <summary>
        /// 跨日分时使用的，查询前一个交易日的时分数据
        /// </summary>
        /// <param name="preDate"></param>
        void SetDateRange(DateTime preDate, Period period, DateTime beginDate, DateTime endDate);
    }
}
