/*
 * A parameterless factory delegate that returns a Level2LoginContent when invoked.
 */
namespace Product.B2B
{
	public delegate Level2LoginContent CreateLevel2ContentDelegate();
}
