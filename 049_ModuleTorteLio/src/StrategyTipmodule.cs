/*
 * Shows a placeholder card with an image, a main tip line, a hint line and a list of suggested
 * queries. Each public show_* method makes the control visible and switches the image, the tip
 * text and which of hintTip and askTip is shown. DoRecommand loads suggestions over HTTP the first
 * time the control becomes visible, and AddRecommend puts them into ask_tip_panel. Clicking a
 * suggestion passes its text to every IBlockStrategySecuritiesSettable under the nearest
 * BlockStrategyFilterBoardWidget. If any of the three image files is missing, the constructor
 * stops early: Content and the visibility handler are never set, and home and no_result stay null.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Module.TorteLio

{
    /// <summary>
    /// 指标解释用户控件
    /// </summary>
    class StrategyTipmodule : UserControl
    {
        // 大家都在搜的说明
        private DockPanel ask_tip_panel = new DockPanel();
        /// <summary>
        /// Holds the latest suggestion request, so the visibility handler can skip a fetch while
        /// one is still waiting.
        /// </summary>
        private Requestor recommend_requestor;

        private const string recommend = "物联网,10日的均线大于60日的均线";
        /// <summary>
        /// tip, hintTip, askTip and image are fields so the show_* methods can change them after
        /// construction.
        /// </summary>
        Label tip = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
        Label hintTip = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
        Label askTip = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
        Image image = new Image();
        public StrategyTipmodule()
        {
            tip.SetFontSizeKey(Theme.BiggerFontKey);
            // 边框
            Border border = new Border
            {
                BorderThickness = new Thickness(1, 1, 1, 1)
            };
            DockPanel outerPanel = new DockPanel();
            Label cardLabel = new Label()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            cardLabel.SetBackgroundKey("Brush.Module");
            DockPanel cardDock = new DockPanel();

            string baseDir = System.AppDomain.CurrentDomain.BaseDirectory;
            string selected_home = baseDir + "res/selected_home.png";
            string no_result = baseDir + "res/no_result.png";
            string ask = baseDir + "res/talvinor_selected_png.png";
            // All three files must exist, or nothing after this point runs.
            if (!File.Exists(selected_home) || !File.Exists(no_result) || !File.Exists(ask))
            {
                return;
            }
            // Both images are loaded once; the show_* methods only swap them into image.Source.
            home = new BitmapImage(new Uri(selected_home));
            this.no_result = new BitmapImage(new Uri(no_result));
            
            var bit = new BitmapImage(new Uri(ask));
            image.Source = bit;
            image.Stretch = System.Windows.Media.Stretch.UniformToFill;
            Label imageLabel = new Label() { Content = image,Width=120,Height=120 };
            cardDock.Children.Add(imageLabel);
            DockPanel.SetDock(imageLabel, Dock.Top);
            cardLabel.Content = cardDock;

            outerPanel.Children.Add(cardLabel);
            tip.Content = "正努力加载中,请稍等片刻...";
            cardDock.Children.Add(tip);
            DockPanel.SetDock(tip, Dock.Top);
            cardDock.Children.Add(hintTip);
            DockPanel.SetDock(hintTip, Dock.Top);
            // Hidden until show_indicator_result sets a hint.
            hintTip.Visibility = System.Windows.Visibility.Hidden;
            cardDock.Children.Add(askTip);
            // askTip shows ask_tip_panel itself, so suggestions added later by AddRecommend appear
            // in it without resetting the content.
            askTip.Content = create_ask_tip();
            DockPanel.SetDock(askTip, Dock.Top);
            // Stays hidden until show_ask_result shows the suggestions.
            askTip.Visibility = System.Windows.Visibility.Hidden;
            // Suggestions are fetched the first time the control becomes visible and only while
            // the panel is still empty and no fetch is waiting for its reply; hiding and showing
            // again does not refetch.
            IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (ask_tip_panel.Children.Count == 0 && (recommend_requestor == null || recommend_requestor._state != RequestState.Waiting))
                    {
                        DoRecommand();
                    }
                }
            };
            border.Child = outerPanel;
            border.SetBorderBrushKey("Brush.ContainerBorder");
            border.Margin = new Thickness(2, 0, 0, 0);
            // 内容
            Content = border;
        }

        private DockPanel create_ask_tip()
        {
            return ask_tip_panel;
        }
        private void DoRecommand() 
        {
            http_RequestArgs req = new http_RequestArgs(@"http://sp.example/ads/api/get/adinfo/157");
            // Stored before DoneUI is attached, so a visibility change during the request sees it
            // as waiting and does not start a second one.
            Requestor requestor = recommend_requestor = DataService.Current.Provider.SendRequest(req);
            // Captured by the reply callback, which fills it and then turns each entry into a
            // clickable suggestion.
            List<string> recommands = new List<string>();
            requestor.DoneUI((r, res) =>
            {
                var query_data = res as http_ReplyData;
                try
                {
                    // The request is handed to GC_Timer_Instance before parsing, so this happens
                    // even when parsing fails.
                    GC_Timer_Instance.GetInstance().AddNewRequest(r);
                    var json = JObject.Parse(query_data.data);
                    // Suggestions are read only when errorcode is "0", from result → "157-1279" →
                    // data → ad, taking each entry's text. A missing key along that path throws
                    // and is caught below.
                    if (json["errorcode"].ToString() == "0")
                    {
                        JToken result = null;
                        result = json["result"]["157-1279"]["data"]["ad"];
                        if (result != null)
                        {
                            foreach (JToken jt in result.Children())
                            {
                                var name = jt["name"];
                                var text = jt["text"];
                                recommands.Add(text.ToString());
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    
                }
                // If the reply gave nothing, because of an error code, an empty list or an
                // exception before the first entry, one fixed default query is added. Entries
                // collected before a mid-loop exception are kept and shown instead.
                if (recommands.Count == 0)
                {
                    recommands.Add("上海国资改革");
                }
                foreach (var item in recommands)
                {
                    AddRecommend(item);
                }
            });
        }
        /// <summary>
        /// Each suggestion becomes a blue text label stacked at the top of ask_tip_panel,
        /// underlined while the pointer is over it.
        /// </summary>
        public void AddRecommend(string value)
        {
            TextBlock txtblock = new TextBlock();
            txtblock.Text = value;
            txtblock.SetForegroundKey("Brush.ImageBlue");
            // Kept so MouseLeave restores the original decorations instead of clearing them.
            var nomal_decorations = txtblock.TextDecorations;
            Label label = new Label();
            label.Content = txtblock;
            txtblock.MouseEnter += delegate(object sender, MouseEventArgs e)
            {
                (sender as TextBlock).TextDecorations = TextDecorations.Underline;
            };
            txtblock.MouseLeave += delegate(object sender, MouseEventArgs e)
            {
                (sender as TextBlock).TextDecorations = nomal_decorations;
            };
            // Handled on the label's preview event, so a press anywhere on the label, including
            // its text, applies the query.
            label.PreviewMouseDown += delegate(object sender, MouseButtonEventArgs e)
            {
                // Walks up to the nearest BlockStrategyFilterBoardWidget, then gives the same
                // query to every settable widget found in its ParentLayout.
                foreach (var childwidget in Helpers.find_logic_children<IBlockStrategySecuritiesSettable>(
                    Helpers.get_nearest_logical_parent_with_type<BlockStrategyFilterBoardWidget>(this).ParentLayout))
                {
                    childwidget.set_query(value);
                }
            };
            ask_tip_panel.Children.Add(label);
            label.HorizontalAlignment = HorizontalAlignment.Center;
            DockPanel.SetDock(label, Dock.Top);
        }
        /// <summary>
        /// 显示指标结果
        /// </summary>
        public void show_indicator_result() 
        {
            // State for "no stocks match": shows the no-result image and a hint to remove or
            // replace indicators; suggestions stay hidden.
            Visibility = System.Windows.Visibility.Visible;
            image.Source = no_result;
            tip.Content = "没有符合该条件的股票！";
            hintTip.Content = "你可以试着删除几个已选指标，或者替换已选指标。";
            hintTip.Visibility = System.Windows.Visibility.Visible;
            askTip.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Loading state. It uses the no-result image, not home, and hides both the hint and the
        /// suggestions.
        /// </summary>
        public void show_deley_result()
        {
            Visibility = System.Windows.Visibility.Visible;
            image.Source = no_result;
            tip.Content = "正努力加载中,请稍等片刻...";
            hintTip.Visibility = System.Windows.Visibility.Hidden;
            askTip.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The only state that shows the suggestion list loaded by DoRecommand.
        /// </summary>
        public void show_ask_result() 
        {
            Visibility = System.Windows.Visibility.Visible;
            image.Source = no_result;
            tip.Content = "暂无相关选股结果，试试以下条件!";
            hintTip.Visibility = System.Windows.Visibility.Hidden;
            askTip.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Same as the loading state except for the tip text, which says there are no results.
        /// </summary>
        public void show_quertion_start_edit_mode_result()
        {
            Visibility = System.Windows.Visibility.Visible;
            image.Source = no_result;
            tip.Content = "暂无相关选股结果!";
            hintTip.Visibility = System.Windows.Visibility.Hidden;
            askTip.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// home is shown only by show_NoStrategy; every other show_* method uses no_result.
        /// </summary>
        private BitmapImage home;
        private BitmapImage no_result;
        /// <summary>
        /// 展是首页的说明
        /// </summary>
        public void show_NoStrategy()
        {
            // Start-page state: shows the home image and asks the user to create a strategy board
            // from the left.
            Visibility = System.Windows.Visibility.Visible;
            image.Source = home;
            tip.Content = "请从左侧新建策略板块!";
            hintTip.Visibility = System.Windows.Visibility.Hidden;
            askTip.Visibility = System.Windows.Visibility.Hidden;
        }


    }
}
