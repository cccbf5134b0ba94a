/*
 * Builds the Level-2 part of the bid/ask board in one pass: a commission-ratio strip with two
 * detail buttons, a summary board, then an ask row and a bid row stacked top to bottom in
 * Level2Dock. Each row comes in two forms that share the dock: the order list box with a side
 * icon, and a collapsed panel of limit-up or limit-down analysis rows. Clicking the icon in either
 * form swaps the two, slides the newly shown content in with a TranslateTransform, and writes the
 * choice to personal_center. Each analysis panel takes its height from the list box of the
 * opposite side. Fields such as ask_panel, ShirinkPanel, Level2Dock and the tip labels are
 * dereferenced here, so they must already hold controls when the method runs.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Weldalio.UI;

namespace Module.BidAskBoard
{
	/// <summary>
	/// 五档盘口
	/// </summary>

	public partial class BidAskBoardWidget : Widget, ISecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode
	{
		#region ---- 盘口level2 -----
		/// <summary>
		/// The field list is used only by the commission widget; everything else is fixed content.
		/// Each call subscribes another set of handlers to the same field controls, so calling it
		/// twice doubles the handlers.
		/// </summary>
		public void InitLevel2layout(List<Field> fields)
		{

			// The `as` cast leaves commision_security null if the widget returned for these fields
			// does not implement ISecuritySettable.
			commission_Widget = create_commision_Widget(fields, true);
			commision_security = commission_Widget as ISecuritySettable;

			DockPanel level2_panel = new DockPanel() { LastChildFill = false };
			Label lbl_Commission = new Label() { Padding = new Thickness(4, 0, 0, 0), FontSize = Theme.GetFontSize(FontKeys.Smallest), VerticalContentAlignment = VerticalAlignment.Center };
			lbl_Commission.SetContentKey("BidAskBoard.CommissionRatio");

			// PreviewMouseLeftButtonDown tunnels before the button's own click handling, so this
			// runs even if the button marks the press handled; the detail window opens first, then
			// the click is reported with a two-label page path.
			WTMXBtn.PreviewMouseLeftButtonDown += delegate
			{
				InitWeiTuoWindow();
				WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Default, new string[] { "个股页面", "委托明细" });
			};

			// The menu is built once and reused; anchoring it to the icon with Placement Bottom
			// opens it directly below the icon each time IsOpen is set.
			var menu = CreateLevel2ExContextMenu();
			menu.PlacementTarget = Level2DetialIconLab;
			menu.Placement = PlacementMode.Bottom;
			Level2DetialIconLab.PreviewMouseLeftButtonDown += delegate
			{
				menu.IsOpen = true;
			};

			// Left-docked items line up from the left edge in order and right-docked ones from the
			// right edge, so Level2DetialIconLab sits at the far right with WTMXBtn to its left;
			// LastChildFill is false so the last button is not stretched over the gap.
			level2_panel.AddChild(lbl_Commission, Dock.Left);
			level2_panel.AddChild(commission_Widget, Dock.Left);
			level2_panel.AddChild(Level2DetialIconLab, Dock.Right);
			level2_panel.AddChild(WTMXBtn, Dock.Right);
			main_panel.Children.Add(level2_panel);

			//卖5卖4卖3卖2卖1 在上部//买
			var bidask_widget = create_board_Widget(new List<Field>() { QuoteFields.avg_sell_price, QuoteFields.all_sell_count });
			ask_security = bidask_widget as ISecuritySettable;
			main_panel.Children.Add(bidask_widget);
			bidask_widget.BorderThickness = new Thickness(0, 1, 0, 0);
			bidask_widget.SetBorderBrushKey(BrushKeys.ContainerBorder);
			Label lbl_Ask = new Label() { Content = "卖\n盘", Width = 20, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, BorderThickness = new Thickness(0, 0, 0, 1) };
			lbl_Ask.SetContentKey("BidAskBoard.AskOrder");


			// With LastChildFill true, ask_list_box, added last further down, takes whatever width
			// the name column and the icon leave.
			ask_panel.LastChildFill = true;

			// Seven fixed-height rows give the analysis block 5+20+20+20+20+20+5 = 110 units;
			// centring it vertically keeps the block in the middle when the panel is taller than
			// that.
			StackPanel ask_Stack = new StackPanel() { Name = "AskMainStack", Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };

			// The border draws a one-unit line above and below the analysis rows, the same top and
			// bottom thickness the ask list box gets.
			Border bordder2 = new Border()
			{
				Child = ask_Stack,
				BorderThickness = new Thickness(0, 1, 0, 1),
			};
			bordder2.SetBorderBrushKey(BrushKeys.ContainerBorder);



			DockPanel aDock1 = new DockPanel() { Height = 5 };
			DockPanel aDock2 = new DockPanel() { Height = 20 };
			StackPanel aStack3 = new StackPanel() { Height = 20 };
			StackPanel aStack4 = new StackPanel() { Height = 20 };
			StackPanel aStack5 = new StackPanel() { Height = 20 };
			DockPanel aDock6 = new DockPanel() { Height = 20 };
			DockPanel aDock7 = new DockPanel() { Height = 5 };




			ask_Stack.Children.Add(aDock1);
			ask_Stack.Children.Add(aDock2);
			ask_Stack.Children.Add(aStack3);
			ask_Stack.Children.Add(aStack4);
			ask_Stack.Children.Add(aStack5);
			ask_Stack.Children.Add(aDock6);
			ask_Stack.Children.Add(aDock7);



			//涨停数量新样式
			Label lblTitle = new Label() { Content = "涨停分析：", VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch, Padding = new Thickness(20, 1, 1, 1) };

			// Both labels dock left, so the title comes first and the headline tip follows; as the
			// last child the tip fills the rest of the row.
			DockPanel.SetDock(lblTitle, Dock.Left);
			DockPanel.SetDock(lbl_First_Three_Tip, Dock.Left);
			aDock2.Children.Add(lblTitle);
			lblTitle.SetFontSizeKey(FontKeys.Smallest);
			aDock2.Children.Add(lbl_First_Three_Tip);
			lbl_First_Three_Tip.SetForegroundKey(BrushKeys.DataMacro);
			///当前封单金额
			StackPanel aStack_Force_Sticks = new StackPanel() { Orientation = Orientation.Horizontal };
			// Each detail row repeats one pattern: a 20-wide bullet label, a caption, then a value
			// label held in a field, so the value can be changed without rebuilding the row.
			Label aLbl_Stick = new Label() { Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(1, 1, 1, 1) };
			aLbl_Stick.SetBorderBrushKey(BrushKeys.ContainerBorder);

			Label aLbl_Limit_Wall = new Label() { Content = "当前封单金额：", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(1, 1, 1, 1) };
			aLbl_Limit_Wall.SetFontSizeKey(FontKeys.Smallest);

			aStack_Force_Sticks.Children.Add(aLbl_Stick);
			aStack_Force_Sticks.Children.Add(aLbl_Limit_Wall);
			aStack_Force_Sticks.Children.Add(lbl_second_Three_Tip);

			aStack3.Children.Add(aStack_Force_Sticks);




			//封单
			StackPanel aStack_Force_Sticks2 = new StackPanel() { Orientation = Orientation.Horizontal };
			Label aLbl_Stick2 = new Label() { Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(1, 1, 1, 1) };
			aLbl_Stick2.SetBorderBrushKey(BrushKeys.ContainerBorder);
			Label aLbl_Limit_Wall2 = new Label() { Content = "封单占成交量：", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(1, 1, 1, 1) };
			aLbl_Limit_Wall2.SetFontSizeKey(FontKeys.Smallest);
			aStack_Force_Sticks2.Children.Add(aLbl_Stick2);
			aStack_Force_Sticks2.Children.Add(aLbl_Limit_Wall2);
			aStack_Force_Sticks2.Children.Add(lbl_third_Three_Tip);
			aStack4.Children.Add(aStack_Force_Sticks2);



			//涨停板封单
			StackPanel aStack_Force_Sticks3 = new StackPanel() { Orientation = Orientation.Horizontal };
			Label aLbl_Stick3 = new Label() { Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right, Padding = new Thickness(1, 1, 1, 1) };
			aLbl_Stick3.SetBorderBrushKey(BrushKeys.ContainerBorder);
			Label aLbl_Limit_Wall3 = new Label() { Content = "封单占流通盘：", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(1, 1, 1, 1) };
			aLbl_Limit_Wall3.SetFontSizeKey(FontKeys.Smallest);
			aStack_Force_Sticks3.Children.Add(aLbl_Stick3);
			aStack_Force_Sticks3.Children.Add(aLbl_Limit_Wall3);
			aStack_Force_Sticks3.Children.Add(lbl_Forth_Three_Tip);
			aStack5.Children.Add(aStack_Force_Sticks3);


			// This last row is a DockPanel rather than a horizontal StackPanel: the bullet docks
			// left and the value label, as last child, fills the remaining width instead of taking
			// its natural width.
			DockPanel aStack_Force_Sticks4 = new DockPanel();
			Label aLbl_Stick4 = new Label() { Content = "·", Width = 20, Padding = new Thickness(1, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Right };
			DockPanel.SetDock(aLbl_Stick4, Dock.Left);
			Label aLbl_Limit_Wall4 = new Label() { Content = "涨停板成交金额：", Padding = new Thickness(1, 1, 1, 1), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
			aLbl_Limit_Wall4.SetFontSizeKey(FontKeys.Smallest);
			aStack_Force_Sticks4.Children.Add(aLbl_Stick4);
			aStack_Force_Sticks4.Children.Add(aLbl_Limit_Wall4);
			aStack_Force_Sticks4.Children.Add(lbl_Fifth_Three_Tip);
			aDock6.Children.Add(aStack_Force_Sticks4);
			//涨停新样式结束





			//image
			var Image = InitRightImage(ImageType.UpperLeft);

			ask_LeftImage.Content = Image;
			ask_LeftImage.Width = 20;
			ask_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
			ask_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
			ask_LeftImage.ToolTip = "涨停分析";
			ask_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
			ask_LeftImage.SetBorderBrushKey(BrushKeys.ContainerBorder);

			// The transform is on the analysis stack, not on ShirinkPanel, so the panel appears in
			// place and only its content slides.
			var transform = new TranslateTransform();
			ask_Stack.RenderTransform = transform;
			ask_LeftImage.MouseLeftButtonDown += delegate
			{

				// The stack starts shifted right by bid_panel's width minus the icon width and
				// moves to 0; with a 300-wide bid row and a 20-wide icon it starts at X = 280.
				DoubleAnimation da = AnimationCacheHelper.GetDoubleAnimation(bid_panel.ActualWidth - ask_LeftImage.ActualWidth, 0, 500, false);
				ask_panel.Visibility = Visibility.Hidden;
				ShirinkPanel.Visibility = Visibility.Visible;
				IsAskShinkPanelVisible = true;
				// The collapsed state is stored under this key as the string TRUE; the handler on
				// Shrink_LeftImage writes FALSE to the same key.
				personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE", true);
				transform.BeginAnimation(TranslateTransform.XProperty, da);
			};
			// Only the change to visible resizes the panel: height becomes the bid list height
			// plus 2, so a 200-unit bid list gives 202; hiding leaves the height as it was.
			ShirinkPanel.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
			{
				if ((bool)e.NewValue)
				{
					ShirinkPanel.Height = bid_list_box.ActualHeight + 2;
				}
			};
			// Hover in and out are passed the icon image itself; the same pairing is repeated for
			// all four toggle icons.
			ask_LeftImage.MouseEnter += delegate
			{
				MouseEnter(Image);
			};
			ask_LeftImage.MouseLeave += delegate
			{
				MouseLeaves(Image);
			};


			lbl_Ask.SetBorderBrushKey(BrushKeys.ContainerBorder);


			// The ask list is built with discending sorting and the bid list with ascending, both
			// with 10 as the count argument.
			ask_list_box = create_single_bid_ask_list_box(index_sorting.discending, 10);
			ask_list_box.Name = "testListBox";
			// security must be non-null here. B-share markets get no quick order; otherwise
			// CurrentListBox is set first, so it already points at the clicked list when
			// QuickXiaDan runs with XD_MAIRU.
			ask_list_box.MouseDoubleClick += (object sender, MouseButtonEventArgs e) =>
			{
				var market = security.Market;
				if (!market.IsOneOfStockB)
				{
					CurrentListBox = ask_list_box;
					QuickXiaDan("XD_MAIRU");
				}
			};

			ask_list_box.BorderThickness = new Thickness(1, 1, 0, 1);
			ask_list_box.SetBorderBrushKey(BrushKeys.ContainerBorder);

			ask_list_box.Loaded += (object sender, RoutedEventArgs e) =>
			{

				// GetTemplateChild is protected on FrameworkElement, so reflection reaches the
				// template part named Bd; if there is no such part or it is not a Border, b is
				// null and nothing changes.
				Border b = typeof(ListBox).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(ask_list_box, new object[] { "Bd" }) as Border;
		#region //去掉水平滚动条
				// scroll_viewer.Tag works as a done marker: the first successful pass sets it to
				// 1, so later Loaded events, raised each time the list re-enters the visual tree,
				// skip the work. scroll_viewer is read before it is assigned, so it must already
				// hold an object.
				if (b != null && b.Child != null && scroll_viewer.Tag == null && b.Child is ScrollViewer)
				{
					scroll_viewer = b.Child as ScrollViewer;
					scroll_viewer.Tag = 1;
					scroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
				}
		#endregion
			};

			// While the bid list is hidden and the ask list shown, each height change of the ask
			// list is copied to the bid analysis panel.
			ask_list_box.SizeChanged += (object sender, SizeChangedEventArgs e) =>
			{
				if (!this.bid_list_box.IsVisible && this.ask_list_box.IsVisible && e.HeightChanged)
				{
					this.BidShirinkPanel.Height = e.NewSize.Height;
				}
			};

			Rectangle rectangle1 = new Rectangle() { Height = 1 };
			rectangle1.SetResourceReference(Rectangle.FillProperty, BrushKeys.Border);

			DockPanel ask_name = new DockPanel();
			ask_name.AddChild(rectangle1, Dock.Top);
			ask_name.AddChild(Money_Image2, Dock.Top);
			ask_name.AddChild(lbl_Ask, Dock.Top);
			ask_panel.AddChild(ask_name, Dock.Left);
			ask_panel.AddChild(ask_LeftImage, Dock.Right);
			ask_panel.AddChild(ask_list_box, Dock.Right);
			Level2Dock.AddChild(ask_panel, Dock.Top);

			ShirinkPanel.LastChildFill = true;
			//image
			var ImageShrink = InitRightImage(ImageType.UpperRight);
			Shrink_LeftImage.Content = ImageShrink;
			Shrink_LeftImage.Width = 20;
			Shrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
			Shrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
			Shrink_LeftImage.ToolTip = "涨停分析";
			Shrink_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
			Shrink_LeftImage.SetBorderBrushKey(BrushKeys.ContainerBorder);


			// One animation object is reused for every reopen; From is reassigned on each click
			// because the list width may have changed since the previous one.
			DoubleAnimation TransShirkDoubleAnimation = new DoubleAnimation
			{
				Duration = new Duration(TimeSpan.FromSeconds(0.5))
			};

			var tranShriinkform = new TranslateTransform();
			// Reopening animates the list box itself from one full width to the left back to 0,
			// e.g. from X = -250 for a 250-wide list.
			ask_list_box.RenderTransform = tranShriinkform;
			Shrink_LeftImage.MouseDown += delegate
			{
				// The analysis panel is hidden and the flag and stored value cleared before
				// ask_panel and its icon are shown and the slide begins.
				ShirinkPanel.Visibility = Visibility.Hidden;
				IsAskShinkPanelVisible = false;
				personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE", true);
				ask_panel.Visibility = Visibility.Visible;
				ask_LeftImage.Visibility = System.Windows.Visibility.Visible;
				TransShirkDoubleAnimation.From = -ask_list_box.ActualWidth;
				TransShirkDoubleAnimation.To = 0;
				tranShriinkform.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);
			};
			Shrink_LeftImage.MouseEnter += delegate
			{
				MouseEnter(ImageShrink);
			};
			Shrink_LeftImage.MouseLeave += delegate
			{
				MouseLeaves(ImageShrink);
			};

			// The icon docks right first and the bordered stack docks left as last child; with
			// LastChildFill true the analysis block fills everything beside the icon, the same
			// layout ask_panel uses.
			DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
			ShirinkPanel.Children.Add(Shrink_LeftImage);
			DockPanel.SetDock(bordder2, Dock.Left);
			ShirinkPanel.Children.Add(bordder2);
			// ask_panel and ShirinkPanel both dock top, one after the other; the click handlers
			// above switch which of the pair is visible.
			Level2Dock.AddChild(ShirinkPanel, Dock.Top);
			//--------------------卖-------------------------//

			//----------------------买------------------//买5买4买3买2买1滚动盘口
			Label lbl_Bid = new Label() { Content = "买\n盘", Width = 20, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, BorderThickness = new Thickness(0, 0, 0, 0) };


			bid_panel.LastChildFill = true;

			// Same seven-row, 110-unit block as the ask side, built from StackPanels throughout.
			StackPanel bid_panel_Stack = new StackPanel() { Name = "BidMainStackPanel", Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
			StackPanel bisDock1 = new StackPanel() { Height = 5 };
			StackPanel bidDock2 = new StackPanel() { Height = 20 };
			StackPanel bidStack3 = new StackPanel() { Height = 20 };
			StackPanel bidStack4 = new StackPanel() { Height = 20 };
			StackPanel bidStack5 = new StackPanel() { Height = 20 };
			StackPanel bisDock6 = new StackPanel() { Height = 20 };
			StackPanel bisDock7 = new StackPanel() { Height = 5 };


			bid_panel_Stack.Children.Add(bisDock1);
			bid_panel_Stack.Children.Add(bidDock2);
			bid_panel_Stack.Children.Add(bidStack3);
			bid_panel_Stack.Children.Add(bidStack4);
			bid_panel_Stack.Children.Add(bidStack5);
			bid_panel_Stack.Children.Add(bisDock6);
			bid_panel_Stack.Children.Add(bisDock7);

			//跌停数量新样式
			Label bidLblTitle = new Label() { Content = "跌停分析：", VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch, Padding = new Thickness(20, 1, 1, 1), BorderThickness = new Thickness(0, 0, 0, 0) };
			StackPanel bidHead = new StackPanel() { Orientation = Orientation.Horizontal };
			bidHead.Children.Add(bidLblTitle);
			bidHead.Children.Add(Bidlbl_First_Tip);
			Bidlbl_First_Tip.SetForegroundKey(BrushKeys.DataMacro);
			bidLblTitle.SetFontSizeKey(FontKeys.Smallest);
			bidLblTitle.SetBorderBrushKey(BrushKeys.ContainerBorder);


			bidDock2.Children.Add(bidHead);
			///当前跌停板封单
			StackPanel bidStack_Force_Sticks = new StackPanel() { Orientation = Orientation.Horizontal };
			Label bidLbl_Stick = new Label() { Padding = new Thickness(1, 1, 1, 1), Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right };
			Label bidLbl_Limit_Wall = new Label() { Padding = new Thickness(1, 1, 1, 1), Content = "当前封单金额：", HorizontalAlignment = HorizontalAlignment.Right };
			bidLbl_Limit_Wall.SetFontSizeKey(FontKeys.Smallest);
			bidStack_Force_Sticks.Children.Add(bidLbl_Stick);
			bidStack_Force_Sticks.Children.Add(bidLbl_Limit_Wall);
			bidStack_Force_Sticks.Children.Add(Bidlbl_second_Three_Tip);
			bidStack3.Children.Add(bidStack_Force_Sticks);

			//跌停封单比

			StackPanel bidStack_Force_Sticks2 = new StackPanel() { Orientation = Orientation.Horizontal };
			Label bidLbl_Stick2 = new Label() { Padding = new Thickness(1, 1, 1, 1), Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right };
			Label bidLbl_Limit_Wall2 = new Label() { Padding = new Thickness(1, 1, 1, 1), Content = "封单占成交量：", HorizontalAlignment = HorizontalAlignment.Right };
			bidLbl_Limit_Wall2.SetFontSizeKey(FontKeys.Smallest);
			bidStack_Force_Sticks2.Children.Add(bidLbl_Stick2);
			bidStack_Force_Sticks2.Children.Add(bidLbl_Limit_Wall2);
			bidStack_Force_Sticks2.Children.Add(Bidlbl_third_Three_Tip);
			bidStack4.Children.Add(bidStack_Force_Sticks2);


			//跌停板封单

			StackPanel bidStack_Force_Sticks3 = new StackPanel() { Orientation = Orientation.Horizontal };
			Label bidLbl_Stick3 = new Label() { Padding = new Thickness(1, 1, 1, 1), Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right };
			Label bidLbl_Limit_Wall3 = new Label() { Padding = new Thickness(1, 1, 1, 1), Content = "封单占流通盘：", HorizontalAlignment = HorizontalAlignment.Right };
			bidLbl_Limit_Wall3.SetFontSizeKey(FontKeys.Smallest);
			bidStack_Force_Sticks3.Children.Add(bidLbl_Stick3);
			bidStack_Force_Sticks3.Children.Add(bidLbl_Limit_Wall3);
			bidStack_Force_Sticks3.Children.Add(Bidlbl_Forth_Three_Tip);
			bidStack5.Children.Add(bidStack_Force_Sticks3);

			// Unlike the ask side, the bottom row here is a horizontal StackPanel, so the value
			// label keeps its natural width rather than filling the row.
			StackPanel bidStack_Force_Sticks4 = new StackPanel() { Orientation = Orientation.Horizontal };
			Label bidLbl_Stick4 = new Label() { Padding = new Thickness(1, 1, 1, 1), Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right };
			Label bidLbl_Limit_Wall4 = new Label() { Padding = new Thickness(1, 1, 1, 1), Content = "跌停板成交金额：", HorizontalAlignment = HorizontalAlignment.Right };
			bidLbl_Limit_Wall4.SetFontSizeKey(FontKeys.Smallest);
			bidStack_Force_Sticks4.Children.Add(bidLbl_Stick4);
			bidStack_Force_Sticks4.Children.Add(bidLbl_Limit_Wall4);
			bidStack_Force_Sticks4.Children.Add(Bidlbl_Fifth_Three_Tip);
			bisDock6.Children.Add(bidStack_Force_Sticks4);
			//跌停新样式结束



			//image
			var ImageBid = InitRightImage(ImageType.LowerLeft);


			bid_LeftImage.Content = ImageBid;
			bid_LeftImage.Width = 20;
			bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
			bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
			bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
			bid_LeftImage.ToolTip = "跌停分析";
			bid_LeftImage.SetBorderBrushKey(BrushKeys.ContainerBorder);

			var transformBid = new TranslateTransform();
			// As on the ask side, the transform is on the analysis stack so only the content
			// slides when the collapsed bid panel appears.
			bid_panel_Stack.RenderTransform = transformBid;
			bid_LeftImage.MouseLeftButtonDown += delegate
			{


					// The stack starts offset by ask_panel's width minus the icon width.
					// BidShirinkPanel is sized to the ask list height minus 2 before it is shown,
					// e.g. 200 gives 198; the IsVisibleChanged handler below applies the same
					// value when visibility turns on.
					DoubleAnimation da = AnimationCacheHelper.GetDoubleAnimation(ask_panel.ActualWidth - bid_LeftImage.ActualWidth, 0, 500
				, false);
					BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
					bid_panel.Visibility = Visibility.Hidden;
					BidShirinkPanel.Visibility = Visibility.Visible;
					IsBidShinkPanelVisible = true;
					personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE", true);
					transformBid.BeginAnimation(TranslateTransform.XProperty, da);
				

			};
			BidShirinkPanel.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
			{
				if ((bool)e.NewValue)
				{
					BidShirinkPanel.Height = (ask_list_box.ActualHeight - 2);
				}
			};
			bid_LeftImage.MouseEnter += delegate
			{
				MouseEnter(ImageBid);
			};
			bid_LeftImage.MouseLeave += delegate
			{
				MouseLeaves(ImageBid);
			};
			lbl_Bid.SetBorderBrushKey(BrushKeys.ContainerBorder);
			// Unlike lbl_Ask, which uses SetContentKey, this label gets its text through
			// set_ui_text with the BidOrder key.
			lbl_Bid.set_ui_text("BidAskBoard.BidOrder");
			bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 10);
			bid_list_box.Name = "Bid_List_Box";
			// The bid list has only a left border; the ask list above has a bottom line and this
			// one has no top line, so the edge between them is drawn once.
			bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
			// Same rule as the ask list: no quick order on B-share markets; otherwise
			// CurrentListBox points at the bid list before QuickXiaDan runs with XD_MAICHU.
			bid_list_box.MouseDoubleClick += delegate
			{
				var market = security.Market;
				if (!market.IsOneOfStockB)
				{
					CurrentListBox = bid_list_box;
					QuickXiaDan("XD_MAICHU");
				}
			};
			// Same once-only, reflection-based removal of the horizontal scroll bar as the ask
			// list, tracked through bidscroll_viewer.Tag, which must also hold an object
			// beforehand.
			bid_list_box.Loaded += delegate
			{
				Border b = typeof(ListBox).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(bid_list_box, new object[] { "Bd" }) as Border;
		#region //去掉水平滚动条
				if (b != null && b.Child != null && bidscroll_viewer.Tag == null && b.Child is ScrollViewer)
				{
					bidscroll_viewer = b.Child as ScrollViewer;
					bidscroll_viewer.Tag = 1;
					bidscroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
				}
		#endregion
			};
			// Mirror of the ask handler: while only the bid list is visible, the ask analysis
			// panel copies its height on every height change.
			bid_list_box.SizeChanged += delegate (object sender, SizeChangedEventArgs e)
			{
				if (this.bid_list_box.IsVisible && e.HeightChanged && !this.ask_list_box.IsVisible)
				{
					this.ShirinkPanel.Height = e.NewSize.Height;
				}
			};
			bid_list_box.SetBorderBrushKey(BrushKeys.ContainerBorder);

			// bid_list_box is added last, so with LastChildFill it fills the space between the Bid
			// label on the left and the icon on the right.
			DockPanel.SetDock(lbl_Bid, Dock.Left);
			bid_panel.Children.Add(lbl_Bid);
			DockPanel.SetDock(bid_LeftImage, Dock.Right);
			bid_panel.Children.Add(bid_LeftImage);
			DockPanel.SetDock(bid_list_box, Dock.Right);
			bid_panel.Children.Add(bid_list_box);
			// The bid row and its collapsed form follow the ask pair in Level2Dock, giving the
			// top-to-bottom order ask, ask analysis, bid, bid analysis.
			Level2Dock.AddChild(bid_panel, Dock.Top);
			BidShirinkPanel.LastChildFill = true;
			//image
			var ImageBidShrink = InitRightImage(ImageType.LowerRight);
			BidShrink_LeftImage.Content = ImageBidShrink;
			BidShrink_LeftImage.Width = 20;
			BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
			BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
			BidShrink_LeftImage.ToolTip = "跌停分析";
			BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
			BidShrink_LeftImage.SetBorderBrushKey(BrushKeys.ContainerBorder);

			var transformBidImageShriink = new TranslateTransform();
			bid_list_box.RenderTransform = transformBidImageShriink;
			BidShrink_LeftImage.MouseDown += delegate
			{

					// Reopening the bid row slides bid_list_box from minus its full width to 0
					// through the cached helper; the ask side builds its own DoubleAnimation for
					// the same move.
					DoubleAnimation da = AnimationCacheHelper.GetDoubleAnimation(-bid_list_box.ActualWidth,  0,  500, false);
					BidShirinkPanel.Visibility = Visibility.Hidden;
					IsBidShinkPanelVisible = false;
					personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE", true);
					bid_panel.Visibility = Visibility.Visible;
					bid_LeftImage.Visibility = System.Windows.Visibility.Visible;
					transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, da);
				
			};
			BidShrink_LeftImage.MouseEnter += delegate
			{
				MouseEnter(ImageBidShrink);
			};
			BidShrink_LeftImage.MouseLeave += delegate
			{
				MouseLeaves(ImageBidShrink);
			};

			// The icon docks right and bid_panel_Stack, as last child, fills the rest, matching
			// the collapsed ask panel.
			DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
			BidShirinkPanel.Children.Add(BidShrink_LeftImage);
			DockPanel.SetDock(bid_panel_Stack, Dock.Left);
			BidShirinkPanel.Children.Add(bid_panel_Stack);
			Level2Dock.AddChild(BidShirinkPanel, Dock.Top);
			//--------------------买-------------------//
		}
		#endregion
	}
}
