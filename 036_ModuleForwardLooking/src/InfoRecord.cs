/*
 * A WPF user control that shows one day of forward-looking entries: a clock icon, a date label,
 * and a stack of rounded cards, one per entry. Setting CurrentInfoData rebuilds every card from
 * scratch. Each card has a clickable title and optional rows of clickable block and stock names,
 * with each name's code kept in its Tag. A title click opens one shared browser window, or reuses
 * it while it is open, to show a search for that title. A name click resolves the code through
 * PostArgs and then sends the main widget to a market or quotation page for that security.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using CodeListReplyData = Weldalio.Sdk.Quotes.CodeListReplyData;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Module.ForwardLooking
{
    public class InfoRecord : UserControl
    {
        /// <summary>
        /// Holds the browser of the open title window, and is null while no such window exists.
        /// on_title_click uses it to choose between opening a window and navigating the existing
        /// one, and the window's Closed handler sets it back to null.
        /// </summary>
        private WebControl browser_control;

        private Grid LayoutGrid = new Grid();
        private Border LineBorder = new Border() {
            Width = 1,
            BorderThickness = new Thickness(0),
        };
        private DockPanel NickAndTimePanel = new DockPanel();

        private StackPanel ContentDock = new StackPanel()
        {
            Orientation = Orientation.Vertical,
            Margin = new Thickness(7, 0, 0, 0),
        };
        private StackPanel AtPanel = new StackPanel()
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Visibility = Visibility.Collapsed,
            Margin = new Thickness(0, 4, 0, 0),
        };

        private DockPanel left_panel = new DockPanel();
        /// <summary>
        /// Shows the entry date in month/day form. HighLight recolours it.
        /// </summary>
        private TextBlock TimeLabel = new TextBlock()
        {
            Text = "",
            Name = "TimeLabel",
        };
        private TextBlock NickNameLabel = new TextBlock()
        {
            Text = "",
            MinWidth = 0,
        };

        /// <summary>
        /// Holds the cards built by the CurrentInfoData setter, and is cleared on each set so cards
        /// never pile up across assignments.
        /// </summary>
        private StackPanel TextPanel = new StackPanel()
        {
            Orientation = Orientation.Vertical,
        };
        private TextBlock AtTextBlock = new TextBlock()
        {
            Width = 186,
            FontSize = 12,
            Text = "",
            TextWrapping = TextWrapping.Wrap,
        };
        private TextBlock AtNickNameTextBlock = new TextBlock()
        {
            Width = 186,
            FontSize = 12,
            Foreground = System.Windows.Media.Brushes.Gray,
            Text = "",
            TextWrapping = TextWrapping.Wrap,
        };
        private Label ImageLabel = new Label()
        {
            Width = 14,
            Height = 15,
            Margin = new Thickness(0, 1, 0, 0),
        };

        /// <summary>
        /// The layout has to be built before the grid becomes the control's content, so the grid
        /// already has its rows, columns and children when it is shown.
        /// </summary>
        public InfoRecord()
        {
            this.InitLayout();
            this.Content = LayoutGrid;
        }

        private void InitLayout()
        {
            // The lambda adds one auto-height row. The helper runs it with a count of 2.
            Helpers.LoopAction(2, () => LayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }));
            // The two star widths are in the ratio 22.5 to 577.5, so the first column gets 3.75%
            // of the width and the second gets 96.25%, whatever the control's actual width.
            LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22.5 / 600, GridUnitType.Star) });
            LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(577.5 / 600, GridUnitType.Star) });
            LineBorder.SetBackgroundKey("border_line");


            // This is the normal clock icon. HighLight replaces it with the highlighted variant.
            this.ImageLabel.Content = new WeldalioIcon("DrawingGroup.Time");
            DockPanel.SetDock(ImageLabel, Dock.Top);
            DockPanel.SetDock(LineBorder, Dock.Top);
            left_panel.Children.Add(ImageLabel);
            left_panel.Children.Add(LineBorder);

            TimeLabel.Foreground = System.Windows.Media.Brushes.Gray;
            TimeLabel.SetFontSizeKey("FontSize.Smallest");
            NickAndTimePanel.AddChild(TimeLabel, Dock.Left);

            LayoutGrid.AddElement(left_panel, 0, 0, 1, 2);
            LayoutGrid.AddElement(NickAndTimePanel, 1, 0);
            LayoutGrid.AddElement(TextPanel, 1, 1);

            Border at_border = new Border() { Width = 3 };
            AtTextBlock.SetForegroundKey("TabItem.Static.Foreground");
            ContentDock.Children.Add(AtNickNameTextBlock);
            ContentDock.Children.Add(AtTextBlock);
            AtPanel.Children.Add(at_border);
            AtPanel.Children.Add(ContentDock);
            AtPanel.SetBackgroundKey("Color.AnchorBack");

            this.LayoutGrid.Margin = new Thickness(3, 10, 8, 10);
        }

        /// <summary>
        /// Turns a compact date string into a slashed one that DateTime.Parse can read. For
        /// example, "abcdefgh" becomes "abcd/efgh" after the first insert, then "abcd/ef/gh" after
        /// the second, because the first insert shifted the later characters by one. Input shorter
        /// than 4 characters makes Insert throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetDateTimeString(string date)
        {
            string time_string = date.Insert(4, "/").Insert(7, "/");
            return time_string;
        }

        /// <summary>
        /// Marks this record as the highlighted one by swapping in the highlight time icon and
        /// switching the date colour to the extra-highlight brush. Nothing here undoes it; the
        /// default icon and grey colour are only set during construction.
        /// </summary>
        public void HighLight()
        {
            WeldalioIconConst img = new WeldalioIconConst("DrawingGroup.HighLightTime");
            this.ImageLabel.Content = img;
            this.TimeLabel.SetForegroundKey("Brush.ExtraHighLight");
        }

        /// <summary>
        /// The Key is a compact date string that goes through GetDateTimeString and DateTime.Parse.
        /// The Value is the list of entries, and each entry becomes one card. Assigning it replaces
        /// all earlier cards. The setter only writes, so the data cannot be read back from the
        /// control.
        /// </summary>
        public KeyValuePair<string, List<InfoData>> CurrentInfoData
        {
            set
            {
                // "MM月dd日" gives two-digit month and day, so the 3rd day of the 7th month shows as
                // "07月03日". A key that does not parse throws before the old cards are cleared.
                this.TimeLabel.Text = DateTime.Parse(GetDateTimeString(value.Key)).ToString("MM月dd日");
                this.TextPanel.Children.Clear();
                int index = 0;
                foreach (var item in value.Value)
                {
                    var content_panel = new StackPanel() { Orientation = Orientation.Vertical, };
                    var border = new Border()
                    {
                        Child = content_panel,
                    };
                    // The title is trimmed at both ends before display. on_title_click reads this
                    // displayed text, so the search uses the trimmed title.
                    String title_text = item.title.TrimStart().TrimEnd();
                    ShowTipTextBlock title = new ShowTipTextBlock()
                    {
                        Text = title_text
                    };
                    title.SetForegroundKey("Brush.SecurityName");
                    // The underline and hand cursor on hover, removed on leave, are the only
                    // visual sign that the title can be clicked.
                    title.MouseEnter += (sender, e) =>
                    {
                        ((TextBlock)(title)).TextDecorations = TextDecorations.Underline;
                        ((FrameworkElement)(title)).Cursor = Cursors.Hand;
                    };
                    title.MouseLeave += (sender, e) =>
                    {
                        ((TextBlock)(title)).TextDecorations = null;
                        ((FrameworkElement)(title)).Cursor = Cursors.Arrow;
                    };
                    title.MouseLeftButtonDown += this.on_title_click;
                    content_panel.Children.Add(title);
                    // The block row is only built when the entry has at least one block, so an
                    // empty list leaves no caption behind.
                    if (item.block.Count >= 1)
                    {
                        WrapPanel blockPanel = new WrapPanel() { Orientation = Orientation.Horizontal };

                        var blockCaption= new TextBlock
                        {
                            Text = "受益板块：",
                        };
                        blockCaption.SetForegroundKey("Brush.SecurityName");
                        blockPanel.Children.Add(blockCaption);
                        foreach (var info in item.block)
                        {
                            string context = info.name;
                            var textblock = new TextBlock()
                            {
                                Text = context,
                            };
                            textblock.SetForegroundKey("Brush.SecurityName");
                            textblock.Margin = new Thickness(0, 0, 4, 0);

                            textblock.MouseEnter += (sender, e) =>
                            {
                                textblock.TextDecorations = TextDecorations.Underline;
                                textblock.Cursor = Cursors.Hand;
                            };
                            textblock.MouseLeave += (sender, e) =>
                            {
                                textblock.TextDecorations = null;
                                textblock.Cursor = Cursors.Arrow;
                            };
                            // The code is kept in Tag so deal_sybk can read it back from the
                            // clicked TextBlock, since the displayed name is not what gets
                            // resolved.
                            textblock.Tag = info.code;
                            textblock.MouseLeftButtonDown += this.deal_sybk;
                            blockPanel.Children.Add(textblock);
                        }
                        content_panel.Children.Add(blockPanel);
                        if (index < value.Value.Count - 1)
                        {
                            content_panel.Margin = new Thickness(0, 0, 0, 10);
                        }
                    }
                    // The stock row works the same way as the block row, but its clicks go to
                    // deal_ggtj, and it is only added when the entry has at least one stock.
                    if (item.stock.Count >= 1)
                    {
                        WrapPanel stockPanel = new WrapPanel() { Orientation = Orientation.Horizontal };
                        var stockCaption = new TextBlock
                        {
                            Text = "个股推荐：",
                        };
                        stockCaption.SetForegroundKey("Brush.SecurityName");
                        stockPanel.Children.Add(stockCaption);
                        foreach (var info in item.stock)
                        {
                            string context = info.name;
                            var textblock = new TextBlock()
                            {
                                Text = context,
                            };
                            textblock.SetForegroundKey("Brush.SecurityName");
                            textblock.Margin = new Thickness(0, 0, 4, 0);

                            textblock.MouseEnter += (sender, e) =>
                            {
                                textblock.TextDecorations = TextDecorations.Underline;
                                textblock.Cursor = Cursors.Hand;
                            };
                            textblock.MouseLeave += (sender, e) =>
                            {
                                textblock.TextDecorations = null;
                                textblock.Cursor = Cursors.Arrow;
                            };
                            textblock.Tag = info.code;
                            textblock.MouseLeftButtonDown += this.deal_ggtj;
                            stockPanel.Children.Add(textblock);
                        }
                        content_panel.Children.Add(stockPanel);
                    }
                    // This assignment runs for every card, so each card ends up with 5/10/5/10
                    // padding inside its border.
                    content_panel.Margin = new Thickness(5, 10, 5, 10);
                    border.CornerRadius = new CornerRadius(5, 5, 5, 5);
                    // The card background follows the mouse: it takes the data grid row hover
                    // brush on enter and goes back to transparent on leave.
                    border.MouseEnter += (sender, e) =>
                    {
                        ((Border)(border)).SetBackgroundKey("DataGridRow.MouseOver.Background");
                    };
                    border.MouseLeave += (sender, e) =>
                    {
                        ((Border)(border)).Background = System.Windows.Media.Brushes.Transparent;
                    };
                    this.TextPanel.Children.Add(border);
                    index++;
                }
            }
        }

        /// <summary>
        /// Opens a search for the clicked title. On the first click, or after the window has been
        /// closed, it builds a new window. While that window is open, a later click only navigates
        /// the existing browser to the new search.
        /// </summary>
        private void on_title_click(object sender, MouseButtonEventArgs args)
        {
            var title_box = sender as TextBlock;
            string word = title_box.Text;
            // The title text is URL encoded before it goes into the query string.
            string url = String.Format("http://search.example/search?qs=fincalendar_jalsavan&tid=info&w={0}", Uri.EscapeDataString(word));

            // The browser is created fresh and navigated only once its Loaded event fires. At that
            // point it has been placed in the window, and the window has been shown.
            if (this.browser_control == null)
            {
                WeldalioWindow web_window = new WeldalioWindow(true, false);
                //设置支持ESC键退出
                web_window.EnableEscapeQuit();
                this.browser_control = new WebControl((ViewableModule)null);
                web_window.Content = this.browser_control;
                // The lambda captures url, which was built before the title is shortened, so the
                // search always uses the full title text.
                this.browser_control.Loaded += (s, e) =>
                {
                    this.browser_control.navigate(url);
                };
                // Titles of 30 characters or more are cut to their first 30 characters plus "...".
                // A 45-character title becomes 33 characters, and one of exactly 30 characters
                // also gets the ellipsis. Only the window title uses the shortened text.
                if (word.Length >= 30)
                {
                    word = word.Substring(0, 30);
                    word = word + "...";
                }
                web_window.Title = word;
                web_window.Width = 950;
                web_window.Height = 700;
                web_window.Content = browser_control;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = Window.GetWindow(this) as WeldalioWindow;

                web_window.Loaded += (s, e) =>
                {
                    web_window.SetTitleContent(word);
                };

                // Clearing the field when the window closes makes the next title click build a new
                // window, instead of navigating a browser that is no longer shown.
                web_window.Closed += (s, e) =>
                {
                    this.browser_control = null;
                };

                web_window.Show();
                
            }
            else
            {
                this.browser_control.navigate(url);
            }
        }


        /// <summary>
        /// Resolves a code into a Security with a code-list request, then passes it to the action.
        /// It uses only the first match in the reply. If the reply has no matches, or the security
        /// built from that match fails Security.IsNullOrBad, it returns without calling the action.
        /// The action runs inside the DoneUI callback, so it does not run before the reply arrives.
        /// </summary>
        private void PostArgs(string code, Action<Security> action)
        {
            var args = new CodeListRequestArgs(code, "");

            DataService.Current.Provider.SendRequest(args).DoneUI((e, data) =>
            {
                var code_list_reply_data = data as CodeListReplyData;
                // The request's e is passed to the timer instance before the reply is checked, so
                // this also happens when the reply turns out empty.
                GC_Timer_Instance.GetInstance().AddNewRequest(e);
                if (code_list_reply_data.data.Count == 0)
                {
                    return;
                }

                var code_list_item = code_list_reply_data.data[0];
                var security = new Security(code_list_item.market, new Code(code_list_item.code));
                if (Security.IsNullOrBad(security))
                {
                    return;
                }
                action(security);
            });
        }

        /// <summary>
        /// Handles a click on a block name. It reads the code from the Tag of the clicked
        /// TextBlock, resolves it through PostArgs, and opens the Chinese market page for the
        /// resulting security. It records the operation before the page change.
        /// </summary>
        private void deal_sybk(object sender, MouseButtonEventArgs e)
        {
            string code = (e.OriginalSource as TextBlock).Tag.ToString();
            PostArgs(code, security =>
            {
                var args = new KeyboardElfResultCastArgs();
                args.block = Blocks.jalsavan_hs_bk;
                args.new_security = security;
                args.from_type = where_from_type.other_page;
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Unknown, BratenorUserInput.mouse);
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
            });
        }

        /// <summary>
        /// Handles a click on a stock name. It resolves the code the same way, opens the quotation
        /// page with the same kind of args, records the operation, and then runs the keyboard-elf
        /// result-cast command with those args on the main window. The command runs after GotoPage,
        /// so it acts once the quotation page has been requested.
        /// </summary>
        private void deal_ggtj(object sender, MouseButtonEventArgs e)
        {
            string code = (e.OriginalSource as TextBlock).Tag.ToString();
            PostArgs(code, security =>
            {
                var args = new KeyboardElfResultCastArgs();
                args.new_security = security;
                args.block = Blocks.jalsavan_hs_bk;
                args.from_type = where_from_type.other_page;
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Unknown, BratenorUserInput.mouse);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            });
        }



    }

}
