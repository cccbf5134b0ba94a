/*
 * Chooses which Iwencai tabs this product selects, in order.
 */
using System.Collections.Generic;

namespace Product.B2B.GaldaTia
{
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {
        /// <summary>
        /// Rebuilt on every read, so callers get their own list; the entries are plain strings the
        /// compiler does not check, starting with the main Iwencai key.
        /// </summary>
        protected override List<string> SelectedTabItems => new List<string>
        {
            "Product.Iwencai.Main",
            //龙虎榜,
            "Product.Left.LHB",
            "Product.RDDP",
            "Product.SJQD",
            "Product.WZMM",
            //融资融券
            "Product.RZRQ",
            "Product.GGZJL",
            "Product.Left.YBZX",
            "Product.YJYG",
            "Product.Left.GGSD",
            "Product.Left.DZJY",
            //财经日历
            "Product.Left.CJRL",
            "Product.GZS"
        };
    }

}
