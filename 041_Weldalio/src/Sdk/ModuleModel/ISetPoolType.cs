/*
 * Exposes the current PoolType as a settable property.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface ISetPoolType
	{
		PoolType CurrentPoolType { get; set; }
	}
}
