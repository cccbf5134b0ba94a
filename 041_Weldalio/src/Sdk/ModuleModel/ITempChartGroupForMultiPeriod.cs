/*
 * Restores default indicators from a list under a name, with a flag for saving to XML.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface ITempChartGroupForMultiPeriod
	{
		void ReStoreDefaultIndicators(System.Collections.Generic.List<string> list, string name, bool SaveToXml);
	}
}
