/*
 * Subclasses PublicKeysConfig unchanged, so LorveRel inherits every key from the base.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.LorveRel
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
    }
}
