/*
 * JalbeRio key config that overrides only the news access key.
 */
namespace Product.B2B.JalbeRio
{
	public class PublicKeyConfigSpecial : PublicKeysConfig
	{
		public override string NewsAccessKey => "<NEWS_ACCESS_KEY>";
	}
}
