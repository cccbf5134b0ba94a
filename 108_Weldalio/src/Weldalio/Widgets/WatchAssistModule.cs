/*
 * Declares the watch-assist module, which reports WidgetKeys.WatchAssist as its key, and the plain
 * property record for one watch-assist row.
 */
using Weldalio.Sdk.ModuleModel;
using System.Windows;

namespace Weldalio.Widgets
{
	public class WatchAssistModule : ViewableModule
	{
		public override string WidgetKey {
			get { return WidgetKeys.WatchAssist; }
		}

		/// <summary>
		/// Each call builds a fresh widget and passes this module to it.
		/// </summary>
		public override Widget CreateWidget()
		{
			return new WatchAssistWidget(this);
		}
	}

	public class WatchAssistItemData
	{
        public long TimeStamp { get; set; }
		public double Number { get; set; }
		public double Price { get; set; }
		public double Gains { get; set; }
		public string Name { get; set; }
		public string UnusualName { get; set; }
		public string FullCode { get; set; }
		public string ID { get; set; }
        public Core.Security Security { get; set; }
	}
}
