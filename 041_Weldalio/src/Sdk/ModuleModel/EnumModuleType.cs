/*
 * Module origins: System is 0, Presetting 1, Custom 2.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public enum EnumModuleType
	{
		System,
		Presetting,
		Custom
	}
}
