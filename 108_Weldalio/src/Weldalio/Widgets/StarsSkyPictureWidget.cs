/*
 * Draws a scatter chart of securities for a WPF dashboard widget. Each security's x, y, colour and
 * size come from the quote or question-based fields picked in the left-hand menus. Assigning
 * Securities starts do_request, which fetches realtime and optional iwencai values, builds
 * security_data rows and computes padded axis ranges into fullData. FillData draws only after both
 * the data reply (is_data_replied) and the tick that stops `timer` (is_timer_end) have happened,
 * in either order. Strategy blocks with no cached members are resolved through a text query. That
 * query retries on retry_timer every 2 seconds for up to 8 extra attempts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;
using System.Timers;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.UI.Controls;
using Module.StarsSkyPicture;
using ReplyData = Weldalio.Sdk.ReplyData;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
using BlockMenu = Weldalio.CompositeControl.BlockMenu;
using BlockMenuType = Weldalio.CompositeControl.BlockMenuType;
using Weldalio.Util;
using Weldalio.Core.DataModel;
using Weldalio.Table;
using Weldalio.Core.Common;
using Weldalio.DataVisualization;
using Weldalio.Widgets.StarSkyChart;
using Weldalio.Widgets.StarSkyChart.Dto;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using System.Runtime.CompilerServices;

namespace Weldalio.Widgets;

public partial class StarsSkyPictureWidget: Widget, ISecuritiesSettable, IBlockSettable
{
	/// <summary>
	/// Always reports true; assignments are accepted and discarded.
	/// </summary>
	public override bool isLogicSealMember
	{
		get
		{
			return true;
		}
		set
		{
		}
	}

	/// <summary>
	/// Colour and size extremes from the last SetColorAndSizeValue pass; null when no remaining row
	/// has that value.
	/// </summary>
	private double? maxColor;

	private double? minColor;

	private double? maxSize;

	private double? minSize;

	/// <summary>
	/// Loading handshake: do_request clears both flags, then FillData runs from whichever of
	/// LoadingTimer_Tick or the data reply comes second.
	/// </summary>
	private bool is_timer_end;

	private bool is_data_replied;

	/// <summary>
	/// Set before each user-driven request; an empty first reply then schedules one more try
	/// through dispatcherTimer instead of showing zero rows.
	/// </summary>
	private bool is_first_request;

	private double LeftColumnWidth;

	private DispatcherTimer retry_timer;

	/// <summary>
	/// Counts retry_timer ticks since the last query result; reset to 0 when a result arrives or
	/// the retries run out.
	/// </summary>
	private ushort retry_timer_count;

	private string retry_name;

	/// <summary>
	/// Last successful chart data with padded ranges; null until a non-empty reply and after a
	/// later empty one.
	/// </summary>
	private full_security_data fullData;

	private Grid leftGird;

	private Grid rightGrid;

	private InnerCanvas innerCanvas;

	private OutCanvas outCanvas;

	private RefeshCanvas refreshCanvas;

	private DockPanel mainPanel;

	private string operationText;

	private TextBlock operationTextBlock;

	private CheckBox namecheckBox;

	private CheckBox axischeckBox;

	private ColorBar colorbar;

	private RadarListBox enemies;

	private DispatcherTimer timer;

	private Border leftBoder;

	private WeldalioSvgSecondaryBorderButton myComboxBtn;

	private WeldalioSvgSecondaryBorderButton xComboxBtn;

	private WeldalioSvgSecondaryBorderButton yComboxBtn;

	private WeldalioSvgSecondaryBorderButton colorComboxBtn;

	private WeldalioSvgSecondaryBorderButton sizeComboxBtn;

	private TransparentButton setButton;

	private DispatcherTimer dispatcherTimer;

	private TextBlock nameTextBlock;

	private List<Field> fields;

	private List<Block> blockList;

	/// <summary>
	/// Field chosen for each chart dimension plus its menu type; a null field means the dimension
	/// is not requested or is cleared.
	/// </summary>
	private (StarSkyMenuType type, Field field) xField;

	private (StarSkyMenuType type, Field field) yField;

	private (StarSkyMenuType type, Field field) colorField;

	private (StarSkyMenuType type, Field field) sizeField;

	private ICollection<Security> _securities { get; set; }
	/// <summary>
	/// The setter stores the list even while the widget is hidden, so DoDataStart or the refresh
	/// button can use it later. The colour bar is hidden until FillData shows it again.
	/// </summary>
	public ICollection<Security> Securities
	{
		get
		{
			return this._securities;
		}
		set
		{
			this._securities = value;
			colorbar.Visibility = Visibility.Collapsed;
			if (!base.IsVisible)
			{
				return;
			}
			// With no extra fields or no securities, nothing is requested and the chart layers are
			// hidden.
			if (this.fields.Count == 0 || this._securities.Count == 0)
			{
				enemies.Visibility = Visibility.Collapsed;
				outCanvas.Visibility = Visibility.Collapsed;
				innerCanvas.Visibility = Visibility.Collapsed;
				nameTextBlock.Text = Languages.GetCurrentLanguageText("数据量：0");
			}
			else
			{
				is_first_request = true;
				do_request();
			}
		}
	}

	/// <summary>
	/// The getter always returns default; the setter only updates the source button and the
	/// caption, without loading any securities.
	/// </summary>
	Block IBlockSettable.Block
	{
		get
		{
			return default;
		}
		set
		{
			myComboxBtn.Content = value.name;
			operationTextBlock.Text = string.Format(operationText, myComboxBtn.Content.ToString());
		}
	}

	/// <summary>
	/// Builds the layout. The top bar is docked first so it spans the full width, then the left
	/// settings column, then the right chart area. Because the right border is the last child, the
	/// DockPanel fills the remaining space with it.
	/// </summary>
	private void InitMainGrid()
	{
		this.InitOperationBarGrid();
		leftBoder.SetBorderBrushKey(BrushKeys.L1);
		leftBoder.Child = leftGird;
		Grid.SetColumn(leftBoder, 0);
		mainPanel.AddChild(leftBoder, Dock.Left);
		InitLeftGrid();
		Border technologyInfoBottom = new Border
		{
			Margin = new Thickness(0, 0, 0, 8)
		};
		Border interactiveInfoBottom = new Border
		{
			Margin = new Thickness(0, 0, 0, 0)
		};
		technologyInfoBottom.SetBorderBrushKey(BrushKeys.L1);
		interactiveInfoBottom.SetBorderBrushKey(BrushKeys.L1);
		// Row 0 holds the chart; row 1 holds the colour bar and starts at zero height.
		// OperationChanged widens it to 80 px when a colour field is chosen.
		rightGrid.RowDefinitions.Add(new RowDefinition
		{
			Height = new GridLength(500.0, GridUnitType.Star)
		});
		rightGrid.RowDefinitions.Add(new RowDefinition
		{
			Height = new GridLength(0.0, GridUnitType.Star)
		});
		// The four layers are stacked in one grid cell, so visibility toggles decide which one
		// shows: the chart canvases, or enemies while loading.
		Grid innerGrid = new Grid();
		innerGrid.Children.Add(innerCanvas);
		innerGrid.Children.Add(outCanvas);
		innerGrid.Children.Add(refreshCanvas);
		innerGrid.Children.Add(enemies);
		technologyInfoBottom.Child = innerGrid;
		rightGrid.Children.Add(technologyInfoBottom);
		Grid.SetRow(technologyInfoBottom, 0);
		DockPanel outDock = new DockPanel();
		outDock.Children.Add(colorbar);
		interactiveInfoBottom.Child = outDock;
		rightGrid.Children.Add(interactiveInfoBottom);
		Grid.SetRow(interactiveInfoBottom, 1);
		Border rightBorder = new Border
		{
			Margin = new Thickness(0.0),
			BorderThickness = new Thickness(1.0)
		};
		rightBorder.SetBorderBrushKey(BrushKeys.L1);
		Grid.SetColumn(rightBorder, 1);
		rightGrid.Margin = new Thickness(2.0);
		rightBorder.Child = rightGrid;
		mainPanel.AddChild(rightBorder, Dock.Right);
		this.InitRightGridEvent();
		// Clicking the collapse label restores the width saved by CreatSettingMenu. It then passes
		// nulls to the canvas mouse-up handler.
		refreshCanvas.RightCollasplabel.MouseLeftButtonDown += delegate
		{
			leftBoder.Width = LeftColumnWidth;
			refreshCanvas.RightCollasplabel.Visibility = Visibility.Collapsed;
			innerCanvas.MouseLeftButtonUpEvent(null, null);
		};
		// Reassigning the same collection re-runs the setter and therefore a full new request.
		refreshCanvas.RefreshButton.Click += delegate
		{
			this.Securities = this._securities;
		};
	}

	private void InitOperationBarGrid()
	{
		Border border = new Border
		{
			BorderThickness = new Thickness(0.0, 0.0, 0.0, 1.0),
			Height = 30.0
		};
		border.SetBorderBrushKey(BrushKeys.L1);
		DockPanel panel = new DockPanel
		{
			LastChildFill = false
		};
		setButton.Content = new WeldalioIcon("System.Setting");
		setButton.SetResourceReference(FrameworkElement.ToolTipProperty, "Setting.Setting");
		setButton.SetFontSizeKey(FontKeys.Normal);
		((ButtonBase)setButton).Click += this.CreatSettingMenu;
		// operationText is a format string with one placeholder; every caption update fills it
		// with the current source name.
		operationTextBlock.Text = string.Format(operationText, Languages.GetCurrentLanguageText("自选股", false, false));
		DockPanel.SetDock(operationTextBlock, Dock.Left);
		DockPanel.SetDock(setButton, Dock.Right);
		panel.Children.Add(operationTextBlock);
		panel.Children.Add(setButton);
		border.Child = panel;
		mainPanel.AddChild(border, Dock.Top);
	}

	private void InitLeftGrid()
	{
		StackPanel panel = new StackPanel();
		this.InitFirstRowDefinition(panel);
		this.InitSecondRowDefinition(panel);
		this.InitForthRowDefinition(panel);
		leftGird.Children.Add(panel);
	}

	private void InitFirstRowDefinition(StackPanel panel)
	{
		Label label = new Label
		{
			Height = 25.0,
			VerticalAlignment = VerticalAlignment.Center,
			Padding = new Thickness(10.0, 0.0, 0.0, 0.0)
		};
		label.set_ui_text("StarSky.DataArea");
		label.SetBackgroundKey(BrushKeys.F3);
		nameTextBlock.SetForegroundKey(BrushKeys.C2);
		Grid grid = new Grid
		{
			Margin = new Thickness(1.0, 0.0, 0.0, 0.0)
		};
		grid.Children.Add(myComboxBtn);
		myComboxBtn.Content = Languages.GetCurrentLanguageText("自选股", false, false);
		nameTextBlock.SetForegroundKey(BrushKeys.C2);
		this.InitMyComboxBtn();
		panel.Children.Add(label);
		panel.Children.Add(grid);
		panel.Children.Add(nameTextBlock);
	}

	private void InitSecondRowDefinition(StackPanel stackPanel)
	{
		// YList is the same list object as XList. Colour adds a clear entry to its own copy, and
		// size offers only two measures plus the clear entry.
		List<CoordinateMenuItemDto> XList = new List<CoordinateMenuItemDto>
		{
			StarSkyPictureManager.Instance.RisePercentageMenuInfo,
			StarSkyPictureManager.Instance.ChangeHandsMenuInfo,
			StarSkyPictureManager.Instance.MarketValueMenuInfo,
			StarSkyPictureManager.Instance.PERatioMenuInfo,
			StarSkyPictureManager.Instance.NetProfitMenuInfo,
			StarSkyPictureManager.Instance.OperatingIncomeInfo
		};
		List<CoordinateMenuItemDto> YList = XList;
		List<CoordinateMenuItemDto> ColorList = new List<CoordinateMenuItemDto>
		{
			StarSkyPictureManager.Instance.RisePercentageMenuInfo,
			StarSkyPictureManager.Instance.ChangeHandsMenuInfo,
			StarSkyPictureManager.Instance.MarketValueMenuInfo,
			StarSkyPictureManager.Instance.PERatioMenuInfo,
			StarSkyPictureManager.Instance.NetProfitMenuInfo,
			StarSkyPictureManager.Instance.OperatingIncomeInfo
		};
		ColorList.Add(new CoordinateMenuItemDto
		{
			Header = Languages.GetCurrentLanguageText("清除内容")
		});
		List<CoordinateMenuItemDto> SizeList = new List<CoordinateMenuItemDto>
		{
			StarSkyPictureManager.Instance.ChangeHandsMenuInfo,
			StarSkyPictureManager.Instance.MarketValueMenuInfo
		};
		SizeList.Add(new CoordinateMenuItemDto
		{
			Header = Languages.GetCurrentLanguageText("清除内容")
		});
		Label label = new Label
		{
			Height = 25.0,
			VerticalAlignment = VerticalAlignment.Center,
			Padding = new Thickness(10.0, 0.0, 0.0, 0.0)
		};
		label.set_ui_text("StarSky.Coordinate");
		label.SetBackgroundKey(BrushKeys.F3);
		DockPanel DockPanel_X = this.InitCoordinateCombox("StarSky.Xaxis", xComboxBtn, XList);
		DockPanel DockPanel_Y = this.InitCoordinateCombox("StarSky.Yaxis", yComboxBtn, YList);
		DockPanel DockpPanel_Color = this.InitCoordinateCombox("StarSky.Color", colorComboxBtn, ColorList);
		DockPanel DockpPanel_Size = this.InitCoordinateCombox("StarSky.Size", sizeComboxBtn, SizeList);
		// Default picks: colour off ("--"), x and y set to two rise-percentage options, size set
		// to total market value. These are only button labels; xField and the other fields stay
		// unset until a menu click.
		colorComboxBtn.Content = "--";
		xComboxBtn.ContentKey = "StarSky.RisePercentage.ZHANGDIFU_5D";
		yComboxBtn.ContentKey = "StarSky.RisePercentage.ZHANGDIFU_10D";
		sizeComboxBtn.ContentKey = "StarSky.MarketValue.AllValue";
		stackPanel.Children.Add(label);
		stackPanel.Children.Add(DockPanel_X);
		stackPanel.Children.Add(DockPanel_Y);
		stackPanel.Children.Add(DockpPanel_Color);
		stackPanel.Children.Add(DockpPanel_Size);
	}

	private void InitForthRowDefinition(StackPanel stackPanel)
	{
		stackPanel.Children.Add(namecheckBox);
		stackPanel.Children.Add(axischeckBox);
		outCanvas.namecheckbox = namecheckBox;
		outCanvas.starsSkyWidget = this;
		innerCanvas.sup_visual.axischeckBox = axischeckBox;
		// Names are shown only for points whose ellipse at the same index is visible. This relies
		// on list_textblock and list_Ellipse being index-aligned.
		namecheckBox.Checked += delegate
		{
			int i = 0;
			foreach (TextBlock item in outCanvas.list_textblock)
			{
				if (outCanvas.list_Ellipse[i].IsVisible)
				{
					item.Visibility = Visibility.Visible;
				}
				i++;
			}
		};
		namecheckBox.Unchecked += delegate
		{
			foreach (TextBlock item in outCanvas.list_textblock)
			{
				item.Visibility = Visibility.Collapsed;
			}
		};
		// Both states simply replot the current data; the canvas reads axischeckBox itself to
		// decide how to draw.
		axischeckBox.Checked += delegate
		{
			if (fullData != null)
			{
				innerCanvas.startplot(fullData);
			}
		};
		axischeckBox.Unchecked += delegate
		{
			if (fullData != null)
			{
				innerCanvas.startplot(fullData);
			}
		};
	}

	/// <summary>
	/// Builds a menu entry whose single child hosts a BlockMenu panel. Concept and industry get
	/// width 600, region 250, and any other type keeps 250 with an empty title.
	/// </summary>
	private MenuItem InitQuotationComboxBtn(BlockMenuType type)
	{
		double num = 250.0;
		string titleText = string.Empty;
		switch (type)
		{
		case BlockMenuType.Concept:
			titleText = Languages.GetCurrentLanguageText("概念");
			num = 600.0;
			break;
		case BlockMenuType.Industry:
			titleText = Languages.GetCurrentLanguageText("行业");
			num = 600.0;
			break;
		case BlockMenuType.Region:
			titleText = Languages.GetCurrentLanguageText("区域");
			num = 250.0;
			break;
		}
		MenuItem blockItem = new MenuItem
		{
			Header = titleText
		};
		MenuItem subitem = new MenuItem();
		blockItem.Items.Add(subitem);
		BlockMenu blockMenu = new BlockMenu();
		subitem.Padding = new Thickness(0.0);
		subitem.Header = blockMenu.make_region_menu(num, type, this);
		subitem.Loaded += Sub_item_Loaded;
		blockMenu.ItemChecked += ThiredItemCheck;
		blockMenu.SecondItemChecked += SecondItemCheck;
		return blockItem;
	}

	private void Sub_item_Loaded(object sender, RoutedEventArgs e)
	{
		// Calls the non-public GetTemplateChild through reflection to find the item template's
		// "templateGrid" and clears its column definitions. The hosted block menu is then not
		// split into template columns; if no such grid exists, nothing changes.
		if (typeof(MenuItem).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(sender, new object[1] { "templateGrid" }) is Grid templateGrid)
		{
			templateGrid.ColumnDefinitions.Clear();
		}
	}

	/// <summary>
	/// Shows the block in the button and caption, then hands the block to the manager, which loads
	/// its securities into this widget.
	/// </summary>
	private void ThiredItemCheck(Block block)
	{
		myComboxBtn.Content = block.name;
		operationTextBlock.Text = string.Format(operationText, Languages.GetCurrentLanguageText(block.name));
		StarSkyPictureManager.Instance.MaketStarsSkyBlock(this, block);
	}

	/// <summary>
	/// Same hand-off as ThiredItemCheck, but it also closes the source menu and leaves the caption
	/// unchanged.
	/// </summary>
	private void SecondItemCheck(Block block)
	{
		StarSkyPictureManager.Instance.MaketStarsSkyBlock(this, block);
		myComboxBtn.Content = block.name;
		myComboxBtn.ContextMenu.IsOpen = false;
	}

	/// <summary>
	/// Adds child items under a coordinate menu item. Each Tag is a QuoteField when the DTO has a
	/// QuoteFieldId, otherwise the WenCaiQuestion string, otherwise null. GetRequestField uses the
	/// Tag to resolve the field.
	/// </summary>
	private void AddNodeItems(string text, Button menu, MenuItem parentItem, CoordinateMenuItemDto menuDto)
	{
		List<CoordinateMenuItemDto> childList = menuDto.NodeItems;
		if (!(childList?.Count > 0))
		{
			return;
		}
		childList.ForEach(delegate(CoordinateMenuItemDto child)
		{
			MenuItem item = new MenuItem
			{
				Tag = ((!child.QuoteFieldId.HasValue) ? null : new QuoteField(child.QuoteFieldId.Value))
			};
			if (item.Tag == null && !string.IsNullOrEmpty(child.WenCaiQuestion))
			{
				item.Tag = child.WenCaiQuestion;
			}
			item.set_header_text(child.Header);
			item.Header = item.Header ?? child.Header;
			parentItem.Items.Add(item);
			// A click labels the button, resolves and stores the field for this dimension, then
			// re-runs the request with the current securities.
			item.Click += async delegate(object obj, RoutedEventArgs e)
			{
				MenuItem clildItem = obj as MenuItem;
				menu.Content = clildItem?.Header?.ToString();
				await OperationChanged(text, item, menuDto.MenuType);
				Securities = _securities;
			};
			if (child.NodeItems?.Count > 0)
			{
				AddNodeItems(text, menu, item, menuDto);
			}
		});
	}

	/// <summary>
	/// Wires one coordinate selector; text identifies the dimension and is matched against the same
	/// keys in OperationChanged.
	/// </summary>
	private DockPanel InitCoordinateCombox(string text, Button menu, List<CoordinateMenuItemDto> menuItems)
	{
		DockPanel backDock = new DockPanel();
		TextBlock item = new TextBlock
		{
			Height = 25.0,
			Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
		};
		item.set_ui_text(text);
		ContextMenu downMenu = new ContextMenu();
		menu.ContextMenu = downMenu;
		List<CoordinateMenuItemDto> list = menuItems;
		list.ForEach(delegate(CoordinateMenuItemDto m)
		{
			MenuItem item = new MenuItem();
			item.set_header_text(m.Header);
			item.Header = item.Header ?? m.Header;
			downMenu.Items.Add(item);
			if (m.NodeItems?.Count > 0)
			{
				AddNodeItems(text, menu, item, m);
			}
			// Click is a bubbling routed event, but sender is the item this handler is attached
			// to. Clicks on nested items therefore never match the clear header here.
			item.Click += delegate(object sender, RoutedEventArgs e)
			{
				MenuItem mi = sender as MenuItem;
				if (sender is MenuItem && mi.Header?.ToString() == Languages.GetCurrentLanguageText("清除内容"))
				{
					menu.Content = "--";
					// Clearing colour also collapses the colour-bar row; clearing size just drops
					// the field. The x and y lists have no clear entry.
					if (text == "StarSky.Color")
					{
						colorField.field = null;
						rightGrid.RowDefinitions[1].Height = new GridLength(0.0, GridUnitType.Pixel);
					}
					if (text == "StarSky.Size")
					{
						sizeField.field = null;
					}
					Securities = _securities;
				}
			};
		});
		menu.Click += delegate
		{
			downMenu.PlacementTarget = menu;
			downMenu.Placement = PlacementMode.Bottom;
			downMenu.IsOpen = true;
		};
		DockPanel.SetDock(menu, Dock.Right);
		DockPanel.SetDock(item, Dock.Left);
		backDock.Children.Add(menu);
		backDock.Children.Add(item);
		backDock.Margin = new Thickness(0.0, 8.0, 0.0, 8.0);
		return backDock;
	}

	private UserControl CreateDefaultLayout()
	{
		UserControl rootCtrl = new UserControl();
		rootCtrl.SetDefaultFontConfig();
		this.InitMainGrid();
		rootCtrl.Content = mainPanel;
		return rootCtrl;
	}

	/// <summary>
	/// Toggles the settings column. A zero width restores the saved width; otherwise the current
	/// width is saved and the column collapses.
	/// </summary>
	private void CreatSettingMenu(object obj, EventArgs e)
	{
		if (leftBoder.Width == 0.0)
		{
			leftBoder.Width = LeftColumnWidth;
			return;
		}
		LeftColumnWidth = leftBoder.Width;
		leftBoder.Width = 0.0;
	}

	/// <summary>
	/// Preview events on the whole right grid forward the mouse to the inner canvas, so it sees
	/// input even over the overlaid layers.
	/// </summary>
	private void InitRightGridEvent()
	{
		rightGrid.PreviewMouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
		{
			innerCanvas.MouseLeftButtonDownEvent(sender, e);
		};
		rightGrid.PreviewMouseLeftButtonUp += delegate(object sender, MouseButtonEventArgs e)
		{
			innerCanvas.MouseLeftButtonUpEvent(sender, e);
		};
		rightGrid.PreviewMouseMove += delegate(object sender, MouseEventArgs e)
		{
			innerCanvas.MouseMoveEvent(sender, e);
		};
		rightGrid.PreviewMouseWheel += delegate(object sender, MouseWheelEventArgs e)
		{
			innerCanvas.MouseWheelEvent(sender, e);
		};
	}

	/// <summary>
	/// Only x and y also set axis captions. Colour additionally opens the 80 px colour-bar row.
	/// </summary>
	private async Task OperationChanged(string text, MenuItem item, StarSkyMenuType menuType)
	{
		switch (text)
		{
		case "StarSky.Xaxis":
			innerCanvas.sup_visual.XAxisStr = item?.Header?.ToString();
			this.xField = (menuType, await this.GetRequestField(item?.Header?.ToString(), item?.Tag));
			break;
		case "StarSky.Yaxis":
			innerCanvas.sup_visual.YAxisStr = item?.Header?.ToString();
			this.yField = (menuType, await this.GetRequestField(item?.Header?.ToString(), item?.Tag));
			break;
		case "StarSky.Color":
			this.colorField = (menuType, await this.GetRequestField(item?.Header?.ToString(), item?.Tag));
			rightGrid.RowDefinitions[1].Height = new GridLength(80.0, GridUnitType.Pixel);
			break;
		case "StarSky.Size":
			this.sizeField = (menuType, await this.GetRequestField(item?.Header?.ToString(), item?.Tag));
			break;
		}
	}

	/// <summary>
	/// Resolves a Field from the menu item's Tag. IwencaiQuestQuote is queried asynchronously and
	/// then looked up by name; a string goes through Field.Query; a QuoteField is looked up by
	/// FieldID. Anything else, including null, falls back to the header text.
	/// </summary>
	private async Task<Field> GetRequestField(string fieldStr, object field)
	{
		Field returnField;
		if (!(field is IwencaiQuestQuote))
		{
			if (!(field is string))
			{
				if (!(field is QuoteField))
				{
					returnField = QuoteFieldExtension.GetQuoteField(fieldStr);
				}
				else
				{
					QuoteField f = field as QuoteField;
					returnField = QuoteFieldExtension.GetQuoteField(f.FieldID);
				}
			}
			else
			{
				returnField = Field.Query(field.ToString());
			}
		}
		else
		{
			string str = await (field as IwencaiQuestQuote).get_quote_field();
			returnField = Field.Query(str);
		}
		return returnField;
	}

	private void InitMyComboxBtn()
	{
		ContextMenu downMenu = new ContextMenu();
		myComboxBtn.ContextMenu = downMenu;
		MenuItem SelfStockItems = new MenuItem
		{
			Header = Languages.GetCurrentLanguageText("自选股")
		};
		SelfStockItems.Click += MyComboxMenuClick;
		MenuItem SelfBlockItem = new MenuItem
		{
			Header = Languages.GetCurrentLanguageText("自选板块")
		};
		MenuItem StrategyBlockItem = new MenuItem
		{
			Header = Languages.GetCurrentLanguageText("策略板块")
		};
		MenuItem plateRankItem = new MenuItem
		{
			Header = Languages.GetCurrentLanguageText("板块排名")
		};
		this.InitBlockComboxBtn(plateRankItem);
		MenuItem industryItem = this.InitQuotationComboxBtn(BlockMenuType.Industry);
		MenuItem conceptItem = this.InitQuotationComboxBtn(BlockMenuType.Concept);
		MenuItem districtItem = this.InitQuotationComboxBtn(BlockMenuType.Region);
		MenuItem dynamicItem = new MenuItem
		{
			Header = Languages.GetCurrentLanguageText("动态选定")
		};
		dynamicItem.Click += MyComboxMenuClick;
		downMenu.Items.Add(SelfStockItems);
		downMenu.Items.Add(SelfBlockItem);
		downMenu.Items.Add(StrategyBlockItem);
		downMenu.Items.Add(plateRankItem);
		downMenu.Items.Add(industryItem);
		downMenu.Items.Add(conceptItem);
		downMenu.Items.Add(districtItem);
		downMenu.Items.Add(dynamicItem);
		myComboxBtn.Click += delegate
		{
			downMenu.PlacementTarget = myComboxBtn;
			downMenu.Placement = PlacementMode.Bottom;
			downMenu.IsOpen = true;
		};
		// Rebuilds the self-block and strategy-block submenus on every open, so lists edited
		// elsewhere show up. Old handlers are removed before clearing the items.
		downMenu.Opened += delegate
		{
			List<Block> diyBlockList = new List<Block>();
			foreach (Weldalio.Sdk.BlockStockSubItem o in BlockStockManager.current.GetBlockList())
			{
				diyBlockList.Add(new Block(o.id, o.name));
			}
			foreach (MenuItem item in SelfBlockItem.Items)
			{
				item.Click -= DiyClidrenItemClick;
			}
			SelfBlockItem.Items.Clear();
			foreach (Block block in diyBlockList)
			{
				MenuItem DiyClidrenItem = new MenuItem
				{
					Header = new Label
					{
						Content = block.name
					},
					Tag = block
				};
				SelfBlockItem.Items.Add(DiyClidrenItem);
				DiyClidrenItem.Click += DiyClidrenItemClick;
			}
			List<Block> strategyBlockList = new List<Block>();
			foreach (Weldalio.Sdk.BlockStockSubItem o in BlockStockManager.current.GetStragyBlockList())
			{
				strategyBlockList.Add(new Block(o.id, o.name));
			}
			foreach (MenuItem item in StrategyBlockItem.Items)
			{
				item.Click -= DiyClidrenItemClick;
			}
			StrategyBlockItem.Items.Clear();
			foreach (Block block in strategyBlockList)
			{
				MenuItem DiyClidrenItem = new MenuItem
				{
					Header = new Label
					{
						Content = block.name
					},
					Tag = block
				};
				StrategyBlockItem.Items.Add(DiyClidrenItem);
				DiyClidrenItem.Click += DiyClidrenItemClick;
			}
		};
	}

	/// <summary>
	/// Only the "自选股" entry loads securities here; other entries such as "动态选定" just change the
	/// caption.
	/// </summary>
	private async void MyComboxMenuClick(object obj, EventArgs e)
	{
		myComboxBtn.Content = (obj as MenuItem)?.Header?.ToString();
		operationTextBlock.Text = string.Format(operationText, myComboxBtn.Content.ToString());
		if (myComboxBtn.Content.ToString() == Languages.GetCurrentLanguageText("自选股"))
		{
			Securities = await SelfStock.Query();
		}
	}

	/// <summary>
	/// The three items map by position to blockList[0..2], so blockList needs at least three blocks
	/// in the same order as the items.
	/// </summary>
	private void InitBlockComboxBtn(MenuItem BlockMenu)
	{
		MenuItem Plate1Item = new MenuItem
		{
			Header = Languages.GetCurrentLanguageText("行业")
		};
		MenuItem Plate2Item = new MenuItem
		{
			Header = Languages.GetCurrentLanguageText("概念")
		};
		MenuItem Plate3Item = new MenuItem
		{
			Header = Languages.GetCurrentLanguageText("地域")
		};
		BlockMenu.Items.Add(Plate1Item);
		BlockMenu.Items.Add(Plate2Item);
		BlockMenu.Items.Add(Plate3Item);
		foreach (MenuItem item in BlockMenu.Items)
		{
			item.Click += delegate
			{
				myComboxBtn.Content = item.Header.ToString();
				operationTextBlock.Text = string.Format(operationText, myComboxBtn.Content.ToString());
				new RequestSecuritiy(blockList[BlockMenu.Items.IndexOf(item)]).RequestNewMarketIni(BlockSecuritiesReplied);
			};
		}
	}

	private void BlockSecuritiesReplied(RequestSecuritiy request, ReplyData data)
	{
		// The reply is cast to MarketSecurities, and null or bad securities are dropped before
		// they become the chart set.
		Securities = (from x in (data as MarketSecurities).securities
			where !Security.IsNullOrBad(x)
			select x).ToList();
	}

	public void DiyChildrenHandle(string strBlock, string strParent, Block block)
	{
		myComboxBtn.Content = strBlock;
		operationTextBlock.Text = string.Format(operationText, myComboxBtn.Content.ToString());
		List<Security> blockSecurity = BlockStockManager.current.GetBlockSecurities(block.id);
		// A strategy block with no cached members is resolved by sending its name as a text query.
		// Other blocks use the cached list directly.
		if (strParent == Languages.GetCurrentLanguageText("策略板块", false, false) && (blockSecurity == null || blockSecurity.Count == 0))
		{
			request_securitesAsync(strBlock);
			return;
		}
		Securities = (from code in blockSecurity
			where !Security.IsNullOrBad(code)
			select code).ToList();
	}

	private void DiyClidrenItemClick(object sender, RoutedEventArgs e)
	{
		object parentHeader = (sender as MenuItem).Header;
		string strBlockName = (parentHeader as Label)?.Content?.ToString();
		// The parent item's header distinguishes strategy blocks from self blocks in
		// DiyChildrenHandle.
		string strParent = (((sender as MenuItem).Parent as MenuItem).Header).ToString();
		Block block = (Block)(sender as MenuItem).Tag;
		DiyChildrenHandle(strBlockName, strParent, block);
	}

	/// <summary>
	/// Runs on each retry_timer tick. Ticks 1 to 8 re-issue the query, so with a 2 s interval the
	/// retries cover about 16 s. The 9th tick stops the timer and shows an empty set.
	/// </summary>
	private void retry_request_securities()
	{
		ushort num = (ushort)(this.retry_timer_count + 1);
		this.retry_timer_count = num;
		if (num <= 8)
		{
			this.request_securitesAsync(this.retry_name);
			return;
		}
		this.retry_timer.Stop();
		this.retry_timer_count = 0;
		this.Securities = new List<Security>();
	}

	/// <summary>
	/// Clears the current securities and starts the retry clock before awaiting the query, so a
	/// slow reply is overlapped by retries. CancelRequest first stops any earlier retry clock.
	/// </summary>
	public async Task request_securitesAsync(string name = "策略板块")
	{
		this.CancelRequest();
		this.retry_name = name;
		if (this.retry_timer == null)
		{
			this.retry_timer = new DispatcherTimer
			{
				Interval = new TimeSpan(0, 0, 0, 2)
			};
			this.retry_timer.Tick += delegate
			{
				this.retry_request_securities();
			};
		}
		this._securities = new List<Security>();
		this.retry_timer.Start();
		this.HandleSecuritiesFromWencaiAsync(await WidgetPluginService.MiscHelper.WencaiHttpQuery.GetQueryReplyAsync(name, 3000, true));
	}

	/// <summary>
	/// Any reply stops the retry clock. An empty string leaves it stopped with no further action.
	/// </summary>
	private void HandleSecuritiesFromWencaiAsync(string data)
	{
		this.retry_timer.Stop();
		if (string.IsNullOrEmpty(data))
		{
			return;
		}
		try
		{
			using JsonDocument jsondocument = JsonDocument.Parse(data, default(JsonDocumentOptions));
			JsonElement root = jsondocument.RootElement;
			// "data" is read before "code" is checked, so a reply without "data" throws and ends
			// in the catch with an empty set.
			JsonElement data_content = root.GetProperty("data");
			JsonElement code = root.GetProperty("code");
			// A non-"0" code restarts the clock, so retry_request_securities tries again on the
			// next tick.
			if (code.ToString() != "0")
			{
				this.retry_timer.Start();
				return;
			}
			JsonElement securities_json = data_content.GetProperty("datas");
			List<Security> list = new List<Security>();
			// Each entry needs string "code" and "market" properties; invalid securities are
			// skipped.
			foreach (JsonElement security_single in securities_json.EnumerateArray())
			{
				string security_code = security_single.GetProperty("code").GetString();
				Security security = new Security(security_single.GetProperty("market").GetString(), security_code);
				if (!Security.IsNullOrBad(security))
				{
					list.Add(security);
				}
			}
			if (list.Count == 0)
			{
				this.retry_timer_count = 0;
				this.retry_timer.Stop();
				this.Securities = new List<Security>();
			}
			else
			{
				this.retry_timer_count = 0;
				this.retry_timer.Stop();
				this.Securities = list;
			}
		}
		catch (Exception)
		{
			this.retry_timer_count = 0;
			this.Securities = new List<Security>();
		}
	}

	public override void MarketChanged(string market)
	{
	}

	public override void StartDataFeed()
	{
		this.DoDataStart();
	}

	/// <summary>
	/// The "自选股" source reloads its list on every start. Other sources re-request only if
	/// securities are already held.
	/// </summary>
	private async Task DoDataStart()
	{
		if (myComboxBtn.Content.ToString() == Languages.GetCurrentLanguageText("自选股", false, false))
		{
			Securities = await SelfStock.Query();
		}
		else if (Securities != null && Securities.Count > 0)
		{
			is_first_request = true;
			do_request();
		}
	}

	/// <summary>
	/// Stops the query retries only; a do_request already in progress continues.
	/// </summary>
	public override void StopDataFeed()
	{
		this.CancelRequest();
		this.retry_timer_count = 0;
	}

	public void CancelRequest()
	{
		this.retry_timer?.Stop();
	}

	/// <summary>
	/// Merges iwencai values into rows already built from the realtime reply. Securities without
	/// such a row are ignored.
	/// </summary>
	public void update_iwencai_single_security_data(Security replied_security, Dictionary<Field, FieldValue> fields_data, List<security_data> list_sedata)
	{
		foreach (security_data sedata in list_sedata)
		{
			if (!replied_security.Equals(sedata.se))
			{
				continue;
			}
			foreach (KeyValuePair<Field, FieldValue> pair in fields_data)
			{
				SetCoordinateValue(sedata, pair.Key, pair.Value);
			}
		}
	}

	/// <summary>
	/// Creates one row per security from the realtime reply and fills the coordinates plus the
	/// name, latest price, rise and rise amount. The row is removed again if x or y is NaN or the
	/// name is empty.
	/// </summary>
	public void update_single_security_data(Security replied_security, Dictionary<Field, object> fields_data, List<security_data> list_sedata)
	{
		security_data sedata = new security_data
		{
			se = replied_security
		};
		list_sedata.Add(sedata);
		foreach (KeyValuePair<Field, object> pair in fields_data)
		{
			Field returnField = SetCoordinateValue(sedata, pair.Key, new FieldValue(pair.Value));
			if (returnField.FieldID == QuoteFields.security_name.FieldID)
			{
				sedata.security_name = Languages.GetCurrentLanguageText(pair.Value?.ToString(), true, false);
			}
			if (returnField.FieldID == QuoteFields.latest.FieldID)
			{
				sedata.latest = pair.Value.ValueAsDouble();
			}
			if (returnField.FieldID == QuoteFields.rise_percentage.FieldID)
			{
				sedata.rise_precent = pair.Value.ValueAsDouble();
			}
			if (returnField.FieldID == QuoteFields.rise_amount.FieldID)
			{
				sedata.rise_amount = pair.Value.ValueAsDouble();
			}
		}
		if (double.IsNaN(sedata.x_value) || double.IsNaN(sedata.y_value) || string.IsNullOrEmpty(sedata.security_name))
		{
			list_sedata.Remove(sedata);
		}
	}

	/// <summary>
	/// Copies the value into each dimension whose selected field equals this one. If one field
	/// drives both x and colour, both are set. The passed field is returned unchanged.
	/// </summary>
	private Field SetCoordinateValue(security_data se_data, Field field, FieldValue fieldValue)
	{
		if (xField.field != null && xField.field.Equals(field))
		{
			se_data.x_value = fieldValue.ValueAsDouble();
		}
		if (yField.field != null && yField.field.Equals(field))
		{
			se_data.y_value = fieldValue.ValueAsDouble();
		}
		if (colorField.field != null && colorField.field.Equals(field))
		{
			se_data.colorValue = fieldValue.ValueAsDouble();
		}
		if (sizeField.field != null && sizeField.field.Equals(field))
		{
			se_data.sizeValue = fieldValue.ValueAsDouble();
		}
		return field;
	}

	/// <summary>
	/// Runs on the UI thread after data and loading timer have both finished. It maps colour values
	/// to brush keys and size values to point sizes, then swaps the loading layer for the chart.
	/// </summary>
	private void FillData()
	{
		if (this.fullData == null)
		{
			return;
		}
		this.SetColorBar();
		foreach (security_data se in this.fullData.reply_data)
		{
			if (se.colorValue.HasValue)
			{
				se.ColorBrushKey = this.GetSecurityColor(se.colorValue.Value);
			}
			if (se.sizeValue.HasValue && this.maxSize.HasValue && this.minSize.HasValue)
			{
				se.Size = ColorBarManager.GetSecuritySize(this.sizeField, this.maxSize.Value, this.minSize.Value, se.sizeValue.Value);
			}
		}
		this.enemies.Visibility = Visibility.Collapsed;
		this.outCanvas.Visibility = Visibility.Visible;
		this.innerCanvas.Visibility = Visibility.Visible;
		this.leftGird.IsHitTestVisible = true;
		this.innerCanvas.startplot(this.fullData);
		this.outCanvas.makeSecurityButton(this.fullData);
		this.nameTextBlock.Text = "数据量：" + this.fullData.reply_data.Count;
	}

	/// <summary>
	/// Requests the base fields plus the four selected dimension fields. Quote fields go to the
	/// realtime service and iwencai fields to the question service, and ranges are computed off the
	/// UI thread. The loading timer starts here; FillData waits for it.
	/// </summary>
	private async void do_request()
	{
		this.is_timer_end = false;
		this.is_data_replied = false;
		this.timer.Start();
		this.leftGird.IsHitTestVisible = false;
		this.enemies.Visibility = Visibility.Visible;
		this.outCanvas.Visibility = Visibility.Collapsed;
		this.innerCanvas.Visibility = Visibility.Collapsed;
		// The base field list is split by type; AddQueryField then appends dimension fields that
		// are not already present.
		List<QuoteField> quote_field = (from q in this.fields
			where q is QuoteField
			select q).Cast<QuoteField>().ToList();
		List<Field> iwencai_field = (from q in this.fields
			where q is IwencaiField
			select q).ToList();
		this.AddQueryField(this.xField.field, quote_field, iwencai_field);
		this.AddQueryField(this.yField.field, quote_field, iwencai_field);
		this.AddQueryField(this.colorField.field, quote_field, iwencai_field);
		this.AddQueryField(this.sizeField.field, quote_field, iwencai_field);
		Logger.Info($"行情请求数据：{this.Securities.Count}支");
		IEnumerable<DataResponseV2> responses = await NewProtocol.DataCenter.RequestRealtimeV2(this.Securities, quote_field);
		RealtimeReplyData realtimeReplyData = new RealtimeReplyData(responses, quote_field);
		Logger.Info($"行情请求响应：{realtimeReplyData.data.Count}条");
		responses.Reset();
		List<security_data> Listsecurity_data = new List<security_data>();
		foreach (KeyValuePair<Security, Dictionary<Field, object>> item in realtimeReplyData.data)
		{
			this.update_single_security_data(item.Key, item.Value, Listsecurity_data);
		}
		if (iwencai_field.Count > 0)
		{
			iwencai_field.ForEach(delegate(Field p)
			{
				Logger.Info($"请求问财数据{this.Securities.Count}条：{(p as IwencaiField)?.ui_text}");
			});
			WencaiRealtimeReplyData wencaiData = new WencaiRealtimeReplyData(await NewProtocol.DataCenter.RequestWencaiRealtime(this.Securities, iwencai_field.Select((Field item) => (item as IwencaiField)?.ui_text), iwencai_field.Select((Field item) => (item as IwencaiField)?.index.ToString()), iwencai_field.Select((Field item) => (item as IwencaiField)?.timestamp)));
			foreach (KeyValuePair<Security, Dictionary<Field, FieldValue>> securityData in wencaiData.data)
			{
				this.update_iwencai_single_security_data(securityData.Key, securityData.Value, Listsecurity_data);
			}
		}
		this.SetColorAndSizeValue(Listsecurity_data);
		double maxx = double.MinValue;
		double minx = double.MaxValue;
		double maxy = double.MinValue;
		double miny = double.MaxValue;
		// With no usable rows, the first attempt of a request arms dispatcherTimer for one more
		// attempt. A later empty result clears the chart and shows a count of 0.
		if (Listsecurity_data.Count == 0)
		{
			this.Dispatcher.Invoke(delegate
			{
				if (this.is_first_request)
				{
					this.is_first_request = false;
					this.dispatcherTimer.Start();
				}
				else
				{
					this.is_data_replied = true;
					this.fullData = null;
					this.enemies.Visibility = Visibility.Collapsed;
					this.outCanvas.Visibility = Visibility.Collapsed;
					this.innerCanvas.Visibility = Visibility.Collapsed;
					this.leftGird.IsHitTestVisible = true;
					this.nameTextBlock.Text = "数据量：0";
				}
			});
			return;
		}
		foreach (security_data se in Listsecurity_data)
		{
			maxx = Math.Max(maxx, se.x_value);
			minx = Math.Min(minx, se.x_value);
			maxy = Math.Max(maxy, se.y_value);
			miny = Math.Min(miny, se.y_value);
		}
		this.fullData = new full_security_data
		{
			reply_data = Listsecurity_data
		};
		// Pads each axis by 10% of its span. For x values 2 to 12 the span is 10, giving x_min 1
		// and x_max 13.
		double x_difference = (maxx - minx) * 0.1;
		double y_difference = (maxy - miny) * 0.1;
		this.fullData.x_max = maxx + x_difference;
		this.fullData.x_min = minx - x_difference;
		this.fullData.y_max = maxy + y_difference;
		this.fullData.y_min = miny - y_difference;
		// A zero span would collapse the axis. Near 0 it becomes ±0.1; otherwise it widens by 10%.
		// For all x = 5 the axis is 4.5 to 5.5; for all x = -5 it is -5.5 to -4.5.
		if (this.fullData.x_max == this.fullData.x_min)
		{
			if (this.fullData.x_max > -1E-08 && this.fullData.x_max < 1E-08)
			{
				this.fullData.x_max = 0.1;
				this.fullData.x_min = -0.1;
			}
			else
			{
				this.fullData.x_max = ((this.fullData.x_max > 0.0) ? (this.fullData.x_max * 1.1) : (this.fullData.x_max * 0.9));
				this.fullData.x_min = ((this.fullData.x_min > 0.0) ? (this.fullData.x_min * 0.9) : (this.fullData.x_min * 1.1));
			}
		}
		if (this.fullData.y_max == this.fullData.y_min)
		{
			if (this.fullData.y_max > -1E-08 && this.fullData.y_max < 1E-08)
			{
				this.fullData.y_max = 0.1;
				this.fullData.y_min = -0.1;
			}
			else
			{
				this.fullData.y_max = ((this.fullData.y_max > 0.0) ? (this.fullData.y_max * 1.1) : (this.fullData.y_max * 0.9));
				this.fullData.y_min = ((this.fullData.y_min > 0.0) ? (this.fullData.y_min * 0.9) : (this.fullData.y_min * 1.1));
			}
		}
		// Marks the data as ready. FillData runs now only if the loading timer already ended;
		// otherwise LoadingTimer_Tick calls it.
		this.Dispatcher.Invoke(delegate
		{
			this.is_data_replied = true;
			if (this.is_timer_end)
			{
				this.FillData();
			}
		});
	}

	/// <summary>
	/// Drops rows that lack x, y or name, or that lack a colour or size value when that dimension
	/// is selected. It then computes colour and size extremes over what is left; an empty list
	/// yields null.
	/// </summary>
	private void SetColorAndSizeValue(List<security_data> Listsecurity_data)
	{
		Listsecurity_data.RemoveAll((security_data q) => double.IsNaN(q.x_value) || double.IsNaN(q.y_value) || ((!q.colorValue.HasValue || double.IsNaN(q.colorValue.Value)) && this.colorField.field != null) || ((!q.sizeValue.HasValue || double.IsNaN(q.sizeValue.Value)) && this.sizeField.field != null) || string.IsNullOrEmpty(q.security_name));
		this.maxColor = (from p in Listsecurity_data
			where p.colorValue.HasValue
			select p).Max((security_data p) => p.colorValue);
		this.minColor = (from p in Listsecurity_data
			where p.colorValue.HasValue
			select p).Min((security_data p) => p.colorValue);
		this.maxSize = (from p in Listsecurity_data
			where p.sizeValue.HasValue
			select p).Max((security_data p) => p.sizeValue);
		this.minSize = (from p in Listsecurity_data
			where p.sizeValue.HasValue
			select p).Min((security_data p) => p.sizeValue);
	}

	/// <summary>
	/// Adds a selected field only if it is not null, not among the base fields and not already
	/// queued. For example, the same field for x and y is requested once.
	/// </summary>
	private void AddQueryField(Field queryField, List<QuoteField> quote_field, List<Field> iwencai_field)
	{
		if (queryField != null && !this.fields.Contains(queryField))
		{
			if (queryField is QuoteField && !quote_field.Contains(queryField))
			{
				quote_field.Add(queryField as QuoteField);
			}
			if (queryField is IwencaiField && !iwencai_field.Contains(queryField))
			{
				iwencai_field.Add(queryField as IwencaiField);
			}
		}
	}

	/// <summary>
	/// Shows the bar only when colour extremes exist. Min is set from the unrounded minimum; for
	/// non-market-value types the extremes are rounded to 3 decimals and the unit is "%" before the
	/// colour bands are built.
	/// </summary>
	private void SetColorBar()
	{
		var (type, colour_field) = this.colorField;
		if (this.maxColor.HasValue && this.minColor.HasValue)
		{
			this.colorbar.Visibility = Visibility.Visible;
			this.colorbar.Min = this.minColor.Value;
			if (type == StarSkyMenuType.MarketValue)
			{
				this.colorbar.Unit = string.Empty;
			}
			else
			{
				this.colorbar.Unit = "%";
				this.maxColor = Math.Round(this.maxColor.Value, 3);
				this.minColor = Math.Round(this.minColor.Value, 3);
			}
			this.colorbar.Colors = ColorBarManager.GetColorBarItems(type, this.maxColor.Value, this.minColor.Value);
		}
	}

	/// <summary>
	/// With no bands, every point gets DataRise. Otherwise the band maxima and the value go to
	/// ColorBarManager.BinaryWile, and a result of -1 gives an empty key.
	/// </summary>
	private string GetSecurityColor(double value)
	{
		if (!(this.colorbar.Colors?.Count > 0))
		{
			return BrushKeys.DataRise;
		}
		int index = ColorBarManager.BinaryWile((from p in this.colorbar.Colors
			select p.Max).ToList(), 0, this.colorbar.Colors.Count - 1, value);
		if (index != -1)
		{
			return this.colorbar.Colors[index].ColorKey;
		}
		return string.Empty;
	}

	/// <summary>
	/// Builds a caption from security names: up to three are joined with "、". Longer lists show the
	/// first two and the last, separated by "......". If fewer than three names come back, whatever
	/// names were returned are joined.
	/// </summary>
	private async void SecuritiesChange(ICollection<Security> securityList)
	{
		string securityStr = string.Empty;
		if (securityList.Count > 3)
		{
			List<Security> top = new List<Security>
			{
				securityList.ElementAt(0),
				securityList.ElementAt(1),
				securityList.LastOrDefault()
			};
			List<string> topList = await GetSecurityName(top);
			securityStr = (topList.Count == 3) ? (topList[0] + "、" + topList[1] + "......" + topList.LastOrDefault()) : string.Join("、", topList);
		}
		else
		{
			List<string> securityNameList = await GetSecurityName(securityList);
			if (securityNameList.Count > 0)
			{
				securityStr = string.Join("、", securityNameList);
			}
		}
		operationTextBlock.Text = string.Format(operationText, securityStr);
		myComboxBtn.ContentKey = "StarSky.Dynamic";
		Securities = securityList;
	}

	/// <summary>
	/// Looks up each security's name from the cached realtime reply. Any exception returns the
	/// names collected so far, possibly none.
	/// </summary>
	private async Task<List<string>> GetSecurityName(ICollection<Security> securities)
	{
		List<string> securityNameList = new List<string>();
		try
		{
			RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, new List<QuoteField> { QuoteFields.security_name }));
			foreach (Security security in securities)
			{
				securityNameList.Add(reply.Data[security][QuoteFields.security_name].ValueAsString());
			}
			return securityNameList;
		}
		catch (Exception)
		{
			return securityNameList;
		}
	}

	/// <summary>
	/// Stops dispatcherTimer so the extra attempt runs once. is_first_request is already false, so
	/// an empty result this time clears the chart.
	/// </summary>
	private void RetryRequestTimer_Tick(object sender, EventArgs e)
	{
		this.dispatcherTimer.Stop();
		do_request();
	}

	/// <summary>
	/// Stops `timer` and marks the minimum loading time as over. FillData runs here only if the
	/// data already arrived.
	/// </summary>
	private void LoadingTimer_Tick(object sender, EventArgs e)
	{
		this.timer.Stop();
		this.is_timer_end = true;
		if (this.is_data_replied)
		{
			this.FillData();
		}
	}
}
