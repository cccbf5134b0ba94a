/*
 * Builds a secondary bar as a TabControl whose pages each hold a DockPanel of checkable bottom
 * tags. CreateTabPanel adds a page and returns its panel; the AddButton, AddButtonMapping and
 * AddPopupButton methods then place tags on that panel, each with a BarCommandInfo in its Tag.
 * Checking a tag recolors its content. For all but popup buttons, checking also raises
 * RadioChanged with the command, block and extra data, and records the tag's name as path level 2
 * when the bar is visible. SelecteTab picks a page by header and a tag by name, falling back to a
 * checked tag or the first tag, and reports both names to Bratenor and BratenorData.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;

using System.Windows.Media;
using Weldalio.Core;
namespace Product.Voyager
{
    class BlockSecondBar : UserControl
    {
        public delegate void BarEventHandler(object o, BarEventArgs e);
        /// <summary>
        /// A public delegate field, not an event, so it is null until assigned; raises go through
        /// ?.Invoke.
        /// </summary>
        public BarEventHandler RadioChanged;
        /// <summary>
        /// SelecteTab and getSelectedText assume every page's Content is a DockPanel, as
        /// CreateTabPanel makes them.
        /// </summary>
        public TabControl tab = new TabControl();

        public BlockSecondBar()
        {
            // A resource reference rather than a fixed brush, so the background follows any later
            // change to "Brush.Control".
            tab.SetResourceReference(TabControl.BackgroundProperty, "Brush.Control");
            tab.BorderThickness = new Thickness(0, 0, 0, 1);
            this.Content = tab;
        }

        /// <summary>
        /// The page Header is the name string itself, and SelecteTab compares headers to
        /// primarykey, so this name is the page's lookup key.
        /// </summary>
        public DockPanel CreateTabPanel(string name)
        {
            DockPanel panel = new DockPanel { LastChildFill = false };

            TabItem page = new TabItem { Header = name };
            page.Content = panel;
            tab.Items.Add(page);
            return panel;
        }

        /// <summary>
        /// The label first shows name, then text_key is applied through set_ui_text. The
        /// BarCommandInfo still stores name as the key.
        /// </summary>
        public void AddButtonMapping(DockPanel panel, string text_key,string name, BlockBarCommand command, Block block, bool isCheck = false)
        {
            ((AddButton(panel, name, command, block, isCheck).Content as Label)).set_ui_text(text_key);
        }

        public void AddButtonMapping(DockPanel panel, string text_key, string name, BlockBarCommand command, Block block, Dictionary<ExtraDataType, Object> extra_data, bool isCheck = false)
        {
            ((AddButton(panel, name, command, block, extra_data, isCheck).Content as Label)).set_ui_text(text_key);
        }

        /// <summary>
        /// isCheck is applied in the initializer, before the Checked handlers are attached. A tag
        /// created checked is therefore highlighted by nothing and raises no RadioChanged at
        /// creation.
        /// </summary>
        public WeldalioTag AddButton(DockPanel panel,string name, BlockBarCommand command, Block block, bool isCheck = false)
        {
            WeldalioBottomTag item = new WeldalioBottomTag
            {
                Content = new Label { Content = name,Padding=new Thickness(7,0,7,0) },
                FontSize = 13,
                IsChecked = isCheck,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch

            };
            item.Tag = new BarCommandInfo(name, command, block);
            item.Checked += buttonChecked;
            item.Checked += HandleCommand;
            item.Unchecked += buttonUnChecked;
          
            panel.Children.Add(item);
            return item;
        }
        /// <summary>
        /// Differs from the overload above by storing extra_data in the BarCommandInfo, which
        /// HandleCommand forwards to listeners. It also uses wider padding, a 40-pixel minimum
        /// width and no vertical stretch or font size.
        /// </summary>
        public WeldalioTag AddButton(DockPanel panel, string name, BlockBarCommand command, Block block, Dictionary<ExtraDataType, Object> extra_data, bool isCheck = false)
        {
            WeldalioBottomTag item = new WeldalioBottomTag
            {
                Content = new Label { Content = name ,Padding=new Thickness(12,0,12,0) },
                MinWidth = 40,
                IsChecked = isCheck,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            BarCommandInfo info = new BarCommandInfo(name, command, block);
            info.extra_data = extra_data;
            item.Tag = info;
            item.Checked += buttonChecked;
            item.Checked += HandleCommand;
            item.Unchecked += buttonUnChecked;

            panel.Children.Add(item);
            return item;
        }

        /// <summary>
        /// Content may be any object, such as a StackPanel whose first child is a Label.
        /// HandleCommand is not subscribed, so checking this tag only recolors it; SelecteTab calls
        /// HandleCommand directly for such tags.
        /// </summary>
        public WeldalioTag AddPopupButton(DockPanel panel,BlockBarCommand command,string name, object obj)
        {
            WeldalioBottomTag radio = new WeldalioBottomTag
            {
                Content = obj,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };
            // The block is fixed to Blocks.bad.
            radio.Tag = new BarCommandInfo(name, command, Blocks.bad);
            radio.IsChecked = false;
            radio.Checked += buttonChecked;
            radio.Unchecked += buttonUnChecked;

            panel.Children.Add(radio);
            return radio;
        }

        private void HandleCommand(Object sender, RoutedEventArgs e)
        {
            WeldalioTag tag = sender as WeldalioTag;
            // A tag without a Tag object raises nothing.
            if (tag.Tag == null)
            {
                return;
            }
            BarCommandInfo info = tag.Tag as BarCommandInfo;
            // name is not copied into BarEventArgs, so listeners receive an empty name; name is
            // used here only for the recorded path.
            RadioChanged?.Invoke(this, new BarEventArgs() { type = info.command, block = info.block, extra_data = info.extra_data });
            // SelecteTab calls this with e set to null, which skips recording here. SelecteTab
            // then reports the path itself.
            if(this.IsVisible && e!=null)
            {
                BratenorData.set_cur_path(2,info.name);
            }
        }


        private void buttonChecked(Object sender, RoutedEventArgs e)
        {
            WeldalioTag radio = sender as WeldalioTag;
            if (radio.Content is Label)
            {
                Label label = radio.Content as Label;
                label.SetForegroundKey("Brush.TextHighlight");
                // Unlike the primary bar, a checked label also gets the "Brush.Selected"
                // background, which buttonUnChecked resets to "Brush.Control".
                label.SetResourceReference(Control.BackgroundProperty, "Brush.Selected");
            }
            if (radio.Content is ComboBox)
            {
                (radio.Content as ComboBox).SetForegroundKey("Brush.TextHighlight");
            }
            // StackPanel content is assumed to hold a Label as its first child.
            if (radio.Content is StackPanel)
            {
                StackPanel panel = (radio.Content as StackPanel);
                (panel.Children[0] as Label).SetForegroundKey("Brush.TextHighlight");
            }
        }
        private void buttonUnChecked(Object sender, RoutedEventArgs e)
        {
            WeldalioTag radio = sender as WeldalioTag;
            if (radio.Content is Label)
            {
                Label label = radio.Content as Label;
                label.SetForegroundKey("Brush.Text");
                label.SetResourceReference(Control.BackgroundProperty, "Brush.Control");
            }
            if (radio.Content is ComboBox)
            {
                ComboBox combo = radio.Content as ComboBox;
                // IsChecked is nullable, so an indeterminate (null) state keeps the highlight
                // color.
                if (radio.IsChecked == false)
                {
                    combo.SetForegroundKey("Brush.Text");
                }
            }
            if (radio.Content is StackPanel)
            {
                StackPanel panel = (radio.Content as StackPanel);
               (panel.Children[0] as Label).SetForegroundKey("Brush.Text");

            }
        }

        public String getSelectedText()
        {
          // If no page is selected or its content is not a DockPanel, the result is an empty
          // string.
          DockPanel dockPanel=  (this.tab.SelectedItem as TabItem)?.Content as DockPanel;
            if (dockPanel != null)
            {
                foreach (var child in dockPanel.Children)
                {
                    if (child is WeldalioBottomTag)
                    {
                        WeldalioBottomTag tag = child as WeldalioBottomTag;
                        if (tag.IsChecked.HasValue == true)
                        {
                            if (tag.IsChecked.Value == true)
                            {
                                // Returns the name of the first checked bottom tag on the selected
                                // page; a null IsChecked counts as unchecked.
                                if (tag.Tag is BarCommandInfo)
                                {
                                    string value = (tag.Tag as BarCommandInfo).name;
                                    return value;
                                }
                            }
                        }

                    }

                }
            }
           
            return string.Empty;
        }

        /// <summary>
        /// Every page whose header equals primarykey is processed in turn, so duplicate headers are
        /// each selected, ending on the last. Within a page, an empty secondkey keeps the first
        /// checked tag. Otherwise the tag named secondkey wins. If neither exists, the first tag is
        /// checked. Path reporting happens only while the bar is visible.
        /// </summary>
        public void SelecteTab(string primarykey,string secondkey)
        {
            // The loop variable tab hides the field, so this.tab is used to reach the TabControl.
            foreach ( TabItem tab in this.tab.Items)
            {
                if (tab.Header as string == primarykey)
                {
                    if (this.IsVisible)
                    {
                        // 所选择话题变化，上报话题一级页面访问
                        Bratenor.Current.SetCurrentPath(2, primarykey);
                        BratenorData.set_cur_path(1, primarykey, false);
                    }
                    tab.IsSelected = true;
                    // isFind blocks the first-tag fallback below, and firstTag records the first
                    // bottom tag in child order, which is the first one added.
                    bool isFind = false;
                    WeldalioTag firstTag = null;
                    foreach (var child in (tab.Content as DockPanel).Children)
                    {
                        if (child is WeldalioBottomTag)
                        {
                            WeldalioTag tag = child as WeldalioTag;
                            if (firstTag == null)
                            {
                                firstTag = tag as WeldalioTag;
                            }
                            // With no secondkey, the already checked tag is kept. HandleCommand is
                            // called directly so listeners hear the command again, because the
                            // tag's checked state is not changing.
                            if (tag.IsChecked == true && string.IsNullOrEmpty(secondkey))
                            {
                                HandleCommand(child, null);
                                isFind = true;
                                if (tag.Tag != null && tag.Tag is BarCommandInfo && this.IsVisible) 
                                {
                                    // 话题页面切换之后，二级页面的默认上报
                                    Bratenor.Current.SetCurrentPath(3, (tag.Tag as BarCommandInfo).name);
                                    BratenorData.set_cur_path(2, (tag.Tag as BarCommandInfo).name);
                                }
                                break;
                            }
                          
                            // When the named tag is already checked, HandleCommand is called
                            // directly. Otherwise setting IsChecked relies on the Checked handlers
                            // to raise RadioChanged and record level 2.
                            if (tag.Content != null && tag.Tag is BarCommandInfo)
                            {
                                BarCommandInfo info = (tag.Tag as BarCommandInfo);
                                if ((child as WeldalioTag).Content != null && info.name == secondkey)
                                {
                                    if ((child as WeldalioTag).IsChecked == true)
                                    {
                                        HandleCommand(child, null);
                                    }
                                    (child as WeldalioTag).IsChecked = true;
                                    isFind = true;
                                    if (tag.Tag != null && tag.Tag is BarCommandInfo && this.IsVisible) // 话题所选中的二级页面进行上报
                                    {
                                        // 话题页面切换之后，二级页面的默认上报
                                        Bratenor.Current.SetCurrentPath(3, (tag.Tag as BarCommandInfo).name);
                                        BratenorData.set_cur_path(2, (tag.Tag as BarCommandInfo).name);
                                    }
                                   break; 
                                }
                            }
                            
                            // A checked tag that does not match secondkey still sets isFind and is
                            // reported, but the loop goes on. For example, with secondkey "B",
                            // tags A (checked) and B: A is reported first, then B matches, is
                            // checked and reported, and the loop stops.
                            if (tag.IsChecked == true)
                            {
                                isFind = true;
                                if (tag.Tag != null && tag.Tag is BarCommandInfo && this.IsVisible) // 话题所选中的二级页面进行上报
                                {
                                    // 话题页面切换之后，二级页面的默认上报
                                    Bratenor.Current.SetCurrentPath(3, (tag.Tag as BarCommandInfo).name);
                                    BratenorData.set_cur_path(2, (tag.Tag as BarCommandInfo).name);
                                }
                            }
                        }

                    }

                    // Runs only when no tag matched secondkey and none was checked.
                    if (firstTag != null && !isFind)
                    {
                        firstTag.IsChecked = true;
                        if (firstTag.Tag != null && firstTag.Tag is BarCommandInfo)
                        {
                            // Label tags from AddButton get RadioChanged through their Checked
                            // handler. Other content, such as a popup button with no HandleCommand
                            // subscription, needs the direct call.
                            if (!(firstTag.Content is Label))
                            {
                                
                                HandleCommand(firstTag, null);
                            }
                            // Only Bratenor is set here; for Label tags the Checked path through
                            // HandleCommand records level 2 in BratenorData.
                            if(this.IsVisible)
                            {
                                // 话题页面切换之后，二级页面的默认上报
                                Bratenor.Current.SetCurrentPath(3, (firstTag.Tag as BarCommandInfo).name);
                            }
                        }
                       
                    }
                }
            }
        }

    }
}
