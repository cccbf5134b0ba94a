/*
 * Counter kinds: None is 0, the next five count 1 to 5 in order, and MoNi is 99.
 */
namespace Weldalio.Sdk.FuturePro
{
	public enum CounterType
	{
		None = 0,
		CTP,
		JSD,
		UFX,
		FEMAS,
		DD,
		MoNi = 99
	}
}
