/*
 * Overrides only NewsAccessKey with a fixed string; every other key comes from PublicKeysConfig.
 */
namespace Product.B2B.EvreRix
{
    public class PublicKeyConfigSpecial :PublicKeysConfig
    {
        public override string NewsAccessKey => "YOUR_NEWS_ACCESS_KEY";
    }
}
