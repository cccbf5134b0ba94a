/*
 * Adds nothing to EnableTabConfig; InstanceFactory hands it out unchanged.
 */
using Weldalio.Sdk;

namespace Product.B2B.ZalvoVel;

internal class EnableTabConfigSpecial : EnableTabConfig
{
}
