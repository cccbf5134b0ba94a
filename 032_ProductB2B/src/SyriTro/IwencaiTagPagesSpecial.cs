/*
 * Selects ten Iwencai tab items by string key, with Product.Iwencai.Main first. The getter builds
 * a new list on every read, so a caller that changes the returned list does not affect later
 * reads.
 */
using System.Collections.Generic;

namespace Product.B2B.SyriTro
{
    internal class IwencaiTagPagesSpecial : IwencaiTagPages
    {
        protected override List<string> SelectedTabItems
        {
            get
            {
                return new List<string>
                       {
                           "Product.Iwencai.Main",
                           "Product.Left.LHB",
                           "Product.WZMM",
                           "Product.RZRQ",
                           "Product.GGZJL",
                           "Product.YJYG",
                           "Product.Left.GGSD",
                           "Product.Left.DZJY",
                           "Product.Left.CJRL",
                           "Product.GZS",
                       };
            }
        }
    }
}
