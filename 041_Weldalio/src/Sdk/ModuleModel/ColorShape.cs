/*
 * Two color marker shapes: ColorEllispe is 0 and ColorRectangle is 1.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public enum ColorShape
	{
		ColorEllispe,
		ColorRectangle
	}
}
