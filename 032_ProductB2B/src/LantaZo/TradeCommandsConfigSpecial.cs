
/*
 * Subclasses TradeCommandsConfig with no members, so every trade command setting comes from the
 * base.
 */
namespace Product.B2B.LantaZo
{
	class TradeCommandsConfigSpecial : TradeCommandsConfig
	{
	}
}
