/*
 * Context-menu submenu that chooses the price-adjustment mode of the chart. The modes are no
 * adjustment (除权), forward (前复权) and backward (后复权), plus a volume-adjustment toggle (成交量复权). The
 * state comes from RightManager.instance, which maps the fuquan_state key to a RightArgs. Each
 * sub-item refreshes its check mark, and in some cases its enabled state, from that RightArgs
 * whenever its visibility changes. Each click takes the RightArgs from GetRight, sets one field,
 * and raises NotifyHostEvent with CHUFUQUAN_CHANGE and a ChufuquanArgs built from it.
 * OnNotifyContextMenuOpening shows the whole submenu only when ShowRight accepts the security.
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
	public class ChuQuanMenuItem : MenuItem, IMenuItem, IChartFunction
	{
		// IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
		ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
		ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
		ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

		/// <summary>
		/// 表示，当前的右键菜单状态下的股票
		/// </summary>
		public Security security { get; set; } = Security.BadSecurity;

		private string _HeaderTextKey = "";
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

		/// <summary>
		/// 声明的类型
		/// </summary>
		public ComponentType componentType { get; } = ComponentType.ShowChuQuan;

		/// <summary>
		/// 事件回调处理函数
		/// </summary>
		public event ChartNotifyHostEventHandler NotifyHostEvent;

		public bool IsNeedReverseNotify { get; set; } = true;

		/// <summary>
		/// Empty, so this item asks for no customized events, which matches its empty
		/// OnNotifyCustomizedEvent.
		/// </summary>
		public List<EventType> NeededEvents { get; set; } = new List<EventType>();

		/// <summary>
		/// 一个数据提供器。
		/// </summary>
		public IOuterDataProvider DataProvider { get; set; }

		public IGetContainer Containers { get; set; }

		public ChuQuanMenuItem()
		{
			MenuItem item_chu_quan = new MenuItem()
			{
				Header = "除权",
				VerticalContentAlignment = VerticalAlignment.Center,
			};
            MenuItem item_qian_chu_quan = new MenuItem()
            {
                Header = "前复权",
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            MenuItem item_hou_chu_quan = new MenuItem()
            {
                Header = "后复权",
                VerticalContentAlignment = VerticalAlignment.Center,
            };
			Separator seprartor = new Separator { Margin = new Thickness(2) };

            MenuItem item_volume_chu_quan = new MenuItem()
            {
                Header = "成交量复权",
                VerticalContentAlignment = VerticalAlignment.Center,
            };

			
			HeaderTextKey = _HeaderTextKey;
			Header = "除复权";
			// The display order is forward, backward, none, separator, volume, which differs from
			// the order in which the items were created.
			Items.Add(item_qian_chu_quan);
			Items.Add(item_hou_chu_quan);
			Items.Add(item_chu_quan);
			Items.Add(seprartor);
			Items.Add(item_volume_chu_quan);
			
			this.SetResourceReference(StyleProperty, typeof(MenuItem));
			// Each sub-item reads the state again on every visibility change, so its check mark
			// follows changes made between openings.
			item_chu_quan.IsVisibleChanged += (
				(object sender, DependencyPropertyChangedEventArgs e) =>
				{
					string currentRight_key = RightManager.instance.get_key_value("fuquan_state");
					RightArgs curentx = RightManager.instance.GetRight(currentRight_key);
					item_chu_quan.IsChecked = (curentx.Status == RightStatus.NOFUFUQUAN);
					// Volume adjustment is disabled while no adjustment is chosen. For example,
					// status NOFUFUQUAN checks 除权 and greys out 成交量复权, while FORWARD unchecks 除权
					// and enables it.
					item_volume_chu_quan.IsEnabled = !item_chu_quan.IsChecked;
				}
				);
			item_qian_chu_quan.IsVisibleChanged += ((object sender, DependencyPropertyChangedEventArgs e) =>
			{
				string currentRight_key = RightManager.instance.get_key_value("fuquan_state");
				RightArgs curentx = RightManager.instance.GetRight(currentRight_key);
				item_qian_chu_quan.IsChecked = (curentx.Status == RightStatus.FORWARD);
			}
				);
			item_hou_chu_quan.IsVisibleChanged += ((object sender, DependencyPropertyChangedEventArgs e) =>
			{
				string currentRight_key = RightManager.instance.get_key_value("fuquan_state");
				RightArgs curentx = RightManager.instance.GetRight(currentRight_key);
				item_hou_chu_quan.IsChecked = (curentx.Status == RightStatus.BACKWARD);
				// Backward adjustment is enabled per security, using the security stored by the
				// latest OnNotifyContextMenuOpening.
				item_hou_chu_quan.IsEnabled = RightManager.instance.EnableHouFuQuan(security);
			}
				);
			item_volume_chu_quan.IsVisibleChanged += ((object sender, DependencyPropertyChangedEventArgs e) =>
			{
				string currentRight_key = RightManager.instance.get_key_value("fuquan_state");
				RightArgs curentx = RightManager.instance.GetRight(currentRight_key);
				item_volume_chu_quan.IsChecked = curentx.IsVolumeExclude;
			});

			item_chu_quan.Click += ChuQuanItem_Click;
			item_qian_chu_quan.Click += QianFuQuanItem_Click;
			item_hou_chu_quan.Click += HouFuQuanItem_Click;
			item_volume_chu_quan.Click += delegate (object sender, RoutedEventArgs e)
			{
				string currentRight_key = RightManager.instance.get_key_value("fuquan_state");
				RightArgs curentx = RightManager.instance.GetRight(currentRight_key);
				// The item is not checkable, so IsChecked still holds the value set when it became
				// visible. The click therefore inverts the stored flag: a checked item sends false
				// and an unchecked one sends true.
				curentx.IsVolumeExclude = !item_volume_chu_quan.IsChecked;
				ChufuquanArgs new_ce = new ChufuquanArgs(curentx);
				NotifyHostEvent?.Invoke(EventType.CHUFUQUAN_CHANGE, null, new_ce);
				WeldalioBratenor.Current.SendActionNew(25208, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "右键菜单", "成交量复权" });
			};
		}
		/// <summary>
		/// The three mode handlers differ only in the RightStatus they set and the label they log.
		/// The volume flag on the fetched RightArgs is sent unchanged.
		/// </summary>
		private void ChuQuanItem_Click(object sender, RoutedEventArgs e)
		{
			string currentRight_key = RightManager.instance.get_key_value("fuquan_state");
			RightArgs curentx = RightManager.instance.GetRight(currentRight_key);
			curentx.Status = RightStatus.NOFUFUQUAN;
			ChufuquanArgs new_ce = new ChufuquanArgs(curentx);
			NotifyHostEvent?.Invoke(EventType.CHUFUQUAN_CHANGE, null, new_ce);
			// The chart-type label in the log comes from RightManager.GetActionMsg for the current
			// security.
			WeldalioBratenor.Current.SendActionNew(25208, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", RightManager.instance.GetActionMsg(security), "右键菜单", "除权" });


		}
		private void QianFuQuanItem_Click(object sender, RoutedEventArgs e)
		{
			string currentRight_key = RightManager.instance.get_key_value("fuquan_state");
			RightArgs curentx = RightManager.instance.GetRight(currentRight_key);
			curentx.Status = RightStatus.FORWARD;
			ChufuquanArgs new_ce = new ChufuquanArgs(curentx);
			NotifyHostEvent?.Invoke(EventType.CHUFUQUAN_CHANGE, null, new_ce);
			WeldalioBratenor.Current.SendActionNew(25208, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", RightManager.instance.GetActionMsg(security), "右键菜单", "前复权" });
		}
		private void HouFuQuanItem_Click(object sender, RoutedEventArgs e)
		{
			string currentRight_key = RightManager.instance.get_key_value("fuquan_state");
			RightArgs curentx = RightManager.instance.GetRight(currentRight_key);
			curentx.Status = RightStatus.BACKWARD;
			ChufuquanArgs new_ce = new ChufuquanArgs(curentx);
			NotifyHostEvent?.Invoke(EventType.CHUFUQUAN_CHANGE, null, new_ce);
			WeldalioBratenor.Current.SendActionNew(25208, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "右键菜单", "后复权" });
		}

		public void RemoveComponent()
		{
			return;
		}

		public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
		{
			List<QuoteField> fields = new List<QuoteField>();
			return fields;
		}

		public void RegistComponent()
		{
			return;
		}

		/// <summary>
		/// Stores the security before the submenu opens, so the backward item's enabled check and
		/// the logged labels use it. The whole submenu is collapsed when ShowRight returns false.
		/// </summary>
		public void OnNotifyContextMenuOpening(Security security, Period period)
		{
			this.security = security;
			Visibility = RightManager.instance.ShowRight(security)? Visibility.Visible : Visibility.Collapsed ;
		}

		public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
		{
		}
	}
}
