using Weldalio.Core;

namespace Weldalio.Context
{
    /// <summary>
    /// Block category; OtherIndex is -1, and there is no zero value.
    /// </summary>
    public enum BlockCategory
    {
        OtherIndex = -1,
        Concept = 1,
        Region = 2,
        Industry = 3,
        StrategyBlock = 4,
        UserDefined = 5,
        SystemDefined = 6,
    }

    /// <summary>
    /// 指标归属信息
    /// </summary>
    public interface IBlockBlongTo
    {
        /// <summary>
        /// 静态分类编码, 股票行业（111-223）, 概念板块（100-110），地区板块（：200-）
        /// </summary>
        int BlockId { get; }

        /// <summary>
        /// 概念，或者指数，或者行业名称
        /// </summary>
        string BlockName { get; }

        /// <summary>
        /// 指数本身，或者领涨股
        /// </summary>
        Security Security { get; }

        /// <summary>
        /// 股票支数
        /// </summary>
        int SecurityNum { get; }

        /// <summary>
        /// 分类类别
        /// </summary>
        BlockCategory Category { get; }
    }
}
