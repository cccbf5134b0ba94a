/*
 * Exposes a settable integer Index for a data table's selection.
 */
namespace Weldalio.Sdk.ModuleModel
{

	public interface IDataTableSelectIndexSettable
	{
		int Index { get; set; }
	}
}
