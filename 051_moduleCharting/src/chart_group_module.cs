/*
 * Exports the chart group module to the host and builds a chart_group_Widget for it under
 * InternalKeys.ChartGroup.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.IO.Compression;
using System.Windows;
using Weldalio.Sdk.ModuleModel;


namespace Module.Charting
{
	[Export(typeof(ViewableModule))]
	public class chart_group_module : ViewableModule
	{
		public chart_group_module()
			: base()
		{
			// Needs a running WPF Application, since Application.Current is dereferenced here.
			Application.Current.Exit += HandleApplicationExit;
		}
		void HandleApplicationExit(object sender, ExitEventArgs e)
		{
		}

		public override ModuleKey key
		{
			get
			{
				return InternalKeys.ChartGroup;
			}
		}

		public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
		{
			return new chart_group_Widget(this);
		}
	}
}
