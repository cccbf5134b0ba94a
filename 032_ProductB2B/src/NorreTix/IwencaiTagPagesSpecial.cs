/*
 * Lists the tab keys selected on the Iwencai pages. The getter builds a new list on every read.
 */
using System.Collections.Generic;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.NorreTix;

internal class IwencaiTagPagesSpecial : IwencaiTagPages
{
    protected override List<string> SelectedTabItems => new()
    {
        "Product.Iwencai.Main",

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
        "Product.GZS"
    };
}
