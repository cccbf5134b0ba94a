/*
 * Declares paired methods that save and remove a stored configuration.
 */
using Weldalio.EventAggragetor;
namespace Weldalio.Sdk.ModuleModel
{
	public interface IConfigSaveable
	{
		void SaveConfig();
		void RemoveConfig();
	}
}
