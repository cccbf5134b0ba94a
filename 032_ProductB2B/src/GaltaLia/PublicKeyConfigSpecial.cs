/*
 * Supplies the public key settings for this product, overriding only the news access key.
 */
using Weldalio.Sdk.Controls;

namespace Product.B2B.GaltaLia
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string NewsAccessKey => "";
    }
}
