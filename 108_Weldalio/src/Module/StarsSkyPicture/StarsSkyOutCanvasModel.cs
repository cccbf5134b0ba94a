/*
 * Draws securities as dots on a star-sky chart. makeSecurityButton turns each security_data into a
 * name label and a sized, coloured dot. It places each pair by mapping x and y linearly from the
 * data's min/max range onto the plot area of inner_canvas. ReflashSecurityButton later moves the
 * same pairs by list index and hides any that leave the plot. Right-clicking a dot stores its
 * security in AddSecurity, which the shared context menu then adds to or removes from the
 * self-stock list, or adds to a stock block. Double-clicking a dot either opens it in the widget
 * or jumps to the quotation page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using PageNames = Weldalio.Context.Misc.PageNames;
using QuickBrushes = Weldalio.Sdk.QuickBrushes;
using Weldalio.Widgets.StarSkyChart;
using InnerCanvas = Weldalio.Widgets.InnerCanvas;
using BrushKeys = Weldalio.UI.BrushKeys;
using ReplyData = Weldalio.Sdk.ReplyData;


namespace Module.StarsSkyPicture
{
    public class OutCanvas : Canvas
    {
        /// <summary>
        /// The entries in these two lists pair up by index: item i in each belongs to reply_data[i]
        /// from the last makeSecurityButton call.
        /// </summary>
        public List<TextBlock> list_textblock = new List<TextBlock>();
        public List<Ellipse> list_Ellipse = new List<Ellipse>();
        public InnerCanvas inner_canvas;
        public CheckBox namecheckbox;//显示名称
        /// <summary>
        /// A value of 1 makes a double-click open the dot in the star-sky widget; any other value
        /// jumps to the quotation page.
        /// </summary>
        public int RadioButtonSelectindex = 0;//判断点击类型
        public StarsSkyTabTag QuotationRadiobutton;
        public Widget starsSkyWidget;//picture控件
        /// <summary>
        /// Set by right-clicking a dot, before its context menu opens; every menu action works on
        /// this security.
        /// </summary>
        Security AddSecurity;


        public ContextMenu contextMenu = new ContextMenu();
        MenuItem StockBlockMenu = new WeldalioMenuItem();

        public OutCanvas()
        {
            {
                MenuItem AddSelfStockItem = new WeldalioMenuItem();
                StockBlockMenu.Header = "加入板块股";

                // Creates MaxCount empty placeholder items up front. SubmenuOpened fills and shows
                // one per existing block and hides the rest, so the separator and the new-block
                // item always stay at the last two indices.
                for (int i = 0; i < BlockStockManager.current.MaxCount; i++)
                {
                    MenuItem item = new WeldalioMenuItem();
                    StockBlockMenu.Items.Add(item);
                    item.Click += async (sender, e) =>
                    {
                        // The Tag is the BlockStockSubItem stored by SubmenuOpened, so clicking
                        // adds AddSecurity to that block's id.
                        var id = (sender as MenuItem).Tag as BlockStockSubItem;
                        BlockStockManager.current.AddSecurityToBlock(id.id, new List<Security>() { AddSecurity });
                    };

                }



                var separator = new Separator() { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
                separator.SetBackgroundKey(BrushKeys.Border);
                StockBlockMenu.Items.Add(separator);

                // 添加子菜单按钮
                var btn_new_block = new WeldalioMenuItem() { Header = "新建板块" };
                btn_new_block.Click += async (sender, e) =>
                {
                    // Once MaxCount blocks exist there is no free placeholder item, so the user
                    // gets a tip instead of the create dialog.
                    if (BlockStockManager.current.GetBlockList().Count >= BlockStockManager.current.MaxCount)
                    {
                        Helpers.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(this));
                    }
                    else
                    {
                        var block = Helpers.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(this));
                        if (!block.IsBad)
                        {
                            BlockStockManager.current.AddBlock(block.name, block.id);
                        }
                    }
                };


                StockBlockMenu.Items.Add(btn_new_block);



                // Fills the placeholders in block order. With 3 blocks and MaxCount 5, items 0 to
                // 2 show block names, items 3 and 4 are collapsed, and the separator shows; with
                // no blocks the separator is hidden as well.
                StockBlockMenu.SubmenuOpened += async (sender, e) =>
                {



                    int i = 0;
                    foreach (var v in BlockStockManager.current.GetBlockList())
                    {
                        if (i >= BlockStockManager.current.MaxCount)
                            break;

                        MenuItem item = StockBlockMenu.Items[i] as MenuItem;

                        item.Visibility = Visibility.Visible;
                        item.Header = v.name;
                        item.Tag = v;
                        ++i;
                    }
                    // Count - 2 is the separator because the new-block item was added after it.
                    Separator se = StockBlockMenu.Items[StockBlockMenu.Items.Count - 2] as Separator;
                    if (se != null)
                        if (i == 0)
                            se.Visibility = Visibility.Collapsed;
                        else
                            se.Visibility = Visibility.Visible;

                    while (i < BlockStockManager.current.MaxCount)
                    {
                        (StockBlockMenu.Items[i] as MenuItem).Visibility = Visibility.Collapsed;
                        ++i;
                    }
                };


                AddSelfStockItem.Header = "删除自选股";
                contextMenu.Items.Add(AddSelfStockItem);
                // Removes AddSecurity from the self-stock list unless it IsBad; ContextMenuOpening
                // shows this item only when the list already holds the security.
                AddSelfStockItem.Click += (ss, ee) =>
                {
                    if (!AddSecurity.IsBad)
                        NewProtocol.SelfStock.Remove(AddSecurity);
                };
                var RemoveSelfstockItem1 = new MenuItem() { Header = "加入自选股" };
                contextMenu.Items.Add(RemoveSelfstockItem1);
                RemoveSelfstockItem1.Click += (s3, e3) =>
                {
                    // The second argument to Add is true exactly when that personal_center setting
                    // reads "true".
                    if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                    {
                        NewProtocol.SelfStock.Add(AddSecurity, true);
                    }
                    else
                    {
                        NewProtocol.SelfStock.Add(AddSecurity, false);
                    }
                };
                contextMenu.Items.Add(StockBlockMenu);

                // This is raised when a dot's menu opens, and it shows whichever of the remove and
                // add items fits AddSecurity's current membership.
                this.ContextMenuOpening += (sender1, e1) =>
                {
                    if (NewProtocol.SelfStock.Contains(AddSecurity))//判断是否在自选股
                    {
                        AddSelfStockItem.Visibility = Visibility.Visible;
                        RemoveSelfstockItem1.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        AddSelfStockItem.Visibility = Visibility.Collapsed;
                        RemoveSelfstockItem1.Visibility = Visibility.Visible;
                    }
                };
            }
        }
        /// <summary>
        /// This requires that reply_data has the same count and order as in the last
        /// makeSecurityButton call, since it reaches pairs only by index.
        /// </summary>
        public void ReflashSecurityButton(full_security_data full_Data)
        {
            int i = 0;
            foreach (security_data sd in full_Data.reply_data)
            {
                // The mapping is linear: with x_min 0, x_max 10, x_value 5, plot width 200 and
                // plot_left 40, left is 40 + 200 * 5 / 10 = 140. For y the result is subtracted
                // from plot_bottom, so larger values sit higher.
                double left = inner_canvas.plot_area.Width * (sd.x_value - full_Data.x_min) / (full_Data.x_max - full_Data.x_min) + inner_canvas.plot_left;
                double top = inner_canvas.plot_bottom - inner_canvas.plot_area.Height * (sd.y_value - full_Data.y_min) / (full_Data.y_max - full_Data.y_min);
                // Points outside the plot are collapsed, as are NaN positions, since every
                // comparison fails. The extra 10 on top keeps a point from sitting right on the
                // bottom edge.
                if (left >= inner_canvas.plot_left && left <= inner_canvas.plot_left + inner_canvas.plot_area.Width && top + 10 <= inner_canvas.plot_bottom && top >= inner_canvas.plot_top)
                {
                    // Only a hidden label triggers re-showing. The dot always comes back, while
                    // the label comes back only if the name checkbox is checked.
                    if (list_textblock[i].IsVisible == false)
                    {
                        if (namecheckbox.IsChecked == true)
                        {
                            list_textblock[i].Visibility = Visibility.Visible;
                        }
                        list_Ellipse[i].Visibility = Visibility.Visible;
                    }
                    // The label sits 7 to the right of and 11 above the point. The dot is
                    // offset by half its size so it is centred on the point.
                    Canvas.SetLeft(list_textblock[i], left + 7);
                    Canvas.SetTop(list_textblock[i], top - 11);

                    Canvas.SetLeft(list_Ellipse[i], left - list_Ellipse[i].Width / 2);
                    Canvas.SetTop(list_Ellipse[i], top - list_Ellipse[i].Height / 2);
                }
                else
                {
                    list_textblock[i].Visibility = Visibility.Collapsed;
                    list_Ellipse[i].Visibility = Visibility.Collapsed;
                }
                ++i;
            }
        }
        /// <summary>
        /// Rebuilds from scratch: clears the canvas and both lists, then adds one label and one dot
        /// per security, using the same mapping as ReflashSecurityButton.
        /// </summary>
        public void makeSecurityButton(full_security_data full_Data)
        {
            list_Ellipse.Clear();
            list_textblock.Clear();
            this.Children.Clear();
            foreach (security_data sd in full_Data.reply_data)
            {
                double left = inner_canvas.plot_area.Width * (sd.x_value - full_Data.x_min) / (full_Data.x_max - full_Data.x_min) + inner_canvas.plot_left;
                double top = inner_canvas.plot_bottom - inner_canvas.plot_area.Height * (sd.y_value - full_Data.y_min) / (full_Data.y_max - full_Data.y_min);

                var textBlockSecurityName = new TextBlock() { Text = sd.security_name };
                textBlockSecurityName.SetForegroundKey(BrushKeys.SecurityName);
                this.Children.Add(textBlockSecurityName);
                Canvas.SetLeft(textBlockSecurityName, left + 7);
                Canvas.SetTop(textBlockSecurityName, top - 11);
                if (namecheckbox.IsChecked == true)
                {
                    textBlockSecurityName.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    textBlockSecurityName.Visibility = System.Windows.Visibility.Collapsed;
                }

                var ellipse = new Ellipse() { Height = sd.Size, Width = sd.Size };
                // A dot takes the colour band the widget chose for it; without one, dots with
                // y_value >= 0 take the rise colour and negative ones the fall colour.
                if (!string.IsNullOrEmpty(sd.ColorBrushKey))
                    ellipse.SetResourceReference(Shape.FillProperty, sd.ColorBrushKey);
                else
                    ellipse.Fill = sd.y_value >= 0 ? QuickBrushes.DataRise : QuickBrushes.DataFall;
                this.Children.Add(ellipse);
                // Each dot's top-left corner is offset by half its Size, so the dot is centred on
                // the mapped point.
                Canvas.SetLeft(ellipse, left - sd.Size / 2.0);
                Canvas.SetTop(ellipse, top - sd.Size / 2.0);
                list_Ellipse.Add(ellipse);
                list_textblock.Add(textBlockSecurityName);
                // The Tag holds the security_data, which the click handlers below read back.
                ellipse.ToolTip = MakeToolTip(sd);
                ellipse.Tag = sd;
            }
            // Every dot shares the one context menu; AddSecurity, set on right-click, tells the
            // menu which security it is acting on.
            foreach (Ellipse ellipse_item in list_Ellipse)
            {
                ellipse_item.ContextMenu = contextMenu;
                ellipse_item.MouseLeftButtonDown += async (sender, e) =>
                {
                    // Only double-clicks (ClickCount above 1) act; single clicks are ignored here.
                    if (e.ClickCount > 1)
                    {
                        if (RadioButtonSelectindex == 1)//选择跳转下拉展开行情
                        {
                            //打开行情
                            StarSkyPictureManager.Instance.MaketStarsSkyBlock(starsSkyWidget, new Block(0, (ellipse_item.Tag as security_data).security_name));

                            QuotationRadiobutton.IsChecked = true;
                        }
                        else//跳转其他界面
                        {


                            // Goes to the quotation page and then runs the
                            // keyboard_elf_result_cast command on the main window with the dot's
                            // security.
                            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs()
                            {
                                new_security = (ellipse_item.Tag as security_data).se
                            };

                            BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.other, BratenorUserInput.other);
                            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage);

                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, (System.Windows.IInputElement)Application.Current.MainWindow);
                        }
                        // This runs after either branch, calling inner_canvas's mouse-up handler
                        // with null arguments.
                        inner_canvas.MouseLeftButtonUpEvent(null, null);
                    }
                };
                // Right button down comes before the context menu opens, so AddSecurity already
                // names this dot's security when the menu is shown.
                ellipse_item.MouseRightButtonDown += async (sender, e) =>
                {
                    AddSecurity = (ellipse_item.Tag as security_data).se;
                };
            }
        }

        void InitSockBlockItems()
        {

        }

        /// <summary>
        /// Builds the tooltip: code and name on top, then latest price, rise amount and rise
        /// percent in three auto-sized columns.
        /// </summary>
        DockPanel MakeToolTip(security_data data)
        {
            string big_str = "F";
            var market = data.se.Market;
            // Prices use the market's decimal digits: with DecimalDigits 2 the format is "F2", so
            // 12.3 shows as "12.30". NaN shows "--".
            var format_str = big_str + market.Info.DecimalDigits.ToString();
            DockPanel informationDockPanel = new DockPanel();
            TextBlock textblockFuturesName = new TextBlock() { Margin = new Thickness(5, 0, 0, 0),
                Text =  data.se.Code.ToString()+ "   " + data.security_name };
            textblockFuturesName.SetFontSizeKey("FontSize.Bigger");

            Grid containGrid = new Grid();
            containGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Auto) });
            containGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Auto) });
            containGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Auto) });

            //width :auto
            TextBlock textblockFuuturesLastPrice = new TextBlock() { Margin = new Thickness(5, 5, 5, 0) };
            textblockFuuturesLastPrice.Text = double.IsNaN(data.latest) ? "--" :
                data.latest.ToString(format_str);
            textblockFuuturesLastPrice.SetFontSizeKey("FontSize.Bigger");
            textblockFuuturesLastPrice.FontWeight = FontWeights.Bold;

            TextBlock textblockFuturesRiseAmount = new TextBlock() {Margin=new Thickness(5,3,5,0),Padding = new Thickness(0, 5, 0, 0)};
            textblockFuturesRiseAmount.Text = double.IsNaN(data.rise_amount) ? "--" :
                data.rise_amount.ToString(format_str);


            TextBlock textblockFuturesRisePercent = new TextBlock() { Margin = new Thickness(5, 3, 5, 0), Padding = new Thickness(0, 5, 0, 0) };
            // The percentage always has two decimals, whatever the market's digits.
            textblockFuturesRisePercent.Text = double.IsNaN(data.rise_precent) ? "--" :
                data.rise_precent.ToString("F2") + "%";

            // The sign of rise_amount colours all three figures: rise above 0, fall below, white
            // at 0; NaN leaves the default foreground.
            if (!double.IsNaN(data.rise_amount))
            {
                if (data.rise_amount > 0)
                {
                    textblockFuturesRiseAmount.SetForegroundKey(BrushKeys.DataRise);
                    textblockFuturesRisePercent.SetForegroundKey(BrushKeys.DataRise);
                    textblockFuuturesLastPrice.SetForegroundKey(BrushKeys.DataRise);
                }
                else if (data.rise_amount < 0)
                {
                    textblockFuturesRiseAmount.SetForegroundKey(BrushKeys.DataFall);
                    textblockFuturesRisePercent.SetForegroundKey(BrushKeys.DataFall);
                    textblockFuuturesLastPrice.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    textblockFuturesRiseAmount.SetForegroundKey(BrushKeys.DataWhite);
                    textblockFuturesRisePercent.SetForegroundKey(BrushKeys.DataWhite);
                    textblockFuuturesLastPrice.SetForegroundKey(BrushKeys.DataWhite);
                }
            }

            containGrid.Children.Add(textblockFuuturesLastPrice);
            containGrid.Children.Add(textblockFuturesRiseAmount);
            containGrid.Children.Add(textblockFuturesRisePercent);

            Grid.SetColumn(textblockFuuturesLastPrice, 0);
            Grid.SetColumn(textblockFuturesRiseAmount, 1);
            Grid.SetColumn(textblockFuturesRisePercent, 2);
            informationDockPanel.Children.Add(textblockFuturesName);
            informationDockPanel.Children.Add(containGrid);
            DockPanel.SetDock(textblockFuturesName, Dock.Top);
            DockPanel.SetDock(containGrid, Dock.Top);
            return informationDockPanel;
        }
        /// <summary>
        /// Drops the IsBad securities from the reply and hands the rest to the widget through
        /// ISecuritiesSettable.
        /// </summary>
        void OnMarketSecuritiesReply(RequestSecuritiy request, ReplyData _data)
        {
            var result = (_data as MarketSecurities).securities.Where(x => !x.IsBad).ToList();
            (starsSkyWidget as ISecuritiesSettable).securities = result;
        }

    }

    public class OffsetData
    {
        public double x_offset;
        public double y_offset;
        public OffsetData(double x, double y)
        {
            this.x_offset = x;
            this.y_offset = y;
        }
    }

    /// <summary>
    /// Holds the securities to plot together with the axis range that the OutCanvas mapping scales
    /// them by.
    /// </summary>
    public class full_security_data
    {
        public List<security_data> reply_data;
        public double x_max;
        public double x_min;
        public double y_max;
        public double y_min;
    }
    public class security_data
    {
        public Security se;
        public string security_name;
        public double y_value;
        public double x_value;


        public double latest;
        public double rise_amount;
        public double rise_precent;

        // The star-sky widget's colour and size metrics for this security (null where the metric
        // is not chosen or not given), and the dot's brush key and size that it works out from them.
        public double? colorValue;
        public double? sizeValue;
        public string ColorBrushKey;
        /// <summary>
        /// This is the dot's diameter in pixels; the dot is also offset by half of it so it is
        /// centred on its point.
        /// </summary>
        public int Size = 10;
    }
}
