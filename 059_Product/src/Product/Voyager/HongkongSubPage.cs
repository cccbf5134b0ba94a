/*
 * Builds the parts of the Hong Kong quotation page: a bordered notice saying quotes are delayed, a
 * button that opens a web dialog for claiming level-2 rights, a news tab for the bottom container
 * and a brief quote board. The notice is collapsed whenever visibility changes while
 * Helpers.IsSetHKLevel2Flag is set, and nf resizes it to match any positive width it is given. The
 * web dialog is tracked through _browser_control: the first request creates and shows a window,
 * later requests navigate the existing control, and closing the window clears the field.
 * handled_keyboard_event moves the page to a newly chosen security and keeps its arguments in
 * pre_args.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Automation;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    /// <summary>
    /// 股票行情页面
    /// </summary>
    public class HongkongSubPage : QuotationSubPage, ISubPageHandlers
    {
        //双盘口
        WidgetContainer bid_ask_container;
        /// <summary>
        /// Width of bid_ask_container, captured on load only while the page is visible.
        /// </summary>
        double length;
        /// <summary>
        /// Arguments of the last accepted keyboard search; a bad security leaves the previous value
        /// in place.
        /// </summary>
        KeyboardElfResultCastArgs pre_args;
        /// <summary>
        /// Notice panel from MakeYunYingBorder; may be null, which the visibility handler checks
        /// before touching it.
        /// </summary>
        Border yunyingborder;
        /// <summary>
        /// Browser inside the open web dialog, or null when no dialog is open; on_show_web_dialog
        /// chooses between opening a window and navigating by testing it.
        /// </summary>
        WebControl _browser_control;

        Widget brief_board;

        private void HongkongSubPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Collapses the notice only when the level-2 flag is set and the panel exists and is
            // not already collapsed, so repeated visibility changes set nothing again.
            if (Helpers.IsSetHKLevel2Flag)
            {
                if (yunyingborder != null && yunyingborder.Visibility != Visibility.Collapsed)
                {
                    yunyingborder.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void HongkongSubPage_Loaded(object sender, RoutedEventArgs e)
        {
            // A collapsed element reports an ActualWidth of 0 in WPF, so the width is read only
            // while the page is visible.
            if (this.IsVisible)
            {
                length = this.bid_ask_container.ActualWidth;
            }
        }
        //构建运营按钮界面
        private Border MakeYunYingBorder()
        {
            // Starts at 240 wide; nf later replaces this with any positive width it receives.
            Border ret = new Border() { Width = 240 };
            ret.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            ret.SetBorderBrushKey("Brush.Border");
            TextBlock tx = new TextBlock() { Text = "温馨提示：您所看到的港股行情延迟15min，实时行情需要港股level2权限。", TextWrapping = TextWrapping.Wrap };
            tx.SetForegroundKey("Brush.Text");
            // With LastChildFill off, the text docked at the top keeps its own height instead of
            // being stretched to fill the panel.
            DockPanel newPanel = new DockPanel { LastChildFill = false };
            newPanel.Children.Add(tx);
            DockPanel.SetDock(tx, Dock.Top);
            ret.Child = newPanel;
            return ret;
        }
        private DockPanel GetYunYingButton()
        {
            Button yybtn = new Button() { Width = 79, Height = 28, Content = "立即领取" };
            yybtn.Click += UserGetLevel2Event;
            yybtn.SetBackgroundKey("Brush.Rise");
            var yypanel = new DockPanel();
            yypanel.LastChildFill = false;
            yypanel.Children.Add(yybtn);
            // Docked right in a panel without last-child fill, so the button keeps its 79 by 28
            // size against the right edge.
            DockPanel.SetDock(yybtn, Dock.Right);
            return yypanel;
        }

        private void UserGetLevel2Event(object sender, RoutedEventArgs e)
        {
            ShowWebWindow();
        }

        private void ShowWebWindow()
        {
            on_show_web_dialog(@"http://client.example/html/level2send/indexPop.html", "免费领取LEVEL-2权限");
        }

        private void on_show_web_dialog(string url, string name)
        {
            var web_window = new WeldalioWindow(true, false);
            web_window.EnableEscapeQuit();
            // With no browser yet, a new window is built around a fresh WebControl and shown;
            // otherwise the open dialog simply navigates to url.
            if (_browser_control == null)
            {
                _browser_control = new WebControl(ModuleHost.GetViewableModule(InternalKeys.HkSeats));
                web_window.Content = _browser_control;
                // Navigation waits for the control's Loaded event, so the page is requested only
                // after the control is in the window.
                _browser_control.Loaded += (sender1, e1) =>
                {
                    _browser_control.navigate(url);
                };
                web_window.Width = 750;
                web_window.Height = 570;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // If the host window is not a WeldalioWindow the cast yields null and the dialog opens
                // with no owner.
                web_window.Owner = Window.GetWindow(this) as WeldalioWindow;

                // The title is applied on load and only for a non-empty name; an empty name leaves
                // the window's default title.
                web_window.Loaded += (sender2, e2) =>
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        var title = name;
                        web_window.SetTitleContent(title);
                        web_window.Title = title;
                    }
                };
                // Disposing the browser and nulling _browser_control on close makes the next
                // request build a new window rather than navigate a closed one.
                web_window.Closed += (sender3, e3) =>
                {
                    _browser_control?._webbrowser.Dispose();
                    _browser_control = null;
                    web_window = null;
                };
                web_window.Show();
            }
            else
            {
                _browser_control.navigate(url);
            }
        }

        WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer(false);
            var info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
            info_box.CastGroup = WidgetGroups.InLayout;

            var info = new TabItemAnimation("Product.Info", null, appendix_tab)
            {
                Content = info_box,
                Name = "资讯",
            };

            appendix_tab.Items.Add(info);
            // Pressing the news tab recalculates the container's tag height through set_tag_height
            // before the click is handled.
            info.PreviewMouseDown += (sender, e) =>
            {
                set_tag_height(appendix_tab);
            };
            info.IsVisibleChanged += (sender, e) =>
            {
                //只是在InfoBox存在的时候，才刷新内容
                if ((bool) e.NewValue)
                {
                    info_box.Visibility = Visibility.Visible; //解决F8切换时，InfoBox不能及时收到显示事件的问题。
                }
                else
                {
                    // Hiding the news tab resets tab_index to 0.
                    tab_index = 0;
                }
            };
            return appendix_tab;
        }
        //状态栏
        WidgetContainer create_status_board()
        {
            // The board is kept in brief_board as well as being placed inside the returned
            // container.
            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            var statusboard = new WidgetContainer(true);
            statusboard.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            return statusboard;
        }
        
        public  void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security sec = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (sec.IsBad) return;
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = sec;
            StockWarn.GetInstance.security = sec;
            // With no tab selected, the first visible tab is selected; if none is visible, index 0
            // is forced so something is selected.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (this.BottomContainer.SelectedIndex < 0)
                {                    
                    this.BottomContainer.SelectedIndex = 0;
                }
            }
            // A container at height 26 with its tag content hidden has its selection cleared
            // again, overriding the choice made just above.
            if (!BottomContainer.IsTagContentVisible() && this.BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
            //全面屏主站快速按键特殊处理，如果在分时下直接是新股发生了切换，还是选中分时图
            if (pre_args.from_type == where_from_type.WFT_KEYBOARD_ELF_MAIN_QUICK_KEY
                || pre_args.from_type == where_from_type.WFT_KEYBOARD_ELF_MAIN_JUMP_BUTTON
                || pre_args.from_type == where_from_type.WFT_KEYBOARD_ELF_MODULE_QUICK_KEY
                || pre_args.from_type == where_from_type.WFT_KEYBOARD_ELF_MAIN_KEEP_MODULE)
            {
                // For the four listed keyboard sources, the chart switches to the TREND page only
                // when this page is not visible.
                if (this.IsVisible==false)
                {
                    (this.ChartGridModule as IQuotationChartSet).change_page("TREND");
                }
            }
            ShowBottomContainer = true;
        }

        private void nf(object s, SizeChangedEventArgs e)
        {
            // Zero widths are ignored, so a collapsed or unmeasured layout does not shrink the
            // notice to nothing.
            if (e.NewSize.Width > 0)
            {
                yunyingborder.Width = e.NewSize.Width;
            }
        }
    }
}
