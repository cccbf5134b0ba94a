/*
 * Supplies the charting module to the host through a MEF export and creates ChartWidget instances.
 * It also owns the static ChartResource dictionary that QuickPens reads, and refreshes it whenever
 * Theme.current raises the weak event this instance listens for.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Xml.Serialization;

namespace Module.Charting
{
	[Export(typeof(ViewableModule))]
	public class ChartModule : ViewableModule, IWeakEventListener
	{
		internal static ResourceDictionary ChartResource;

		public ChartModule()
			: base()
		{
			ThemeColorEventMananger.AddListener(Theme.current, this);
			// Only the first instance fills ChartResource; later instances reuse it until an event
			// replaces it.
			if (ChartResource == null)
			{
				ChartResource = ModuleResource;
			}
		}

		public override ModuleKey key
		{
			get
			{
				return InternalKeys.Charting;
			}
		}

		public override Widget CreateWidget()
		{
			return new ChartWidget(this);
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			LoadModuleResources();
			ChartResource = ModuleResource;
			return true;
		}
	}
}
