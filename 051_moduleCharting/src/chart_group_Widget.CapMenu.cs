/*
 * Builds the right-click "show gaps" submenu for a candlestick chart widget, with choices for one
 * to five gaps or for hiding them. Each item's click handler writes one gap-mode string to two
 * places: the personal_center setting "function_set/information/show_gap" and the widget field
 * is_show_cap. A visibility handler reads is_show_cap back to tick the matching item, so the field
 * and the six strings in the click handlers must stay in step.
 */
using System.Windows.Controls;
using System;
using Weldalio.Sdk;

namespace Module.Charting
{
	public partial class chart_group_Widget : Weldalio.Sdk.ModuleModel.Widget,
		Weldalio.Sdk.IChartGroupConfigurable,                        //图表族配置
		Weldalio.Sdk.ModuleModel.IChartGroup,        				 //图表族
		Weldalio.Sdk.ModuleModel.ISecuritySettable, 		         //股票选择
		Weldalio.Sdk.IChartFamilySettable,						     //设置图表队族
		Weldalio.Sdk.ModuleModel.IRelativeSecurityType,			     //相对技术面和基本面
		Weldalio.Sdk.ModuleModel.IPeriodSettable,				     //设置周期
		Weldalio.Sdk.ModuleModel.i_zoominable,
		Weldalio.Sdk.ModuleModel.i_can_selecteable,
		Weldalio.Sdk.ModuleModel.IStatisticConfigurable,             //数据统计
		Weldalio.Sdk.ModuleModel.i_set_dock_grid,					 //设置图形组件中grid数量
		Weldalio.Sdk.i_jeton_control_setable,	            		 //抢筹设置
		Weldalio.Sdk.ModuleModel.IChangeTrendCanldeSettable,         //设置当前趋势和牛熊K线
		Weldalio.Sdk.ModuleModel.IFunctionSettable,                  //设置个性化参数偏移
		Weldalio.Sdk.ModuleModel.IDoubleClick,
        Weldalio.Sdk.i_indictorKeys_settable,
		Weldalio.Sdk.ITradeInterface,				                 //交易接口最新价
		Weldalio.Sdk.ModuleModel.IHistroyCharting,
		Weldalio.Sdk.ModuleModel.IDateTimeConfigurable,
		Weldalio.Sdk.ModuleModel.IWeekEventListenerNode
	{
		#region 显示缺口菜单

		/// <summary>
		/// Fills in a MenuItem that the caller created. For any family other than kline the item is
		/// left as it was: no header, no children, no handlers, and it is not added to the context
		/// menu.
		/// </summary>
		private void CreateShowCapMenu(MenuItem item_show_cap)
		{
			if (this.family == Weldalio.Sdk.chart_family.kline)
			{
				item_show_cap.Header = "显示缺口";
				this.AddMenuItemToContextMenu(item_show_cap, false, false);


				// Creates six subitems in a fixed order. The visibility handler below needs every
				// entry of item_show_cap.Items to be a MenuItem, because its foreach casts each
				// one.
				MenuItem show_one_cap = new MenuItem { Header = "显示1个缺口" };
				MenuItem show_two_cap = new MenuItem { Header = "显示2个缺口" };
				MenuItem show_three_cap = new MenuItem { Header = "显示3个缺口" };
				MenuItem show_four_cap = new MenuItem { Header = "显示4个缺口" };
				MenuItem show_five_cap = new MenuItem { Header = "显示5个缺口" };
				MenuItem show_hide_cap = new MenuItem { Header = "隐藏缺口" };
				item_show_cap.Items.Add(show_one_cap);
				item_show_cap.Items.Add(show_two_cap);
				item_show_cap.Items.Add(show_three_cap);
				item_show_cap.Items.Add(show_four_cap);
				item_show_cap.Items.Add(show_five_cap);
				item_show_cap.Items.Add(show_hide_cap);

				show_one_cap.Click += (sender, e) =>
				{
					// One-gap mode is stored as "true" rather than a count string, and hiding is
					// stored as "false". A stored "true" therefore means exactly one gap, not gaps
					// on with a default count.
					string switchShow = "true";
					// ToLower leaves every value used here unchanged, because all six mode strings
					// are already lowercase. The setting and the field always hold the same text,
					// and the equality checks below depend on that.
					personal_center.instance.SetValue("function_set/information/show_gap", switchShow.ToLower(), true);
					this.is_show_cap = switchShow;
					// Each click sends two usage events, one through Bratenor and one through
					// WeldalioBratenor; the action text and labels differ for each item and tell the
					// choices apart.
					Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.显示1个缺口", Weldalio.Sdk.Bratenor.input_mode_type.右键, "");
					WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.mouse, Weldalio.Sdk.BratenorUserInput.click, Weldalio.Sdk.BratenorBurying.button_burying, new string[] { "显示缺口1", "右键" });
				};

				show_two_cap.Click += (sender, e) =>
				{
					// Each numbered handler repeats the same three steps with its own mode string.
					// Adding another count needs a new string here and a matching branch in the
					// visibility handler.
					string switchShow = "two_cap";
					personal_center.instance.SetValue("function_set/information/show_gap", switchShow.ToString().ToLower(), true);
					this.is_show_cap = switchShow;
					Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.显示2个缺口", Weldalio.Sdk.Bratenor.input_mode_type.右键, "");
					WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.mouse, Weldalio.Sdk.BratenorUserInput.click, Weldalio.Sdk.BratenorBurying.button_burying, new string[] { "显示缺口2", "右键" });
				};

				show_three_cap.Click += (sender, e) =>
				{
					string switchShow = "three_cap";
					personal_center.instance.SetValue("function_set/information/show_gap", switchShow.ToString().ToLower(), true);
					this.is_show_cap = switchShow;
					Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.显示3个缺口", Weldalio.Sdk.Bratenor.input_mode_type.右键, "");
					WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.mouse, Weldalio.Sdk.BratenorUserInput.click, Weldalio.Sdk.BratenorBurying.button_burying, new string[] { "显示缺口3", "右键" });
				};

