/*
 * Exposes a settable GlobalToolTip through the GlobalTip property.
 */
namespace Weldalio.Sdk.global
{
	public interface IGloabalTipInterface
	{
		GlobalToolTip GlobalTip { get; set; }
	}
}
