/*
 * Public-key config subclass that overrides nothing, so every key comes from the base.
 */
namespace Product.B2B.RalvoVio
{
    public class PublicKeyConfigSpecial:PublicKeysConfig
    {
    }
}
