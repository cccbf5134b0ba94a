/*
 * Overrides the futures-page setting so that a single page key is listed as disabled.
 */
using System.Collections.Generic;

namespace Product.B2B.RalriVik;

internal class EnableTabConfigSpecial : EnableTabConfig
{
    public override List<string> FuturesPageDisabledPages => ["Product.Foreign"];
}
