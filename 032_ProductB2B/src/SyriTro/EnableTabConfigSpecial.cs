/*
 * Adds nothing to EnableTabConfig; the SyriTro factory returns it.
 */
namespace Product.B2B.SyriTro
{
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
