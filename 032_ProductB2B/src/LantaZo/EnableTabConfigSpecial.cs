/*
 * Subclasses EnableTabConfig with no members, so every tab setting comes unchanged from the base.
 */
namespace Product.B2B.LantaZo
{
    class EnableTabConfigSpecial : EnableTabConfig
    {
	    
    }
}
