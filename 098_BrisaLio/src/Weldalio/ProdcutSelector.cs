/*
 * Exposes one fixed product name string, returned unchanged on every read.
 */
namespace Weldalio
{
    public static class ProdcutSelector
    {
        /// <summary>
        /// 产品名称
        /// </summary>
        public static string ProductName => "同花顺远航版";
    }
}
