/*
 * Timer kinds; LoadPageTimer, value 0, is the only one defined.
 */
namespace Weldalio.Sdk.ApmReport
{
	public enum ModuleTimer
	{
		LoadPageTimer
	}
}
