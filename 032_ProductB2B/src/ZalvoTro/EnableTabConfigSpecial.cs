/*
 * Empty EnableTabConfig subclass that takes all of its behaviour from the base class.
 */
using Weldalio.Core;

namespace Product.B2B.ZalvoTro
{
    class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
