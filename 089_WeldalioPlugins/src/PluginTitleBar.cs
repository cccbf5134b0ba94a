/*
 * Builds a plugin title bar as a DockPanel with a title label on the left, a menu icon label on
 * the right and, between them, a second DockPanel for extra elements. Head elements dock left in
 * that inner panel, after the title. Tail elements dock right, each new one to the left of those
 * added earlier. The menu icon stays collapsed until SetContextMenu receives a non-null menu, and
 * a left click on it opens that menu. The title is set either as plain content or through a
 * resource key.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class PluginTitleBar : UserControl
    {
        /// <summary>
        /// 标题栏菜单标签
        /// </summary>
        private readonly Label _menuLabel;

        /// <summary>
        /// 标题栏标题标签
        /// </summary>
        private readonly Label _titleLabel;

        /// <summary>
        /// 标题栏DockPanel
        /// </summary>
        private readonly DockPanel _titleBarDockPanel;

        /// <summary>
        /// 标题栏额外元素DockPanel
        /// </summary>
        private readonly DockPanel _titleExternalDockPanel;

        public string Title
        {
            // Returns an empty title if the content was never set, because the parameterless
            // constructor leaves Content null.
            get { return _titleLabel.Content == null ? string.Empty : _titleLabel.Content.ToString(); }

            // Same effect as SetTitle.
            set { _titleLabel.Content = value; }
        }

        /// <summary>
        /// The title label, for callers that set its text, key or visibility themselves.
        /// </summary>
        public Label TitleLabel => _titleLabel;

        /// <summary>
        /// The menu that the menu icon opens; null hides the icon (see SetContextMenu).
        /// </summary>
        public ContextMenu PluginMenu
        {
            get { return _menuLabel.ContextMenu; }
            set { SetContextMenu(value); }
        }

        /// <summary>
        /// These read the outer DockPanel's rendered size, which is 0 until layout has run.
        /// </summary>
        public double TitleActualHeight { get { return _titleBarDockPanel.ActualHeight; } }

        public double TitleActualWidth { get { return _titleBarDockPanel.ActualWidth; } }

        public PluginTitleBar()
        {
            // Starts collapsed, so no menu icon shows until a menu is assigned.
            _menuLabel = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Bottom,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 8, 0),
                Padding = new Thickness(0),
                Content = new WeldalioIcon("System.NewMenu"),
                Visibility = Visibility.Collapsed
            };
            _titleLabel = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(8, 0, 8, 0)
            };
            _titleBarDockPanel = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // With LastChildFill true, the last element added to this panel stretches over
            // whatever width is left in it.
            _titleExternalDockPanel = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                LastChildFill = true
            };
            // The minimum height is 25. Font size and background come from resource keys rather
            // than fixed values.
            MinHeight = 25;
            this.SetFontSizeKey("FontSize.Smaller");
            this.SetBackgroundKey("Brush.F3");

            //不需要设置菜单的话,这个值需要设置为Visibility.Collapsed
            _titleBarDockPanel.AddChild(_titleLabel, Dock.Left);
            // The menu is docked before the extra-element panel, so it keeps the far-right slot.
            _titleBarDockPanel.AddChild(_menuLabel, Dock.Right);
            // Added last, so under DockPanel's default LastChildFill this panel fills the space
            // between the title and the menu icon.
            _titleBarDockPanel.AddChild(_titleExternalDockPanel, Dock.Left);
            Content = _titleBarDockPanel;
            _menuLabel.MouseLeftButtonDown += MenuLabel_MouseLeftButtonDown;
        }

        /// <summary>
        /// Runs the parameterless constructor first, then binds the title content to a resource
        /// key.
        /// </summary>
        public PluginTitleBar(string titleKey) : this()
        {
            _titleLabel.SetContentKey(titleKey);
        }

        /// <summary>
        /// 设置标题
        /// </summary>
        /// <param name="title"></param>
        public void SetTitle(string title)
        {
            _titleLabel.Content = title;
        }

        /// <summary>
        /// 通过动态资源查询标题
        /// </summary>
        /// <param name="titleKey"></param>
        public void SetTitleKey(string titleKey)
        {
            _titleLabel.SetContentKey(titleKey);
        }

        /// <summary>
        /// 设置菜单按钮的菜单
        /// </summary>
        /// <param name="contextMenu"></param>
        public void SetContextMenu(ContextMenu contextMenu)
        {
            // A null menu clears and hides the icon, for example when PluginMenu is set to null.
            if (contextMenu == null)
            {
                _menuLabel.ContextMenu = null;
                _menuLabel.Visibility = Visibility.Collapsed;
                return;
            }
            _menuLabel.ContextMenu = contextMenu;
            // Setting the placement target makes the menu open next to the icon.
            contextMenu.PlacementTarget = _menuLabel;
            _menuLabel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 添加菜单左边的元素
        /// </summary>
        /// <param name="uIElements"></param>
        public void AddTitleBarTailElement(params FrameworkElement[] uIElements)
        {
            //默认最近添加的左边
             AddTitleBarElement(ElementPosition.Tail, uIElements);
        }

        public void AddTitleBarHeadElement(bool isTitleVisible,params FrameworkElement[] uIElements)
        {
            // Title visibility is set before the elements are added. With isTitleVisible false,
            // the head elements start at the bar's left edge.
            SetTitleVisible(isTitleVisible);
            AddTitleBarElement(ElementPosition.Head, uIElements);
        }

        /// <summary>
        /// Adds elements left of the menu icon, keeping the title as it is.
        /// </summary>
        public void AddTailElements(params FrameworkElement[] uIElements)
        {
            // Same as AddTitleBarTailElement.
            AddTitleBarElement(ElementPosition.Tail, uIElements);
        }

        /// <summary>
        /// Adds elements after the title, keeping the title as it is.
        /// </summary>
        public void AddHeadElements(params FrameworkElement[] uIElements)
        {
            AddTitleBarElement(ElementPosition.Head, uIElements);
        }

        /// <summary>
        /// 设置标题是否可见
        /// </summary>
        /// <param name="isTitleVisible"></param>
        public void SetTitleVisible(bool isTitleVisible)
        {
            _titleLabel.Visibility = isTitleVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void MenuLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without a menu the click is left unhandled.
            if (_menuLabel.ContextMenu == null) return;
            _menuLabel.ContextMenu.IsOpen = true;
            // Marking the event handled stops it from bubbling further once the menu is open.
            e.Handled = true;
        }
        
        private void AddTitleBarElement(ElementPosition elementPosition,params FrameworkElement[] uIElements)
        {
            // A null array returns at once, and an empty one adds nothing.
            if (uIElements == null) return;
            foreach (var frameworkElement in uIElements)
            {
                if (elementPosition == ElementPosition.Head)
                {
                    // The caller's HorizontalAlignment is overwritten: Left for head elements and
                    // Right for tail elements.
                    frameworkElement.HorizontalAlignment = HorizontalAlignment.Left;
                    _titleExternalDockPanel.AddChild(frameworkElement, Dock.Left);
                }
                else
                {
                    frameworkElement.HorizontalAlignment = HorizontalAlignment.Right;
                    // Tail elements also lose any margin the caller set and get an 8-unit right
                    // margin instead. For example, adding A and then B to the tail docks A at the
                    // right and B to its left.
                    frameworkElement.Margin = new Thickness(0, 0, 8, 0);
                    _titleExternalDockPanel.AddChild(frameworkElement, Dock.Right);
                }
            }
        }

        private enum ElementPosition
        {
            Head,
            Tail
        }
    }
}
