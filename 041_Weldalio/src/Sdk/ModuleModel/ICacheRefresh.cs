/*
 * Declares a single parameterless refresh method for cached data.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface ICacheRefresh
	{
		void refresh();
	}
}
