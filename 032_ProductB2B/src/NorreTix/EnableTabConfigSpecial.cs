/*
 * Sets the index shown in the US page's middle slot.
 */
using Weldalio.Core;

namespace Product.B2B.NorreTix;

internal class EnableTabConfigSpecial : EnableTabConfig
{
    public override Security UsaPageMidIndex => new("UNQQ", "QQQ");
}
