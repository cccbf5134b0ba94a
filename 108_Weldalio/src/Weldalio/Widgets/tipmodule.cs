/*
 * Placeholder panel shown in place of stock-picking results: a centred image above up to three
 * message labels. Four show methods swap the image and text for the home, no-result, loading and
 * no-answer states. The constructor loads three images from the res folder under the application
 * base directory. If any of the three files is missing, it returns before the layout is built,
 * leaving the control without content and the home and no_result images null. Each show method
 * also makes the control visible and collapses tip3.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    class tipmodule : UserControl
    {
        public tipmodule()
        {
            this.tip = new Label()
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            this.tip2 = new Label()
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,

            };
            this.tip3 = new Label()
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,

            };
            this.image = new Image();
            this.tip.SetFontSizeKey(Weldalio.UI.FontKeys.Bigger);
            DockPanel dockpanel = new DockPanel();
            // Outer label with a background brush; it centres the image and message stack.
            var bkgrid = new Label()
            {
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            };
            bkgrid.SetBackgroundKey(UI.BrushKeys.F1);
            var dockpanel2 = new DockPanel();
            // Paths are joined by plain concatenation onto BaseDirectory.
            var home_image_path = AppDomain.CurrentDomain.BaseDirectory + @"res/selected_home.png";
            var default_bitmap_image_path = AppDomain.CurrentDomain.BaseDirectory + @"res/no_result.png";
            var focus_bitmap_image_path = AppDomain.CurrentDomain.BaseDirectory + @"res/iwencai_selected_png.png";
            // All three images must exist, or none of the layout below is created.
            if (!System.IO.File.Exists(home_image_path) || !System.IO.File.Exists(default_bitmap_image_path) || !System.IO.File.Exists(focus_bitmap_image_path))
            {
                return;
            }
            this.home = Sdk.CommonHelpers.GetBitmapImageWithDelay(new Uri(@home_image_path),
                  BitmapCacheOption.OnLoad, BitmapCreateOptions.DelayCreation);

            this.no_result = Sdk.CommonHelpers.GetBitmapImageWithDelay(new Uri(default_bitmap_image_path),
             BitmapCacheOption.OnLoad, BitmapCreateOptions.DelayCreation);
            var focus_bitmap_image = Sdk.CommonHelpers.GetBitmapImageWithDelay(new Uri(focus_bitmap_image_path),
             BitmapCacheOption.OnLoad, BitmapCreateOptions.DelayCreation);
            // The focus image is shown only until the first show call; it is not kept in a field,
            // so no method can bring it back.
            this.image.Source = focus_bitmap_image;
            this.image.Stretch = System.Windows.Media.Stretch.Uniform;
            // Scroll bars are hidden, so an oversized image is clipped rather than scrollable.
            ScrollViewer sv = new ScrollViewer()
            {
                Content = new Label{Content=image},
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden
            };
            dockpanel2.Children.Add(sv);
            DockPanel.SetDock(sv, Dock.Top);
            bkgrid.Content = dockpanel2;
            dockpanel.Children.Add(bkgrid);
            // Initial text is the same prompt that show_home sets.
            this.tip.Content = "请从左侧选择指标！";
            dockpanel2.Children.Add(tip);
            DockPanel.SetDock(tip, Dock.Top);

            dockpanel2.Children.Add(this.tip2);
            DockPanel.SetDock(this.tip2, Dock.Top);
            this.tip2.Visibility = Visibility.Collapsed;
            dockpanel2.Children.Add(this.tip3);
            DockPanel.SetDock(this.tip3, Dock.Top);
            this.tip3.Visibility = Visibility.Collapsed;
            this.Content = dockpanel;
        }
        /// <summary>
        /// Home state: home image, prompt text, and both extra labels collapsed.
        /// </summary>
        public void show_home()
        {
            this.Visibility = Visibility.Visible;
            this.image.Source = home;
            this.tip.Content = "请从左侧选择指标！";
            tip2.Visibility = Visibility.Collapsed;
            tip3.Visibility = Visibility.Collapsed;

        }
        /// <summary>
        /// tip2's text is set here and the label is made visible. tip3 stays collapsed, and it
        /// has no content set in this class.
        /// </summary>
        public void show_indicator_result()
        {
            this.Visibility = Visibility.Visible;
            this.image.Source = no_result;
            this.tip.Content = "暂无相关选股结果，请重新输入条件。";
            tip2.Content = "你可以试着删除几个已选指标，或者替换已选指标。";
            tip2.Visibility = Visibility.Visible;
            tip3.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Loading state reuses the no_result image and changes only the main text.
        /// </summary>
        public void show_deley_result()
        {
            this.Visibility = Visibility.Visible;
            this.image.Source = no_result;
            this.tip.Content = "正努力加载中,请稍等片刻...";
            tip2.Visibility = Visibility.Collapsed;
            tip3.Visibility = Visibility.Collapsed;

        }
        /// <summary>
        /// Same main text as show_indicator_result, but without the tip2 hint.
        /// </summary>
        public void show_ask_result()
        {
            this.Visibility = Visibility.Visible;
            this.image.Source = no_result;
            this.tip.Content = "暂无相关选股结果，请重新输入条件。";
            tip2.Visibility = Visibility.Collapsed;
            tip3.Visibility = Visibility.Collapsed;

        }
        /// <summary>
        /// tip is the main message in a larger font; tip2 and tip3 are extra lines, collapsed
        /// unless a show method reveals them.
        /// </summary>
        Label tip;
        Label tip2;
        Label tip3;
        Image image;
        /// <summary>
        /// Both stay null if the constructor returned early, so the show methods would then clear
        /// the image.
        /// </summary>
        System.Windows.Media.Imaging.BitmapImage home;
        System.Windows.Media.Imaging.BitmapImage no_result;
    }
}
