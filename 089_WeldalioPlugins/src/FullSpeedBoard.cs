#define DOUBLE_CLICK_ORDER

using CommunityToolkit.Mvvm.Input;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

using bid_count_show_type = Weldalio.Sdk.bid_count_show_type;
using IQuickTipFullSpeedInterface = Weldalio.Widgets.BidAskBoard.IQuickTipFullSpeedInterface;
using IFullSpeedBoardOwner = Weldalio.Widgets.BidAskBoard.IFullSpeedBoardOwner;
using IFullSpeedQuickTip = Weldalio.Widgets.BidAskBoard.IFullSpeedQuickTip;
using security_list_base_infomation = Weldalio.Widgets.FuturePro.security_list_base_infomation;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorMouseInput = Weldalio.Sdk.BratenorMouseInput;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
namespace Weldalio.Plugins
{	
	public partial class FullSpeedBoard : Grid, ISecuritySettable, IBidAskDateReplyed, IQuickTipFullSpeedInterface
	{
		public IFullSpeedBoardOwner BidAskBoard
		{
			get;
			set;
		}
        private readonly Label[,] labels;
		private readonly ListBox listBox;
		private readonly scroll_bar_manager manager;
		private readonly NewScrollBar vertical_bar;
		public Index_sorting IndexSorting
		{
			get;
			set;
		}
		public List<Dictionary<Field, FieldValue>> cachedata
		{
			get;
			set;
		}		
		private readonly security_list_base_infomation base_info;
		private bid_count_show_type bid_count_show_type;
		private Security _security;
        private double _preClose;
        private int total;
		private uint codedecimal;
        private readonly Dictionary<int, BidAskSignPanel> mapidtosignpanel;
		public Popup BidAskPopup
		{
			get;
			set;
		}
		private int Mouse_row
		{
			get;
			set;
		}
		public Security Security 
		{
			get { return _security;}
			set
			{
				if (_security == value) return;
				_security = value;
				SetContextMenuVisibility();
			}
		}
		public bool IsDraging 
		{
			get;
			set; 
		}
		private string direct
		{
		  get  
		  { 
				if (IndexSorting == Index_sorting.ascending) return "B"; 
				else return "S";
		  }
		}
		public double PreClose
		{
			get { return _preClose; }
			set
			{
				_preClose = value;
				UpdateAllUI();
			}
		}
		private bool _is_ellipse_show;
		public bool is_ellipse_show
		{
			get { return _is_ellipse_show; }
			set
			{
				_is_ellipse_show = value;
				UpdateAllUI();
			}
		}
		private ListBoxItem LastItem { get; set; }
		private Grid LastGrid { get; set; }
		private readonly DockPanel lastdock;
		private readonly TextBlock showalltext;
		private readonly TextBlock gotoinittext;
		private readonly Border showallborder;
		private readonly Border gotoinitborder;
		private IFullSpeedQuickTip QuickTip { get; set; }

		public void RefreshMoneyHandle(bool showMoney)
		{
			SetBidCountShowType(showMoney);
			UpdateAllUI();
		}

		public void SetBidCountShowType(bool showMoney)
		{
			bid_count_show_type = showMoney
				? bid_count_show_type.secs
				: bid_count_show_type.volum;
		}

