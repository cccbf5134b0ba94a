namespace Weldalio.Core
{
    /// <summary>
    /// Per-stock extra attributes kept as raw strings without parsing.
    /// </summary>
    public class SelfStockAttribute
    {
        /// <summary>
        /// 流强买入的日期
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// 含权价格
        /// </summary>
        public string Price { get; set; }
        /// <summary>
        /// 不含权价格
        /// </summary>
        public string ForwardPrice { get; set; }
    }
}