				show_four_cap.Click += (sender, e) =>
				{
					string switchShow = "four_cap";
					personal_center.instance.SetValue("function_set/information/show_gap", switchShow.ToString().ToLower(), true);
					this.is_show_cap = switchShow;
					Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.显示4个缺口", Weldalio.Sdk.Bratenor.input_mode_type.右键, "");
					WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.mouse, Weldalio.Sdk.BratenorUserInput.click, Weldalio.Sdk.BratenorBurying.button_burying, new string[] { "显示缺口4", "右键" });
				};

				show_five_cap.Click += (sender, e) =>
				{
					string switchShow = "five_cap";
					personal_center.instance.SetValue("function_set/information/show_gap", switchShow.ToString().ToLower(), true);
					this.is_show_cap = switchShow;
					Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.显示5个缺口", Weldalio.Sdk.Bratenor.input_mode_type.右键, "");
					WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.mouse, Weldalio.Sdk.BratenorUserInput.click, Weldalio.Sdk.BratenorBurying.button_burying, new string[] { "显示缺口5", "右键" });
				};

				show_hide_cap.Click += (sender, e) =>
				{
					string switchShow = "false";
					personal_center.instance.SetValue("function_set/information/show_gap", switchShow.ToLower(), true);
					this.is_show_cap = switchShow;
					Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.隐藏缺口", Weldalio.Sdk.Bratenor.input_mode_type.右键, "");
					WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, Weldalio.Sdk.BratenorInputDevice.mouse, Weldalio.Sdk.BratenorUserInput.click, Weldalio.Sdk.BratenorBurying.button_burying, new string[] { "隐藏缺口", "右键" });
				};

				// This handler is attached to the first subitem only. Its visibility changes as
				// the submenu opens and closes, so the checkmarks are refreshed each time the
				// submenu is shown.
				show_one_cap.IsVisibleChanged += (sender, e) =>
				{
                    // Clearing every check first keeps at most one item ticked. If is_show_cap
                    // holds a string that matches no branch below, such as null, all six items
                    // stay unchecked.
                    foreach (MenuItem obj in item_show_cap.Items)
                    {
                        obj.IsChecked = false;
                    }
					// The comparisons are exact and case-sensitive. For example, a field value of
					// "Two_cap" would match no branch and leave nothing checked.
					if (this.is_show_cap == "true")
					{
						show_one_cap.IsChecked = true;
						return;
					}
					else if (this.is_show_cap == "two_cap")
					{
						show_two_cap.IsChecked = true;
						return;
					}
					else if (this.is_show_cap == "three_cap")
					{
						show_three_cap.IsChecked = true;
						return;
					}
					else if (this.is_show_cap == "four_cap")
					{
						show_four_cap.IsChecked = true;
						return;
					}
					else if (this.is_show_cap == "five_cap")
					{
						show_five_cap.IsChecked = true;
						return;
					}
					else if (this.is_show_cap == "false")
					{
						show_hide_cap.IsChecked = true;
						return;
					}
				};
			}
		}

		#endregion
	}
}
