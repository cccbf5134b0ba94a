/*
 * Holds the figures of one statistics run over a security: its name, period and time span, the bar
 * count and the bar time before the span, start and end prices, high, low, change in amount and
 * percent, amplitude, volume and money. It also holds an adjustment option that starts at None.
 * Three of the four subclasses add averages, comparisons, turnover, or up, down and flat counts.
 * copyto moves only the base fields from one instance to another.
 */
using Weldalio.Core;
using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 统计数据基类
    /// </summary>
    public class base_statistic_data
    {
        public RightArgs right_opt = new RightArgs() { Status = RightStatus.None }; //复权选项

        //股票代码
        public Security code;

        //股票名称
        public string name;

        //周期
        public Period period;

        //类型
        public statistic_type type;

        //统计开始时间
        public DateTime start_timer;
        //统计结束时间
        public DateTime end_timer;
        //统计开始前一根K线时间
        public DateTime pre_timer;
        //统计K线数量
        public int count;

        /**统计数据项**/
        //开始价格
        public double start_price;

        //结束价格
        public double end_price;

        //价格--最高价
        public double hight;

        //价格--最低价
        public double low;

        //价格涨跌幅度
        public double rise_amount;

        //价格涨跌百分比
        public double rise_percentage;

        //振幅
        public double amplitude;

        //统计时间内的成交数量
        public double volume;

        //统计时间内的成交金额
        public double money;

        /// <summary>
        /// Copies every base field except type into the target, which keeps its own type. Fields a
        /// subclass adds, such as average or rise_count, are not copied, so copying one
        /// stock_candle_statisticdata into another leaves the target's average unchanged.
        /// </summary>
        public void copyto(base_statistic_data data)
        {
            data.code = code;
            data.name = name;
            data.period = period;
            data.right_opt = right_opt;
            data.pre_timer = pre_timer;
            data.start_timer = start_timer;
            data.end_timer = end_timer;
            data.count = count;

            data.start_price = start_price;

            data.end_price = end_price;

            data.hight = hight;

            data.low = low;
            data.rise_amount = rise_amount;
            data.rise_percentage = rise_percentage;
            data.amplitude = amplitude;
            data.volume = volume;
            data.money = money;
        }
    }

    /// <summary>
    /// 分时统计数据
    /// </summary>
    public class stock_trend_statisticdata : base_statistic_data
    {
        //分时均价
        public double average;

        //主图对比
        public double main_compare;

        //板块对比
        public double industry_compare;

        //贡献金额
        public double contributuion;

        //换手率
        public double change_rate;
    }

    public class stock_candle_statisticdata : base_statistic_data
    {
        //均价
        public double average;

        //主图对比
        public double main_compare;

        //板块对比
        public double industry_compare;

        //贡献金额
        public double contributuion;

        //换手率
        public double change_rate;

        //平盘的天数
        public double no_change_count;

        //涨的天数
        public double rise_count;

        //跌的天数
        public double fall_count;
    }

    /// <summary>
    /// Adds no fields, so it holds only the base figures.
    /// </summary>
    public class index_trend_statisticdata : base_statistic_data
    {
    }

    public class index_candle_statisticdata : base_statistic_data
    {
        //平盘的天数
        public double no_change_count;

        //涨的天数
        public double rise_count;

        //跌的天数
        public double fall_count;
    }
}
