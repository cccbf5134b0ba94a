/*
 * Hosts a tab strip in a Border whose tabs are either nine built-in pages or temporary preview
 * tabs that embed a window handle. Built-in tabs are created once in the constructor and are added
 * to or removed from the strip when ClawTabEvent messages arrive through the event aggregator.
 * Temporary tabs come from AddClawTabItem, and their Tag is the IClawEntry prefix followed by the
 * widget key. That prefix is how OnVisibleChanged and the ArtifactId path tell temporary tabs
 * apart and recover the key. The strip's Visibility is set by the event handler, and changes to it
 * drive cleanup and a ClawContainerEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Widgets;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context;
using Weldalio.Plugin.Interface;

namespace Product.Voyager
{
    /// <summary>
    /// The control starts collapsed and is made visible only inside OnClawTabEventHandler, once at
    /// least one tab is present.
    /// </summary>
    public class ClawTabControl : Border 
    {
        /// <summary>
        /// All adds, removes and selections go through this inner control; its Items collection is
        /// also exposed through the Items property.
        /// </summary>
        private readonly WeldalioTabControl _tabControl;
        /// <summary>
        /// Each built-in tab is a single instance for the lifetime of the control, so removing it
        /// from Items keeps the instance and its content, and reopening adds the same object back.
        /// </summary>
        private readonly ClawTabItem _project;
        private readonly ClawTabItem _autoTask;
        private readonly ClawTabItem _aiWatch;
        private readonly ClawTabItem _skillhub;
        private readonly ClawTabItem _setting;
        private readonly ClawTabItem _library;
        private readonly ClawTabItem _commuinty;
        private readonly ClawTabItem _expert;
        private readonly ClawTabItem _feedback;
        public ClawTabControl()
        {
            Visibility = Visibility.Collapsed;
            ClipToBounds = true;
            // Every tab is given Width 120, and that same 120 is the multiplier in
            // KeepTabHeaderSingleLine, so the two values must change together.
            _tabControl = new WeldalioTabControl { TabItemMinWidth = 32 };
            _tabControl.ClipToBounds = true;
            // Recomputes the header width once the template is loaded and again after every add or
            // remove, so the width always follows the current tab count.
            _tabControl.Loaded += (_, _) => { KeepTabHeaderSingleLine(); };
            _tabControl.ItemContainerGenerator.ItemsChanged += (_, _) => { KeepTabHeaderSingleLine(); };
            _tabControl.SetBackgroundKey(BrushKeys.F2);
            base.Child = _tabControl;
            // The Tag string is what Select matches and what is sent as BtnName when the tab is
            // closed; the string passed to ClawContainer is separate and is not used by this
            // class.
            _project = new ClawTabItem("项目") { Width = 120, Tag = "LeftSideBar.Project", Content = new ClawContainer("project") };
            _aiWatch = new ClawTabItem("盯盘") { Width = 120, Tag = "LeftSideBar.AIWatch", Content = new ClawContainer("ai_watch") };
            _autoTask = new ClawTabItem("自动任务") { Width = 120, Tag = "LeftSideBar.AutoTask", Content = new ClawContainer("auto_task") };
            _skillhub = new ClawTabItem("技能") { Width = 120, Tag = "LeftSideBar.SkillHub", Content = new ClawContainer("skill_hub") };
            _setting = new ClawTabItem("设置") { Width = 120, Tag = "LeftSideBar.Setting", Content = new ClawContainer("setting") };
            _library = new ClawTabItem("文件") { Width = 120, Tag = "LeftSideBar.Library", Content = new ClawContainer("library") };
            _commuinty = new ClawTabItem("商城") { Width = 120, Tag = "LeftSideBar.Community", Content = new ClawContainer("community") };
            _expert = new ClawTabItem("专家") { Width = 120, Tag = "LeftSideBar.Expert", Content = new ClawContainer("expert") };
            _feedback = new ClawTabItem("反馈") { Width = 120, Tag = "LeftSideBar.Feedback", Content = new ClawContainer("feedback") };
            // From here on, every ClawTabEvent published is routed to OnClawTabEventHandler,
            // including those sent before the control has been shown.
            AggregatorInstance.EventAggregator.Subscribe<ClawTabEvent>(OnClawTabEventHandler);
            _tabControl.SelectionChanged += OnSelectionChanged;
            // Hiding and showing the strip fires OnVisibleChanged, which does the cleanup for
            // temporary tabs.
            IsVisibleChanged += OnVisibleChanged;
        }



        /// <summary>
        /// ApplyTemplate makes sure the template parts exist before FindName looks for them. The
        /// panel is then sized to hold every header in one row, for example 3 tabs give 360. If the
        /// template has no TabPanel named headerPanel, the method changes nothing.
        /// </summary>
        private void KeepTabHeaderSingleLine()
        {
            _tabControl.ApplyTemplate();
            if (_tabControl.Template.FindName("headerPanel", _tabControl) is TabPanel panel)
            {
                panel.Width = _tabControl.Items.Count * 120.0;
            }
        }
        /// <summary>
        /// Builds a temporary preview tab, embeds the given handle in a new widget container, adds
        /// the tab and selects it. Example: with prefix P and key k1 the Tag is Pk1, and
        /// Substring(P.Length) later gives back k1.
        /// </summary>
        public void AddClawTabItem(string title, IntPtr handle, string key, string clawEntryPrefix)
        {
            // The same key is later used to release this container through RemoveContainer when
            // the strip is hidden.
            var widgetContainer = LumiWidgetContainerManager.GetInstance().CreateContainer(key);
            ClawTabItem item = new ClawTabItem(title) {
                Width=120,
                Tag = $"{clawEntryPrefix}{key}",
                Content = widgetContainer,
                IsLumiPreview = true
            } ;
            // Nothing checks for a tab with the same tag, so calling again with the same key adds
            // a second tab, and Select would pick the first match.
            widgetContainer.Embed(handle);
            // Adding triggers ItemsChanged and so a header width update. Setting SelectedItem then
            // runs OnSelectionChanged. Visibility is left unchanged here.
            _tabControl.Items.Add(item);
            _tabControl.SelectedItem = item;
            _tabControl.Focus();

        }
        /// <summary>
        /// Publishes the opposite of the strip's own state. Becoming visible publishes Visible =
        /// false. Becoming hidden first removes the temporary tabs and then publishes Visible =
        /// true.
        /// </summary>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // SelectedIndex is -1 when nothing is selected, for example after the selected tab
                // was removed, so the first tab is selected when the strip reappears.
                if (_tabControl.SelectedIndex == -1 && _tabControl.Items.Count > 0)
                {
                    _tabControl.SelectedIndex = 0;
                }
                AggregatorInstance.EventAggregator.Publisher(new ClawContainerEvent() { Visible = false });
                return;
            }
            else
            {
                // The prefix is read once per hide. Only tabs whose Tag starts with it, that is
                // tabs from AddClawTabItem, are removed here.
                string clawPrefix = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
                // Walks backwards so that RemoveAt(i) never shifts an item that has not been
                // visited yet. With [A, T1, T2], i=2 removes T2, then i=1 removes T1, and A is
                // left in place.
                for (int i = _tabControl.Items.Count - 1; i >= 0; i--)
                {
                    ClawTabItem item = _tabControl.Items[i] as ClawTabItem;
                    if (item != null)
                    {
                        string tag = item.Tag as string;
                        if (tag != null && !string.IsNullOrEmpty(tag) && tag.StartsWith(clawPrefix))
                        {
                            _tabControl.Items.RemoveAt(i);
                            // Unlike the ArtifactId path, hiding releases both the widget
                            // container and the temporary claw entry for the key after the prefix.
                            LumiWidgetContainerManager.GetInstance().RemoveContainer(tag.Substring(clawPrefix.Length));
                            WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().RemoveTempClaw(tag.Substring(clawPrefix.Length));

                        }
                    }
                }
            }
            AggregatorInstance.EventAggregator.Publisher(new ClawContainerEvent() { Visible = true });
        }
        /// <summary>
        /// Marking the event handled stops this SelectionChanged from bubbling to ancestor controls
        /// that also listen for it. Only the first removed and first added item are looked at,
        /// which fits a single-selection tab strip.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (e.RemovedItems?.Count > 0)
            {
                if (e.RemovedItems[0] is ClawTabItem item)
                {
                    // The previous tab's close button is hidden whatever its IsInit state is.
                    item.CloseButtonBorder.Visibility = Visibility.Collapsed;
                    item.HideCloseButton();
                }
            }
            if (e.AddedItems?.Count > 0)
            {
                // The close button is shown only on the newly selected tab, and only when its
                // IsInit is true.
                if (e.AddedItems[0] is ClawTabItem item && item.IsInit)
                {
                    item.CloseButtonBorder.Visibility = Visibility.Visible;
                    item.ShowCloseButton();
                }
            }
        }
        /// <summary>
        /// This is the live collection, so callers who add or remove here bypass the event
        /// handler's bookkeeping, though the header width still updates through ItemsChanged.
        /// </summary>
        public ItemCollection Items => _tabControl.Items;
        internal ClawTabItem SelectedItem => _tabControl.SelectedItem as ClawTabItem;
        /// <summary>
        /// Compares Tag with key using string.Equals, which is exact and case-sensitive. A
        /// temporary tab therefore needs the prefixed key. Returns false, with the selection
        /// unchanged, when the strip is empty or nothing matches.
        /// </summary>
        public bool Select(string key)
        {
            if (_tabControl.Items?.Count > 0)
            {
                foreach (var item in _tabControl.Items.OfType<ClawTabItem>())
                {
                    if (item.Tag is string tag && string.Equals(tag, key))
                    {
                        _tabControl.SelectedItem = item;
                        _tabControl.Focus();
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Has three paths. HideTabPage collapses the strip without removing any tab. ArtifactId
        /// closes a temporary tab. Otherwise ClawTabName toggles a built-in tab, and an unknown
        /// name only reaches the final visibility update.
        /// </summary>
        private void OnClawTabEventHandler(ClawTabEvent args)
        {
            if (args.HideTabPage)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            // An ArtifactId closes only the first temporary tab found, whichever artifact it
            // holds. The strip collapses here if that leaves it empty.
            if (!string.IsNullOrEmpty(args.ArtifactId))
            {
                // Fetched again on each event rather than cached, so it reflects whatever the
                // current IClawEntry reports.
                string clawPrefix = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
                foreach (var item in _tabControl.Items.OfType<ClawTabItem>())
                {
                    string tag = item.Tag as string;
                    if (tag != null && tag.StartsWith(clawPrefix))
                    {
                        WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().RemoveTempClaw(tag.Substring(clawPrefix.Length));
                        // Removing during the foreach is followed straight away by break, so the
                        // enumerator is never advanced over the changed collection. The widget
                        // container stays registered: the page the preview is saved to takes it
                        // over.
                        _tabControl.Items.Remove(item);
                        break;
                    }
                }
                // This early return skips the final visibility block, so a strip that still has
                // tabs keeps its current Visibility.
                if (_tabControl.Items.Count == 0)
                {
                    Visibility = Visibility.Collapsed;
                }
                return;
            }

            // Every built-in branch follows one pattern. An absent tab is added and selected. A
            // tab that is already selected, on a visible strip, outside a restore, is closed. Any
            // other case just selects it. Project, ai_watch, community, feedback and expert also
            // need IsSwitch false before closing, so a switch request only selects them.
            if (args.ClawTabName == "project")
            {
                if (!_tabControl.Items.Contains(_project))
                {
                    _tabControl.Items.Add(_project);
                    _tabControl.SelectedItem = _project;
                    _project.IsSelected = true;
                }
                else if (args.IsSwitch == false && args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _project.IsSelected == true && _tabControl.SelectedItem == _project)
                {
                    // Before removal, selection moves to the tab on the left. With [project,
                    // library, setting], closing library at index 1 selects project. At index 0 no
                    // neighbour is selected here.
                    var selectIndex = _tabControl.Items.IndexOf(_project);
                    if (_tabControl.Items.Count != 0 && selectIndex-1>=0)
                        (_tabControl.Items[selectIndex-1] as TabItem).IsSelected = true;
                    _tabControl.Items.Remove(_project);
                    // Reports the closed tab through its Tag with IsOpen false and UpdateSetting
                    // true, and runs the command against the main window.
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _project.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);

                }
                else
                {
                    _tabControl.SelectedItem = _project;
                    _project.IsSelected = true;
                }
            }
            else if (args.ClawTabName == "ai_watch")
            {
                if (!_tabControl.Items.Contains(_aiWatch))
                {
                    _tabControl.Items.Add(_aiWatch);
                    _tabControl.SelectedItem = _aiWatch;
                    _aiWatch.IsSelected = true;
                }
                else if (args.IsSwitch == false && args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _aiWatch.IsSelected == true && _tabControl.SelectedItem == _aiWatch)
                {
                    var selectIndex = _tabControl.Items.IndexOf(_aiWatch);
                    if (_tabControl.Items.Count != 0 && selectIndex - 1 >= 0)
                        (_tabControl.Items[selectIndex - 1] as TabItem).IsSelected = true;
                    _tabControl.Items.Remove(_aiWatch);
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _aiWatch.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);
                }
                else
                {
                    _tabControl.SelectedItem = _aiWatch;
                    _aiWatch.IsSelected = true;
                }
            }
            else if (args.ClawTabName == "auto_task")
            {
                if (!_tabControl.Items.Contains(_autoTask))
                {
                    _tabControl.Items.Add(_autoTask);
                    _tabControl.SelectedItem = _autoTask;
                    _autoTask.IsSelected = true;
                    _tabControl.Focus();
                }
                else if (args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _autoTask.IsSelected == true && _tabControl.SelectedItem == _autoTask)
                {
                    var selectIndex = _tabControl.Items.IndexOf(_autoTask);
                    if (_tabControl.Items.Count != 0 && selectIndex - 1 >= 0)
                        (_tabControl.Items[selectIndex - 1] as TabItem).IsSelected = true;
                    _tabControl.Items.Remove(_autoTask);
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _autoTask.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);
                }
                else
                {
                    _tabControl.SelectedItem = _autoTask;
                    _autoTask.IsSelected = true;
                    _tabControl.Focus();
                }
            }
            else if (args.ClawTabName == "library")
            {
                if (!_tabControl.Items.Contains(_library))
                {
                    _tabControl.Items.Add(_library);
                    _tabControl.SelectedItem = _library;
                    _library.IsSelected = true;
                    _tabControl.Focus();
                }
                else if (args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _library.IsSelected == true && _tabControl.SelectedItem == _library)
                {
                    var selectIndex = _tabControl.Items.IndexOf(_library);
                    if (_tabControl.Items.Count != 0 && selectIndex - 1 >= 0)
                        (_tabControl.Items[selectIndex - 1] as TabItem).IsSelected = true;
                    _tabControl.Items.Remove(_library);
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _library.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);
                }
                else
                {
                    _tabControl.SelectedItem = _library;
                    _library.IsSelected = true;
                    _tabControl.Focus();
                }
            }
            else if (args.ClawTabName == "community")
            {
                if (!_tabControl.Items.Contains(_commuinty))
                {
                    _tabControl.Items.Add(_commuinty);
                    _tabControl.SelectedItem = _commuinty;
                    _commuinty.IsSelected = true;
                    _tabControl.Focus();
                }
                else if (args.IsSwitch == false && args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _commuinty.IsSelected == true && _tabControl.SelectedItem == _commuinty)
                {
                    var selectIndex = _tabControl.Items.IndexOf(_commuinty);
                    if (_tabControl.Items.Count != 0 && selectIndex - 1 >= 0)
                        (_tabControl.Items[selectIndex - 1] as TabItem).IsSelected = true;
                    // Only the community tab tells its container that it was closed, and it does
                    // so before the tab is removed from Items.
                    if (_commuinty.Content is ClawContainer container)
                    {
                        container.MarkCommunityClosed();
                    }
                    _tabControl.Items.Remove(_commuinty);
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _commuinty.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);
                }
                else
                {
                    _tabControl.SelectedItem = _commuinty;
                    _commuinty.IsSelected = true;
                    _tabControl.Focus();
                }
            }
            else if (args.ClawTabName == "skill_hub")
            {
                if (!_tabControl.Items.Contains(_skillhub))
                {
                    _tabControl.Items.Add(_skillhub);
                    _tabControl.SelectedItem = _skillhub;
                    _skillhub.IsSelected = true;
                    _tabControl.Focus();
                }
                else if (args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _skillhub.IsSelected == true && _tabControl.SelectedItem == _skillhub)
                {
                    var selectIndex = _tabControl.Items.IndexOf(_skillhub);
                    if (_tabControl.Items.Count != 0 && selectIndex - 1 >= 0)
                        (_tabControl.Items[selectIndex - 1] as TabItem).IsSelected = true;
                    _tabControl.Items.Remove(_skillhub);
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _skillhub.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);
                }
                else
                {
                    _tabControl.SelectedItem = _skillhub;
                    _skillhub.IsSelected = true;
                    _tabControl.Focus();
                }
            }
            else if (args.ClawTabName == "setting")
            {
                if (!_tabControl.Items.Contains(_setting))
                {
                    _tabControl.Items.Add(_setting);
                    _tabControl.SelectedItem = _setting;
                    _setting.IsSelected = true;
                    _tabControl.Focus();
                }
                else if (args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _setting.IsSelected == true && _tabControl.SelectedItem == _setting)
                {
                    var selectIndex = _tabControl.Items.IndexOf(_setting);
                    if (_tabControl.Items.Count != 0 && selectIndex - 1 >= 0)
                        (_tabControl.Items[selectIndex - 1] as TabItem).IsSelected = true;
                    _tabControl.Items.Remove(_setting);
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _setting.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);
                }
                else
                {
                    _tabControl.SelectedItem = _setting;
                    _setting.IsSelected = true;
                    _tabControl.Focus();
                }
            }
            else if (args.ClawTabName == "feedback")
            {
                if (!_tabControl.Items.Contains(_feedback))
                {
                    _tabControl.Items.Add(_feedback);
                    _tabControl.SelectedItem = _feedback;
                    _feedback.IsSelected = true;
                    _tabControl.Focus();
                }
                else if (args.IsSwitch == false && args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _feedback.IsSelected == true && _tabControl.SelectedItem == _feedback)
                {
                    var selectIndex = _tabControl.Items.IndexOf(_feedback);
                    if (_tabControl.Items.Count != 0 && selectIndex - 1 >= 0)
                        (_tabControl.Items[selectIndex - 1] as TabItem).IsSelected = true;
                    _tabControl.Items.Remove(_feedback);
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _feedback.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);
                }
                else
                {
                    _tabControl.SelectedItem = _feedback;
                    _feedback.IsSelected = true;
                    _tabControl.Focus();
                }
            }
            else if (args.ClawTabName == "expert")
            {
                if (!_tabControl.Items.Contains(_expert))
                {
                    _tabControl.Items.Add(_expert);
                    _tabControl.SelectedItem = _expert;
                    _expert.IsSelected = true;
                    _tabControl.Focus();
                }
                else if (args.IsSwitch == false && args.RestoreTabPage == false && this.Visibility == Visibility.Visible && _expert.IsSelected == true && _tabControl.SelectedItem == _expert)
                {
                    var selectIndex = _tabControl.Items.IndexOf(_expert);
                    if (_tabControl.Items.Count != 0 && selectIndex - 1 >= 0)
                        (_tabControl.Items[selectIndex - 1] as TabItem).IsSelected = true;
                    _tabControl.Items.Remove(_expert);
                    LeftSideBarChangeEventArgs eventUIParams = new LeftSideBarChangeEventArgs();
                    eventUIParams.BtnName = _expert.Tag as string;
                    eventUIParams.IsOpen = false;
                    eventUIParams.UpdateSetting = true;
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(eventUIParams, Application.Current.MainWindow);
                }
                else
                {
                    _tabControl.SelectedItem = _expert;
                    _expert.IsSelected = true;
                    _tabControl.Focus();
                }
            }

            // Any tab left makes the strip visible, so opening a tab always shows it. Because
            // closing requires Visibility.Visible, a request that arrives while the strip is
            // collapsed selects the tab and shows the strip rather than closing the tab.
            if (_tabControl.Items.Count == 0)
            {
                Visibility = Visibility.Collapsed;
            }
            else
            {
                Visibility = Visibility.Visible;
            }
        }
    }
}
