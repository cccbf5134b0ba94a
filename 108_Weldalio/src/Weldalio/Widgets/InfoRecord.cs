/*
 * Draws one day of the news timeline: a narrow left column with a time icon and a vertical line, a
 * date label, and a right column of news cards. Setting CurrentInfoData with a yyyyMMdd key and
 * its items formats the date and rebuilds the cards. Each card holds a clickable title and
 * optional clickable rows of sector and stock names. A title click opens a web search window; a
 * name click resolves the code stored in its Tag through PostArgs and navigates to a market or
 * quotation page. HighLight swaps the icon and the date colour to mark the current day.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    //新闻模块
    //对应左侧时间轴，右侧就是新闻条目
    public class InfoRecord : UserControl
    {
        Grid LayoutGrid; //主面板,左右对等
        Border LineBorder; //左侧时间线边框
        DockPanel NickAndTimePanel; //左侧时间靠上显示
        StackPanel ContentDock; //右侧新闻详细内容的显示组合 

        #region @
        StackPanel AtPanel;//回复内容
        #endregion

        DockPanel left_panel; //左侧时间轴整体

        TextBlock TimeLabel; //左侧时间
        StackPanel TextPanel; //右侧新闻详细内容组合的组合
        TextBlock AtTextBlock; //回复内容
        TextBlock AtNickNameTextBlock; //@用户
        Label ImageLabel; //时间轴小图标，默认圆形
        /// <summary>
        /// Controls are created with fixed sizes first, then arranged by InitLayout; the grid
        /// becomes Content only after it is assembled.
        /// </summary>
        public InfoRecord()
        {
            LayoutGrid = new Grid();
            LineBorder = new Border() { Width = 1, BorderThickness = ThickNessHelper.zero };
            NickAndTimePanel = new DockPanel();

            ContentDock = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(7, 0, 0, 0) };


            #region @
            AtPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Hidden, Margin = new Thickness(0, 4, 0, 0) };
            #endregion

            left_panel = new DockPanel();//时间的dockol

            TimeLabel = new TextBlock() { Text = "", Name = "TimeLabel" };//时间
            TextPanel = new StackPanel() { Orientation = Orientation.Vertical }; //右侧内容显示整体
            AtTextBlock = new TextBlock() { Width = 186, FontSize = 12, Text = "", TextWrapping = TextWrapping.Wrap }; //回复内容
            AtNickNameTextBlock = new TextBlock() { Width = 186, FontSize = 12, Foreground = Brushes.Gray, Text = "", TextWrapping = TextWrapping.Wrap }; //回复内用户
            ImageLabel = new Label() { Width = 14, Height = 15, Margin = new Thickness(0, 1, 0, 0) };
            InitLayout();
            this.Content = LayoutGrid;
        }

        private void InitLayout()
        {
            // Two auto-height rows, so each row sizes to its content.
            Helpers.LoopAction(2, () =>
             LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }));
            // The star weights sum to 1, giving the timeline column 3.75% of the width; for
            // example, 400 pixels gives about 15 pixels, just enough for the 14-wide icon.
            LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.0375, GridUnitType.Star) });
            LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.9625, GridUnitType.Star) });

            LineBorder.SetBackgroundKey(BrushKeys.F3);
            ImageLabel.Content = new WeldalioIcon("DrawingGroup.Time");
           
            // Both are docked to the top, icon first, so the line starts below the icon; as the
            // DockPanel's last child, the line also fills the remaining height under WPF's default
            // LastChildFill.
            DockPanel.SetDock(ImageLabel, Dock.Top);
            DockPanel.SetDock(LineBorder, Dock.Top);

            left_panel.Children.Add(ImageLabel);

            left_panel.Children.Add(LineBorder);
            TimeLabel.Foreground = Brushes.Gray;
            TimeLabel.SetFontSizeKey("FontSize.Smaller");
            NickAndTimePanel.AddChild(TimeLabel, Dock.Left);

            LayoutGrid.AddElement(left_panel, 0, 0, 1, 2);
            LayoutGrid.AddElement(NickAndTimePanel, 1, 0);
            LayoutGrid.AddElement(TextPanel, 1, 1);

            // AtPanel groups a 3-wide border with the nickname and reply text blocks on an F3
            // background.
            Border redTagBorder = new Border() { Width = 3 };
            AtTextBlock.SetForegroundKey(BrushKeys.C2);
            ContentDock.Children.Add(AtNickNameTextBlock);
            ContentDock.Children.Add(AtTextBlock);
            AtPanel.Children.Add(redTagBorder);
            AtPanel.Children.Add(ContentDock);
            AtPanel.SetBackgroundKey(BrushKeys.F3);


            // Vertical margins of 10 on each side space consecutive day records apart in the
            // parent grid.
            LayoutGrid.Margin = new Thickness(3, 10, 8, 10);
        }

        //日期换成时间格式
        private string GetDateTimeString(string date)
        {
            // Each insert shifts later indices: "yyyyMMdd" becomes "yyyy/MMdd", and then inserting
            // at 7 gives "yyyy/MM/dd".
            string time = date.Insert(4, "/").Insert(7, "/");
            return time;
        }
        //高亮当前日期
        public void HighLight()
        {
            // Switches to the highlighted icon and C4 date colour; nothing here restores the
            // normal look.
            var icon = new WeldalioIconConst("DrawingGroup.HighLightTime");
            ImageLabel.Content = icon;
            TimeLabel.SetForegroundKey(BrushKeys.C4);
        }

        //解析并添加数据
        public KeyValuePair<string, List<InfoData>> CurrentInfoData
        {
            set
            {
                // A key that is not eight digits makes Insert or DateTime.Parse throw; when called
                // from InfoPanel.GetInfoData, that ends in its outer catch.
                var dt = GetDateTimeString(value.Key);
                TimeLabel.Text = DateTime.Parse(dt).ToString("MM月dd日");
                // Clearing first means a second assignment replaces the cards instead of appending
                // to them.
                TextPanel.Children.Clear();

               

                // i is the card's position within the day and is compared against the item count
                // to find the last card.
                int i = 0;
                foreach (InfoData info in value.Value)
                {
                    var border = new Border ();
                    var panel = new StackPanel(){ Orientation = Orientation.Vertical };
                    border.Child = panel;

                    // Whitespace is trimmed at both ends, so the title and the search text built
                    // from it match.
                    var text = info.title.TrimStart().TrimEnd();
                    var title = new ShowTipTextBlock() { Text = text };
                    title.SetForegroundKey(BrushKeys.SecurityName);
                    // Hover only underlines the title and shows a hand cursor; clicking is handled
                    // by OnTitleClick.
                    title.MouseEnter += async (sender, e) =>
                    {
                        title.TextDecorations = TextDecorations.Underline;
                        title.Cursor = Cursors.Hand;
                    };
                    title.MouseLeave += async (sender, e) =>
                    {
                        title.TextDecorations = null;
                        title.Cursor = Cursors.Arrow;
                    };
                    title.MouseLeftButtonDown += OnTitleClick;
                    panel.Children.Add(title);


                    // The sector row is added only when the item has at least one sector.
                    if (info.block.Count >= 1)
                    {
                        WrapPanel blockpanel = new WrapPanel() { Orientation = Orientation.Horizontal };
                        TextBlock blocktitle = new TextBlock() { Text = "受益板块：" };
                        blocktitle.SetForegroundKey(BrushKeys.SecurityName);
                        blockpanel.Children.Add(blocktitle);

                        foreach (Stock block in info.block)
                        {
                            TextBlock blockname = new TextBlock() { Text = block.name };
                            blockname.SetForegroundKey(BrushKeys.SecurityName);
                            blockname.Margin = new Thickness(0, 0, 4, 0);
                            blockname.MouseEnter += async (sender, e) =>
                            {
                                blockname.TextDecorations = TextDecorations.Underline;
                                blockname.Cursor = Cursors.Hand;
                            };
                            blockname.MouseLeave += async (sender, e) =>
                            {
                                blockname.TextDecorations = null;
                                blockname.Cursor = Cursors.Arrow;
                            };
                            // The Tag carries the sector code, which deal_sybk reads back to
                            // resolve the security.
                            blockname.Tag = block.code;
                            blockname.MouseLeftButtonDown += deal_sybk;
                            blockpanel.Children.Add(blockname);
                        }
                        panel.Children.Add(blockpanel);
                        if (i < value.Value.Count - 1)
                        {
                            panel.Margin = new Thickness(0, 0, 0, 10);
                        }
                    }
                    // The stock row is added only when the item has at least one stock, below the
                    // title and any sector row.
                    if (info.stock.Count >= 1)
                    {
                        WrapPanel stockpanel = new WrapPanel() { Orientation = Orientation.Horizontal };
                        TextBlock stocktitle = new TextBlock() { Text = "个股推荐：" };
                        stocktitle.SetForegroundKey(BrushKeys.SecurityName);
                        stockpanel.Children.Add(stocktitle);

                        foreach (Stock stock in info.stock)
                        {
                            TextBlock stockname = new TextBlock() { Text = stock.name };
                            stockname.SetForegroundKey(BrushKeys.SecurityName);
                            stockname.Margin = new Thickness(0, 0, 4, 0);
                            stockname.MouseEnter += async (sender, e) =>
                            {
                                stockname.TextDecorations = TextDecorations.Underline;
                                stockname.Cursor = Cursors.Hand;
                            };
                            stockname.MouseLeave += async (sender, e) =>
                            {
                                stockname.TextDecorations = null;
                                stockname.Cursor = Cursors.Arrow;
                            };
                            // The stock code is stored in Tag for deal_ggtj.
                            stockname.Tag = stock.code;
                            stockname.MouseLeftButtonDown += deal_ggtj;
                            stockpanel.Children.Add(stockname);
                        }
                        panel.Children.Add(stockpanel);
                    }


                    // Each card gets a padded panel and rounded corners, so the hover background
                    // below shows as a rounded highlight.
                    panel.Margin = new Thickness(5, 10, 5, 10);
                    border.CornerRadius = new CornerRadius(5, 5, 5, 5);

                    // Hover paints the card with the L3 brush; leaving makes it transparent again.
                    border.MouseEnter += async(object sender, MouseEventArgs e) =>
                    {
                        border.SetBackgroundKey(BrushKeys.L3);
                    };
                    border.MouseLeave += async (object sender, MouseEventArgs e) =>
                    {
                        border.Background = Brushes.Transparent;
                    };

                    TextPanel.Children.Add(border);
                    i++;
                }
            }
        }

        /// <summary>
        /// Builds a search from the clicked title: titles of 30 or more characters are cut to their
        /// first 30 characters plus "...". For example, a 45-character title becomes 33 characters.
        /// </summary>
        private void OnTitleClick(object sender, MouseButtonEventArgs args) 
        {
            var text = (sender as TextBlock).Text;
            if(text.Length>=30)
            {
                text = text.Substring(0,30);
                text += "...";
            }
            // EscapeDataString percent-encodes the text, so spaces, ampersands and non-ASCII
            // characters stay inside the w parameter.
            string url = "http://search.example/search?qs=fincalendar_jalsavan&tid=info&w=" +
                Uri.EscapeDataString(text);

            // Opens a 950 by 700 web window titled with the same text; when no window is returned,
            // nothing is shown.
            WeldalioWindow window = WebWindowControl.OpenWebWindow(
                WebKeys.News, url,
                  text,
                950, 700);
            if (window != null)
            {
                window.SetTitleContent(text);
                window.Show();
            }
        }

        /// <summary>
        /// Queries securities by code and uses only the first match; with no match, or a Security
        /// that IsNullOrBad rejects, the action never runs.
        /// </summary>
        private async void PostArgs(string code, Action<Security> action)
        {
            var reqResult = new CodeListReplyData(
               await NewProtocol.DataCenter.RequestQuerySecuritiesV2(code));
            if (reqResult.data.Count == 0)
                return;
            var it = reqResult.data[0];
            var security = new Security(it.market_str, new Code(it.code));
            if (Security.IsNullOrBad(security))
                return;
            action(security);
        }

        /// <summary>
        /// Sector click: resolves the code from the Tag, records the navigation operation, then
        /// opens the Chinese market page for that security, marked as coming from the news list.
        /// </summary>
        private void deal_sybk(object sender, MouseButtonEventArgs e)
        {
            string code = (e.OriginalSource as TextBlock).Tag.ToString();
            PostArgs(code, security =>
            {
                var testArgs = new KeyboardElfResultCastArgs();
                testArgs.block = Blocks.jalsavan_hs_bk;
                testArgs.new_security = security;
                testArgs.from_type = where_from_type.fin_news;
                BratenorData.add_cur_to_module_op("goto_page");
                ModuleHost.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, testArgs);
            });
        }

        /// <summary>
        /// Stock click: opens the quotation page for the resolved security, records the operation,
        /// then runs the keyboard result command with the same arguments against the main window.
        /// </summary>
        private  void deal_ggtj(object sender, MouseButtonEventArgs e)
        {
            string code = (e.OriginalSource as TextBlock).Tag.ToString();
            PostArgs(code, security =>
            {
                KeyboardElfResultCastArgs castArgs = new KeyboardElfResultCastArgs();
                castArgs.new_security = security;
                castArgs.block = Blocks.jalsavan_hs_bk;
                castArgs.from_type = where_from_type.fin_news;
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, castArgs);
                BratenorData.add_cur_to_module_op("goto_page");
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(castArgs, Application.Current.MainWindow);
            });
        }
    }
}
