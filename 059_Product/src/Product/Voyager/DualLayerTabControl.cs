/*
 * Builds a two-level tab view: a primary WidgetContainer whose tabs each hold either a secondary
 * WidgetContainer, with its strip at the bottom, or a single module widget. FromTagConfig creates
 * the whole tree from nested_tag_contents_map entries, and callers then find tabs by header text
 * to select them or set their content. Selecting a secondary tab raises the static whitch_tabItem
 * event with the owning primary header and the selected header. It also recolours the header of
 * the tab tagged "指标股", which is kept in the static IndexItem shared by all instances.
 */
namespace Product.Voyager
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows;
    using System.Linq;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Weldalio.Sdk.Controls;
    using Weldalio.UI.Controls;

    /// <summary>
    /// One primary tab header plus the headers of its secondary tabs. An empty collection makes the
    /// primary tab show a single module widget instead.
    /// </summary>
    public class nested_tag_contents_map
    {
        public nested_tag_contents_map(object primary_tag_content, ICollection<object> secondary_tag_contents)
        {
            this.primary_tag_content = primary_tag_content;
            this.secondary_tag_contents = secondary_tag_contents;
        }
        public object primary_tag_content;
        public ICollection<object> secondary_tag_contents;
    }

    public class DualLayerTabControl : UserControl
    {
        /// <summary>
        /// Static, so one subscriber receives secondary-tab changes from every DualLayerTabControl
        /// instance.
        /// </summary>
        public static event whitch_tabItem_event_handler whitch_tabItem;
        public static TabItem IndexItem;

        /// <summary>
        /// Matches only headers that are strings equal to tag_header and returns the first such
        /// tab. When nothing matches, First throws and the method returns null.
        /// </summary>
        private TabItem GetTag(WidgetContainer tab, string tag_header)
        {
            try
            {
                return tab.Items.Cast<TabItem>().First(tab_item => tag_header == tab_item.Header as string);
            }
            catch
            {
                return null;
            }
        }

        public void SelectTag(string primary_key, string secondary_key)
        {
            TabItem primarytag = GetPrimaryTag(primary_key);
            if (primarytag != null)
            {
                primarytag.IsSelected = true;
                var scTag = GetSecondaryTag(primary_key, secondary_key);
                if (scTag != null)
                {
                    scTag.IsSelected = true;
                }
            }
        }

        public TabItem GetPrimaryTag(string primary_key)
        {
            return GetTag(primary_tab, primary_key);
        }

        /// <summary>
        /// A null or empty secondary_key returns the primary tab itself. SetTagContent with such a
        /// key therefore replaces that tab's whole secondary container.
        /// </summary>
        public TabItem GetSecondaryTag(string primary_key, string secondary_key)
        {
            var ptag = GetTag(primary_tab, primary_key);
            var container = ptag.Content as WidgetContainer;
            return string.IsNullOrEmpty(secondary_key) ? ptag : GetTag(container, secondary_key);
        }

        public void SetTagContent(string primary_key, string secondary_key, Widget content)
        {
            GetSecondaryTag(primary_key, secondary_key).Content = content;
        }

        public void SetTagContent(string primary_key, string secondary_key, Control content)
        {
            content.BorderThickness = new Thickness(0);
            GetSecondaryTag(primary_key, secondary_key).Content = content;
        }

        public void SetTagContent(string primary_key, string secondary_key, object content)
        {
            GetSecondaryTag(primary_key, secondary_key).Content = content;
        }

        /// <summary>
        /// default_module is required whenever an entry has no secondary headers, because that
        /// primary tab's content comes straight from default_module.CreateWidget(). Otherwise it is
        /// optional and only pre-fills each secondary tab.
        /// </summary>
        public static DualLayerTabControl FromTagConfig(ICollection<nested_tag_contents_map> primary_tag_infos, ViewableModule default_module = null)
        {
            DualLayerTabControl result = new DualLayerTabControl();
            foreach (var nested_tag_contents_map in primary_tag_infos)
            {
                WidgetContainer secondary_tab = new WidgetContainer(false)
                {
                    BorderThickness = new Thickness(0),
                    IsSynchronizedWithCurrentItem = true,
                    TabStripPlacement = Dock.Bottom
                };

                foreach (var tag_content in nested_tag_contents_map.secondary_tag_contents)
                {
                    TabItem scTab = new TabItem()
                    {
                        Header = tag_content,
                    };
                    // The Name is the header text with "▼" removed and "-" turned into "_", so
                    // "A-B▼" becomes "A_B". WPF element names cannot contain those characters.
                    var tag = tag_content.ToString();
                    tag = tag.Replace("▼", "");
                    tag = tag.Replace('-', '_');
                    scTab.Name = tag;

                    if (default_module != null)
                    {
                        scTab.Content = default_module.CreateWidget();
                    }
                    secondary_tab.Items.Add(scTab);
                }

                // Each handler closes over its own map entry and container, so the event reports
                // the primary header that owns the changed strip.
                secondary_tab.SelectionChanged += (sender, e) =>
                {
                    if (whitch_tabItem != null)
                    {
                        whitch_tabItem(nested_tag_contents_map.primary_tag_content, new whitch_tabItem_eventArgs((secondary_tab.SelectedItem as TabItem).Header));
                    }
                    IndexColor(secondary_tab);
                };

                TabItem psTab = new TabItem()
                {
                    Header = nested_tag_contents_map.primary_tag_content,
                    Name = nested_tag_contents_map.primary_tag_content.ToString()
                };
                if (secondary_tab.Items.IsEmpty)
                {
                    psTab.Content = default_module.CreateWidget();
                }
                else
                {
                    psTab.Content = secondary_tab;
                }
                result.primary_tab.Items.Add(psTab);
            }
            return result;
        }

        /// <summary>
        /// Works from the Tag of the newly selected secondary tab. A Tag that is null or a string
        /// other than "指标股" resets the stored IndexItem header to "Brush.Text". A "指标股" tab with a
        /// StackPanel header is stored if none is stored yet, and the stored header is painted
        /// "TabItem.Selected.Foreground". A non-string Tag changes nothing.
        /// </summary>
        private static void IndexColor(WidgetContainer secondary_tab)
        {
            var a = (secondary_tab.SelectedItem as TabItem).Tag;
            if (IndexItem != null)
            {
                if (a == null || (a is string && !a.ToString().Equals("指标股")))
                {
                    // Labels get the foreground resource. For a ToggleButton, only the first Path
                    // in its visual tree gets the fill, and a button with no Path is skipped.
                    foreach (var item in (IndexItem.Header as StackPanel).Children)
                    {
                        if (item is Label)
                        {
                            (item as Label).SetForegroundKey("Brush.Text");
                        }
                        if (item is ToggleButton)
                        {
                            var p = Weldalio.Sdk.Helpers.find_visual_children<System.Windows.Shapes.Path>(item as ToggleButton);
                            if (p.Any())
                            {
                                p.FirstOrDefault().SetResourceReference(System.Windows.Shapes.Shape.FillProperty, "Brush.Text");
                            }
                        }
                    }
                }
            }


            if (a != null)
            {
                if (a is string && a.ToString().Equals("指标股") && ((secondary_tab.SelectedItem as TabItem).Header is StackPanel))
                {
                    // IndexItem is only set while empty, so later "指标股" selections recolour the
                    // first tab stored, even one from another instance.
                    if (IndexItem == null)
                    {
                        IndexItem = (secondary_tab.SelectedItem as TabItem);
                    }
                    foreach (var item in (IndexItem.Header as StackPanel).Children)
                    {
                        if (item is Label)
                        {
                            (item as Label).SetForegroundKey("TabItem.Selected.Foreground");
                        }
                        if (item is ToggleButton)
                        {
                            var p = Weldalio.Sdk.Helpers.find_visual_children<System.Windows.Shapes.Path>(item as ToggleButton);
                            if (p.Any())
                            {
                                p.FirstOrDefault().SetResourceReference(System.Windows.Shapes.Shape.FillProperty, "TabItem.Selected.Foreground");
                            }
                        }
                    }
                }
            }
        }

        public WidgetContainer primary_tab = new WidgetContainer(false);

        public DualLayerTabControl()
        {
            this.SetBorderBrushKey("Brush.Border");
            this.Content = primary_tab;
        }
    }

    /// <summary>
    /// Carries the header of the secondary tab that became selected.
    /// </summary>
    public class whitch_tabItem_eventArgs : EventArgs
    {
        public whitch_tabItem_eventArgs(object header)
        {
            this.header = header;
        }
        public readonly object header;
    }
}
