/*
 * Tab configuration subclass that keeps every base setting unchanged.
 */
using Weldalio.Core;

namespace Product.B2B.VirtualTest
{
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
