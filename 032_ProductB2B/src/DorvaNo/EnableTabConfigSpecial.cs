/*
 * Disables one futures-page tab key for this product.
 */
using System.Collections.Generic;
using Weldalio.Sdk;


namespace Product.B2B.DorvaNo
{
    /// <summary>
    /// 启用Tab配置
    /// </summary>
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
        /// <summary>
        /// Expression-bodied, so each read returns a new list and changes made to it are lost.
        /// </summary>
        public override List<string> FuturesPageDisabledPages => new List<string>
        {
            "Product.Foreign"
        };
    }
}
