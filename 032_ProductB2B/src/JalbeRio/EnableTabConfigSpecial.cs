/*
 * JalbeRio tab configuration, unchanged from EnableTabConfig.
 */
namespace Product.B2B.JalbeRio
{
	class EnableTabConfigSpecial : EnableTabConfig
	{
	}
}
