/*
 * Holds one settable flag controlling whether the trend popup shows.
 */
namespace Weldalio.Sdk.Interface
{

	public interface ISmallWindowPopupConfig
	{
		bool IsShowTrendPopup { get; set; }
	}
}
