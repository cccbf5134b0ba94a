/*
 * Inherits EnableTabConfig unchanged and adds no members of its own.
 */
namespace Product.B2B.LorroZa
{
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
