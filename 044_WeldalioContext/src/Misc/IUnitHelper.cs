namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Formats prices and amounts and picks decimal precision.
    /// </summary>
    public interface IUnitHelper : IWeldalioInterface
    {
        /// <summary>
        /// 格式化价格
        /// </summary>
        string GetUsUnit(double value);

        /// <summary>
        /// 删除数据中的文字信息，如万、元、亿、股、手等，会自动补齐2位小数
        /// </summary>
        string GetValWithoutUnit(string input);

        /// <summary>
        /// 格式化价格显示  精度三档 2 3 4
        /// </summary>
        string UsPriceRule(double value);

        /// <summary>
        /// 格式化价格显示 保留2位小数
        /// </summary>
        string GetUsPriceRule(double value);

        /// <summary>
        /// 有小数规则格式化  保留2位小数
        /// </summary>
        int GetUsPriceRuleDecimals(double value);

        /// <summary>
        /// 价格计算规则，输入和输出都为string
        /// </summary>
        /// <param name="valuestr">输入string</param>
        string UsPriceRule(string valuestr);

        /// <summary>
        /// 交易明细价格计算规则
        /// </summary>
        string UsTradePriceRule(double value);

        /// <summary>
        /// 交易明细的格式化价格
        /// </summary>
        int UsTradePrecision(double value);

        /// <summary>
        /// 获取当前股票的最新价和成交额的小数点位数
        /// </summary>
        int GetLastPriceDecimal(string valuestr);

        /// <summary>
        /// 获取当前股票的最新价和成交额的小数点位数
        /// </summary>
        int GetLastPriceDecimal(double valuestr);
    }
}
