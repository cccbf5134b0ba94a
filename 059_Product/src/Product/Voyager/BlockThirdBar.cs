/*
 * Builds a bar of tabs, where each tab holds a row of toggle tags, and turns a tag becoming
 * checked into a RadioChanged notification. Each tag's Tag property carries a BarCommandInfo with
 * its name, command, block and optional extra data. The Checked subscription sends that info
 * through HandleCommand, which raises RadioChanged and, for real events while the bar is visible,
 * passes the name to the level-2 path. SelecteTab drives the same flow from code: it selects the
 * tab whose header equals the primary key, picks a tag to make current and calls HandleCommand
 * with null event args. Tags are added to the panel that CreateTabPanel returns, so a tab must be
 * created before its tags.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Collections.Generic;
using Weldalio.Sdk.Controls;
using Weldalio.Core;

namespace Product.Voyager
{
    public class BlockThirdBar : UserControl
    {
        /// <summary>
        /// Public field; the bonds page calls HideHeader on it so only the tag row shows.
        /// </summary>
        public TabControl tab = new TabControl();

        public BlockThirdBar()
        {
            this.tab.SetResourceReference(TabControl.BackgroundProperty, "Brush.Transparent");
            this.tab.BorderThickness = new Thickness(0, 0, 0, 1);

            this.Content = tab;
        }

        public DockPanel CreateTabPanel(string name)
        {
            // LastChildFill is off, so the last tag keeps its own width instead of stretching
            // across the rest of the bar; children dock left by default, forming a horizontal row.
            DockPanel panel = new DockPanel() { LastChildFill = false };
            panel.SetResourceReference(DockPanel.BackgroundProperty, "Brush.Bar");

            // The header string is what SelecteTab compares with its primary key, so it must equal
            // the key callers later pass.
            TabItem item = new TabItem() { Header = name };
            item.Content = panel;
            this.tab.Items.Add(item);
            return panel;
        }

        public void AddButtonMapping(DockPanel panel, string text_key, string name, BlockBarCommand command, Block block, bool isCheck = false)
        {
            // The visible label is given as a key through NameKey rather than Text; name only
            // travels inside the BarCommandInfo used for events and paths.
            WeldalioThirdTag tag = new WeldalioThirdTag() { NameKey = text_key, Margin = new Thickness(5, 3, 5, 3), Padding = new Thickness(7, 0, 7, 0), IsChecked = isCheck };

            tag.Tag = new BarCommandInfo(name, command, block);

            // Only the Checked transition is subscribed, so unchecking raises nothing. isCheck is
            // applied in the initializer before this subscription, so a tag created already
            // checked does not notify.
            tag.Checked += new RoutedEventHandler(this.HandleCommand);
            panel.Children.Add(tag);
        }

        public WeldalioTag AddButton(DockPanel panel, string name, BlockBarCommand command, Block block, Dictionary<ExtraDataType, object> extra_data, bool isCheck = false)
        {
            WeldalioThirdTag tag = new WeldalioThirdTag() { Text = name, Margin = new Thickness(5, 3, 5, 3), Padding = new Thickness(7, 0, 7, 0), IsChecked = isCheck };

            BarCommandInfo info = new BarCommandInfo(name, command, block);
            // The dictionary reference is stored as is, with no null check, and forwarded in every
            // RadioChanged raised for this tag.
            info.extra_data = extra_data;
            tag.Tag = info;

            tag.Checked += new RoutedEventHandler(this.HandleCommand);
            panel.Children.Add(tag);
            return tag;
        }

        public WeldalioTag AddPopupButton(DockPanel panel, BlockBarCommand command, string name, object obj)
        {
            // No Checked handler is attached, so checking this tag never reaches HandleCommand
            // through an event. Its info uses Blocks.bad and carries no extra data.
            WeldalioThirdTag tag = new WeldalioThirdTag() { Content = obj, Margin = new Thickness(5, 3, 5, 3), Padding = new Thickness(0, 0, 0, 0) };

            tag.Tag = new BarCommandInfo(name, command, Blocks.bad);
            tag.IsChecked = false;

            panel.Children.Add(tag);
            return tag;
        }

        private void HandleCommand(object sender, RoutedEventArgs e)
        {
            WeldalioTag tag = sender as WeldalioTag;
            // Tags without attached info are ignored.
            if (tag.Tag == null)
                return;

            BarCommandInfo cur = tag.Tag as BarCommandInfo;
            if (this.RadioChanged != null)
            {
                this.RadioChanged(this, new BarEventArgs { type = cur.command, block = cur.block, extra_data = cur.extra_data });
            }
            // e is null when SelecteTab calls this directly, and SelecteTab then sets the path
            // itself. So this level-2 update runs only for Checked events while the bar is
            // visible.
            if (this.IsVisible && e != null)
            {
                Weldalio.Sdk.BratenorData.set_cur_path(2, cur.name, true);
            }
        }

        /// <summary>
        /// Returns the name of the first checked tag in the selected tab's panel. It returns an
        /// empty string when no tab is selected, the content is not a DockPanel, or no tag is
        /// checked.
        /// </summary>
        public string getSelectedText()
        {
            DockPanel dock = (this.tab.SelectedItem as TabItem)?.Content as DockPanel;
            if (dock != null)
            {
                foreach (object obj in dock.Children)
                {
                    WeldalioThirdTag tag;
                    if ((tag = (obj as WeldalioThirdTag)) != null)
                    {
                        // IsChecked is nullable; the null (indeterminate) state counts as not
                        // selected.
                        bool? ischecked = tag.IsChecked;
                        if (ischecked != null)
                        {
                            if (tag.IsChecked.Value)
                            {
                                if (tag.Tag is BarCommandInfo)
                                {
                                    return (tag.Tag as BarCommandInfo).name;
                                }
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Selects the tab whose header equals primarykey and makes one of its tags current. With
        /// an empty secondkey it picks the first checked tag; otherwise it picks the tag whose name
        /// equals secondkey; if none is found and no tag was checked, it uses the first tag.
        /// Example: SelecteTab("回购", "") on a tab whose only tag is unchecked reaches the fallback,
        /// checks that tag and calls HandleCommand.
        /// </summary>
        public void SelecteTab(string primarykey, string secondkey)
        {
            foreach (object obj in this.tab.Items)
            {
                TabItem item = obj as TabItem;
                if ((string)item.Header == primarykey)
                {
                    // Path updates happen only while visible; the tab selection still changes when
                    // the bar is hidden.
                    if (this.IsVisible)
                    {
                        Weldalio.Sdk.Bratenor.Current.SetCurrentPath(2, primarykey);
                        Weldalio.Sdk.BratenorData.set_cur_path(1, primarykey, false);
                    }
                    item.IsSelected = true;
                    bool flag = false;
                    // The first tag found is kept as the fallback target.
                    WeldalioTag tag = null;
                    foreach (object obj2 in (item.Content as DockPanel).Children)
                    {
                        WeldalioTag tag2;
                        if ((tag2 = (obj2 as WeldalioThirdTag)) != null)
                        {
                            if (tag == null)
                            {
                                tag = tag2;
                            }
                            // With no second key, the first already checked tag is announced
                            // through HandleCommand with null args. HandleCommand then skips its
                            // own path update, so levels 3 and 2 are set just below.
                            if (tag2.IsChecked == true && string.IsNullOrEmpty(secondkey))
                            {
                                this.HandleCommand(obj2, null);
                                flag = true;
                                if (tag2.Tag != null && tag2.Tag is BarCommandInfo && this.IsVisible)
                                {
                                    Weldalio.Sdk.Bratenor.Current.SetCurrentPath(3, (tag2.Tag as BarCommandInfo).name);
                                    Weldalio.Sdk.BratenorData.set_cur_path(2, (tag2.Tag as BarCommandInfo).name, true);
                                }
                                break;
                            }
                            if (tag2.Content != null && tag2.Tag is BarCommandInfo && (tag2.Tag as BarCommandInfo).name == secondkey)
                            {
                                // An already checked match is announced directly here. For an
                                // unchecked match, the IsChecked assignment on the next line is
                                // left to reach HandleCommand through the Checked subscription.
                                if ((obj2 as WeldalioTag).IsChecked == true)
                                {
                                    this.HandleCommand(obj2, null);
                                }
                                (obj2 as WeldalioTag).IsChecked = true;
                                flag = true;
                                if (tag2.Tag != null && tag2.Tag is BarCommandInfo && this.IsVisible)
                                {
                                    Weldalio.Sdk.Bratenor.Current.SetCurrentPath(3, (tag2.Tag as BarCommandInfo).name);
                                    Weldalio.Sdk.BratenorData.set_cur_path(2, (tag2.Tag as BarCommandInfo).name, true);
                                }
                                break;
                            }
                            else if (tag2.IsChecked == true)
                            {
                                flag = true;
                                if (tag2.Tag != null && tag2.Tag is BarCommandInfo && this.IsVisible) 
                                {
                                    Weldalio.Sdk.Bratenor.Current.SetCurrentPath(3, (tag2.Tag as BarCommandInfo).name);
                                    Weldalio.Sdk.BratenorData.set_cur_path(2, (tag2.Tag as BarCommandInfo).name, true);
                                }
                            }
                        }
                    }
                    // Fallback when nothing matched or was checked: the first tag is checked. A
                    // tag whose content is a Label is checked but not announced, and only level 3
                    // of the current path is set here.
                    if (tag != null && !flag)
                    {
                        tag.IsChecked = true;
                        if (tag.Tag != null && tag.Tag is BarCommandInfo)
                        {
                            if (!(tag.Content is Label))
                            {
                                this.HandleCommand(tag, null);
                            }
                            if (this.IsVisible)
                            {
                                Weldalio.Sdk.Bratenor.Current.SetCurrentPath(3, (tag.Tag as BarCommandInfo).name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Public delegate field raised by HandleCommand; it is null-checked first, so having no
        /// subscribers is allowed. Subscribers get the command, block and extra data, but not the
        /// tag name.
        /// </summary>
        public BarEventHandler RadioChanged;

        public delegate void BarEventHandler(object sender, BarEventArgs e);
    }
}