		private ContextMenu CreateBidAskContextMenu()
		{
			var newContextMenu = new ContextMenu();
			MenuItem quickBidItem = new MenuItem();
			quickBidItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.QuickBid");
			quickBidItem.Click += delegate (object sender, RoutedEventArgs e)
			{
				if (Security.Market.Equals(Markets.ShangHaiGold) && !trade_commands.instance.IsSupportShangHaiGold
					|| Security.Market.IsOneOfStockB() && !trade_commands.instance.IsSupportMarketB
					|| Security.IsShanghaiCDR() && !trade_commands.instance.IsSupportCDR)
				{
					return;
				}

				if ((listBox.SelectedItem as ListBoxItem)?.Content is Grid)
				{
					BidAskBoard.QuickXiaDanFullSpeed(
						"XD_MAIRU",
						Convert.ToInt32(labels[listBox.SelectedIndex, 0].Content),
						IndexSorting == Index_sorting.discending);
				}
				return;
			};
			newContextMenu.Items.Add(quickBidItem);

			MenuItem quickAskItem = new MenuItem();
			quickAskItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.QuickAsk");
			quickAskItem.Click += delegate (object sender, RoutedEventArgs e)
			{
				if (Security.Market.Equals(Markets.ShangHaiGold) && !trade_commands.instance.IsSupportShangHaiGold
					|| Security.Market.IsOneOfStockB() && !trade_commands.instance.IsSupportMarketB
					|| Security.IsShanghaiCDR() && !trade_commands.instance.IsSupportCDR)
				{
					return;
				}

				if ((listBox.SelectedItem as ListBoxItem)?.Content is Grid)
				{
					BidAskBoard.QuickXiaDanFullSpeed(
						"XD_MAICHU",
						Convert.ToInt32(labels[listBox.SelectedIndex, 0].Content),
						IndexSorting == Index_sorting.discending);
				}
				return;
			};
			newContextMenu.Items.Add(quickAskItem);

			return newContextMenu;
		}

		private void SetContextMenuVisibility()
		{
			var visibility = Visibility.Visible;
			if (_security.Market.IsOneOfStockB() && !trade_commands.instance.IsSupportMarketB)
			{
				visibility = Visibility.Collapsed;
			}
			if (listBox != null && listBox.ContextMenu != null)
			{
				listBox.ContextMenu.Visibility = visibility;
				listBox.ContextMenu.IsOpen = false;
			}
		}
		private void UpdateAllUI()
		{
			UpdateUI(cachedata);
		}

		private void FullSpeedBoard_MouseLeave(object sender, MouseEventArgs e)
		{
			if (IsDraging)
				return;
			manager.m_visible = Visibility.Collapsed;
		}
		private void FullSpeedBoard_MouseEnter(object sender, MouseEventArgs e)
		{
			if (IsDraging)
				return;
			manager.m_visible = Visibility.Visible;
		}

		public void Cache_UpdateUIPushChanged()
		{
			Dispatcher.Invoke(() =>
			{			
				if (IndexSorting == Index_sorting.discending)
				{ 
					if (cachedata.Count + 1 != total)
					{ 
						int change = cachedata.Count + 1 - total;
						set_scrollbar_value(base_info.visible_begin + change);
					}
				}
				total = cachedata.Count + 1;	
				if (total < 10)
				{ 
					manager.m_visible = Visibility.Collapsed;
					manager.max_value = 0;
				}
				else
				{
					manager.m_visible = IsMouseOver ? Visibility.Visible : Visibility.Collapsed;
					manager.max_value = total - 10;
				}
				UpdateAllUI();
				showalltext.Text = Languages.GetCurrentLanguageText(IndexSorting == Index_sorting.discending ? $"卖盘共{cachedata.Count}档,点击查看全部>>" : $"买盘共{cachedata.Count}档,点击查看全部>>");
			});
		}

		public void Cache_UpdateUIChanged()
		{
			Dispatcher.Invoke(() =>
			{
				PreClose = 0;
				total = cachedata.Count + 1;
				if (total < 10)
				{
					manager.m_visible = Visibility.Collapsed;
					manager.max_value = 0;
				}
				else
				{
					manager.m_visible = IsMouseOver ? Visibility.Visible : Visibility.Collapsed;
					manager.max_value = total - 10;
				}
				manager.scroll_value = IndexSorting == Index_sorting.discending ? manager.max_value : 0;
				codedecimal = collection_profile.GetCodeDecimal(Security);
				showalltext.Text = Languages.GetCurrentLanguageText(IndexSorting == Index_sorting.discending ? $"卖盘共{cachedata.Count}档,点击查看全部>>" : $"买盘共{cachedata.Count}档,点击查看全部>>");
				showallborder.Visibility = Visibility.Collapsed;
				gotoinitborder.Visibility = Visibility.Collapsed;
			});
		}

