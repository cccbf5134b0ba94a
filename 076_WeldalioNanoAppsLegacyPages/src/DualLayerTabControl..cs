/*
 * Two-level tab control: an outer WidgetContainer whose tabs each hold an inner WidgetContainer of
 * secondary tabs shown at the bottom. FromTagConfig builds the whole tree from
 * nested_tag_contents_map entries, using each header object as the tab header and as the source of
 * its name. Tabs are later found by string header through GetTag. Each secondary selection change
 * raises the static whitch_tabItem event with the primary header and selected secondary header,
 * then recolors a remembered index tab. IndexItem and whitch_tabItem are static, so all instances
 * share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{

    public delegate void whitch_tabItem_event_handler(object sender, whitch_tabItem_eventArgs e);
    /// <summary>
    /// Carries the header object of the newly selected secondary tab.
    /// </summary>
    public class whitch_tabItem_eventArgs : EventArgs
    {
        public readonly object header;
        public whitch_tabItem_eventArgs(object header) { this.header = header; }
    }

    /// <summary>
    /// Configuration for one primary tab: its header object and the header objects of its secondary
    /// tabs, in display order.
    /// </summary>
    public class nested_tag_contents_map
    {
        public Object primary_tag_content;
        public ICollection<Object> secondary_tag_contents;

        public nested_tag_contents_map(Object primary_tag_content, ICollection<Object> secondary_tag_contents)
        {
            this.primary_tag_content = primary_tag_content;
            this.secondary_tag_contents = secondary_tag_contents;
        }
    }

    public class DualLayerTabControl : UserControl
    {
        /// <summary>
        /// Remembered index tab whose header children are recolored on secondary selection changes;
        /// it is shared across all instances and assigned only once.
        /// </summary>
        public static TabItem IndexItem;
        /// <summary>
        /// Static, so one handler receives selections from every DualLayerTabControl.
        /// </summary>
        public static event whitch_tabItem_event_handler whitch_tabItem;
        public WidgetContainer primary_tab = new WidgetContainer();
        public DualLayerTabControl()
        {
            this.SetBorderBrushKey(BrushKeys.L2);
            this.Content = primary_tab;
        }

        /// <summary>
        /// Returns the first tab whose header is a string equal to tag_header. When nothing
        /// matches, First throws and the catch turns that into null, and tabs with non-string
        /// headers never match.
        /// </summary>
        TabItem GetTag(WidgetContainer tab, String tag_header)
        {
            try
            {
                return tab.Items
                           .Cast<TabItem>()
                           .First(tab_item => tag_header == tab_item.Header as string);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Selects the primary tab first, then the secondary tab inside it; nothing is selected
        /// when the primary key is unknown.
        /// </summary>
        public void SelectTag(String primary_key, String secondary_key)
        {
            TabItem primary_tag = GetPrimaryTag(primary_key);
            if (primary_tag != null)
            {
                primary_tag.IsSelected = true;
                TabItem secondary_tag = GetSecondaryTag(primary_key, secondary_key);
                if (secondary_tag != null)
                {
                    secondary_tag.IsSelected = true;
                }
            }
        }

        public TabItem GetPrimaryTag(String primary_key)
        {
            return GetTag(primary_tab, primary_key);
        }

        /// <summary>
        /// An empty or null secondary key returns the primary tab itself, so the SetTagContent
        /// overloads then replace the primary tab's whole content.
        /// </summary>
        public TabItem GetSecondaryTag(String primary_key, String secondary_key)
        {
            TabItem primary_tag = GetTag(primary_tab, primary_key);
            WidgetContainer secondary_tab = primary_tag.Content as WidgetContainer;

            if (!String.IsNullOrEmpty(secondary_key))
            {
                return GetTag(secondary_tab, secondary_key);
            }
            else
            {
                return primary_tag;
            }
        }

        public void SetTagContent(String primary_key, String secondary_key, Weldalio.Sdk.ModuleModel.Widget content)
        {
            GetSecondaryTag(primary_key, secondary_key).Content = content;
        }

        public void SetTagContent(String primary_key, String secondary_key, Control content)
        {
            // Control content has its border removed before it is placed in the tab.
            content.BorderThickness = ThickNessHelper.zero;
            GetSecondaryTag(primary_key, secondary_key).Content = content;
        }


        /// <summary>
        /// Used for content that is neither a Widget nor a Control.
        /// </summary>
        public void SetTagContent(String primary_key, String secondary_key, Object content)
        {
            GetSecondaryTag(primary_key, secondary_key).Content = content;
        }

        public static DualLayerTabControl FromTagConfig(ICollection<nested_tag_contents_map> primary_tag_infos, ViewableModule default_module = null)
        {
            DualLayerTabControl dualLayerTabControl = new DualLayerTabControl();

            foreach (nested_tag_contents_map nested_tag_contents_map in primary_tag_infos)
            {
                // Each primary tab gets its own inner container, with tabs along the bottom and
                // headers shown automatically.
                WidgetContainer secondary_tab = new WidgetContainer() 
                { 
                    BorderThickness = ThickNessHelper.zero, 
                    IsSynchronizedWithCurrentItem = true, 
                    TabStripPlacement = System.Windows.Controls.Dock.Bottom,
                    IsEnableAutoShowHeader = true
                };
                
                foreach (Object secondary_tag_content in nested_tag_contents_map.secondary_tag_contents)
                {
                    TabItem secondary_tag = new TabItem
                    {
                        Header = secondary_tag_content,
                        Name = secondary_tag_content.ToString().Replace("▼", "").Replace('-', '_'),
                    };
                    // When given, default_module becomes the initial content of each secondary
                    // tab.
                    if (default_module != null)
                    {
                        secondary_tag.Content = default_module;
                    }
                    
                    secondary_tab.AddItem(secondary_tag);
                }

                // The handler captures this iteration's map, so each inner container reports its
                // own primary header.
                secondary_tab.SelectionChanged += (sender, e) =>
                {
                    if (whitch_tabItem != null)
                    {
                        whitch_tabItem(nested_tag_contents_map.primary_tag_content, new whitch_tabItem_eventArgs((secondary_tab.SelectedItem as TabItem).Header));
                    }

                    IndexColor(secondary_tab);
                };

                // A primary tab with no secondary entries shows default_module directly, which is
                // null when none was passed.
                TabItem primary_tag = new TabItem
                {
                    Header = nested_tag_contents_map.primary_tag_content,
                    Name = nested_tag_contents_map.primary_tag_content.ToString(),
                    Content = (secondary_tab.Items.IsEmpty) ? default_module : secondary_tab
                };

                dualLayerTabControl.primary_tab.AddItem(primary_tag);
            }
           
            return dualLayerTabControl;
        }

        /// <summary>
        /// Highlights the remembered index tab. Once IndexItem is set, selecting a tab whose Tag is
        /// not 指标股 paints its labels and first toggle-button path with C2, and selecting a 指标股 tab
        /// with a StackPanel header paints them with C1.
        /// </summary>
        static void IndexColor(WidgetContainer secondary_tab)
        {
            var tag = (secondary_tab.SelectedItem as TabItem).Tag;

            if (IndexItem != null)
            {
                // A non-null tag that is not a string leaves the colors unchanged.
                if (tag == null || (tag is String && !tag.ToString().Equals("指标股")))
                {
                    foreach (var child in ((IndexItem.Header as StackPanel)).Children)
                    {
                        if (child is Label)
                        {
                            (child as Label).SetForegroundKey(BrushKeys.C2);
                        }
                        if (child is ToggleButton toggleButton)
                        {
                            // Only the first Path found inside a toggle button is recolored.
                            var paths = Weldalio.Sdk.Helpers.FindVisualChildren<Path>(toggleButton);
                            if (paths.Any())
                            {
                                paths.FirstOrDefault().SetResourceReference(Path.FillProperty, BrushKeys.C2);
                            }
                        }
                    }
                }
            }

            if (tag != null && tag is String && tag.ToString().Equals("指标股") && (secondary_tab.SelectedItem as TabItem).Header is StackPanel)
            {
                // IndexItem is taken from the first such tab, so later 指标股 selections recolor that
                // first tab's header.
                if (IndexItem == null)
                {
                    IndexItem = secondary_tab.SelectedItem as TabItem;
                }
                foreach (var child in (((IndexItem.Header as StackPanel)).Children))
                {
                    if (child is Label)
                    {
                        (child as Label).SetForegroundKey(BrushKeys.C1);
                    }
                    if (child is ToggleButton toggleButton)
                    {
                        var paths = Weldalio.Sdk.Helpers.FindVisualChildren<Path>(toggleButton);
                        if (paths.Any())
                        {
                            paths.FirstOrDefault().SetResourceReference(Path.FillProperty, BrushKeys.C1);
                        }
                    }
                }
            }
        }
    }
}
