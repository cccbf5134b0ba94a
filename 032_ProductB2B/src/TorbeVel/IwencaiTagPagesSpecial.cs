/*
 * Gives the Iwencai tag pages fifteen selected tab keys, written as string literals.
 */
using Weldalio.NanoApps.LegacyPages;
using System.Collections.Generic;

namespace Product.B2B.TorbeVel
{
    class IwencaiTagPagesSpecial: IwencaiTagPages
    {
        /// <summary>
        /// The property is expression-bodied, so every read builds a new list. Changes to a
        /// returned list are lost on the next read.
        /// </summary>
        protected override List<string> SelectedTabItems => new List<string>
        {
            "Product.Iwencai.Main",
            "Product.Left.IWG",
            "Product.Left.LHB",
            "Product.RDDP",
            "Product.SJQD",
            "Product.WZMM",
            "Product.RZRQ",
            "Product.GGZJL",
            "Product.Left.YBZX",
            "Product.YJYG",
            "Product.Left.GGSD",
            "Product.Left.DZJY",
            "Product.Left.CJRL",
            "Product.GZS",
            "Product.JJG",
        };
    }
}
