/*
 * Names four layouts for the right side of the futures page, with fixed values from 0 to 3. Each
 * carries a Description string equal to its own member name.
 */
namespace Weldalio.Sdk.FuturePro
{
    public enum FuPageRightLayoutType
    {
        /// <summary>
        /// 期指详情
        /// </summary>
        [System.ComponentModel.Description("FuturesIndexDetails")]
        FuturesIndexDetails = 0,

        /// <summary>
        /// 普通期货详情
        /// </summary>
        [System.ComponentModel.Description("NormalFutureDetails")]
        NormalFutureDetails = 1,

        /// <summary>
        /// 大单成交
        /// </summary>
        [System.ComponentModel.Description("BigTransaction")]
        BigTransaction = 2,

        /// <summary>
        /// 成交统计
        /// </summary>
        [System.ComponentModel.Description("VolumeStatistic")]
        VolumeStatistic = 3
    }
}
