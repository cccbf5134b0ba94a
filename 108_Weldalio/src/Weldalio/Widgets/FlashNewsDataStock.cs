/*
 * Names one security linked to a flash-news item by display name, code and market string.
 */
namespace Weldalio.Widgets
{
    /// <summary>
    /// 快讯- 快讯股票代码/字段信息
    /// </summary>
    public class FlashNewsDataStock
    {
        public string Name { get; set; }

        public string StockCode { get; set; }

        public string StockMarket { get; set; }
    }
}
