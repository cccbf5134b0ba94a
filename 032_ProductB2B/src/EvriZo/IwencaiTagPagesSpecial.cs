/*
 * Replaces the selected tab items of the tag pages with a fixed list of tab keys.
 */
namespace Product.B2B.EvriZo
{
    using System.Collections.Generic;

    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {
        /// <summary>
        /// Eighteen keys. Because the property is expression-bodied, it returns a new list on every
        /// read, so a caller that edits the result does not change later reads.
        /// </summary>
        protected override List<string> SelectedTabItems => new List<string>
        {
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
            "Product.CPJG"
        };
    }
}