		private void init_dockandtext()
		{
			var baseline = new TextBlock();
			baseline.SetFontSizeKey(FontKeys.Smaller);
			baseline.set_ui_text("BidAskBoard.BaseLine"); ;
			baseline.SetForegroundKey(BrushKeys.Gray6);

			var line1 = new Line() { X1 = 0, Y1 = 0, X2 = 36, Y2 = 0, StrokeThickness = 1, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
			line1.Stroke = new LinearGradientBrush(new GradientStopCollection(new[] {new GradientStop()
				{
					Color = Theme.SolidColorBrushes[BrushKeys.F1].Color,
					Offset = 0
				},
				new GradientStop()
				{
					Color = Theme.SolidColorBrushes[BrushKeys.L2].Color,
					Offset = 1
				}
			})) 
			{
				StartPoint = new Point(0, 0),
				EndPoint = new Point(1, 0),
			};

			var line2 = new Line() { X1 = 0, Y1 = 0, X2 = 36, Y2 = 0, StrokeThickness = 1, Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
			line2.Stroke = new LinearGradientBrush(new GradientStopCollection(new[] {new GradientStop()
				{
					Color = Theme.SolidColorBrushes[BrushKeys.L2].Color,
					Offset = 0
				},
				new GradientStop()
				{
					Color = Theme.SolidColorBrushes[BrushKeys.F1].Color,
					Offset = 1
				}
			}))
			{
				StartPoint = new Point(0, 0),
				EndPoint = new Point(1, 0),
			};
			lastdock.AddChild(line1);
			lastdock.AddChild(baseline);
			lastdock.AddChild(line2);
			showalltext.SetFontSizeKey(FontKeys.Smaller);
			showalltext.SetForegroundKey(BrushKeys.Gray8);
			showallborder.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F4, OpacityKeys.Opacity8));
			showallborder.VerticalAlignment = IndexSorting == Index_sorting.discending ? VerticalAlignment.Top : VerticalAlignment.Bottom;
			showallborder.PreviewMouseLeftButtonDown += (sender, e) => 
			{
				Level2Window.FiveHundredWindow.ShowFiveHundred(Security, (FrameworkElement)BidAskBoard);
			};
			gotoinittext.SetFontSizeKey(FontKeys.Smaller);
			gotoinittext.SetForegroundKey(BrushKeys.Gray8);
			gotoinitborder.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F4, OpacityKeys.Opacity8));
			gotoinitborder.VerticalAlignment = IndexSorting == Index_sorting.ascending ? VerticalAlignment.Top : VerticalAlignment.Bottom;
			gotoinittext.set_ui_text("BidAskBoard.Return");
			gotoinitborder.PreviewMouseLeftButtonDown += delegate
			{
				manager.scroll_value = IndexSorting == Index_sorting.discending ? manager.max_value : 0;
				gotoinitborder.Visibility = Visibility.Collapsed;
			};
		}		

		private void OnHandleListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
#if (DOUBLE_CLICK_ORDER && !SPORTS_VERSION)

			if (Security.Market.Equals(Markets.ShangHaiGold) && !trade_commands.instance.IsSupportShangHaiGold
				|| Security.Market.IsOneOfStockB() && !trade_commands.instance.IsSupportMarketB
				|| Security.IsShanghaiCDR() && !trade_commands.instance.IsSupportCDR)
			{
				return;
			}

			if ((listBox.SelectedItem as ListBoxItem)?.Content is Grid)
			{
				BidAskBoard.QuickXiaDanFullSpeed(
					IndexSorting == Index_sorting.discending ? "XD_MAIRU" : "XD_MAICHU",
					Convert.ToInt32(labels[listBox.SelectedIndex, 0].Content),
					IndexSorting == Index_sorting.discending);
			}
