/*
 * Write-only property accepting a delegate_location_cross callback that takes a DateTime.
 */
namespace Weldalio.Sdk.ModuleModel
{

	public interface IDatetimeAxisLocation
	{
		delegate_location_cross event_location_cross { set; }
	}
}
