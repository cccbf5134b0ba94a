/*
 * Context-menu item whose three sub-items choose how the chart's Y axis is scaled: price,
 * percentage or logarithmic. The three are kept mutually exclusive by hand. Each click handler
 * checks its own item, unchecks the other two, passes the matching YAxisValueType to
 * ChangeAxisYTypeManager's singleton and logs the action. When the price item's visibility turns
 * true, the check marks are instead rebuilt from the setting saved in personal_center, so they
 * show the stored choice.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
	public class ChangeAxisYMenuItem : MenuItem, IMenuItem
	{
		private string _HeaderTextKey;
		/// <summary>
		/// These three sub-items share one check state, and each handler below leaves exactly one
		/// of them checked.
		/// </summary>
		private MenuItem axis_y_price;
		private MenuItem axis_y_percent;
		private MenuItem axis_y_log;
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
		public Security security { get; set; }

		public void OnNotifyContextMenuOpening(Security security, Period period)
		{
			this.security = security;
		}
		private void Axis_y_price_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Acts only on becoming visible. Hiding leaves the check marks unchanged.
			if ((bool)e.NewValue)
			{
				string axisY = personal_center.instance.GetValue("function_set/axis_type/change_axis_type");
				// Maps the stored text to a type: Percent gives Percentage, Logarithm gives
				// Logarithm, and any other value, null included, falls back to Normal.
				YAxisValueType type = axisY == "Percent" ? YAxisValueType.Percentage : axisY == "Logarithm" ? YAxisValueType.Logarithm : YAxisValueType.Normal;
				if (type == YAxisValueType.Percentage)
				{
					axis_y_percent.IsChecked = true;
					axis_y_price.IsChecked = false;
					axis_y_log.IsChecked = false;
				}
				else if (type == YAxisValueType.Logarithm)
				{
					axis_y_price.IsChecked = false;
					axis_y_percent.IsChecked = false;
					axis_y_log.IsChecked = true;
				}
				else
				{
					axis_y_price.IsChecked = true;
					axis_y_percent.IsChecked = false;
					axis_y_log.IsChecked = false;
				}
				return;
			}
			return;
		}

		private void Axis_y_log_Click(object sender, RoutedEventArgs e)
		{
			axis_y_price.IsChecked = false;
			axis_y_percent.IsChecked = false;
			axis_y_log.IsChecked = true;
			ChangeAxisYTypeManager.GetSingleton().ChangeAxisY(YAxisValueType.Logarithm);
			WeldalioBratenor.Current.SendActionNew(25220, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "右键菜单", "对数坐标" });
		}

		private void Axis_y_percent_Click(object sender, RoutedEventArgs e)
		{
			axis_y_price.IsChecked = false;
			axis_y_percent.IsChecked = true;
			axis_y_log.IsChecked = false;
			ChangeAxisYTypeManager.GetSingleton().ChangeAxisY(YAxisValueType.Percentage);
			WeldalioBratenor.Current.SendActionNew(25220, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "右键菜单", "百分比坐标" });
		}

		private void Axis_y_price_Click(object sender, RoutedEventArgs e)
		{
			axis_y_price.IsChecked = true;
			axis_y_percent.IsChecked = false;
			axis_y_log.IsChecked = false;
			ChangeAxisYTypeManager.GetSingleton().ChangeAxisY(YAxisValueType.Normal);
			WeldalioBratenor.Current.SendActionNew(25220, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "右键菜单", "普通坐标" });
		}
	}
}
