/*
 * Window kinds: None is 99, Login 100, and the rest count up from 101 to 106.
 */
namespace Weldalio.Sdk.FuturePro
{
	public enum WindowType
	{
		None = 99,
		Login = 100,
		MainTrade,
		CFMMC,
		HitPriceOrder,
		SettleQryAndMfyPwd,
		TranferAccount,
		ForcePriceWindow
	}
}
