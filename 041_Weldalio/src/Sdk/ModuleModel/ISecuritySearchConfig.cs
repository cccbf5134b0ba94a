/*
 * Declares one parameterless registration method, registe_hotpage_parent_mousedown.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface ISecuritySearchConfig
	{
		void registe_hotpage_parent_mousedown();
	}
}
