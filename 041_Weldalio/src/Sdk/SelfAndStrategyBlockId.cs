namespace Weldalio.Sdk
{
    /// <summary>
    /// 自选板块ID和策略板块ID
    /// </summary>
    public static class SelfAndStrategyBlockId
    {
        /// <summary>
        /// 自选分类第一部分的开始板块ID
        /// 当前是35
        /// </summary>
        public static readonly int PartOneStartId = 35;

        /// <summary>
        /// 自选分类第一部分的结束板块ID
        /// 当前是42
        /// </summary>
        public static readonly int PartOneEndId = 42;

        /// <summary>
        /// 自选分类第二部分的开始板块ID
        /// 当前是232
        /// </summary>
        public static readonly int PartTwoStartId = 232;

        /// <summary>
        /// 自选分类第二部分的结束板块ID
        /// 当前是323
        /// </summary>
        public static readonly int PartTwoEndId = 323;
    }
}
