/*
 * Exposes a write-only integer, ItemsCount, with no getter.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IItemsCountSettable
	{
		int ItemsCount { set; }
	}
}
