/*
 * Builds a browser-style tab whose header is a three-column grid of icon, fading title and
 * hover-only close button, capped at DiyMaxWidth. Closing removes the tab from its nearest parent
 * TabControl after moving the selection to the previous tab, and the tab titled with the
 * index-page string never closes. SetIconImage swaps the icon from a resource key or base64 image
 * data, and DragControl builds a lookalike copy for dragging.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Weldalio.Sdk.Controls
{
    public class DiyTabItem : TabItem, IDragMoveAble
    {
        public Grid MainTabGrid;
        TextBlock MainTabItem;
        public Label IconImg;
        private String _WebTitle;
        public bool dragable { get; set; } = true;
        public SystemButton CloseButton { get; }
        public String WebTitle
        {
            get { return _WebTitle; }
            set
            {
                _WebTitle = value;
                // The backing field changes at once, but the displayed text is set later on the
                // dispatcher, so reading the TextBlock right after may still give the old title.
                Dispatcher.BeginInvoke(new Action(() => { MainTabItem.Text = value; }));
            }
        }
        public bool IsClickClosing;
        /// <summary>
        /// This is static, so it applies to every tab created afterwards; the three header columns
        /// add up to 25 + 75 + 30 = 130 pixels within it.
        /// </summary>
        public static int DiyMaxWidth = 140;
        public FrameworkElement DragControl
        {
            get
            {
                var header = WebTitle;
                // The copy shares the current icon's image source only when the icon content is an
                // Image; a vector icon gives an empty image.
                Label IcomImag = new Label { Width = 20, Height = 20, Content = new System.Windows.Controls.Image { Source = (IconImg.Content as System.Windows.Controls.Image)?.Source } };
                // A new tab with the same title and the current size, outside any tab control,
                // serves as the drag visual.
                return new DiyTabItem(header,IcomImag) { Width = ActualWidth, Height = ActualHeight };
            }
        }


        public readonly int col1Wid1 = 25;
        public readonly int col1Wid2 = 75;
        public readonly int col1Wid3 = 30;
        public DiyTabItem(string HeaderName, Label ImageIcon = null)
        {
            this.SetResourceReference(StyleProperty, typeof(TabItem));
            if (MainTabGrid == null)
            {
                MainTabGrid = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center };
                MainTabGrid.RowDefinitions.Add(new RowDefinition());
                MainTabGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(col1Wid1, GridUnitType.Pixel) });
                MainTabGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(col1Wid2, GridUnitType.Pixel) });
                MainTabGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(col1Wid3, GridUnitType.Pixel) });

                MainTabItem = new ShowTipTextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center,
                    Text = HeaderName
                };
                MainTabItem.SetForegroundKey(BrushKeys.C1);
                #region 关闭按钮
                CloseButton = new SystemButton("DrawingGroup.CloseBtn", "")
                {
                    Padding = new Thickness(2, 0, 3, 0),
                    Visibility = Visibility.Hidden,
                    Background = Brushes.Transparent,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    Height = 20,
                    Margin = new Thickness(4, 0, 0, 0),
                };
                #endregion
                var border = new Border
                {
                    Background = Brushes.Transparent,
                    Child = MainTabItem,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center
                };
                #region border OpacityMask
                // The mask fades the title from 60% of its width to the right edge, taking alpha
                // from the two theme colours, so long titles dissolve instead of being cut off.
                border.OpacityMask = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0.5),
                    EndPoint = new Point(1, 0.5),
                    GradientStops = new GradientStopCollection
                    {                      
                        new GradientStop() { Offset = 0.6, Color = Theme.SolidColorBrushes[BrushKeys.C1].Color },
                        new GradientStop() { Offset = 1, Color = Theme.SolidColorBrushes[BrushKeys.Transparent].Color }
                    }
                };
                #endregion
                if (ImageIcon != null)
                {
                    IconImg = ImageIcon;
                    IconImg.VerticalAlignment = VerticalAlignment.Center;
                    IconImg.HorizontalAlignment = HorizontalAlignment.Center;
                }
                else IconImg = new Label
                {
                    Content = new WeldalioIconConst("DrawingGroup.DefaultBrowser") { SizePattern = IconSizePattern.Mini },
                    Width = 20,
                    Height = 20,
                    Visibility = Visibility.Visible,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // Keeps the close button on top of the neighbouring title cell.
                Panel.SetZIndex(CloseButton, 9999);
                MainTabGrid.AddChild(IconImg, 0, 0);
                MainTabGrid.AddChild(border, 1, 0);
                MainTabGrid.AddChild(CloseButton, 2, 0);
            }
            WebTitle = HeaderName;

            CloseButton.Click += CloseButton_Click;
            // The index-page tab gets no hover handlers, so its close button stays hidden.
            if (HeaderName != Theme.Strings["DiscoveryPage.IndexPage"])
            {
                MouseEnter += (sender, e) => { CloseButton.Visibility = Visibility.Visible; };
                MouseLeave += (sender, e) => { CloseButton.Visibility = Visibility.Hidden; };
            }
            MaxWidth = DiyMaxWidth;
            Header = MainTabGrid;
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseTabItem();
        }


        #region 关闭按钮点击
        /// <summary>
        /// 关闭按钮点击
        /// </summary>
        public void CloseTabItem()
        {
            // 判断是不是主页窗口，是的话就无法继续执行。
            if (WebTitle == Theme.Strings["DiscoveryPage.IndexPage"])
                return;
            var WindowSelect = this.get_nearest_parent_with_type<TabControl>();
            if (WindowSelect != null)
            {
                var idx = WindowSelect.Items.IndexOf(this);//获取当前tabitem的索引
                // Only a selected tab that has a tab before it hands over the selection. For
                // example, closing selected B in A, B, C selects A, while closing the first tab
                // leaves the selection to the TabControl.
                if (WindowSelect.Items.Count != 0 && idx - 1 >= 0 && WindowSelect.SelectedItem == this)
                    //如果当前Item被选中则选择前一个Item(idx - 1); 
                    (WindowSelect.Items[idx - 1] as TabItem).IsSelected = true;
                WindowSelect.Items.Remove(this);//删除tabitem              
                // The click handler is detached only after the tab has been removed; a tab with no
                // TabControl parent keeps it.
                CloseButton.Click -= CloseButton_Click;
            }
        }
        #endregion

        #region 设置图片
        public void SetIconImage(int AppType, string ImageString = null, byte[] ImageBytes = null)
        {
            try
            {
                // Any AppType other than -1 treats ImageString as an icon resource key, while -1
                // treats it as base64 image data. Any exception, including from bad data, falls
                // back to the default browser icon.
                if (AppType != -1)//微型应用
                    IconImg.Content = new WeldalioIconConst(ImageString) { SizePattern = IconSizePattern.Mini };
                else
                {//系统小程序
                    using (var ms = new MemoryStream(Convert.FromBase64String(ImageString)))
                        SetDefaultImage(ms);
                }
            }
            catch (Exception)
            {
                IconImg.Content = new WeldalioIconConst("DrawingGroup.DefaultBrowser") { SizePattern = IconSizePattern.Mini };
            }
        }
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Decodes the stream as a bitmap, turns it into a Windows icon handle, copies that into a
        /// WPF image source and then frees the handle.
        /// </summary>
        private void SetDefaultImage(MemoryStream ms)
        {
            IntPtr iconHwnd;
            using (var bitmap = new System.Drawing.Bitmap(ms))
                iconHwnd = bitmap.GetHicon();
            var source = Imaging.CreateBitmapSourceFromHIcon(iconHwnd, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            IconImg.Content = new System.Windows.Controls.Image() { Source = source };
            // Disposing the bitmap does not free the handle from GetHicon, so it is destroyed here
            // once the WPF copy exists.
            DestroyIcon(iconHwnd);
        }
        #endregion
    }

}