#endif
		}

		private void InitListbox()
		{
			listBox.MouseDoubleClick += OnHandleListBoxMouseDoubleClick;
			listBox.MouseLeave += ListBox_MouseLeave;
			listBox.BorderThickness = new Thickness(1, 0, 0, 0);
			listBox.SetBorderBrushKey(BrushKeys.L2);
			listBox.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
			listBox.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
			listBox.SetValue(ScrollViewer.CanContentScrollProperty, false);
			if (Helpers.GetSpecialConfig(Functions.BidAskBoard_GetInfo, true))
			{				
				listBox.ContextMenu = CreateBidAskContextMenu();
			}
			LabelConfig labelconfig = new LabelConfig(double.NaN, false, FieldValueColor.Default, FieldValueFormat.ColorOnly, FieldValueColor.Black, false);
			labelconfig.TextAlignment = TextAlignment.Right;

			labelconfig.fontsize = Theme.Fonts.Smaller;
			labelconfig.FontSizeKey = FontKeys.Smaller;
			for (int i = 0; i < 10; i++)
			{ 
				int row = i;
				var grid = new Grid();
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(24.0, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(64.0, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(72.0, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(8.0, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(64.0, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(64.0, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Auto) });
				grid.SizeChanged += (sender, e) =>
				{
					if (e.HeightChanged)
					{
						lastdock.Height = e.NewSize.Height;
						showallborder.Height = e.NewSize.Height + 1;
						gotoinitborder.Height = e.NewSize.Height + 1;
					}
					if (e.WidthChanged)
					{
						if (BidAskBoard.ActualWidth > 350)
						{
							grid.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
							grid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
							grid.ColumnDefinitions[2].Width = new GridLength(68, GridUnitType.Star);
							grid.ColumnDefinitions[3].Width = new GridLength(12, GridUnitType.Star);
							grid.ColumnDefinitions[4].Width = new GridLength(64, GridUnitType.Star);
							grid.ColumnDefinitions[5].Width = new GridLength(64, GridUnitType.Star);
						}
						else if (BidAskBoard.ActualWidth < 240)
						{
							grid.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
							grid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
							grid.ColumnDefinitions[2].Width = new GridLength(64, GridUnitType.Star);
							grid.ColumnDefinitions[3].Width = new GridLength(16, GridUnitType.Star);
							grid.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Pixel);
							grid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Pixel);
						}
						else
						{
							grid.ColumnDefinitions[0].Width = new GridLength(24, GridUnitType.Star);
							grid.ColumnDefinitions[1].Width = new GridLength(64, GridUnitType.Star);
							grid.ColumnDefinitions[2].Width = new GridLength(68, GridUnitType.Star);
							grid.ColumnDefinitions[3].Width = new GridLength(12, GridUnitType.Star);
							grid.ColumnDefinitions[4].Width = new GridLength(64, GridUnitType.Star);
							grid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Pixel);
						}
					}
				};
				for (int column = 0; column < 6; column++)
				{
					labels[i, column] = new Label() { VerticalAlignment = VerticalAlignment.Center };
					switch (column)
					{
						case 0:
							labels[i, column].HorizontalAlignment = HorizontalAlignment.Left;
							labels[i, column].Margin = new Thickness(4.0, 0, 0, 0);
							break;
						case 1:
							labels[i, column].HorizontalAlignment = HorizontalAlignment.Right;
							labels[i, column].Margin = new Thickness(0.0, 0, 4, 0.0);
							break;
						case 2:
							labels[i, column].HorizontalAlignment = HorizontalAlignment.Right;
							labels[i, column].SetForegroundKey(BrushKeys.DataFieldValue);
							labels[i, column].Margin = new Thickness(0, 0, 4, 0.0);
							var new_label = new Label
							{
								Margin = new Thickness(0, -1, 0, 0),
								HorizontalContentAlignment = HorizontalAlignment.Center,
								VerticalAlignment = VerticalAlignment.Center
							};
							update_label_layout(new_label, labelconfig);
						    var signpanel = new BidAskSignPanel()
						    {
						        MinWidth = 20,
						        MinHeight = 16,
						        Margin = new Thickness(0),
						        Visibility = Visibility.Collapsed,
						        HorizontalAlignment = HorizontalAlignment.Left,
						    };

						    signpanel.HorizontalAlignment = HorizontalAlignment.Left;

						    var border = new Border
						    {
						        CornerRadius = new CornerRadius(2),
						        BorderThickness = new Thickness(1),
						        Background = System.Windows.Media.Brushes.Transparent,
						        Child = new_label,
						    };

						    signpanel.AddChild(border, Dock.Right);
						    if (IndexSorting == Index_sorting.ascending)
						    {
						        border.SetBorderBrushKey(BrushKeys.DataRise);
						        new_label.SetForegroundKey(BrushKeys.DataRise);
						        signpanel.IconResource = "DrawingGroup.BuyFlag";
						        mapidtosignpanel[i] = signpanel;
						    }
						    else
						    {
						        border.SetBorderBrushKey(BrushKeys.DataFall);
						        new_label.SetForegroundKey(BrushKeys.DataFall);
						        signpanel.IconResource = "DrawingGroup.SellFlag";
						        mapidtosignpanel[i] = signpanel;
						    }
						    
							grid.AddChild(signpanel, column: column);
							break;
						case 3:
							labels[i, column].HorizontalAlignment = HorizontalAlignment.Center;
							labels[i, column].Visibility = Visibility.Hidden;
							labels[i, column].HorizontalContentAlignment = HorizontalAlignment.Center;
							var LabelClip = labels[i, column];
							var ellipse = new WeldalioRoundButton { Width = 12, Height = 12, InsideRoundRadius = 6, OutsideRoundRadius = 12, VerticalAlignment = VerticalAlignment.Center };
							if (IndexSorting == Index_sorting.discending)
							{
								ellipse.SetBackgroundKey(BrushKeys.DataFall);
							}
							else
							{
								ellipse.SetBackgroundKey(BrushKeys.DataRise);
							}
							LabelClip.Content = ellipse;
							LabelClip.PreviewMouseLeftButtonDown += (sender, e) => 
							{
								if (is_ellipse_show)
								{
									BidAskBoard.IfShowEllipse = true;
									BidAskBoard.MouselocateY = e.GetPosition(null).Y;
									BidAskBoard.MouselocateX = e.GetPosition(null).X;
									BidAskBoard.TransferTitleEvent(Security);
									if (ellipse.BindingContext != null)
									{
										BidAskBoard.TransferEvent(new object[] { ellipse.BindingContext, ellipse.BindingContextRowIndex, ellipse.BindingContextColumnIndex });
									}

									e.Handled = true;
								}
							};
							break;
						case 5:
							labels[i, column].HorizontalAlignment = HorizontalAlignment.Right;
							labels[i, column].Margin = new Thickness(0.0, 0, 4, 0.0);
							labels[i, column].SetFontSizeKey(FontKeys.Small);
							labels[i, column].SetForegroundKey(BrushKeys.Gray8);
							break;
						default:
							break;
					}
					grid.AddChild(labels[i, column], column: column);
				}
				var item = new ListBoxItem() { HorizontalContentAlignment = HorizontalAlignment.Stretch, Content = grid, };
				item.MouseEnter += (sender, e) =>
				{
					if (IsDraging)
						return;
					Mouse_row = row;
					var fw = sender as FrameworkElement;
					if (QuickTip != null)
					{
						QuickTip.FullSpeedService = this;
						if (item.Content != lastdock)
							QuickTip.ShowFullSpeedStack(fw, Convert.ToInt32(labels[Mouse_row, 0].Content));
					}

					object m_content = labels[Mouse_row, 0].Content;
					if (m_content != null)
					{
                        WeldalioBratenor.Current.SendActionNew(25175, WeldalioBratenor.NoneKey, new BratenorMouseInput() { Left_value = BratenorUserInput.MouseMoveOn }, "个股", "盘口", "买卖档位", m_content.ToString());
					}
				};
				item.SetResourceReference(ListBoxItem.TemplateProperty, "SpListBoxItemTemplate");
				item.Padding = ThickNessHelper.zero;
				if ((i == 9 && IndexSorting == Index_sorting.ascending) || (i == 0 && IndexSorting == Index_sorting.discending))
				{
					LastItem = item;
					LastGrid = grid;
				}
				listBox.Items.Add(item);
			}
		}
		private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// e.delta 负数向下滚动
			int delta = e.Delta < 0 ? 20 : 19;
			// delta 19是向上滚动，20是向下滚动
			if (delta == 19)
			{
				set_scrollbar_value(Math.Max(0, base_info.visible_begin - 1));
				showallborder.Visibility = IndexSorting == Index_sorting.discending && base_info.visible_begin > 0 ? Visibility.Visible : Visibility.Collapsed;
				gotoinitborder.Visibility = IndexSorting == Index_sorting.ascending && base_info.visible_begin > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
			else
			{
				int totalcount = base_info.total_count;
				// if the last up data item has already displayed it in the list box
				if (base_info.visible_begin + base_info.visible_count > totalcount - 1)
				{
					e.Handled = true;
					return;
				}
				set_scrollbar_value(Math.Max(0, base_info.visible_begin + 1));
				showallborder.Visibility = IndexSorting == Index_sorting.ascending && base_info.visible_begin < cachedata.Count - 9 ? Visibility.Visible : Visibility.Collapsed;
				gotoinitborder.Visibility = IndexSorting == Index_sorting.discending && base_info.visible_begin < cachedata.Count - 9 ? Visibility.Visible : Visibility.Collapsed;

			}
			e.Handled = true;

		}

		private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Up)
			{
				if (listBox.SelectedIndex != 0 && listBox.SelectedIndex > 0)
				{
					listBox.SelectedIndex--;
					e.Handled = true;
					return;
				}
				else if (listBox.SelectedIndex == 0)
				{
					set_scrollbar_value(Math.Max(0, base_info.visible_begin - 1));
					listBox.SelectedIndex = 0;
					e.Handled = true;
					return;
				}
			}
			else if (e.Key == Key.Down)
			{
				if (listBox.SelectedIndex < (base_info.visible_count) - 1)
				{
					if (base_info.visible_begin + listBox.SelectedIndex >= base_info.total_count - 1)
					{
						e.Handled = true;
						return;
					}
					listBox.SelectedIndex++;
					e.Handled = true;
					return;
				}
				else if (listBox.SelectedIndex == base_info.visible_count - 1)
				{
					if (base_info.visible_begin + base_info.visible_count > base_info.total_count - 1)
					{
						e.Handled = true;
						return;
					}
					set_scrollbar_value(base_info.visible_begin + 1);
					listBox.SelectedIndex = base_info.visible_count - 1;
					e.Handled = true;
					return;
				}
			}
			else if (e.Key == Key.PageUp)
			{
				if (base_info.visible_begin < base_info.visible_count)
				{
					set_scrollbar_value(0);
					listBox.SelectedIndex = 0;
					e.Handled = true;
					return;
				}
				set_scrollbar_value(Math.Max(0, base_info.visible_begin - base_info.visible_count));
				e.Handled = true;
			}
			else if (e.Key == Key.PageDown)
			{
				if (base_info.visible_begin < base_info.total_count - base_info.visible_count)
				{
					set_scrollbar_value(base_info.visible_begin + base_info.visible_count);
					e.Handled = true;
					return;
				}
				else
				{ 
					set_scrollbar_value(base_info.total_count - 10);
					listBox.SelectedIndex = base_info.visible_count - 1;
					e.Handled = true;
				}
			}
		}

		private void set_scrollbar_value(int value)
		{
			if (value >= 0)
			{
				base_info.visible_begin = value;
				manager.scroll_value = value;
			}
		}

		private void init_bar()
		{
			vertical_bar.DataContext = manager;
			vertical_bar.Orientation = Orientation.Vertical;
			vertical_bar.SmallChange = 1;

			var h5 = new Binding($"m_visible");
			vertical_bar.SetBinding(VisibilityProperty, h5);
			var whwhwh = new Binding("scroll_value") { Mode = BindingMode.TwoWay };
			vertical_bar.SetBinding(ScrollBar.ValueProperty, whwhwh);

			var h2 = new Binding("portview_size");
			vertical_bar.SetBinding(ScrollBar.ViewportSizeProperty, h2);

			var h3 = new Binding("max_value");
			vertical_bar.SetBinding(ScrollBar.MaximumProperty, h3);

			vertical_bar.LayoutUpdated += new EventHandler(OnLayoutUpdated);
			vertical_bar.ValueChanged += Vertical_bar_ValueChanged;
		}
		private void Vertical_bar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			this.base_info.visible_begin = (int)vertical_bar.Value;
			UpdateAllUI();
		}
		private void OnLayoutUpdated(object o, EventArgs e)
		{
			if (vertical_bar.Track != null && vertical_bar.Track.Thumb != null)
			{
				if (vertical_bar.Track.IncreaseRepeatButton != null)
				{
					vertical_bar.LayoutUpdated -= OnLayoutUpdated;

				}
				if (vertical_bar.Track.DecreaseRepeatButton != null)
				{
					vertical_bar.LayoutUpdated -= OnLayoutUpdated;
				}
			}
		}

		private static void update_label_layout(Label new_label, LabelConfig label_config)
		{
			if (!double.IsNaN(label_config.Width))
			{
				new_label.Width = label_config.Width;
			}
			new_label.SetFontSizeKey(label_config.FontSizeKey);

			new_label.Tag = label_config;

			if (label_config.is_show_tip && label_config.tooltip != null)
			{
				new_label.ToolTip = label_config.tooltip;
			}
		}
		public List<Dictionary<Field, FieldValue>> GetDataCach()
		{
			return cachedata;
		}

	    public void RefreshBidAskSigns()
	    {
	        SetBidAskSignPanel();
	    }

	    private void SetBidAskSignPanel()
		{
		    var count = listBox.Items.Count;
            for (int row = 0; row < count; row++)
			{
				BidAskSignPanel panel;
			    if (mapidtosignpanel.TryGetValue(row, out panel) && panel != null)
			    {
			        var visibility = Visibility.Collapsed;
			        double price = double.NaN;
			        string tooltip = null;
			        string wtsl = string.Empty;
			        TradeHandicapData handicapRow = null;
			        if (!labels[row, 1].Content.IsBad())
			        {
			            price = labels[row, 1].Content.ValueAsDouble();
			            var handicapData = TradePointManager.instance.GetHandicapData(Security, price, direct);
			            if (handicapData != null && !double.IsNaN(price))
			            {
			                visibility = Visibility.Visible;
			                tooltip = handicapData.tooltip;
			                handicapRow = handicapData;
			                wtsl = handicapData.wtsl.ToString();
			            }
			        }

			        panel.Visibility = visibility;
			        panel.Price = price;
			        panel.ToolTip = tooltip;
			        panel.HandicapData = handicapRow;

			        var label = panel.GetFirstVisualChild<Label>();
			        if(label != null && Security.Market.Info.ShareCountPerUnit != 0)
			            label.Content = wtsl.ValueAsDouble() / Security.Market.Info.ShareCountPerUnit;
			    }
			}
		}
		
		private void FullSpeedBoard_Loaded(object sender, RoutedEventArgs e)
		{
			this.QuickTip = this.BidAskBoard.GetQuickTip();
		}

		private void ListBox_MouseLeave(object sender, MouseEventArgs e)
		{
			QuickTip?.HideTip();
		}
    }
}
