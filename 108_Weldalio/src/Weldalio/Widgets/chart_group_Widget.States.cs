/*
 * Keeps a chart group's on-screen state in step with its current security and its summary values.
 * Assigning the security property may first swap in a related security, then updates the danmaku
 * controls, passes the security to every child ChartWidget and re-applies market-based visibility
 * rules to the toolbar toggle buttons. When the group is visible, it also resets the crosshair,
 * jeton control, context menu and name request. remove_ma_value and update_summary_box_UI split
 * summary values between reusable TextBlocks in the title panel and rows of the floating summary
 * box. The title-bar helpers build two-entry summary_value lists and push them through a chart's
 * titleConfig.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System.Windows.Threading;
using System.Windows.Ink;
using System.Linq;
using System.Threading.Tasks;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Sdk.Controls;

using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Weldalio.UI;

namespace Weldalio.Widgets

{
	public partial class chart_group_Widget : Weldalio.Sdk.ModuleModel.Widget, IChartGroup, ISecuritySettable, Weldalio.Sdk.IChartGroupConfigurable, Weldalio.Sdk.IChartFamilySettable, Weldalio.Sdk.ModuleModel.IRelativeSecurityType, Weldalio.Sdk.ModuleModel.IPeriodSettable, i_zoominable, i_can_selecteable,Weldalio.Sdk.ModuleModel.IStatisticConfigurable,i_set_dock_grid, i_jeton_control_setable,Weldalio.Sdk.ModuleModel.IChangeTrendCanldeSettable,
		Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.IDoubleClick, Weldalio.Sdk.i_indictorKeys_settable, ITradeInterface, Weldalio.Sdk.ModuleModel.IHistroyCharting, Weldalio.Sdk.ModuleModel.IDateTimeConfigurable, Weldalio.Sdk.IProductTypeSettable,Weldalio.Sdk.ModuleModel.IWeekEventListenerNode
	{
		/// <summary>
		/// Splits dic by show_in_title: title entries are written, in order, into TextBlocks of
		/// title_ma_panel, and the rest are returned for the floating box. Example: entries
		/// A(title), B(not), C(title) return [B], with A in Children[0] and C in Children[1].
		/// </summary>
		public List<KeyValuePair<string, summary_value>> remove_ma_value (List<KeyValuePair<string, summary_value>>dic  ,CandlePack pack)
		{
			// An empty input returns a fresh empty list without touching title_ma_panel, so the
			// panel keeps whatever text it last showed.
			if(dic.Count == 0){
				return new List<KeyValuePair<string, summary_value>>();
			}
			List<KeyValuePair<string, summary_value>> rest = new List<KeyValuePair<string, summary_value>>();
			int i = 0;
			foreach(var v in dic)
			{
				if(!v.Value.show_in_title){//价格线上不显示时才添加到浮动框
					rest.Add(new KeyValuePair<string, summary_value>(v.Key , v.Value));
				}
				else{
					// i counts the title entries seen so far, so one TextBlock is added whenever
					// the panel holds fewer than i+1 children. Existing blocks are reused and
					// never removed here.
					if(title_ma_panel.Children.Count < i + 1)
					{
						TextBlock tb = new TextBlock { Margin =new Thickness(0 , 0 , 12 , 0)};
						tb.SetFontSizeKey(FontKeys.Smallest);						
						title_ma_panel.Children.Add(tb);
					}					
					++i;
				}
			}

			// index walks the same title entries in the same order as the first loop, so
			// Children[index] is guaranteed to exist.
			int index = 0;
			foreach(var kvp in dic)
			{
				if(kvp.Value.show_in_title){				
					TextBlock tb = title_ma_panel.Children[index] as TextBlock;
					// Setting Text to empty clears the inlines left from the previous call before
					// new runs and arrows are appended.
					tb.Text = "";
					var v = kvp.Value;
	
					// An empty diy_color_str means the colour comes from the theme resource key;
					// otherwise the string is parsed into a brush.
					if(v.diy_color_str.Length == 0){
						Run run = new Run(kvp.Key + kvp.Value.string_value);
						run.SetForegroundKey(v.foreground_resource_key);
						tb.Inlines.Add(run);						
					}
					else{						
						// When the block's own foreground already prints as the same colour
						// string, the run inherits it and no brush is parsed.
						if(tb.Foreground.ToString().Equals(v.diy_color_str)){
							tb.Inlines.Add(new Run(kvp.Key + kvp.Value.string_value));
						}
						else {
							Brush br = (Brush)con.ConvertFromString(v.diy_color_str);
							Run run = new Run(kvp.Key + kvp.Value.string_value){Foreground = br};
							tb.Inlines.Add(run);							
						}						
					}					

					// Up and down marks append a 6×10 themed arrow path after the value text and
					// switch off trimming for that block.
					if(kvp.Value.show_mark == Weldalio.Sdk.SeriesMark.path_up){
						Path p = Weldalio.UI.Theme.MakePath("DrawingGroup.TitleBarUpArrowRise" , BrushKeys.DataRise);						
							p.Height = 10;						
							p.Width = 6;						
						p.Margin = new Thickness(2,0,0,0);						
						tb.Inlines.Add(p);		
						tb.TextTrimming = TextTrimming.None;
					}
					else if(kvp.Value.show_mark == Weldalio.Sdk.SeriesMark.path_down){
								var p = Weldalio.UI.Theme.MakePath("DrawingGroup.TitleBarDownArrowGreen" , BrushKeys.DataFall);
						
							p.Height = 10;
						
							p.Width = 6;
						p.Margin = new Thickness(2,0,0,0);
						
						tb.Inlines.Add(p);						
						tb.TextTrimming = TextTrimming.None;
					}

					++index;			
				}								
			}

			// Blocks beyond this call's title entries are blanked rather than removed, so a later
			// call with more entries can reuse them.
			for(int i1 = index; i1 < title_ma_panel.Children.Count; ++i1)
			{
				(title_ma_panel.Children[i1] as TextBlock).Text = string.Empty;
			}
			return rest;
		}

		/// <summary>
		/// Brings the floating summary box rows in line with summary_dictionary. Each row is a
		/// DockPanel with a right-aligned key block 48 wide and a value block 100 wide.
		/// </summary>
		void update_summary_box_UI(){
			// Returns before touching any rows, so the box keeps its previous content until data
			// arrives.
			if(is_can_move_float && summary_dictionary.Count <= 0){//为提供的外部分时图浮动框准备的
				return;//不显示 等待数据后再显示
			}
			// Relative-style groups never update the summary box.
			if(this._chart_style_type == ChartGroupType.Relative)
			{
				return;
			}
			 					
			if(summary_box.ItemsPanel.Children.Count < summary_dictionary.Count)
			{
				// Only the missing rows are created: with 2 existing rows and 5 entries, the loop
				// runs 3 times.
				int existing_count = summary_box.ItemsPanel.Children.Count;
				for(var i = 0 ; i < summary_dictionary.Count - existing_count ; ++ i)
				{
					DockPanel dp = new DockPanel { LastChildFill = true };
					TextBlock tb_key = new TextBlock { Width = 48, TextAlignment = TextAlignment.Right };
					DockPanel.SetDock(tb_key , Dock.Left);
					TextBlock tb_val = new TextBlock { Width = 100, TextAlignment = TextAlignment.Right };
					DockPanel.SetDock(tb_val , Dock.Right);
					dp.Children.Add(tb_key);
					dp.Children.Add(tb_val);
					summary_box.ItemsPanel.Children.Add(dp);
				}
			}

			// Surplus rows are removed from the end until the row count equals the entry count.
			while(summary_box.ItemsPanel.Children.Count > 0 && summary_box.ItemsPanel.Children.Count > summary_dictionary.Count)
			{
				summary_box.ItemsPanel.Children.RemoveAt(summary_box.ItemsPanel.Children.Count - 1);
			}

			// The box is hidden only when it is empty and not a movable float; nothing here makes
			// it visible again when rows return.
			if(summary_box.ItemsPanel.Children.Count== 0 && !is_can_move_float)
			{
				summary_box.Visibility =  Visibility.Hidden;
			}

			int index = 0;
			// Rows are filled in the dictionary's enumeration order. The steps above keep the row
			// count equal to the entry count, so index stays in range.
			foreach(var kvp in summary_dictionary){
				var dp = summary_box.ItemsPanel.Children[index];
				((dp as DockPanel).Children[0] as TextBlock).Text = kvp.Key;
				((dp as DockPanel).Children[1] as TextBlock).Text = kvp.Value.string_value;
				((dp as DockPanel).Children[1] as TextBlock).SetForegroundKey(kvp.Value.foreground_resource_key);
				++index;
			}
			
			summary_box.Focusable = false;

		}

		/// <summary>
		/// Only quotation groups are affected, and only their TrendAndMaPack charts: the add,
		/// reduce and refresh buttons are collapsed for future/spot, bond and NewThree markets and
		/// shown for all others.
		/// </summary>
		void set_mulity_trend_button_state(){
			if(_is_quotation_chart_group){
                        foreach(ChartWidget w in chart_grid.Children) {
                               if( w.series_pack is TrendAndMaPack){
                                       	 if(security.Market.IsFutureOrSpot || (security.Market.IsOneofBonds)|| security.Market.IsOneOfNewThree) {//期货 转债  新三板时掩藏大小图标 
                                             w.core_chart.add_button.Visibility = Visibility.Collapsed;
                                             w.core_chart.reduce_button.Visibility = Visibility.Collapsed;
                                             w.core_chart.refresh_button.Visibility = Visibility.Collapsed;
                                       	 }else{ w.core_chart.add_button.Visibility = Visibility.Visible;
                                             w.core_chart.refresh_button.Visibility = Visibility.Visible;
                                             w.core_chart.reduce_button.Visibility = Visibility.Visible;
                                      }
                               }
                        }
			}
		}
		
		public Security security{
			get{ 
				return _security;
			}
			set{
				// For a non-bad value, the releted_type setting may replace the incoming security
				// with a Hong Kong counterpart or a related security. A null result removes this
				// widget's permalink locator and leaves the current security unchanged.
				if(releted_type == security_releted_type.china_hk_nearset  && !value.IsBad){
					value = china_hongkong_compare_data.instance.get_hk_security(value);//当设置为自动寻找沪港通标的之沪    自动寻找沪港通标的获取
					if(value == null){
						Permalink.Instance.remove_permalink_security_locator(this);
						return;
					}
				}else if(releted_type != security_releted_type.NON && !value.IsBad){				
					value = releted_security_manager.get_releated_security(value);
					if(value == null){
						Permalink.Instance.remove_permalink_security_locator(this);
						return;
					}
				}


				// The danmaku state is updated before the equality check, so it runs even when the
				// same security is assigned again.
				set_danmuku_state(value);
				
				// Re-assigning the same security, or one whose market prints as "SPECIAL", stops
				// here without updating children or buttons.
				if(_security == value || (value.Market.ToString() == "SPECIAL")){
					return;
				}
				_security = value;	
				set_mulity_trend_button_state();

				// Children receive the new security before the visibility rules run. Those rules
				// read _security and each child's series_pack.
				foreach(ChartWidget chart_navi in chart_grid.Children){
					(chart_navi as ChartWidget).security = _security;
				}
					// set_index_display_state must run before set_index_hide_state. The first
					// makes every matched toggle visible, and the second then collapses the ones a
					// fund or forex market excludes. Reversing them would show those buttons
					// again.
					set_index_display_state();
					set_index_hide_state();
                                        set_qzx_hide_state(); 
					set_index_manager_state();//指标管理工具按钮只在上证和深证A股显示	
				// The first assignment continues even while the group is hidden. Later assignments
				// to a hidden group stop after the button rules and skip the resets below.
				if(first_init){
					first_init = false;
				}else if (!this.IsVisible){
					return;
				}
					reset_cross_line();
					reset_jetoncontrol();
					init_context_menu();
					request_code_name();
					set_right_state();//估值标识
					
					if(_history_window != null && _history_window.IsVisible == true){
						_history_window.Hide();
					}
					
				// A zoom selection date stored for this group_id (any year after 1000) is reset to
				// year 1 when the security changes.
				var  candle_info = candle_instance.get_instance().get_candle_info(group_id);
				if (candle_info.m_zoom_in_out_sel_date.Year >1000)
					candle_info.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
				HidePositionRestingBox();
					
					
			}
		}

		/// <summary>
		/// For a security that is not a Qzx future, the toggle named 期转现 is collapsed. If it was
		/// checked, it is unchecked and is_qzx_muauly_close is set. When a Qzx future comes back,
		/// the toggle is shown and is checked again only if that flag is set, and the flag is then
		/// cleared. Example: checked on future A, switch to stock B (unchecked, flag true), then to
		/// future C (checked again).
		/// </summary>
		private void set_qzx_hide_state()
                {
                       if (!Weldalio.Sdk.Helpers.IsQzxFuture(_security)) {
                               foreach (var o in toggle_panel.Children) {
                                        if (o != null && o is System.Windows.Controls.Primitives.ToggleButton && (o as System.Windows.Controls.Primitives.ToggleButton).Name == "期转现") {
                                                if ((o as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true) {
                                                       (o as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;
                                                        is_qzx_muauly_close = true;
                                                }
                                                (o as System.Windows.Controls.Primitives.ToggleButton).Visibility = Visibility.Collapsed;
                                        }
                                }
                                } else if (Weldalio.Sdk.Helpers.IsQzxFuture(_security)) {
                                            foreach (var o in toggle_panel.Children) {
                                          if (o != null && o is System.Windows.Controls.Primitives.ToggleButton && (o as System.Windows.Controls.Primitives.ToggleButton).Name == "期转现") {
                                                       if (is_qzx_muauly_close == true) {
                                                          (o as System.Windows.Controls.Primitives.ToggleButton).IsChecked = true;
                                                          is_qzx_muauly_close = false;
                                                        }
                                                (o as System.Windows.Controls.Primitives.ToggleButton).Visibility = Visibility.Visible;
                                       }
                             }
		     }
                }
		
		
		
		/// <summary>
		/// Click-handler form: opens the BelongsWindow content for the current security name and
		/// security.
		/// </summary>
		private async void set_belongs_header(object sender, RoutedEventArgs e)
		{
			await BelongsWindow.Current.setContent(new BelongsConfiguare { securityName= this.security_name, security = this.security });
		}

		/// <summary>
		/// Awaitable form used by code that also needs to pass the IsExposed setting.
		/// </summary>
		private async Task set_belongs_header(bool isexposed)
		{
			await BelongsWindow.Current.setContent(new BelongsConfiguare { securityName = this.security_name, security = this.security, IsExposed = isexposed});
		}

		#region danmuku 相关代码

		/// <summary>
		/// 通知行设置
		/// </summary>
		public void reset_popup_content ()
		{
			// The notice panel and its label are built once and reused on later calls.
			if (nofity_dp == null)
			{
				nofity_dp = new DockPanel ();
				Label lb = new Label{Content = "暂无该天历史分时数据", HorizontalAlignment = HorizontalAlignment.Center , VerticalAlignment = VerticalAlignment.Center};
				nofity_dp.Children.Add (lb);
			}
			// The flag is set even when the content swap below does not happen because Content is
			// not a UserControl.
			is_nofity_lb_show = true;

			if (this.Content is UserControl)
			{
				(this.Content as UserControl).Content = nofity_dp;
			}
		}

		public void recover_popup_content ()
		{
			// Puts root_grid back as the hosting UserControl's content, replacing the notice
			// panel.
			if (this.Content is UserControl)
			{
				(this.Content as UserControl).Content = null;
				(this.Content as UserControl).Content = root_grid;
			}
			is_nofity_lb_show = false;
		}
		private void set_danmuku_state(Security value){
			// Does nothing until a danmaku view exists. Otherwise only SH/SZ A shares, SH/SZ
			// indices and ShanghaiRisk support danmaku. For those, the danmaku target follows the
			// active family's navigator, and the danmaku widget gets the new security.
			if(m_danmaku_view != null){
				if(value.Market.IsOneOf(
				 Markets.ShanghaiStockA, Markets.ShenzhenStockA,  Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.ShanghaiRisk)){ 
					if(family == chart_family.Trend){
						if(_trend_navi != null){
							DanmakuInstance.instance.target_element = _trend_navi;
						}
					}
					else if(family == chart_family.Candle){
						if(_candle_navi != null){
							DanmakuInstance.instance.target_element = _candle_navi;
						}
					}
					(danmaku_widget as ISecuritySettable).security = value;
					if(this.CurProductType != ProductTypes.FST){//风神T不允许弹幕操作
					is_show_danmaku_input_box = DanmakuInstance.instance.is_danmaku_open;
					danmmaku_button.Visibility = System.Windows.Visibility.Visible;
					} else{
                        is_show_danmaku_input_box = false;
                        danmmaku_button.Visibility = System.Windows.Visibility.Hidden;
					}									
				}
				else{
					danmmaku_button.Visibility = System.Windows.Visibility.Collapsed;
					is_show_danmaku_input_box = false;
				}
			}
		}
		#endregion

		/// <summary>
		/// The chufuquan button on the candle navigator is shown only for markets outside this
		/// index, forex, futures, gold and bond list. It is changed only in quotation groups that
		/// have a candle navigator with that button.
		/// </summary>
		private void set_right_state(){			
			bool show_value_desc;
			show_value_desc = this._security.Market.IsNotOneOf(			
				    Markets.IndexFuture, 
                    Markets.ShanghaiIndex,
                    Markets.ShenzhenIndex, 
                    Markets.HongkongIndex,
                    Markets.UsaIndex,
                    Markets.JalsavanIndex,
                    Markets.JalsavanTreeIndustry,
                    Markets.BasicForeignExchange,
                    Markets.CrossForeignExchange,
                    Markets.ReverseForeignExchange,
                    Markets.ShangHaiGold,
                    Markets.ShangHaiFutures,
                    Markets.DaLianFutures,
                    Markets.ZhengZhouFutures,
                    Markets.ForeignFutures,
                    Markets.ShanghaiBond,
                    Markets.ShenzhenBond,
					Markets.UZZI
                    );	
			
			if(this._candle_navi != null && this._candle_navi.core_chart.chufuquan_button != null && this._is_quotation_chart_group == true){
					_candle_navi.core_chart.chufuquan_button.Visibility = show_value_desc ? Visibility.Visible : Visibility.Collapsed;				
			}
		}
		
		/// <summary>
		/// For each child chart with a matching toggle, the toggle is first made visible. Then
		/// per-pack market rules may hide it and uncheck it. Any exception ends the loop and is
		/// discarded, so charts after the failing one keep their previous button state.
		/// </summary>
		private void set_index_display_state(){
			try{
			foreach(ChartWidget chart_navi in chart_grid.Children){
				var toggelbutton = get_togglebutton(chart_navi);
				if(toggelbutton != null){
					toggelbutton.Visibility = Visibility.Visible;
				}
                                    if (toggelbutton != null) {
                                        var show_position = _security.Market.IsFutureOrSpot ; 
											
					// Position-pack toggles are shown only when the market reports IsFutureOrSpot;
					// otherwise they are unchecked and collapsed.
					if(chart_navi.series_pack is PositionPack || chart_navi.series_pack is CandlePositionPack){//持仓量只在期货品种上显示
						if(show_position == false){
							toggelbutton.IsChecked = false;
						}
						
						toggelbutton.Visibility = show_position ? Visibility.Visible : Visibility.Collapsed;
					}					
					
					var show_ydvol = _security.Market.IsOneOf(
						Markets.ShanghaiStockA,
						Markets.ShenzhenStockA,
						Markets.ShanghaiStockB,
						Markets.ShenzhenStockB,
						Markets.ShanghaiIndex,
						Markets.ShenzhenIndex,
						Markets.JalsavanIndex,
						Markets.JalsavanTreeIndustry,
						Markets.ShanghaiRisk,
                        Markets.ShanghaiCDR
					);
					if(chart_navi.series_pack is YestodayVolumePack){//昨日量显示									
						if(show_ydvol == false){
							toggelbutton.IsChecked = false;
						}
						toggelbutton.Visibility = show_ydvol ? Visibility.Visible : Visibility.Collapsed;								
					}		
					
					
					var show_beat = _security.Market.IsOneOf(
						Markets.BasicForeignExchange,
						Markets.CrossForeignExchange,
						Markets.ReverseForeignExchange
					);
					// Unlike the other rules, the beta toggle's checked state follows the market
					// (checked for forex, unchecked otherwise). History-trend charts always end
					// unchecked and collapsed.
					if(chart_navi.series_pack is BeatPack){//beta只显示在外汇品种上		
						if(show_beat == false){
							toggelbutton.IsChecked = false;
						}else{
							toggelbutton.IsChecked = true;
						}
						toggelbutton.Visibility = show_beat ? Visibility.Visible : Visibility.Collapsed;
						if(chart_navi.series_pack.is_history_trend){
						toggelbutton.IsChecked = false;
						toggelbutton.Visibility = Visibility.Collapsed;
						}						
					}

					var show_uc = _security.Market.IsOneOf(
                                                Markets.ShanghaiStockA,
                                                Markets.ShanghaiIndex,
                                                Markets.ShenzhenStockA,
                                                Markets.ShenzhenIndex,
						        Markets.ShenzhenStockB,
						        Markets.ShanghaiStockB,
						Markets.ShanghaiRisk, Markets.ShanghaiCDR);
						
					// The unusual-action toggle is kept only for SH/SZ A and B shares, their
					// indices, ShanghaiRisk and ShanghaiCDR.
					if(chart_navi.series_pack is CandleMainPack){//异动只显示在沪深股票及指数上		
						if(show_uc == false){
							toggelbutton.IsChecked = false;
						}
						toggelbutton.Visibility = show_uc ? Visibility.Visible : Visibility.Collapsed;
						
					}else if(chart_navi.series_pack is CandlePack){						
						  chart_navi.core_chart.unusual_action_button.Visibility = Visibility.Collapsed;
					}						
				}
				}
			}catch(Exception){				
			}
		}

		private void set_index_manager_state(){			                        
						// The index manager button is visible only for Shanghai/Shenzhen A shares.
						if(_security.Market.IsOneOfShanghaiShenzhenStockA){
							toggle_panel.IndexManagerBtn.Visibility = Visibility.Visible;
						}else
						toggle_panel.IndexManagerBtn.Visibility = Visibility.Collapsed;

		}
		/// <summary>
		/// Funds uncheck and hide the MACD, KDJ and RSI toggles. Forex unchecks and hides the
		/// volume-type and several oscillator toggles. Quotation groups that are not Relative, and
		/// Compare groups, are otherwise left as they are. All remaining groups re-check their
		/// volume toggles without changing visibility.
		/// </summary>
		private void set_index_hide_state(){
                        if (_security.Market.IsOneOf(Markets.ShanghaiFund,
					Markets.ShenzhenFund)){							 //基金不显示 macd kdj rsi

					foreach(ChartWidget chart_navi in chart_grid.Children){
					if(chart_navi.series_pack is MacdPack || chart_navi.series_pack is KdjPack || chart_navi.series_pack is RsiPack){
						IconToggleButton tb = get_togglebutton(chart_navi);
						if(tb != null){
							tb.IsChecked = false;
							tb.Visibility = Visibility.Collapsed;
						}																	
					}
				}
				
			}	else if (_security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange)){//外汇不显示量能类指标
				foreach(ChartWidget chart_navi in chart_grid.Children){
					if(chart_navi.series_pack is VolumePack || 
                       chart_navi.series_pack is candle_volume_pack ||
                       chart_navi.series_pack is candle_amount_pack ||
                       chart_navi.series_pack is CandleOBV_Pack ||
                       chart_navi.series_pack is CandleFundBarginHuntingPack||
                       chart_navi.series_pack is CandleCapitalWarehousePack||													   
					   chart_navi.series_pack is KdjPack || 
					   chart_navi.series_pack is RsiPack || 
                      chart_navi.series_pack is CandleVrPack||
                      chart_navi.series_pack is CandleWrPack ||
                      chart_navi.series_pack is CandleBiasPack ||
                      chart_navi.series_pack is CandleAsiPack
                      ){

						IconToggleButton tb = get_togglebutton(chart_navi);
						if(tb != null){
							tb.IsChecked = false;
							tb.Visibility = Visibility.Collapsed;
						}																	
					}
				}
				
			}else if((this._is_quotation_chart_group && this._chart_style_type != ChartGroupType.Relative) || _chart_style_type == ChartGroupType.Compare){
				return;
			}else{	
				foreach(ChartWidget chart_navi in chart_grid.Children){
					if(chart_navi.series_pack is VolumePack || chart_navi.series_pack is candle_volume_pack){
						IconToggleButton tb = get_togglebutton(chart_navi);
						if(tb != null){
						tb.IsChecked = true;
						}																	
					}					
				}
			}
		}
		
		
		/// <summary>
		/// Returns the first IconToggleButton whose Name equals the pack's display_name or
		/// pack_name. The button "WR" is also matched to the display name "W&amp;R". Returns null
		/// when no button matches.
		/// </summary>
		private IconToggleButton get_togglebutton(ChartWidget chart_navi){					
			foreach(var o in toggle_panel.Children){				
				if(o is IconToggleButton){
					if((o as IconToggleButton).Name == chart_navi.series_pack.display_name || ((o as IconToggleButton).Name == chart_navi.series_pack.pack_name)){
						return (o as IconToggleButton);
					}
					else if((o as IconToggleButton).Name == "WR" && chart_navi.series_pack.display_name == "W&R"){
						return (o as IconToggleButton);
					}
				}
			}
			return null;
		}
		
		#region "趋势图title上的信息"
		/// <summary>
		/// Builds a label entry and a daily-period notice, each keyed by an empty string, and
		/// applies them with a null sender. Nothing happens when the chart has no titleConfig.
		/// </summary>
		private void set_main_title_bar_content(ChartWidget chart_navi){
			List<summary_value> lst = new List<summary_value>();
			lst.Add(new summary_value("主力  " ,BrushKeys.SecurityName,SeriesMark.null_mark,""));
			lst.Add(new summary_value("统计 : 该指标只在日线周期下有效。" , "brushes.blue", SeriesMark.null_mark,""));
			TitleBarDataNotifyEventArgs newdata = new TitleBarDataNotifyEventArgs();

			foreach(var ss in lst)
			{
				newdata.NoIndexListDataDic.Add(new KeyValuePair<string,FieldValue>("",new FieldValue(ss)));
			}
				if(chart_navi.core_chart.titleConfig != null){
				chart_navi.core_chart.titleConfig.ApplyData(null, newdata);
			}
		}

		/// <summary>
		/// The label depends on is_position. The note is the daily-period notice when is_day is
		/// false, the non-target notice when it is a day chart and show_title is true, and empty
		/// otherwise. Example: is_position=false, is_day=true, show_title=false gives 陆股通资金流 with
		/// an empty second entry.
		/// </summary>
		private void set_lgt_title_bar_content(ChartWidget chart_navi, bool is_position, bool is_day, bool show_title){
			string lgtinfo = "陆股通持股量";
			if(is_position == false){
				lgtinfo = "陆股通资金流";
			}
			string othercontentinfo = "";
			if(is_day == false){
				othercontentinfo = "该指标只在日线周期下有效。";
			}else if(show_title){
				othercontentinfo = "该个股非陆股通标的";
			}
			List<summary_value> lst = new List<summary_value>();
			lst.Add(new summary_value(lgtinfo  ,BrushKeys.SecurityName,SeriesMark.null_mark,""));
			lst.Add(new summary_value(othercontentinfo , "brushes.blue", SeriesMark.null_mark,""));
			TitleBarDataNotifyEventArgs newdata = new TitleBarDataNotifyEventArgs();

			foreach(var ss in lst)
			{
				newdata.NoIndexListDataDic.Add(new KeyValuePair<string,FieldValue>("",new FieldValue(ss)));
			}
				if(chart_navi.core_chart.titleConfig != null){
				chart_navi.core_chart.titleConfig.ApplyData(null, newdata);
			}
		}
		
		/// <summary>
		/// The pack name is shown in the security-name colour and the title text in the highlight
		/// colour. The entries are applied only when titleConfig exists.
		/// </summary>
		private void set_Formula_title_bar_content(ChartWidget chart_navi, string packname, string title){
			//走势图 自编指标浮动框更新
			List<summary_value> lst = new List<summary_value>();
			lst.Add(new summary_value(packname,BrushKeys.SecurityName ,SeriesMark.null_mark,""));                  
			lst.Add(new summary_value(title , BrushKeys.TextHighlight, SeriesMark.null_mark,""));
			TitleBarDataNotifyEventArgs newdata = new TitleBarDataNotifyEventArgs();

			foreach(var ss in lst)
			{
				newdata.NoIndexListDataDic.Add(new KeyValuePair<string,FieldValue>("",new FieldValue(ss)));
			}
			if(chart_navi.core_chart.titleConfig != null){
				chart_navi.core_chart.titleConfig.ApplyData(null, newdata);
			}
		}
		#endregion
	}
}
