/*
 * Overrides NewsAccessKey only; every other key comes from PublicKeysConfig.
 */
namespace Product.B2B.ZalvoTro
{
    public class PublicKeyConfigSpecial: PublicKeysConfig
    {
        public override string NewsAccessKey => "";
    }
}
