/*
 * Shows a horizontal, wrapping row of tag buttons, each carrying a BarCommandInfo. Checking a tag
 * raises RadioChanged with that tag's command, block, extra data and position. It also records the
 * tag's name as level 2 of BratenorData's current path while the bar is visible. ListTags tracks
 * the tags made by AddButtonWithNameKey and AddPopupButton; Clear, SetTargetWeldalioThirdTag,
 * SelectNavigationKey and the visibility handler work only on that list. Tags made by AddButton go
 * straight into a panel and are not tracked there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.DataModel.Business;

namespace Weldalio.CompositeControl
{
    public partial class BlockThirdBar : UserControl
    {
        public System.Windows.Controls.TabItem TargetTabItem;

        public WrapPanel MainPanel
        {
            get { return _wrapMain; }
        }

        /// <summary>
        /// The bar's own panel, exposed through MainPanel. HandleCommand measures a tag's position
        /// within this panel.
        /// </summary>
        private WrapPanel _wrapMain { get; } = new WrapPanel { Orientation = Orientation.Horizontal };


        public delegate void BarEventHandler(object sender, BarEventArgs e);

        /// <summary>
        /// Public delegate field; while it is null, checking a tag only updates the path.
        /// </summary>
        public BlockThirdBar.BarEventHandler RadioChanged;

        private List<WeldalioTag> ListTags = new List<WeldalioTag>();

        public BlockThirdBar()
            : base()
        {
            // A resource reference rather than a fixed brush, so the background follows later
            // changes to the F3 resource.
            _wrapMain.SetResourceReference(Panel.BackgroundProperty, UI.BrushKeys.F3);
            this.IsVisibleChanged += BlockThirdBar_IsVisibleChanged;
            this.Content = _wrapMain;
        }

        /// <summary>
        /// On becoming visible, republishes the name of each checked tracked tag, in ListTags
        /// order, as path level 2. It does nothing when the bar is hidden.
        /// </summary>
        void BlockThirdBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                foreach (var item in ListTags)
                {
                    if (item.IsChecked == true)
                    {
                        var cmd = item.Tag as BarCommandInfo;
                        if (cmd != null)
                        {
                            BratenorData.SetCurPath(2, cmd.name, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// text_key must exist in BratenorData.PathNodes, otherwise the indexer throws before the
        /// tag is created.
        /// </summary>
        public void AddButtonMapping(string text_key, BlockBarCommand command, Block block, bool isCheck = false)
        {
            AddButtonWithNameKey(_wrapMain, text_key, command, block, isCheck);
        }




        /// <summary>
        /// Takes every tag off the bar (and off the panel it was placed in), so a new set can be added.
        /// </summary>
        public void Clear()
        {
            // Removes each tag from whatever panel currently holds it, including panels passed to
            // AddButtonWithNameKey, before the list is emptied.
            foreach (WeldalioTag tag in ListTags)
            {
                (tag.Parent as Panel)?.Children.Remove(tag);
            }
            ListTags.Clear();
        }

        /// <summary>
        /// A keyed tag (its text from BratenorData.PathNodes) placed in the given panel (AddButtonMapping's: the
        /// bar's own); it joins ListTags, so SetTargetWeldalioThirdTag(namekey) reaches it.
        /// </summary>
        public WeldalioTag AddButtonWithNameKey(Panel panel, string name_key, BlockBarCommand command, Block block, bool isCheck = false)
        {
            // The tag's text comes from ContentKey, while the command info stores the node's
            // DisplayName. That name is what reaches SetCurPath.
            WeldalioTag btn = new WeldalioTag
            {
                ContentKey = name_key,
                Margin = new Thickness(5, 3, 5, 3),
                Padding = new Thickness(7, 0, 7, 0),
                IsChecked = isCheck,
                Tag = new BarCommandInfo(BratenorData.PathNodes[name_key].DisplayName, command, block)
            };
            // Only Checked is handled; unchecking a tag raises nothing.
            btn.Checked += new RoutedEventHandler(HandleCommand);
            ListTags.Add(btn);
            panel.Children.Add(btn);
            return btn;
        }

        /// <summary>
        /// Unlike the other two builders, this tag is not added to ListTags, and it is the only one
        /// that carries extra_data.
        /// </summary>
        public WeldalioTag AddButton(WrapPanel panel, string name, BlockBarCommand command, Block block, Dictionary<ExtraDataType, object> extra_data, bool isCheck = false)
        {
            WeldalioTag button = new WeldalioTag
            {
                Content = name,
                Margin = new Thickness(5, 3, 5, 3),
                Padding = new Thickness(7, 0, 7, 0),
                IsChecked = isCheck
            };
            BarCommandInfo opt = new BarCommandInfo(name, command, block);
            opt.extra_data = extra_data;

            button.Tag = opt;
            button.Checked += new RoutedEventHandler(HandleCommand);

            panel.Children.Add(button);

            return button;
        }

        /// <summary>
        /// Popup tags carry Blocks.bad as their block and start unchecked.
        /// </summary>
        public WeldalioTag AddPopupButton(BlockBarCommand command, string name, object obj)
        {
            // Content can be any object rather than text, and no ContentKey is set. As a result
            // SetTargetWeldalioThirdTag(string) and SelectedNavigationKey never match it.
            WeldalioTag btn = new WeldalioTag
            {
                Content = obj,
                Margin = new Thickness(5, 3, 5, 3),
                Padding = new Thickness(0, 0, 0, 0),
                Tag = new BarCommandInfo(name, command, Blocks.bad)
            };

            btn.Checked += new RoutedEventHandler(HandleCommand);
            // Set after the Checked handler is attached.
            btn.IsChecked = false;
            ListTags.Add(btn);
            _wrapMain.Children.Add(btn);

            return btn;
        }
        private void HandleCommand(object sender, RoutedEventArgs e)
        {
            WeldalioTag btn = sender as WeldalioTag;

            if (btn.Tag == null)
                return;

            BarCommandInfo opt = btn.Tag as BarCommandInfo;

            // A tag held by a panel other than _wrapMain gives -1, which becomes 0. LocationIndex
            // is therefore 0 both for the first tag and for foreign-panel tags.
            int index = _wrapMain.Children.IndexOf(btn);
            index = index > 0 ? index : 0;
            if (RadioChanged != null)
            {
                RadioChanged(this, new BarEventArgs() { type = opt.command, block = opt.block, extra_data = opt.extra_data, LocationIndex = index });
            }

            // Callers can pass a null e to raise RadioChanged without touching the path. The path
            // is also left alone while the tag is hidden.
            if (btn.IsVisible && e != null)
            {
                BratenorData.SetCurPath(2, opt.name, true);
            }
        }


        /// <summary>
        /// An out-of-range index falls back to the first tracked tag; for example, 5 with three
        /// tags checks tag 0. At least one tag must be in ListTags.
        /// </summary>
        public void SetTargetWeldalioThirdTag(int index)
        {
            if (index >= 0 && index < ListTags.Count)
            {
                ListTags[index].IsChecked = true;
            }
            else
            {
                ListTags[0].IsChecked = true;
            }
        }

        /// <summary>
        /// Checks only the first tracked tag whose ContentKey equals namekey; no match leaves every
        /// tag as it was.
        /// </summary>
        public void SetTargetWeldalioThirdTag(string namekey)
        {
            foreach (WeldalioTag tag in ListTags)
            {
                if (tag.ContentKey != string.Empty && tag.ContentKey.Equals(namekey))
                {
                    tag.IsChecked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// The key of the checked tag, as the navigation hooks read the third level (null when no keyed tag
        /// is checked).
        /// </summary>
        public string SelectedNavigationKey =>
            ListTags.FirstOrDefault(tag => tag.IsChecked == true && !string.IsNullOrEmpty(tag.ContentKey))?.ContentKey;

        /// <summary>
        /// Checks the tag of this key; false when the bar holds no such tag.
        /// </summary>
        public bool SelectNavigationKey(string key)
        {
            SetTargetWeldalioThirdTag(key);
            // True only if the first checked keyed tag in ListTags has this key. If an earlier
            // keyed tag is still checked, the result is false even when the target was checked.
            return SelectedNavigationKey == key;
        }
    }

    /// <summary>
    /// Defaults apply whenever HandleCommand's source leaves a field unset. `name` is never filled
    /// by this bar.
    /// </summary>
    public class BarEventArgs : EventArgs
    {
        public BlockBarCommand type = BlockBarCommand.BlockChanged;
        public Block block = Blocks.my_favourite;
        public string name = string.Empty;
        public Dictionary<ExtraDataType, object> extra_data = new Dictionary<ExtraDataType, object>();
        public BarEventArgs() : base() { }
        public int LocationIndex { get; set; }
    }

    /// <summary>
    /// The constructor leaves extra_data null, and AddButton is the only builder that sets it.
    /// BoardType is never set here.
    /// </summary>
    public class BarCommandInfo
    {
        public string name;
        public BlockBarCommand command;
        public Block block;
        public Dictionary<ExtraDataType, object> extra_data { get; set; }
        public board_type BoardType;
        public BarCommandInfo(string name, BlockBarCommand command, Block block)
        {
            this.name = name;
            this.command = command;
            this.block = block;
        }
    }
}
