/*
 * Shows a placeholder panel in place of stock results: an image, a main tip line, an optional
 * second hint line, and a panel of clickable suggested queries. The first time the control becomes
 * visible, it fetches the suggestions from a remote JSON feed. Each suggestion becomes a label
 * that, when pressed, sends its text as the query to every IBlockStrategySecuritiesSettable under
 * the enclosing BlockStrategyFilterBoardWidget's layout. The show_* methods switch between states
 * by changing the image and the tip text and choosing which of tip2 and tip3 is visible, and each
 * one also makes the control visible.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Module;
using Weldalio.Sdk.Controls;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using Weldalio.Sdk;


namespace Module.TorteLio
{
    class StrategyTipmodule : UserControl
    {
        /// <summary>
        /// Holds the suggestion labels. Its child count also serves as the "already loaded" check
        /// in the visibility handler, so suggestions are fetched again only while it is empty.
        /// </summary>
        private DockPanel ask_tip_panel = new DockPanel { };
        private Label tip = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center };
        private Label tip2 = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center };
        private Label tip3 = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center };
        private System.Windows.Controls.Image image = new System.Windows.Controls.Image();
        private const string recommend = @"物联网,10日的均线大于60日的均线";
        /// <summary>
        /// True while a fetch is running, so toggling visibility repeatedly cannot start a second
        /// fetch at the same time.
        /// </summary>
        private bool recommend_loading;
        /// <summary>
        /// home is used only by show_NoStrategy, and no_result by every other show_* state.
        /// </summary>
        BitmapImage home, no_result;

        public StrategyTipmodule()
        {
            tip.SetFontSizeKey(Theme.BiggerFontKey);
            Border border = new Border
            {
                BorderThickness = new Thickness(1, 1, 1, 1)
            };

            DockPanel main_panel = new DockPanel { };
            Label center_first = new Label
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            center_first.SetBackgroundKey(BrushKeys.Module);
            DockPanel center_panel = new DockPanel { };
           

            // The paths are formed by plain concatenation onto the application base directory,
            // which normally ends with a separator.
            string home_path = System.AppDomain.CurrentDomain.BaseDirectory;
            string home_file = home_path + @"res/selected_home.png";
            string no_result_file = home_path + @"res/no_result.png";
            string logo_file = home_path + @"res/iwencai_selected_png.png";
            // If any of the three images is missing, the constructor stops here. The visibility
            // handler and the border are never attached, so Content stays unset and no suggestions
            // are fetched.
            if (!File.Exists(home_file) || !File.Exists(no_result_file) || !File.Exists(logo_file))
                return;
            home = new BitmapImage(new Uri(home_file));
            no_result = new BitmapImage(new Uri(no_result_file));
            BitmapImage bitmap_logo = new BitmapImage(new Uri(logo_file));

            image.Source = bitmap_logo;
            image.Stretch = System.Windows.Media.Stretch.UniformToFill;
            Label center_second = new Label { Content = image };
            center_second.Width = 120;
            center_second.Height = 120;
            center_panel.Children.Add(center_second);
            DockPanel.SetDock(center_second, Dock.Top);
            center_first.Content = center_panel;
            main_panel.Children.Add(center_first);

            tip.Content = "正努力加载中,请稍等片刻...";
            center_panel.Children.Add(tip);
            DockPanel.SetDock(tip, Dock.Top);

            center_panel.Children.Add(tip2);
            DockPanel.SetDock(tip2, Dock.Top);
            tip2.Visibility = Visibility.Hidden;


            center_panel.Children.Add(tip3);
            // tip3 hosts the suggestion panel, and only show_ask_result makes it visible.
            tip3.Content = create_ask_tip();
            DockPanel.SetDock(tip3, Dock.Top);
            tip3.Visibility = Visibility.Hidden;

            this.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                // A fetch starts only on the change to visible, and only while the panel is empty
                // and no fetch is in flight.
                if ((bool)e.NewValue == true && ask_tip_panel.Children.Count == 0 && !recommend_loading)
                {
                    recommend_loading = true;
                    // The continuation runs on the UI synchronization context whether the task
                    // succeeded or faulted. The flag is therefore always cleared, and a fetch that
                    // failed before adding any label is retried on the next show.
                    DoRecommandAsync().ContinueWith(t => { recommend_loading = false; }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            };

            border.Child = main_panel;
            border.SetBorderBrushKey(BrushKeys.ContainerBorder);
            border.Margin = new Thickness(1, 0, 1, 0);
            this.Content = border;
        }

        private DockPanel create_ask_tip()
        {
            return ask_tip_panel;
        }
        /// <summary>
        /// Started from the UI thread, so the code after the await resumes there and AddRecommend
        /// can touch controls directly.
        /// </summary>
        private async Task DoRecommandAsync()
        {
            string url = "http://sp.10jqka.com.cn/ads/api/get/adinfo/157";
            string query = await Globals.HttpGetStringAsync(url);
            List<string> hlist = new List<string>();
            try
            {
                JObject json = JObject.Parse(query);
                // Only errorcode "0" is accepted. A missing key anywhere along the result path
                // throws and is swallowed by the catch, leaving hlist as it was at that point.
                if (json["errorcode"].ToString() == "0")
                {
                    JToken wencai_spider = null;				
					wencai_spider=json["result"]["157-1279"]["data"]["ad"];
                    if (wencai_spider != null)
                    {						
                        foreach (JToken jt in wencai_spider.Children())
                        {
                            JToken name = jt["name"];
                            JToken text= jt["text"];
                            hlist.Add(text.ToString());
                        }
                        
                    }
                }
            }
            catch (Exception)
            {
            }
            // At least one suggestion is always added. This keeps ask_tip_panel non-empty, so the
            // visibility handler does not fetch again after this point.
            if (hlist.Count == 0)
                hlist.Add(@"上海国资改革");
            foreach(string text in hlist)
            {
                AddRecommend(text);
            }

        }

        /// <summary>
        /// Every call appends a new label, and duplicate values are not filtered.
        /// </summary>
        public void AddRecommend(string value)
        {
            TextBlock tb = new TextBlock(){ Text = value };
            tb.SetForegroundKey(BrushKeys.ImageBlue);
            // The original decorations are captured so that MouseLeave restores them instead of
            // only removing the underline.
            var nomal_decorations = tb.TextDecorations;
            Label l = new Label { Content = tb };
            tb.MouseEnter += (sender, e) => (sender as TextBlock).TextDecorations = TextDecorations.Underline;
            tb.MouseLeave += (sender, e) => (sender as TextBlock).TextDecorations = nomal_decorations;
            l.PreviewMouseDown += (sender, e) =>
            {
                // Searches up the logical tree from this control for the nearest
                // BlockStrategyFilterBoardWidget, then sends the text to every settable widget
                // under its ParentLayout.
                var parent = Helpers.get_nearest_logical_parent_with_type<BlockStrategyFilterBoardWidget>(this);
                foreach (IBlockStrategySecuritiesSettable wid in Helpers.find_logic_children<IBlockStrategySecuritiesSettable>(parent.ParentLayout))
                {
                    wid.set_query(value);
                }
            };
            ask_tip_panel.Children.Add(l);
            l.HorizontalAlignment = HorizontalAlignment.Center;
            DockPanel.SetDock(l, Dock.Top);
        }
        /// <summary>
        /// The state for a filter that matched no stocks. It is the only state that shows the
        /// second hint line.
        /// </summary>
        public void show_indicator_result()
        {
            this.Visibility = Visibility.Visible;
            image.Source = no_result;
            tip.Content = "没有符合该条件的股票！";
            tip2.Content = "你可以试着删除几个已选指标，或者替换已选指标。";
            tip2.Visibility = Visibility.Visible;
            tip3.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Restores the constructor's loading text, but pairs it with the no_result image instead
        /// of the logo.
        /// </summary>
        public void show_deley_result()
        {
            this.Visibility = Visibility.Visible;
            image.Source = no_result;
            tip.Content = "正努力加载中,请稍等片刻...";
            tip2.Visibility = Visibility.Hidden;
            tip3.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The only state that reveals the suggestion panel through tip3.
        /// </summary>
        public void show_ask_result()
        {
            this.Visibility = Visibility.Visible;
            image.Source = no_result;
            tip.Content = "暂无相关选股结果，试试以下条件!";
            tip2.Visibility = Visibility.Hidden;
            tip3.Visibility = Visibility.Visible;
        }
        public void show_quertion_start_edit_mode_result()
        {
            this.Visibility = Visibility.Visible;
            image.Source = no_result;
            tip.Content = "暂无相关选股结果!";
            tip2.Visibility = Visibility.Hidden;
            tip3.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The only state that uses the home image.
        /// </summary>
        public void show_NoStrategy()
        {
            this.Visibility = Visibility.Visible;
            image.Source = home;
            tip.Content = "请从左侧新建策略板块!";
            tip2.Visibility = Visibility.Hidden;
            tip3.Visibility = Visibility.Hidden;
        }

    }
}
