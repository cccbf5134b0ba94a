/*
 * Two module shape kinds: ColorModuleSetFunc is 0, ColorModuleBlockFunc is 1.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public enum ColorModuleShape
	{
		ColorModuleSetFunc,
		ColorModuleBlockFunc
	}
}
