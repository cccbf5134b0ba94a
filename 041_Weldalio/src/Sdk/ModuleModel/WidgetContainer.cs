using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A tab control that holds widgets, one per tab. A tab header shows the text resource of its
    /// language key, or the plain title when no key is given.
    /// </summary>
    public class WidgetContainer : TabControl
    {
        private Visibility _header_defualt_visibility = Visibility.Collapsed;

        /// <summary>
        /// Controls shown at the right end of the tab strip, beside the headers.
        /// </summary>
        private readonly StackPanel right_header_panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top
        };

        private Label collapse_button;

        private double expanded_height = double.NaN;

        private int collapsed_index;

        public WidgetContainer(bool is_title_bar = false)
        {
            IsTitleBar = is_title_bar;
        }

        /// <summary>
        /// Whether the container shows its tabs as a title bar above one widget.
        /// </summary>
        public bool IsTitleBar { get; }

        /// <summary>
        /// The tab control itself, for code that reaches into its template.
        /// </summary>
        public TabControl InnerTab => this;

        /// <summary>
        /// The header visibility of the tabs added from now on; setting it also applies it to the
        /// tabs already there.
        /// </summary>
        public Visibility HeaderDefualtVisibility
        {
            get => _header_defualt_visibility;
            set
            {
                _header_defualt_visibility = value;
                foreach (var item in Items.OfType<TabItem>())
                    item.Visibility = value;
            }
        }

        /// <summary>
        /// The least width of each tab header; 0 for none.
        /// </summary>
        public double TabItemMinWidth { get; set; }

        /// <summary>
        /// Shows the headers once the container holds more than one tab.
        /// </summary>
        public bool IsEnableAutoShowHeader { get; set; }

        /// <summary>
        /// While set, added tabs are not selected, so a batch of tabs can be added before the
        /// caller picks the one to show.
        /// </summary>
        public bool isStop { get; set; }

        /// <summary>
        /// Hides (or shows) the tab headers of this container.
        /// </summary>
        public void HideHeader(bool hide)
        {
            HeaderDefualtVisibility = hide ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Adds a tab made by the caller, with this container's header settings.
        /// </summary>
        public void AddTag(TabItem item)
        {
            AddItem(item);
        }

        public void AddItem(TabItem item)
        {
            if (TabItemMinWidth > 0)
                item.MinWidth = TabItemMinWidth;
            Items.Add(item);
            UpdateAutoHeader();
        }

        public void ClearItem()
        {
            Items.Clear();
        }

        /// <summary>
        /// Makes an empty tab with its header, not yet added.
        /// </summary>
        public TabItem CreateWidget(string title, string header_key)
        {
            return MakeTab(new TabItem(), null, header_key, title, HeaderDefualtVisibility);
        }

        /// <summary>
        /// Shows only this widget, under one tab.
        /// </summary>
        public TabItem SetSingleWidget(UIElement widget, string header_key = "", string title = "", Visibility header_visibility = Visibility.Collapsed)
        {
            Items.Clear();
            var item = MakeTab(new TabItem(), widget, header_key, title, header_visibility);
            AddItem(item);
            SelectedItem = item;
            return item;
        }

        /// <summary>
        /// Adds a tab whose header shows its text.
        /// </summary>
        public TabItem AddWidgetTextHeader(UIElement widget, string header_key, string title, Visibility header_visibility = Visibility.Visible)
        {
            var item = MakeTab(new TabItem(), widget, header_key, title, header_visibility);
            AddItem(item);
            return item;
        }

        /// <summary>
        /// Adds a tab for a widget or, when the content is a widget key, for the widget that key
        /// makes once the tab is first shown; the tab is selected unless isStop is set. Without a
        /// language key the header shows the title.
        /// </summary>
        public TabItemAnimation AddWidget_Animation(object content, string header_key, string title, object info = null)
        {
            var item = new TabItemAnimation(header_key, content, this) { Tag = info, Visibility = HeaderDefualtVisibility };
            if (string.IsNullOrEmpty(header_key))
                item.tb.Text = title;
            AddItem(item);
            if (!isStop)
                SelectedItem = item;
            return item;
        }

        /// <summary>
        /// Adds a tab for a page or object, its header the module name.
        /// </summary>
        public TabItemAnimation AddObject_Animation(object content, string name, object info)
        {
            return AddWidget_Animation(content, null, name, info);
        }

        /// <summary>
        /// Adds a tab whose header is the text of a language key.
        /// </summary>
        public TabItem add_tag_and_item(string header_key, object content)
        {
            var item = MakeTab(new TabItem(), content, header_key, header_key, HeaderDefualtVisibility);
            AddItem(item);
            return item;
        }

        /// <summary>
        /// Puts a control at the right end of the tab strip; controls added later stand to the
        /// right of earlier ones.
        /// </summary>
        public void AddRightControl(UIElement control)
        {
            right_header_panel.Children.Add(control);
        }

        /// <summary>
        /// Whether the tab content shows; false while the container is collapsed to its strip.
        /// </summary>
        public bool IsCollapsed { get; private set; }

        /// <summary>
        /// The tab that was selected when the container was last folded.
        /// </summary>
        public int CollapsedIndex => collapsed_index;

        /// <summary>
        /// Adds a button at the right of the tab strip that folds the container down to its strip
        /// and opens it again at the height it had; collapsed_changed hears each change.
        /// </summary>
        public void AddCollapseBottomBehavor(Action<bool> collapsed_changed = null)
        {
            if (collapse_button != null)
                return;
            collapse_button = Weldalio.UI.Theme.MakeBoolStatusLabel("DrawingGroup.BottomPanel", "DrawingGroup.TopPanel");
            collapse_button.Name = "Quotation_BottomButton";
            collapse_button.MouseLeftButtonDown += (sender, e) =>
            {
                SetCollapsed(!IsCollapsed);
                collapsed_changed?.Invoke(IsCollapsed);
            };
            AddRightControl(collapse_button);
        }

        /// <summary>
        /// Folds the container to its tab strip (no tab selected) or opens it again on the tab and
        /// at the height UseDefaultShowHeight chooses.
        /// </summary>
        public void SetCollapsed(bool collapsed)
        {
            if (collapsed == IsCollapsed)
                return;
            IsCollapsed = collapsed;
            if (collapsed)
            {
                collapsed_index = SelectedIndex;
                expanded_height = Height;
                SelectedIndex = -1;
                Height = right_header_panel.ActualHeight > 0 ? right_header_panel.ActualHeight : CollapsedHeight;
            }
            else
            {
                Height = UseDefaultShowHeight ? double.NaN : expanded_height;
                SelectedIndex = collapsed_index < 0 ? 0 : collapsed_index;
            }
        }

        /// <summary>
        /// Whether the container opened again from its strip takes the height its layout gives it
        /// (true) or the height it had when it was folded (false).
        /// </summary>
        public bool UseDefaultShowHeight { get; set; } = true;

        /// <summary>
        /// The height of the folded container before its strip has been measured.
        /// </summary>
        public double CollapsedHeight { get; set; } = 26;

        /// <summary>
        /// Places the right-hand controls in the row of the template's tab strip.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (right_header_panel.Parent is Panel old_parent)
                old_parent.Children.Remove(right_header_panel);
            if (GetTemplateChild("HeaderPanel") is TabPanel header && header.Parent is Grid grid)
            {
                Grid.SetRow(right_header_panel, Grid.GetRow(header));
                Grid.SetColumn(right_header_panel, Grid.GetColumn(header));
                grid.Children.Add(right_header_panel);
            }
        }

        private TabItem MakeTab(TabItem item, object content, string header_key, string title, Visibility header_visibility)
        {
            item.Header = title;
            if (!string.IsNullOrEmpty(header_key))
                item.SetResourceReference(HeaderedContentControl.HeaderProperty, header_key);
            if (content != null)
                item.Content = content;
            item.Visibility = header_visibility;
            return item;
        }

        private void UpdateAutoHeader()
        {
            if (IsEnableAutoShowHeader)
                HeaderDefualtVisibility = Items.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
