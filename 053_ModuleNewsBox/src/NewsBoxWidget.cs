/*
 * Holds the per-category display settings and the list control that shows news rows and opens
 * them. info_config_item keeps a category both raw and as display text. news_list_container hosts
 * a borderless ListBox, appends rows through add_item, removes them through pop_item or clear, and
 * keeps row widths in step with the list. Clicking a row records usage, passes its URL with a
 * fixed fragment to the callback given at construction, and reports a click labelled by the
 * enclosing NewsBoxWidget's industry flag.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using System.Windows.Interop;
using CefSharp;

namespace Module.NewsBox
{
    class info_config_item
    {
        public InfoType type { get; set; }
        public string category_text_block { get; set; } = string.Empty;
        public string category = string.Empty;
        /// <summary>
        /// Example: ("Macro") on any type but ResearchReport keeps category as "Macro" and sets
        /// category_text_block to "[Macro]"; research reports keep both unbracketed.
        /// </summary>
        public info_config_item(InfoType type, string category_text_block)
        {
            this.type = type;
            this.category = category_text_block;
            this.category_text_block = category_text_block;
            if (!type.Equals(InfoType.ResearchReport))
            {
                this.category_text_block = "[" + category_text_block + "]";
            }
        }
    }
    public class news_list_container : UserControl
    {
        private readonly Action<string> _on_show_web_dialog;
        internal info_config_item config_item { get; set; }
        public ListBox news_list_box;
        public Requestor news_requestor;
        public Requestor news_search_requestor;
        public news_list_container(Action<string> on_show_web_dialog)
        {
            news_list_box = new ListBox() { BorderThickness = new Thickness(0) };
            news_list_box.SetForegroundKey("Brush.Text");
            // Each news_item gets the list's new width minus 32, floored at zero: 300 gives 268
            // and 20 gives 0. add_item sets no width, so a new row gets one only on the next
            // resize.
            news_list_box.SizeChanged += (sender, e) =>
            {
                foreach (var item in news_list_box.Items)
                {
                    if (item is news_item)
                    {
                        news_item req = (item as news_item);
                        req.Width = Math.Max(0, e.NewSize.Width - 32);
                    }
                }
            };
            DockPanel content = new DockPanel() { LastChildFill = true };
            Content = content;
            content.Children.Add(news_list_box);
            news_list_box.Margin = new Thickness(0, 1, 0, 0);
            // As the panel's only and last child, the list fills the whole DockPanel because
            // LastChildFill is true.
            DockPanel.SetDock(news_list_box, Dock.Bottom);
            _on_show_web_dialog = on_show_web_dialog;
        }
        public void clear()
        {
            news_list_box.Items.Clear();
        }
        private void _navigation_req_handler(object sender, MouseButtonEventArgs e)
        {
            // Sent on every click before the URL check, so rows without a URL still record this
            // action.
            Bratenor.Current.SendAction("", "", "资讯.content", Bratenor.input_mode_type.ClickFromMenu, "");
            string url = (sender as news_item).url;
            if (!string.IsNullOrEmpty(url))
            {
                url += "#view_type=desktop_client&skin=black";
                _on_show_web_dialog(url);
                // With no NewsBoxWidget above this control, the flag is null and the click report
                // is skipped.
                var is_industry_newsbox = this.get_nearest_parent_with_type<NewsBoxWidget>()?._is_industry_newsbox;
                if (is_industry_newsbox != null)
                {
                    string type = is_industry_newsbox.Value ? "行业" : "个股";
                    string category = (sender as news_item).category_text_block.Tag as string;
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftButton, BratenorBurying.Click,
                        new string[] { "点击", $"{type}{category}", "资讯模块" });
                }
            }
        }
        private static readonly Brush full_category_brush = Theme.ResourceBrush("Brush.GridLine");
        public void add_item(string category, DateTime date_time, string title, string url)
        {
            news_item widget = new news_item(category, date_time, title, url);
            // The tunneling preview event runs this handler before handlers on the row's child
            // elements.
            widget.PreviewMouseLeftButtonDown += _navigation_req_handler;
            news_list_box.Items.Add(widget);
        }
        public void pop_item()
        {
            // Removes the last row; an empty list is left as is.
            if (news_list_box.Items.Count > 0)
            {
                news_list_box.Items.RemoveAt(news_list_box.Items.Count - 1);
            }
        }
        public bool is_first_req_this_security = true;

    }
}
