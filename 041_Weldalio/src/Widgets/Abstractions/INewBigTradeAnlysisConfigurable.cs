/*
 * Holds a HuaCode visibility flag and a settable title string.
 */
namespace Weldalio.Widgets.Abstractions
{
	public interface INewBigTradeAnlysisConfigurable
	{
		bool IsHuaCodeShow { get; set; }

		string Title { get; set; }
	}
}
