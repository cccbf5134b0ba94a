/*
 * Fixes the tab items selected on the GaltaLia Iwencai tag pages by overriding the base list of
 * selected tab keys.
 */
using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Common;
using Weldalio.Sdk;

namespace Product.B2B.GaltaLia
{
    class IwencaiTagPagesSpecial : IwencaiTagPages
    {
        /// <summary>
        /// Each read builds a fresh list, so a caller that edits the returned list never alters
        /// what later reads return.
        /// </summary>
        protected override List<string> SelectedTabItems => new List<string>(){ 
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
}
