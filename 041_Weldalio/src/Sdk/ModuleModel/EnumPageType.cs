/*
 * Page sources: Presetting is 0, Local 1, Online 2.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public enum EnumPageType
	{
		Presetting,
		Local,
		Online
	}
}
