/*
 * Context-menu item that asks the chart host to open the moving-average line settings, and whose
 * enabled state the host can switch. A click raises NotifyHostEvent with OPEN_MALINECOLORSETTING
 * and no arguments. For the same event type, OnNotifyCustomizedEvent expects a BoolArgs and sets
 * IsEnabled from it. The IChartFunction data members forward to DataProvider, so it must be
 * assigned before they are read. Registration and removal do nothing, and GetQuotes returns an
 * empty list.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
	public class AverageLineSettingMenuItem : MenuItem, IMenuItem, IChartFunction
	{
		// IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
		ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
		ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
		ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

		private string _HeaderTextKey = "Charting.MaLineSettings";

		/// <summary>
		/// 菜单项出现时，菜单所关联的标的
		/// </summary>
		public Security security { get; set; } = Security.BadSecurity;

		public string HeaderTextKey
		{
			get
			{
				return _HeaderTextKey;
			}
			set
			{
				_HeaderTextKey = value;
				this.set_header_text(value);
			}
		}

		public ComponentType componentType { get; } = ComponentType.ShowVolumeChart;

		/// <summary>
		/// 事件回调处理函数
		/// </summary>
		public event ChartNotifyHostEventHandler NotifyHostEvent;

		public bool IsNeedReverseNotify { get; set; } = true;

		/// <summary>
		/// Names the one event type that OnNotifyCustomizedEvent reacts to.
		/// </summary>
		public List<EventType> NeededEvents { get; set; } = new List<EventType> { EventType.OPEN_MALINECOLORSETTING };

		/// <summary>
		/// 一个数据提供器。
		/// </summary>
		public IOuterDataProvider DataProvider { get; set; }

		public IGetContainer Containers { get; set; }

		public AverageLineSettingMenuItem()
		{
			HeaderTextKey = _HeaderTextKey;
			Click += AverageLineSettingMenuItem_Click;
			this.SetResourceReference(StyleProperty, typeof(MenuItem));
		}
		private void AverageLineSettingMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Raised with no sender or arguments. When nothing is subscribed, the click has no
			// effect.
			NotifyHostEvent?.Invoke(EventType.OPEN_MALINECOLORSETTING, null, null);
		}
		public void RemoveComponent()
		{
			return;
		}

		public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
		{
			return new List<QuoteField>();
		}

		public void RegistComponent()
		{
			return;
		}

		public void OnNotifyContextMenuOpening(Security security, Period period)
		{
			this.security = security;
		}

		public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
		{
			if (type == EventType.OPEN_MALINECOLORSETTING)
			{
				// The cast gives null for any other argument type, so this event must carry a
				// BoolArgs.
				BoolArgs arg = e as BoolArgs;
				IsEnabled = arg.IsTrue;
			}
		}
	}
}
