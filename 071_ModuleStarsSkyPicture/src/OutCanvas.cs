/*
 * Places a 10-pixel coloured dot and a name label on this Canvas for each security in a
 * full_security_data, mapping data x/y into the InnerCanvas plot rectangle. makeSecurityButton
 * builds these controls, and ReflashSecurityButton later moves or hides them by list index after a
 * pan, zoom or resize. A shared context menu adds or removes the right-clicked security in the
 * self-selected list or puts it into a block. A double-click on a dot either loads the security
 * into the widget's quotation tab or jumps to the quotation page.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI.Controls;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.StarsSkyPicture
{
    public class OutCanvas : Canvas
    {
        /// <summary>
        /// 画图主画布
        /// </summary>
        public InnerCanvas inner_canvas;
        /// <summary>
        /// 是否显示股票名称
        /// </summary>
        public CheckBox namecheckbox;
        /// <summary>
        /// 基金个股点击类型
        /// </summary>
        public int RadioButtonSelectindex;
        /// <summary>
        /// 行情tab页
        /// </summary>
        public StarsSkyTabTag QuotationRadiobutton;
        /// <summary>
        /// 股票名称
        /// </summary>
        public List<TextBlock> list_textblock = new List<System.Windows.Controls.TextBlock>();
        /// <summary>
        /// 股票对应的点按钮
        /// </summary>
        public List<Ellipse> list_Ellipse = new List<System.Windows.Shapes.Ellipse>();
        /// <summary>
        ///右键点击的菜单栏
        /// </summary>
        public ContextMenu contextMenu = new ContextMenu();
        /// <summary>
        /// 加入板块一级菜单栏
        /// </summary>
        MenuItem StockBlockMenu = new MenuItem();

        /// <summary>
        /// 用于widget
        /// </summary>
        public Widget starsSkyWidget;
        /// <summary>
        /// Holds the security of the dot last right-clicked. Each dot's right-button-down handler
        /// sets it before the context menu opens, and every menu action reads it.
        /// </summary>
        private Security AddSecurity;
        public OutCanvas()
        {

            MenuItem DeleteSecurityMenu = new MenuItem();
            StockBlockMenu.Header = "加入板块股";
            // Creates one empty slot item per allowed block up front, and SubmenuOpened fills in
            // names and tags later. The click handler therefore reads the block from Tag at click
            // time. Item order is slots 0..MaxCount-1, then the separator, then the new-block
            // item.
            for (int i = 0; i < BlockStockManager.current.MaxCount; i++)
            {
                MenuItem item = new MenuItem();
                StockBlockMenu.Items.Add(item);
                item.Click += delegate(object sender, RoutedEventArgs e)//对于每一个item添加不同的事件
                {
                    BlockStockItem bitem = (sender as MenuItem).Tag as BlockStockItem;
                    //给板块加入股票
                    BlockStockManager.current.AddSecurityToBlock(bitem.id, new List<Security> { AddSecurity });
                };
            }
            Separator separator = new Separator()
            {
                Height = 1,
                Margin = new Thickness(0, 2, 0, 2)
            };
            separator.SetBackgroundKey("Brush.Border");
            StockBlockMenu.Items.Add(separator);
            MenuItem NewBlockMenu = new MenuItem() { Header = "新建板块" };
            NewBlockMenu.Click += new RoutedEventHandler(NewBlockMenu_Click);

            StockBlockMenu.Items.Add(NewBlockMenu);
            // Refreshes the slots each time the submenu opens. Blocks fill slots in list order up
            // to MaxCount, the remaining slots collapse, and the separator (second to last item)
            // hides when there are no blocks. For example, MaxCount 3 with two blocks shows two
            // named slots, collapses the third and shows the separator.
            StockBlockMenu.SubmenuOpened += delegate(object sender, RoutedEventArgs e)
            {
                int i = 0;
                foreach (BlockStockItem item in BlockStockManager.current.GetBlockList())
                {
                    if (i >= BlockStockManager.current.MaxCount)
                        break;
                    MenuItem m = StockBlockMenu.Items[i] as MenuItem;
                    m.Visibility = Visibility.Visible;
                    m.Header = item.name;
                    m.Tag = item;
                    i++;
                }
                Separator m_separtor = StockBlockMenu.Items[StockBlockMenu.Items.Count - 2] as Separator;
                if (m_separtor != null)
                {
                    if (i != 0)
                    {
                        m_separtor.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_separtor.Visibility = Visibility.Collapsed;
                    }
                }
                while (i < BlockStockManager.current.MaxCount)
                {
                    MenuItem m = StockBlockMenu.Items[i] as MenuItem;
                    m.Visibility = Visibility.Collapsed;
                    i++;
                }
            };

            DeleteSecurityMenu.Header = "删除自选股";
            contextMenu.Items.Add(DeleteSecurityMenu);
            DeleteSecurityMenu.Click += delegate(object ss, RoutedEventArgs ee)
            {
                // Removal is skipped when the stored security reports IsBad.
                if (!AddSecurity.IsBad)
                    Weldalio.Sdk.DataService.Current.Provider.selfstock.remove(AddSecurity);
            };
            MenuItem AddSelfSecurityMenu = new MenuItem();
            AddSelfSecurityMenu.Header = "加入自选股";
            contextMenu.Items.Add(AddSelfSecurityMenu);
            AddSelfSecurityMenu.Click += delegate(object s3, RoutedEventArgs e3)
            {
                // A user setting decides whether the added security goes to the front of the
                // self-selected list or is appended to it.
                if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                    DataService.Current.Provider.selfstock.insert_at(0, AddSecurity);
                else
                    Weldalio.Sdk.DataService.Current.Provider.selfstock.add(AddSecurity);
            };
            contextMenu.Items.Add(StockBlockMenu);
            // The dots' ContextMenuOpening bubbles up to this canvas. Only one of delete and add
            // is shown, depending on whether the right-clicked security is already in the list.
            this.ContextMenuOpening += delegate(object sender1, ContextMenuEventArgs e1)
            {
                if (Weldalio.Sdk.DataService.Current.Provider.selfstock.contains(AddSecurity))
                {
                    DeleteSecurityMenu.Visibility = Visibility.Visible;
                    AddSelfSecurityMenu.Visibility = Visibility.Collapsed;
                }
                else
                {

                    DeleteSecurityMenu.Visibility = Visibility.Collapsed;
                    AddSelfSecurityMenu.Visibility = Visibility.Visible;
                }
            };
        }
        /// <summary>
        /// 更新股票
        /// </summary>
        /// <param name="full_Data"></param>
        public void ReflashSecurityButton(full_security_data full_Data)
        {

            // i walks list_textblock and list_Ellipse in step with reply_data. reply_data must
            // therefore hold the same items in the same order as when makeSecurityButton built the
            // lists.
            int i = 0;
            foreach (security_data data in full_Data.reply_data)
            {
                // Maps data to pixels linearly. With plot_left 50, width 551 and x range 0..100,
                // x_value 50 lands at 325.5. Y is flipped from plot_bottom: with bottom and height
                // 379 and y range -10..10, y_value 5 lands at 94.75.
                double x_point = inner_canvas.plot_area.Width * (data.x_value - full_Data.x_min) / (full_Data.x_max - full_Data.x_min) + inner_canvas.plot_left;
                double y_point = inner_canvas.plot_bottom - inner_canvas.plot_area.Height * (data.y_value - full_Data.y_min) / (full_Data.y_max - full_Data.y_min);

                // Points outside the left and right edges are hidden; the +10 keeps the
                // dot bottom above the axis.
                if (x_point >= inner_canvas.plot_left && x_point <= inner_canvas.plot_left + inner_canvas.plot_area.Width && (y_point + 10) <= inner_canvas.plot_bottom && y_point >= inner_canvas.plot_top)
                {
                    // Whether to re-show is judged by the label's IsVisible. The label comes back
                    // only when names are checked, while the dot is always re-shown.
                    if (!list_textblock[i].IsVisible)
                    {
                        if (namecheckbox.IsChecked == true)
                        {
                            list_textblock[i].Visibility = Visibility.Visible;
                        }
                        list_Ellipse[i].Visibility = Visibility.Visible;
                    }
                    // The label sits 7 px right of and 11 px above the point, and the 10 px dot is
                    // centred on the point by offsetting it 5 px.
                    Canvas.SetLeft(list_textblock[i], x_point + 7);
                    Canvas.SetTop(list_textblock[i], y_point - 11.0);
                    Canvas.SetLeft(list_Ellipse[i], x_point - 5);
                    Canvas.SetTop(list_Ellipse[i], y_point - 5);
                }
                else
                {
                    // Points outside the area hide both controls; they return only through the
                    // branch above on a later refresh.
                    list_textblock[i].Visibility = Visibility.Collapsed;
                    list_Ellipse[i].Visibility = Visibility.Collapsed;
                }
                i++;
            }
        }
        /// <summary>
        /// 生成股票坐标 股票名
        /// </summary>
        /// <param name="full_Data"></param>
        public void makeSecurityButton(full_security_data full_Data)
        {
            // Starts from an empty canvas and rebuilds both lists in reply_data order, so their
            // indices match it.
            list_Ellipse.Clear();
            list_textblock.Clear();
            this.Children.Clear();
            foreach (security_data data in full_Data.reply_data)
            {
                double x_point = inner_canvas.plot_area.Width * (data.x_value - full_Data.x_min) / (full_Data.x_max - full_Data.x_min) + inner_canvas.plot_left;
                double y_point = inner_canvas.plot_bottom - inner_canvas.plot_area.Height * (data.y_value - full_Data.y_min) / (full_Data.y_max - full_Data.y_min);
                TextBlock m_textblock = new TextBlock();
                m_textblock.Text = data.security_name;
                m_textblock.SetForegroundKey("Brush.SecurityName");
                Children.Add(m_textblock);
                Canvas.SetLeft(m_textblock, x_point + 7);
                Canvas.SetTop(m_textblock, y_point - 11.0);
                // Label visibility follows the name checkbox as it is at build time.
                if (namecheckbox.IsChecked == true)
                {
                    m_textblock.Visibility = Visibility.Visible;
                }
                else
                {
                    m_textblock.Visibility = Visibility.Collapsed;
                }

                Ellipse circle = new Ellipse();
                circle.Height = 10;
                circle.Width = 10;
                // A non-negative y_value takes the rise brush and a negative one the fall brush.
                circle.Fill = (data.y_value >= 0) ? QuickBrushes.DataRise : QuickBrushes.DataFall;

                this.Children.Add(circle);

                Canvas.SetLeft(circle, x_point - 5);
                Canvas.SetTop(circle, y_point - 5);
                list_Ellipse.Add(circle);
                list_textblock.Add(m_textblock);
                circle.ToolTip = MakeToolTip(data);
                // Tag carries the security_data that the click and right-click handlers read back.
                circle.Tag = data;
            }

            // Every dot shares the single contextMenu, so each dot's right-button handler must
            // record which security the menu is for.
            foreach (Ellipse ellipse_item in list_Ellipse)
            {
                ellipse_item.ContextMenu = contextMenu;
                ellipse_item.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    // Only double-clicks (ClickCount above 1) act; a single click does nothing
                    // here.
                    if (e.ClickCount > 1)
                    {
                        // With selection index 1, the dot's name is requested as a K-line security
                        // set and loaded into the widget asynchronously. The widget's block is
                        // also set by that name and the quotation tab is checked. Any other index
                        // casts the security to the quotation page instead.
                        if (RadioButtonSelectindex == 1)
                        {
                            //进行个股报价跳转
                            requestSecuritiesArgs args = new requestSecuritiesArgs((ellipse_item.Tag as security_data).security_name, RequestType.M_KLINE);
                            // The callback runs when the reply arrives and passes only securities
                            // not marked IsBad to the widget.
                            Instance.GetSecurity(args).RequestNewMarketIni(delegate(RequestSecuritiy _, ReplyData _data)
                            {
                                var market_kline = (_data as MarketSecurities).securities.Where(x => !x.IsBad).ToList();
                                (starsSkyWidget as ISecuritiesSettable).securities = market_kline; 
                            });
                            (starsSkyWidget as IBlockSettable).block = new Block(0, (ellipse_item.Tag as security_data).security_name);
                            //设置基金个股 radiobutton的index
                            QuotationRadiobutton.IsChecked = true;
                        }
                        else //星云跳转 
                        {
                            KeyboardElfResultCastArgs arg = new KeyboardElfResultCastArgs()
                            {
                                new_security = (ellipse_item.Tag as security_data).se,
                            };
                            // Records the navigation as a left mouse action, switches to the
                            // quotation page, then runs the cast command against the main window
                            // with the dot's security.
                            BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.MOUSE, BratenorUserInput.LEFT_BUTTON);
                            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg,Application.Current.MainWindow);//选股结果投射
                        }
                        // MouseLeftButtonUpEvent ignores its arguments, so nulls are passed. The
                        // call clears the inner canvas's drag flag and restores the arrow cursor.
                        inner_canvas.MouseLeftButtonUpEvent(null, null);
                    }
                };
                // Records the clicked dot's security before the shared context menu opens.
                ellipse_item.MouseRightButtonDown += delegate(object sender, MouseButtonEventArgs e) { AddSecurity = (ellipse_item.Tag as security_data).se; };

            }
        }
        /// <summary>
        /// 初始化右键菜单的板块二级菜单
        /// </summary>
        void InitSockBlockItems()
        {
        }

        /// <summary>
        /// 生成悬停提示
        /// </summary>
        DockPanel MakeToolTip(security_data data)
        {
            // Decimal places come from the security profile: price_decimal 2 gives F2, so 12.3
            // shows as 12.30. A NaN field shows --, and the percent always uses two decimals.
            string format = "F" + data.se.profile.price_decimal.ToString();
            DockPanel back = new DockPanel();
            TextBlock NameBlock = new TextBlock();
            NameBlock.Margin = new Thickness(5, 0, 0, 0);
            NameBlock.Text = data.se.code.ToString() + "   " + data.security_name;
            NameBlock.SetFontSizeKey("FontSize.Bigger"); 
            // Three auto-sized columns hold the latest price, change amount and change percent
            // side by side.
            Grid RiseDitail = new Grid();
            RiseDitail.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Auto) });
            RiseDitail.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Auto) });
            RiseDitail.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Auto) });



            TextBlock LatestBlock = new TextBlock();
            LatestBlock.Margin = new Thickness(5, 5, 5, 0);
            LatestBlock.Text = double.IsNaN(data.latest) ? "--" : data.latest.ToString(format);
            LatestBlock.SetFontSizeKey("FontSize.Bigger"); 
            LatestBlock.FontWeight = FontWeights.Bold;
            TextBlock rise_amount_block = new TextBlock();
            rise_amount_block.Margin = new Thickness(5, 3, 5, 0);
            rise_amount_block.Padding = new Thickness(0, 5, 0, 0);
            rise_amount_block.Text = double.IsNaN(data.rise_amount) ? "--" : data.rise_amount.ToString(format);

            TextBlock rise_precent_block = new TextBlock();
            rise_precent_block.Margin = new Thickness(5, 3, 5, 0);
            rise_precent_block.Padding = new Thickness(0, 5, 0, 0);
            rise_precent_block.Text = double.IsNaN(data.rise_precent) ? "--" : data.rise_precent.ToString("F2") + "%";
            // Colour follows the sign of rise_amount for all three figures: rise above zero, fall
            // below zero, highlight at zero. A NaN amount leaves the default foreground.
            if (!double.IsNaN(data.rise_amount))
            {
                if (data.rise_amount > 0)
                {
                    rise_amount_block.SetForegroundKey("Brush.Rise");
                    rise_precent_block.SetForegroundKey("Brush.Rise");
                    LatestBlock.SetForegroundKey("Brush.Rise");
                }
                else if (data.rise_amount < 0)
                {
                    rise_amount_block.SetForegroundKey("Brush.Fall");
                    rise_precent_block.SetForegroundKey("Brush.Fall");
                    LatestBlock.SetForegroundKey("Brush.Fall");
                }
                else
                {
                    rise_amount_block.SetForegroundKey("Brush.TextHighlight");
                    rise_precent_block.SetForegroundKey("Brush.TextHighlight");
                    LatestBlock.SetForegroundKey("Brush.TextHighlight");
                }
            }

            RiseDitail.Children.Add(LatestBlock);
            RiseDitail.Children.Add(rise_amount_block);
            RiseDitail.Children.Add(rise_precent_block);
            Grid.SetColumn(LatestBlock, 0);
            Grid.SetColumn(rise_amount_block, 1);
            Grid.SetColumn(rise_precent_block, 2);
            // Both children dock to the top, so the code and name line sits above the figures row.
            back.Children.Add(NameBlock);
            back.Children.Add(RiseDitail);
            DockPanel.SetDock(NameBlock, Dock.Top);
            DockPanel.SetDock(RiseDitail, Dock.Top);




            return back;
        }

        //新建板块事件的监听方法
        void NewBlockMenu_Click(object sender, RoutedEventArgs e)
        {
            // When the block count has reached MaxCount, the limit tip is shown instead of the
            // create dialog. A dialog result marked IsBad adds nothing.
            if (BlockStockManager.current.GetBlockList().Count >= BlockStockManager.current.MaxCount)
            {
                Helpers.ShowMaxBlockTip(Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                return;
            }
            Block newBlock = Helpers.ShowCreateNewBlockWindow(Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
            if (!newBlock.IsBad)
            {
                BlockStockManager.current.AddBlock(newBlock.name, newBlock.id);
            }
        }
        /// <summary>
        /// 请求数据的回调函数
        /// </summary>
        /// <param name="e"></param>
        /// <param name="_data"></param>
        void OnMarketSecuritiesReplied(RequestSecuritiy e, ReplyData _data)
        {
            // Passes only securities not marked IsBad to the widget through its
            // ISecuritiesSettable interface.
            var market_kline = (_data as MarketSecurities).securities.Where(x => !x.IsBad).ToList();
            (starsSkyWidget as ISecuritiesSettable).securities = market_kline;
        }
    }


    /// <summary>
    /// Holds a pair of x and y offsets, set once by the constructor.
    /// </summary>
    public  class OffsetData
    {
        public double x_offset;
        public double y_offset;
        public OffsetData(double x, double y)
        {
            x_offset = x;
            y_offset = y;
        }
    }
}
