/*
 * Builds a placeholder panel that stands in for a result grid, with a title image above three
 * stacked labels. The constructor loads three images from the res folder under the application
 * base directory and lays out the panel. After that, each public show method sets the image, the
 * main label text and which of the two extra labels is visible, for the home, no-match, loading
 * and no-match-for-a-question states. Each show method makes the control visible, and none of them
 * hides it again.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
  using System;
  using System.Windows.Controls;
  using System.Windows.Media.Imaging;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Input;
  using Newtonsoft.Json;
  using Microsoft.Win32;
  using System.IO;
  using Weldalio.Core;
  using Weldalio.Sdk;
  using Module.TorteLio;
  using Weldalio.Sdk.Controls;
  using Weldalio.UI;
  using Weldalio.UI.Controls;

  namespace Module.TorteLio
  {
    internal partial class tipmodule : UserControl
    {

        private BitmapImage home;
        private BitmapImage no_result;
       

        private Label tip = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
        private Label tip2 = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
        private Label tip3 = new Label{ HorizontalContentAlignment = HorizontalAlignment.Center };
        private Image image = new Image();

        public tipmodule()
        {
            // Only the main tip label gets the bigger font; tip2 and tip3 keep the default size.
            tip.SetFontSizeKey(Theme.BiggerFontKey);
            DockPanel root = new DockPanel();

            Label tipcontainer = new Label
            {
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,

            };
            tipcontainer.SetBackgroundKey("Brush.Module");

            DockPanel subRoot = new DockPanel();
            String basedir = AppDomain.CurrentDomain.BaseDirectory;
            String img_uri_home = basedir + @"res/selected_home.png";
            String img_uri_noresult = basedir + @"res/no_result.png";
            String img_uri_title = basedir + @"res/iwencai_selected_png.png";
            // If any of the three images is missing, the constructor stops here and Content is
            // never set, so the control stays empty and home and no_result stay null; later show
            // calls then set image.Source to null.
            if(!File.Exists(img_uri_home) || !File.Exists(img_uri_noresult) || !File.Exists(img_uri_title))
            {
                return;
            }
            home = new BitmapImage(
            new Uri(img_uri_home));

            no_result = new BitmapImage(
                      new Uri(img_uri_noresult));

            BitmapImage image_title = new BitmapImage(
                        new Uri(img_uri_title));

            // The title image is shown only until the first show call, because every show method
            // replaces the source and none of them restores the title.
            image.Source = image_title;
            image.Stretch = Stretch.UniformToFill;


            // With both scroll bars hidden, an image larger than the space given by UniformToFill
            // gets clipped, and the user sees no scroll bars.
            ScrollViewer sv_image = new ScrollViewer()
            {
                Content = new Label { Content = image },
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden


            };
            subRoot.Children.Add(sv_image);
            DockPanel.SetDock(sv_image, Dock.Top);

            tipcontainer.Content = subRoot;

            root.Children.Add(tipcontainer);

            // This starting text matches what show_home sets, so the panel looks the same before
            // and after the first show_home call.
            tip.Content = "请从左侧选择指标！";
            subRoot.Children.Add(tip);

            DockPanel.SetDock(tip, Dock.Top);
            subRoot.Children.Add(tip2);

            DockPanel.SetDock(tip2, Dock.Top);
            tip2.Visibility = Visibility.Collapsed;

            subRoot.Children.Add(tip3);
            // The question tip with its link is built only once, and show_ask_result later only
            // toggles whether it is visible.
            tip3.Content = create_ask_tip();

            DockPanel.SetDock(tip3, Dock.Top);
            tip3.Visibility = Visibility.Collapsed;


            Content = root;
        }

        /// <summary>
        /// Builds a one-line sentence from three labels whose middle part is a clickable link. No
        /// Dock is set, so the DockPanel places them left to right in the order they are added.
        /// </summary>
        private DockPanel create_ask_tip()
        {
            DockPanel dockOwnTip = new DockPanel();
            Label label_part1 = new Label { Content = "建议你修改条件或查看" };
            dockOwnTip.Children.Add(label_part1);
            Label label_part2 = new Label
            {
                Content = new TextBlock
                {
                    Text = "问财资讯",
                    Foreground = Brushes.Aqua
                }
            };
            // This handler reacts to any mouse button press on the link. It records the action
            // with BratenorData, switches the main widget to the Iwencai page, and then runs the
            // command that activates that page's sub-page tab.
            label_part2.PreviewMouseDown += (sender, e) =>
            {
                // Marking the event handled stops it from routing further up to the parent
                // elements.
                e.Handled = true;

                BratenorData.add_cur_to_module_op(PageNames.IwencaiPage, BratenorInputDevice.Mouse, BratenorUserInput.DoubleClick);

                Weldalio.Sdk.ModuleModel.ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.IwencaiPage);
                ConsoleCommands.active_sub_page_tabitem.Execute(new sub_page_path_args("问财资讯", "", PageNames.IwencaiPage), Application.Current.MainWindow);
            };
            Label label_end = new Label { Content = new TextBlock { Text = "。" } };
            // Adding the link after part one and before the full stop keeps the sentence in
            // reading order.
            dockOwnTip.Children.Add(label_part2);
            dockOwnTip.Children.Add(label_end);

            return dockOwnTip;
        }

        public void show_home()
        {
            this.Visibility = Visibility.Visible;
            image.Source = home;
            tip.Content = "请从左侧选择指标！";
            tip2.Visibility = tip3.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This is the only state that shows tip2, and it fills tip2 with advice to remove or
        /// replace some of the chosen indicators.
        /// </summary>
        public void show_indicator_result()
        {
            this.Visibility = Visibility.Visible;
            image.Source = no_result;
            tip.Content = "没有符合该条件的股票！";
            tip2.Content = "你可以试着删除几个已选指标，或者替换已选指标。";
            tip2.Visibility = Visibility.Visible;
            tip3.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// The loading state also uses the no-result image, because no separate loading image is
        /// loaded.
        /// </summary>
        public void show_deley_result()
        {
            this.Visibility = Visibility.Visible;
            image.Source = no_result;
            tip.Content = "正努力加载中,请稍等片刻...";
            tip2.Visibility = tip3.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This is the only state that shows tip3, the question tip with the clickable link.
        /// </summary>
        public void show_ask_result()
        {
            this.Visibility = Visibility.Visible;
            image.Source = no_result;
            tip.Content = "没有符合该问句的股票!";
            tip2.Visibility = Visibility.Collapsed;
            tip3.Visibility = Visibility.Visible;
        }


    }
}
