
namespace Weldalio.DataVisualization
{
	/// <summary>
	/// Holds up to eight values per time point; KDJ uses value1 to value3 as K, D and J; MACD
	/// stores MACD, DIFF and DEA there.
	/// </summary>
	public class index_item_data {
		public double value1;
		public double value2;
		public double value3;
		public double value4;
		public double value5;
		public double value6;
		public double value7;
		public double value8;
	}
}
