/*
 * Adds nothing to EnableTabConfig; InstanceFactory returns it as this edition's tab configuration.
 */
namespace Product.B2B.EvreRix
{
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
