/*
 * Provides a two-level tab control. An outer WidgetContainer holds tabs whose content is an inner
 * WidgetContainer with its tab strip at the bottom. FromTagConfig builds the control from
 * nested_tag_contents_map entries, and callers then select tabs or set their content by header
 * text. Selecting an inner tab raises the static whitch_tabItem event and calls IndexColor.
 * IndexColor recolors the tab tagged "指标股" through the static IndexItem, which all instances
 * share.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Product.B2B
{
    /// <summary>
    /// Pairs one primary header with the secondary headers placed under it.
    /// </summary>
    public class nested_tag_contents_map
    {
        public object primary_tag_content;
        public ICollection<object> secondary_tag_contents;
        public nested_tag_contents_map(object primary_tag_content, ICollection<object> secondary_tag_contents)
        {
            this.primary_tag_content = primary_tag_content;
            this.secondary_tag_contents = secondary_tag_contents;
        }
    }

    public class DualLayerTabControl : UserControl
    {
        public WidgetContainer primary_tab = new WidgetContainer();
        /// <summary>
        /// Static, so every instance reads and overwrites the same item.
        /// </summary>
        public static TabItem IndexItem;
        /// <summary>
        /// Only tabs whose Header is a string equal to tag_header match, so tabs with StackPanel
        /// headers are never found this way. No match, or an exception such as a null tab, returns
        /// null.
        /// </summary>
        private TabItem GetTag(WidgetContainer tab, string tag_header)
        {
            try
            {
                return tab.Items.Cast<TabItem>().First(tab_item => tag_header == tab_item.Header as string);
            }
            catch { return null; }
        }
        /// <summary>
        /// 选择标签
        /// </summary>
        /// <param name="primary_key">一级标签名</param>
        /// <param name="secondary_key">二级标签名</param>
        public void SelectTag(string primary_key, string secondary_key)
        {

            var primary_tab = this.GetPrimaryTag(primary_key);
            if (primary_tab != null)
            {
                primary_tab.IsSelected = true;
                var secondary_tab = this.GetSecondaryTag(primary_key, secondary_key);
                if (secondary_tab != null)
                    secondary_tab.IsSelected = true;
            }
        }
        public TabItem GetPrimaryTag(string primary_key)
        {
            return GetTag(this.primary_tab, primary_key);
        }
        /// <summary>
        /// An empty secondary_key returns the primary tab itself. The primary header must exist,
        /// because a missing one fails on the next line. A secondary header that is not found, or a
        /// primary tab without a WidgetContainer as content, gives null.
        /// </summary>
        public TabItem GetSecondaryTag(string primary_key, string secondary_key)
        {
            var primary_tab_item = GetTag(this.primary_tab, primary_key);
            var sub_tab = primary_tab_item.Content as WidgetContainer;
            if (string.IsNullOrEmpty(secondary_key))
                return primary_tab_item;
            return GetTag(sub_tab, secondary_key);
        }
        public void SetTagContent(string primary_key, string secondary_key, Widget content)
        {
            this.GetSecondaryTag(primary_key, secondary_key).Content = content;
        }
        /// <summary>
        /// Clears the control's border before placing it in the tab. The other overloads set the
        /// content unchanged.
        /// </summary>
        public void SetTagContent(string primary_key, string secondary_key, Control content)
        {
            content.BorderThickness = ThickNessHelper.zero;
            this.GetSecondaryTag(primary_key, secondary_key).Content = content;
        }
        /// <summary>
        /// 设置二级tab内容
        /// </summary>
        public void SetTagContent(string primary_key, string secondary_key, object content)
        {
            this.GetSecondaryTag(primary_key, secondary_key).Content = content;
        }
        public DualLayerTabControl()
        {
            this.SetBorderBrushKey(BrushKeys.Border);
            this.Content = primary_tab;
        }
        /// <summary>
        /// Secondary tab names come from ToString with "▼" removed and '-' turned into '_'; for
        /// example, "A-B▼" gets the name "A_B". A primary tab without secondaries gets
        /// default_module directly as content, which may be null.
        /// </summary>
        public static DualLayerTabControl FromTagConfig(ICollection<nested_tag_contents_map> primary_tag_infos, ViewableModule default_module = null)
        {
            DualLayerTabControl tab = new DualLayerTabControl();
            foreach (var primary_tag_info in primary_tag_infos)
            {
                WidgetContainer secondary_tab = new WidgetContainer() { BorderThickness = ThickNessHelper.zero, IsSynchronizedWithCurrentItem = true, TabStripPlacement = Dock.Bottom, IsEnableAutoShowHeader = true };
                foreach (var secondary_tag_content in primary_tag_info.secondary_tag_contents)
                {
                    TabItem tab_item = new TabItem { Header = secondary_tag_content };
                    var tag_name = secondary_tag_content.ToString();
                    tag_name = tag_name.Replace("▼","");
                    tag_name = tag_name.Replace('-', '_');//code 中不认可“-”和特殊符号“”，拼音提示不过来。
                    tab_item.Name = tag_name;
                    
                    if (default_module != null)
                        tab_item.Content = default_module;
                    secondary_tab.Items.Add(tab_item);
                }
                // The handler captures this primary entry and its inner container. This lets the
                // static event report which primary the selection belongs to.
                secondary_tab.SelectionChanged += (sender, e) =>
                {
                    if (whitch_tabItem != null)
                    {
                        whitch_tabItem(primary_tag_info.primary_tag_content, new whitch_tabItem_eventArgs((secondary_tab.SelectedItem as TabItem).Header));
                    }
                    IndexColor(secondary_tab);
                };
                TabItem primary_tab_item = new TabItem { Header = primary_tag_info.primary_tag_content ,Name = primary_tag_info.primary_tag_content.ToString()};
                if (secondary_tab.Items.IsEmpty)
                    primary_tab_item.Content = default_module;
                else
                    primary_tab_item.Content = secondary_tab;
                tab.primary_tab.Items.Add(primary_tab_item);
            }
            return tab;
        }
        /// <summary>
        /// Static: subscribers receive the primary header content as sender and the selected inner
        /// header in the event arguments.
        /// </summary>
        public static event whitch_tabItem_event_handler whitch_tabItem;

        /// <summary>
        /// First points IndexItem at this container's "指标股" tab whose header is a StackPanel, if
        /// there is one. If IndexItem belongs to this container and the selected tab's tag is null
        /// or a different string, its labels and toggle path are reset to the static foreground. If
        /// the selected tab is itself that tab, they get the selected foreground instead.
        /// </summary>
        private static void IndexColor(WidgetContainer secondary_tab)
        {
            var tag = (secondary_tab.SelectedItem as TabItem).Tag;
            var own_index_item = secondary_tab.Items.OfType<TabItem>().FirstOrDefault(i => "指标股".Equals(i.Tag) && i.Header is StackPanel);
            if (own_index_item != null)
                IndexItem = own_index_item;
            if (IndexItem != null && secondary_tab.Items.Contains(IndexItem))
            {
                if (tag == null || tag is string && !tag.ToString().Equals("指标股"))
                {
                    foreach (var item in ((StackPanel)IndexItem.Header).Children)
                    {
                        if (item is Label)
                        {
                            (item as Label).SetForegroundKey("PalleteBrush.Foreground.Static");
                        }
                        if (item is System.Windows.Controls.Primitives.ToggleButton)
                        {
                            // Only the first Path inside the toggle button is recolored. If none
                            // is found, for example because the template has not been applied yet,
                            // the button is left as it is.
                            IEnumerable<Path> enu0 = Helpers.find_visual_children<Path>((item as System.Windows.Controls.Primitives.ToggleButton));
                            if (enu0.Any())
                                enu0.FirstOrDefault().SetResourceReference(Path.FillProperty, "PalleteBrush.Foreground.Static");
                        }
                            
                    }
              

                }
            }
            if (tag != null && tag is string && tag.ToString().Equals("指标股") && ((secondary_tab.SelectedItem as TabItem).Header is StackPanel))
            {
                if (IndexItem != secondary_tab.SelectedItem)
                {
                    // IndexItem follows the selected "指标股" tab of the control being updated.
                    IndexItem = (secondary_tab.SelectedItem as TabItem);
                }
                foreach (var item in ((StackPanel)IndexItem.Header).Children)
                {
                    if (item is Label)
                    {
                        (item as Label).SetForegroundKey("TabItem.Selected.Foreground");
                    }
                    if (item is System.Windows.Controls.Primitives.ToggleButton)
                    {
                        IEnumerable<Path> enu0 = Helpers.find_visual_children<Path>((item as System.Windows.Controls.Primitives.ToggleButton));
                        if (enu0.Any())
                            enu0.FirstOrDefault().SetResourceReference(Path.FillProperty, "TabItem.Selected.Foreground");
                    }
                }
        }
        }
    }
    /// <summary>
    /// Carries the Header of the inner tab that was just selected.
    /// </summary>
    public class whitch_tabItem_eventArgs : EventArgs
    {
        public readonly object header;
        public whitch_tabItem_eventArgs(object header)
        {
            this.header = header;
        }
    }
    public delegate void whitch_tabItem_event_handler(object sender, whitch_tabItem_eventArgs args);
}
