/*
 * Holds one settable flag, IsFuturesSmallWindowMiniSimple, for a small window.
 */
namespace Weldalio.Sdk.Interface
{

	public interface ISmallWindowMiniConfig
	{
		bool IsFuturesSmallWindowMiniSimple { get; set; }
	}
}
