/*
 * Exposes a write-only flag, IsI500OderFenbu, with no getter.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface I500OderFenbu
	{
		bool IsI500OderFenbu { set; }
	}
}
