namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 异动-1分钟快速上涨
    /// </summary>
    public class WatchAssistRiseQuicklyModel
    {
        /// <summary>
        /// 涨跌范围均衡-涨幅
        /// </summary>
        public double LeftChangeValue { get; set; }

        /// <summary>
        /// 涨跌范围均衡-跌幅
        /// </summary>
        public double RightChangeValue { get; set; }

        /// <summary>
        /// Stock and option limits are kept apart; options get wider bounds, 0.1 against 0.005 and
        /// 1 against 0.1.
        /// </summary>
        public double LeftLimit = 0.005;//股票

        public double LeftLimitOption = 0.1;//期权

        public double RightLimit = 0.1;//股票

        public double RightLimitOption = 1;//期权
    }
}
