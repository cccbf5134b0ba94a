/*
 * Two entrust sides: B is 0 and S is 1.
 */
namespace Weldalio.Sdk.controls.Rank
{
	public enum EntrustType
	{
		B,
		S
	}
}
