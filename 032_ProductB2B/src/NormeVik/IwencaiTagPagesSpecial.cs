/*
 * Lists the Iwencai tab ids selected for this edition: eighteen entries, kept in the order
 * written.
 */
namespace Product.B2B.NormeVik;

using System.Collections.Generic;

internal class IwencaiTagPagesSpecial : IwencaiTagPages {
    /// <summary>
    /// Expression-bodied, so each read returns a fresh list that a caller can change without
    /// affecting the next read.
    /// </summary>
    protected override List<string> SelectedTabItems => new List<string> {
        "Product.Iwencai.Main",
        "Product.Left.IWG",
        "Product.Left.GGSD",
        "Product.Left.SJZX",
        "Product.Left.DZJY",
        "Product.Left.LHB",
        "Product.Left.HGSJ",
        "Product.Left.CJRL",
        "Product.Left.YBZX",
        "Product.RDDP",
        "Product.SJQD",
        "Product.GGZJL",
        "Product.WZMM",
        "Product.RZRQ",
        "Product.GZS",
        "Product.YJYG",
        "Product.JJG",
        "Product.CPJG",
    };
}
