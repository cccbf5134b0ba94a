/*
 * Holds a settable string key, BrusheKey, for a brush.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IColorSettable
	{
		string BrusheKey { get; set; }
	}
}
