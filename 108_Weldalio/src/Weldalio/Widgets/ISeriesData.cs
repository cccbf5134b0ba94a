/*
 * Series data contract: an emptiness flag plus stick width and spacing.
 */
using Weldalio.Core.DataModel;

namespace Weldalio.Widgets {
	public interface ISeriesData {
		bool is_empty { get; }
		double stick_width { get; set; }
		double stick_interval { get; set; }
	}
}
