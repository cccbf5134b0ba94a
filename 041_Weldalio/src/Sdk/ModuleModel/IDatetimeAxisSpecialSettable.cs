/*
 * Holds the datetime axis type and a settable isSHfundBond flag.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IDatetimeAxisSpecialSettable
	{
		datetime_axis_type AxisType { get; set; }

		bool isSHfundBond { get; set; }
	}
}
