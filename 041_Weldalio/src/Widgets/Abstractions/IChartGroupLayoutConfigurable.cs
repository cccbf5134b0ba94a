/*
 * A danmu visibility flag and two string header keys for menus.
 */
namespace Weldalio.Widgets.Abstractions
{
	public interface IChartGroupLayoutConfigurable
	{
		bool IsDanMuShow { get; set; }

		string NoteMenuHeaderKey { get; set; }

		string StockWarningHeaderKey { get; set; }
	}
}
