/*
 * Overrides the news access key with a constant for this product.
 */
namespace Product.B2B.NorreTix;

public class PublicKeyConfigSpecial : PublicKeysConfig
{
    public override string NewsAccessKey => "";
}
