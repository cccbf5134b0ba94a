/*
 * Hosts a two-tab help control. The first tab shows a scrollable help picture; the second holds a
 * web browser that navigates on construction. The constructor composes three variants of the
 * picture, each the main image with a different overlay in its bottom-right corner. Mouse moves
 * map the pointer's relative position to region 0, 1 or 2 and show the matching variant. A mouse
 * press opens the page tied to the last region. Two console commands open the same pages directly.
 * Tab switches made within 100 ms of the last accepted one are reverted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Weldalio.Sdk.Controls
{
    public class HelpBoard : UserControl
    {
        /// <summary>
        /// Current pointer region: 0 for none, 1 or 2 for a link area; it also picks which of the
        /// three images is shown.
        /// </summary>
        int m_status = 0;
        /// <summary>
        /// Images indexed by region: m_img0 has no highlight, m_img1 and m_img2 each carry a
        /// different overlay.
        /// </summary>
        DrawingImage m_img0;
        DrawingImage m_img1;
        DrawingImage m_img2;
        Image main_help_image = new Image();
        WebBrowser player_school = new WebBrowser();
        WebBrowser player_level_diagnostic = new WebBrowser();
        string player_school_link = "http://www.stockschool.example/school/article?cateId=555";
        string player_level_diagnostic_link = "http://www.stockportal.example";
        public HelpBoard() : base()
        {
            this.Content = help_tab;
            help_tab.SelectionChanged += (s, e) => on_tab_selchange(s, e);

            string root_path = AppDomain.CurrentDomain.BaseDirectory;
            string main_help_path = root_path + "modules/help_board/help_board.jpg";
            string img0_path = root_path + "modules/help_board/1_07.jpg";
            string img1_path = root_path + "modules/help_board/2_07.jpg";
            string img2_path = root_path + "modules/help_board/3_07.jpg";

            BitmapImage main_img = new BitmapImage(new Uri(main_help_path));
            BitmapImage img0 = new BitmapImage(new Uri(img0_path));
            BitmapImage img1 = new BitmapImage(new Uri(img1_path));
            BitmapImage img2 = new BitmapImage(new Uri(img2_path));
            // One DrawingVisual is reused; each RenderOpen replaces the earlier content, so each
            // image is taken from dv.Drawing right after its own Close.
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            dc.DrawImage(main_img, new Rect(0, 0, main_img.PixelWidth, main_img.PixelHeight));
            // Aligns the overlay's bottom-right corner with the main image's: a 1000x800 main with
            // a 200x50 overlay gives the rect (800, 750, 200, 50).
            dc.DrawImage(img0, new Rect(main_img.PixelWidth - img0.PixelWidth, main_img.PixelHeight - img0.PixelHeight, img0.PixelWidth, img0.PixelHeight));
            dc.Close();
            m_img0 = new DrawingImage(dv.Drawing);
            DrawingContext dc1 = dv.RenderOpen();
            dc1.DrawImage(main_img, new Rect(0, 0, main_img.PixelWidth, main_img.PixelHeight));
            dc1.DrawImage(img1, new Rect(main_img.PixelWidth - img1.PixelWidth, main_img.PixelHeight - img1.PixelHeight, img1.PixelWidth, img1.PixelHeight));
            dc1.Close();
            m_img1 = new DrawingImage(dv.Drawing);
            DrawingContext dc2 = dv.RenderOpen();
            dc2.DrawImage(main_img, new Rect(0, 0, main_img.PixelWidth, main_img.PixelHeight));
            dc2.DrawImage(img2, new Rect(main_img.PixelWidth - img2.PixelWidth, main_img.PixelHeight - img2.PixelHeight, img2.PixelWidth, img2.PixelHeight));
            dc2.Close();
            m_img2 = new DrawingImage(dv.Drawing);

            // Starts in region 0 so the state agrees with the picture shown first.
            m_status = 0;
            main_help_image.Source = m_img0;

            m_help_scroll.MouseMove += (s, e) => on_scroll_mouse_move(s, e);
            m_help_scroll.PreviewMouseDown += (s, e) => on_scroll_mouse_down(s, e);
            m_help_scroll.Content = main_help_image;
            m_help_scroll.Background = System.Windows.Media.Brushes.Black;

            // Tab order is the help picture first, then the browser.
            add_tag("使用帮助", m_help_scroll);
            add_tag("炒股帮助", player_school);

            // Each command opens its page directly, whatever region the pointer last rested on.
            ConsoleCommands.command_respond.command_binding.Executed += (s, e) =>
            {
                // The command parameter must be a boxed command_id; any other value makes this
                // cast throw.
                command_id cid = (command_id)(e.Parameter);
                if (cid == command_id.web_helper)
                {
                    open_region_page(1);
                }
                else if (cid == command_id.stock_forum)
                {
                    open_region_page(2);
                }
            };
            player_school.Navigate(player_school_link);
        }

        TabItem add_tag(string name, UIElement ue)
        {
            TabItem new_item = new TabItem() { Content = ue, Header = name };
            help_tab.Items.Add(new_item);
            return new_item;
        }
        /// <summary>
        /// x and y are fractions of the viewer's size, and all bounds are inclusive. Region 1 spans
        /// x 0.62 to 0.83 and y 0.89 to 0.91; region 2 spans x 0.62 to 0.91 and y 0.92 to 0.94.
        /// Example: (0.70, 0.93) gives 2, and (0.70, 0.50) gives 0.
        /// </summary>
        int get_status_from_position(double x,double y)
        {
            double beimei_left_p = (0.62);
            double beimei_right_p = (0.83);
            double bemei_top_p = (0.89);
            double bemei_bottom_p = (0.91);

            double caogu_left_p = (0.62);
            double caogu_right_p = (0.91);
            double caogu_top_p = (0.92);
            double caogu_bottom_p = (0.94);
            if (x >= beimei_left_p && x <= beimei_right_p && y >= bemei_top_p && y <= bemei_bottom_p)
            {
                return 1;
            }
            else if (x >= caogu_left_p && x <= caogu_right_p && y >= caogu_top_p && y <= caogu_bottom_p)
            {
                return 2;
            }
            return 0;
        }
        void on_scroll_mouse_move(object sender, MouseEventArgs e)
        {
            Point roleOffsets = e.GetPosition(m_help_scroll);
            // The position is measured against the viewer, not the image, so regions follow the
            // visible area even when the picture is scrolled.
            int status = get_status_from_position((roleOffsets.X / m_help_scroll.ActualWidth), (roleOffsets.Y / m_help_scroll.ActualHeight));
            // Leaves Source untouched while the pointer stays inside the same region.
            if (status == m_status)
            {
                return;
            }
            m_status = status;
            // Relies on the viewer's content still being the Image set in the constructor.
            var ccc = (Image)m_help_scroll.Content;
            if (m_status == 0)
            {
                ccc.Source = m_img0;
            }
            else if (m_status == 1)
            {
                ccc.Source = m_img1;
            }
            else if (m_status == 2)
            {
                ccc.Source = m_img2;
            }
        }
        /// <summary>
        /// Neither argument is read.
        /// </summary>
        void on_scroll_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown fires for any button, and it opens the page of whatever region the
            // last mouse move recorded.
            open_region_page(m_status);
        }
        /// <summary>
        /// Opens the page of region 1 or 2; any other region opens nothing.
        /// </summary>
        void open_region_page(int region)
        {
            if (region == 1)
            {
                // Hands the address to the shell, which opens it with the system's default
                // handler.
                UI.Theming.WinApi.ShellExecute( IntPtr.Zero, "open", "http://www.stockportal.example/", null, null, 5);
            }
            if (region == 2)
            {
                UI.Theming.WinApi.ShellExecute(IntPtr.Zero, "open", "http://t.stockportal.example/circle/11889/", null, null, 5);
            }
        }

        int m_last_tab_index = 0;
        /// <summary>
        /// Starts as DateTime.MinValue, so the first tab change is always accepted.
        /// </summary>
        DateTime m_last_change_time;
        TabControl help_tab = new TabControl();
        ScrollViewer m_help_scroll = new ScrollViewer();

        void on_tab_selchange(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested in the tab content, so only the
            // TabControl's own changes are throttled.
            if (e.OriginalSource == help_tab)
            {
                var cur = DateTime.Now;
                // Example: a change accepted at t=0 followed by one at t=60 ms is undone by
                // restoring the old index. The revert does not move m_last_change_time, so the
                // window stays measured from the last accepted change.
                if ((cur - m_last_change_time).TotalMilliseconds < 100)
                {
                    e.Handled = true;
                    help_tab.SelectedIndex = m_last_tab_index;
                }
                else
                {
                    m_last_tab_index = help_tab.SelectedIndex;
                    m_last_change_time = cur;
                }
            }
        }
    }
}
