/*
 * Overrides two tab settings for this edition: the target tab of the Hong Kong page's main tab,
 * and the index securities shown at the bottom, each paired with its display label.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Product.B2B.RalvoVio
{
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
        #region Data Members

        public override string HkPageMainTabTargetTab { get; }= "Product.SsHk";
        public override Dictionary<Security, string> BottomNormalSecurityIndex
        {
            get
            {
                // A new dictionary is built on every read, so changes a caller makes to one result
                // never reach the next read.
                return new Dictionary<Security, string>
                {
                    {new Security("USHI1A0001"),"沪指"},
                    {new Security("USZI399001"),"深指"},
                    {new Security("USZI399006"),"创指"},
                    {new Security("USHI1B0688"),"科创50"},
                    {new Security("USZI399300"),"沪深300"}
                };
            }
        }
        #endregion
    }
}
