/*
 * Holds one summary line: its operation and summary titles, the price as text, a count and a
 * brush; BTSCard exposes a list of these as SummaryResults.
 */
using System.Diagnostics;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
	[DebuggerDisplay("Title:{OperationTitle}, Price:{Price}, SUmmaryTitle:{SummaryTitle}, Count:{Count}")]
	public class BTSSummaryData
	{
		public string OperationTitle { get; set; }
		public string Price { get; set; }
		public string SummaryTitle { get; set; }
		public int Count { get; set; }
		public SolidColorBrush ValueForeground { get; set; }
	}
}
