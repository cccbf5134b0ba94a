/*
 * Displays a placeholder panel in place of screening results: one picture inside a scroll viewer
 * with hidden scrollbars, above up to three centred tip lines. The constructor loads three
 * pictures from the res folder beside the executable and builds the layout. The four show_ methods
 * make the control visible and switch the picture, the main text and the extra lines shown, for
 * the start, no-match, loading and unanswered-question states. If any of the three files is
 * missing, the constructor returns before setting Content, so nothing is displayed and the show_
 * methods change only elements that are not on screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Imaging;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using System.Windows.Media;
using System.IO;
using Weldalio.UI;

namespace Module.TorteLio
{
    class tipmodule : UserControl
    {
        /// <summary>
        /// home and no_result are swapped in by the show_ methods; the third picture, set in the
        /// constructor, shows only until the first of those is called.
        /// </summary>
        BitmapImage home;
        BitmapImage no_result;
        Label tip = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center };
        Label tip2 = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// tip3 holds the clickable suggestion row from create_ask_tip and is visible only in
        /// show_ask_result.
        /// </summary>
        Label tip3 = new Label() { HorizontalContentAlignment = HorizontalAlignment.Center };
        Image image = new Image();
        public tipmodule()
        {
            ControlExtension.SetFontSizeKey(tip, Theme.BiggerFontKey);
            DockPanel basedp = new DockPanel();
            Label label = new Label() { VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch };
            ContentControlExtension.SetBackgroundKey(label, BrushKeys.Module);
            DockPanel dp = new DockPanel();

            string basePath = System.AppDomain.CurrentDomain.BaseDirectory;
            string homePath = basePath + "res/selected_home.png";
            string no_resultPath = basePath + "res/no_result.png";

            string iwencai_Path = basePath + "res/iwencai_selected_png.png";

            if (!File.Exists(homePath)
                || !File.Exists(no_resultPath)
                || !File.Exists(iwencai_Path))
            { return; }
            home = new BitmapImage(new Uri(homePath));
            no_result = new BitmapImage(new Uri(no_resultPath));
            BitmapImage iwencai = new BitmapImage(new Uri(iwencai_Path));
            image.Source = iwencai;
            image.Stretch = Stretch.UniformToFill;
            ScrollViewer svw = new ScrollViewer() { Content = new Label() { Content = image }, HorizontalContentAlignment = HorizontalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden, VerticalScrollBarVisibility = ScrollBarVisibility.Hidden };
            dp.Children.Add(svw);
            DockPanel.SetDock(svw, Dock.Top);
            label.Content = dp;
            basedp.Children.Add(label);
            
            tip.Content = "请从左侧选择指标！";
            dp.Children.Add(tip);
            DockPanel.SetDock(tip, Dock.Top);
            dp.Children.Add(tip2);
            DockPanel.SetDock(tip2, Dock.Top);
            tip2.Visibility = Visibility.Collapsed;
            dp.Children.Add(tip3);
            tip3.Content = create_ask_tip();
            DockPanel.SetDock(tip3, Dock.Top);
            tip3.Visibility = Visibility.Collapsed;
            this.Content = basedp;
             
        }

        /// <summary>
        /// Builds one sentence from three labels, the middle one clickable. Its PreviewMouseDown
        /// handler marks the event handled so the matching MouseDown does not continue along the
        /// route. It then records a page operation, switches the main widget to the question page
        /// and runs the command that activates that page's sub-tab against the main window, in that
        /// order.
        /// </summary>
        private DockPanel create_ask_tip()
        {
            DockPanel dp = new DockPanel();
            Label label1 = new Label() { Content = "建议你修改条件或查看" };
            dp.Children.Add(label1);
            Label label2 = new Label() { Content = new TextBlock() { Text = "问财资讯", Foreground = Brushes.Aqua }, };
            label2.PreviewMouseDown += (sender, e) =>
            {
                e.Handled = true;
                BratenorData.add_cur_to_module_op(BratenorPageOp.GotoPage);
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.IwencaiPage);
                ConsoleCommands.active_sub_page_tabitem.command.Execute(new sub_page_path_args("i[问财]", "", PageNames.IwencaiPage), Application.Current.MainWindow);
            };
            Label label3 = new Label() { Content = new TextBlock() { Text = "。", } };
            dp.Children.Add(label2);
            dp.Children.Add(label3);
            return dp;
        }

        /// <summary>
        /// Resets to the start state; tip2 keeps its last text but is hidden.
        /// </summary>
        public void show_home()
        {
            this.Visibility = Visibility.Visible;
            image.Source = home;
            this.tip.Content = "请从左侧选择指标！";
            tip2.Visibility = Visibility.Collapsed;
            tip3.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// No-match state for chosen indicators, and the only state that sets and shows tip2.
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
        /// The loading state reuses the no_result picture and shows a single tip line.
        /// </summary>
        public void show_deley_result()
        {
            this.Visibility = Visibility.Visible;
            image.Source = no_result;
            tip.Content = "正努力加载中,请稍等片刻...";
            tip2.Visibility = Visibility.Collapsed;
            tip3.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// No match for a typed question: tip3 offers the link to the question page.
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
