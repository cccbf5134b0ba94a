/*
 * Empty EnableTabConfig subclass that takes all of its behaviour from the base class.
 */
namespace Product.B2B.TorbeVel
{
    class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
