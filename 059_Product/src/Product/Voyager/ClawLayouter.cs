/*
 * Hosts a WPF layout that splits one grid into two resizable panes with a thin splitter column
 * between them, and overlays a tab control of embedded debug windows across all three columns.
 * DivideToChilds builds the grid and creates the tab control. Debug-window events arriving on the
 * UI thread then add, select or remove tabs, so DivideToChilds must run before any such event is
 * handled. Changes in the tab control's visibility are forwarded to the OnClawVisibleChanged
 * callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Weldalio.Context;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.Util;

namespace Product.Voyager
{
    public class ClawLayouter : Border
    {
        private readonly string _clawEntryPrefix;
        /// <summary>
        /// First pane; DivideToChilds adds it as child 0. Before that call the grid is empty and
        /// this returns null.
        /// </summary>
        public RecursiveLayouter FavouriateList
        {
            get
            {
                if (ActualGrid == null)
                    return null;
                if (ActualGrid.Children.Count <= 0)
                    return null;
                return ActualGrid?.Children[0] as RecursiveLayouter;
            }
        }

        public RecursiveLayouter Page
        {
            get
            {
                if (ActualGrid == null)
                    return null;
                if (ActualGrid.Children.Count <= 2)
                    return null;
                // DivideToChilds adds part1, Splitter, part2 and then the tab control, so index 2
                // is the second pane.
                return ActualGrid?.Children[2] as RecursiveLayouter;
            }
        }
        public GridSplitter Splitter { get; }

        public Grid ActualGrid { get; }

        /// <summary>
        /// The splitter is created disabled with no focus visual, so it only draws a divider until
        /// it is enabled elsewhere. The tag prefix is read once here and reused for every tab tag.
        /// </summary>
        public ClawLayouter()
        {
            Splitter = new GridSplitter { IsEnabled = false, FocusVisualStyle = null };
            _clawEntryPrefix = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
            ActualGrid = new Grid();
            BorderExtension.SetBackgroundKey(this, BrushKeys.F1);
            Child = ActualGrid;
            BorderThickness = new Thickness(0);
            LumiWidgetContainer.Subscribe<Weldalio.Sdk.ModuleModel.LumiDebugWindowEvent>(Weldalio.Sdk.AggregatorInstance.EventAggregator, OnLumiDebugWindowEvent, ThreadOption.UIThread);

        }

        /// <summary>
        /// Only events with an empty page name or the page name "temp" are handled. A zero handle
        /// closes the window's container. Otherwise the window is embedded and its tab is shown,
        /// reusing an existing tab where possible.
        /// </summary>
        private void OnLumiDebugWindowEvent(Weldalio.Sdk.ModuleModel.LumiDebugWindowEvent e)
        {
            if (!string.IsNullOrEmpty(e.PageName) && !string.Equals(e.PageName, "temp"))
                return;

            // The artifact id is preferred as the key. Without one, the window handle's text is
            // used, so one key identifies both the container and the tab.
            var name = !string.IsNullOrEmpty(e.ArtifactId) ? e.ArtifactId : e.Handle.ToString();

            if (e.Handle == IntPtr.Zero)
            { // 关闭窗口
                Singleton<LumiWidgetContainerManager>.GetInstance().RemoveContainer(name);
                return;
            }

            WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().AddTempClaw(name, e.Title, e.Handle);

            // Tabs are tagged with the prefix plus the key, so a key "abc" matches the tab tagged
            // prefix + "abc".
            string tag = _clawEntryPrefix + name;
            if (Singleton<LumiWidgetContainerManager>.GetInstance().TryEmbedded(name, e.Handle))
            { // 切换
                ClawTabItem item = _clawTabControl.SelectedItem;
                string index = item?.Tag as string;
                // Another tab is selected, so switch to this one. If Select finds no tab with this
                // tag, control falls through and a new tab is added.
                if (index != null && !string.Equals(index, tag))
                {
                    if (_clawTabControl.Select(tag))
                    {
                        _clawTabControl.Visibility = Visibility.Visible;
                        return;
                    }
                }
                else if (item != null)
                {
                    _clawTabControl.Visibility = Visibility.Visible;
                    return;
                }
                // 未找到
            }
            _clawTabControl.AddClawTabItem(e.Title, e.Handle, name, _clawEntryPrefix);
            _clawTabControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Builds three columns: part1 width, an auto-sized 1-pixel splitter, then part2 width.
        /// Each call adds columns and children, so the child indexes that FavouriateList and Page
        /// read hold only after a single call. Returns the two new panes in order.
        /// </summary>
        public List<RecursiveLayouter> DivideToChilds(GridLength part1_length, GridLength part2_length, double minWidth = 0, double minHeight = 0)
        {
            List<RecursiveLayouter> results = new List<RecursiveLayouter>();

            RecursiveLayouter part1 = new RecursiveLayouter { MinWidth = minWidth, MinHeight = minHeight };
            RecursiveLayouter part2 = new RecursiveLayouter { MinWidth = minWidth, MinHeight = minHeight };
            ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = part1_length });
            ActualGrid.Children.Add(part1); Grid.SetColumn(part1, 0);

            Splitter.HorizontalAlignment = HorizontalAlignment.Center;
            Splitter.VerticalAlignment = VerticalAlignment.Stretch;
            ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ActualGrid.Children.Add(Splitter); Grid.SetColumn(Splitter, 1);
            Splitter.Width = 1;
            // Z-index 100 keeps the splitter above both panes but below the tab control at 9999.
            Panel.SetZIndex(Splitter, 100);

            ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = part2_length });
            ActualGrid.Children.Add(part2); Grid.SetColumn(part2, 2);
            results.Add(part1); results.Add(part2);

            BorderThickness = new Thickness(0);
            // Added last, so it is child 3 and spans all three columns as an overlay.
            ActualGrid.Children.Add(MakeTaskSkillSettingControl());
            return results;
        }

        public Action<bool> OnClawVisibleChanged { get; set; }

        ClawTabControl _clawTabControl;
        private Border MakeTaskSkillSettingControl()
        {
            _clawTabControl = new ClawTabControl();

            _clawTabControl.IsVisibleChanged += OnVisibleChanged;
            Grid.SetColumn(_clawTabControl, 0);
            Grid.SetColumnSpan(_clawTabControl, 3);
            Panel.SetZIndex(_clawTabControl, 9999);
            return _clawTabControl;
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnClawVisibleChanged?.Invoke((bool)e.NewValue);
        }
    }
}
