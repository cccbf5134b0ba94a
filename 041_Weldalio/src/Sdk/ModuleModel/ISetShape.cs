/*
 * Exposes a settable ColorModuleShape chosen from the two defined shapes.
 */
namespace Weldalio.Sdk.ModuleModel
{

	public interface ISetShape
	{
		ColorModuleShape ColorModule { get; set; }
	}
}
