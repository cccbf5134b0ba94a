/*
 * Public key settings for this product; only the news access key is overridden.
 */
namespace Product.B2B.ValvoLin
{
  public class PublicKeyConfigSpecial : PublicKeysConfig
  {
    public override string NewsAccessKey => "";
  }
}
