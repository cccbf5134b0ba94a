/*
 * Two rank mark modes: Input is 0 and Click is 1.
 */
namespace Weldalio.Sdk.Controls
{

	public enum RankMarkType
	{
		Input,
		Click
	}
}
