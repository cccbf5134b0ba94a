/*
 * Shows a bar chart of financing net-buy amounts for one security: BarChart renders ViewModel,
 * which the plugin starts and stops as its data feed. A PluginSecurityArgs message sets Security,
 * which updates the view model and restarts the feed only while the plugin is visible. A global
 * timer, registered only while the content is visible, re-runs StartDataFeed. The class also
 * exposes the chart's series data and a context dictionary through its MCP and context interfaces.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Weldalio;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin;
using PrefabComponent.Business;
using Weldalio.Sdk;
using Weldalio.Context;
using Newtonsoft.Json.Linq;
using Weldalio.Context.Interface.MCP;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Plugins
{
    public class FinanceNetBuyMTPlugin : MTPluginBase<FinanceNetBuyMTOptions, FinanceNetBuyMTGeneralSettings, FinanceNetBuyMTSecureSettings>, ISecuritySettable, ITimerCallBackSettable, IMcpGetDataInterface, IClawContext
	{
		public FinanceNetBarChartViewModel ViewModel { get; } = new FinanceNetBarChartViewModel();

		protected SimpleBarChartVisual BarChart { get; } = new SimpleBarChartVisual();

		public string TelsatixRZRQIndexid { get; set; } = "rzrq_financing_buy_amount_net";

		public string TrackerTitle { get; set; } = Theme.Strings["FinanceNetBuy.Amount"];

		public override bool isLogicSealMember { get; set; }

		private const int _timeInterval = 600;

		private Security _security=Security.BadSecurity;

		private string _componentId;

		public string ComponentName { get; set; } = "FinanceNetBuy";

		public Security Security
		{
			get
			{
				return _security;
			}
			// Equal or bad securities are ignored, so a repeated message with the same security
			// causes no reload; while hidden, only the view model and the name lookup are updated.
			set
			{
				if (object.Equals(value, _security))
				{
					return;
				}
				if (Security.IsNullOrBad(value))
				{
					return;
				}
				_security = value;
				ViewModel.Security = _security;
				this.DefaultGetNameAsync();
				if (!base.IsVisible)
				{
					return;
				}
				RestartDataFeed();
			}
		}

		public FinanceNetBuyMTPlugin(IPluginDirectorCommon pluginDirector) : base(pluginDirector)
        {
			base.MTPluginContent = BarChart;
			BarChart.DataContext = ViewModel;
			base.MTPluginContent.IsVisibleChanged += new DependencyPropertyChangedEventHandler(IsVisibleChanged);
		}

		private void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Unregistering first keeps a single timer registration when the content becomes
			// visible again.
			if ((bool)e.NewValue)
			{
				GlobalTimers.Instance.UnRegistry(this);
				GlobalTimers.Instance.Registry(this, 600.0);
			}
			else
			{
				GlobalTimers.Instance.UnRegistry(this);
			}
		}

		public override void CastMessage(PluginMessageArgs args)
		{
		}

		public override void MarketChanged(string market)
		{
		}

		public override void ReceviceMessage(PluginMessageArgs args)
		{
			if (args is PluginSecurityArgs pluginSecurityArgs)
			{
				Security = pluginSecurityArgs.CastSecurity;
			}
		}

		public override void StartDataFeed()
		{
			// Each start stamps the view model with the current server time, so every timer tick
			// also refreshes that time.
			ViewModel.DateTime = DataCenter.Current.ServerTimeV2;
			ViewModel.Start();
		}

		public override void StopDataFeed()
		{
			ViewModel.Stop();
		}

		public void TimerElapedCallBack()
		{
			StartDataFeed();
		}
		public async Task<JArray> GetDataToMcpServiceAsync(String moduleName = "kline",
            bool includeDataConfig = false,
            bool includeCurrentData = false)
        {
			// Pulls the series from the bar chart's plot model and converts them into a JArray
			// tagged with moduleName.
			JArray barData = BuildPlotResultData.BuildResultFromUnifiedData(BuildResultTool.ExtractFromOxyPlotSeries(ViewModel?.BarChartViewModel.PlotModel.Series),moduleName);

			return barData;
		}
		public string ComponentId
		{
			get
			{
				// Generated on first read and kept for this instance, so repeated context requests
				// report the same id.
				if (_componentId == null)
				{
					_componentId = Guid.NewGuid().ToString();
				}
				return _componentId;
			}
		}
		public bool IsCanVisble => base.IsVisible; 
		

		public async Task<Dictionary<string, object>> GetPluginContext()
		{
			// The reported name is a fixed display string, separate from the ComponentName
			// property.
			return new Dictionary<string, object>
				{
				 {"ComponentId",ComponentId },
				 {"ComponentName","融资净买入额" }
				};
		}

	}	

	
}
