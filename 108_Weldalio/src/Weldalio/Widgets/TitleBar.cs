/*
 * Builds a 22-pixel title strip for a small window, entirely in code. A left drop-down button
 * stays collapsed until ShowLeftMenuLabel shows it, and a click opens a context menu of seven
 * fixed text items. A right-docked group holds five minute tags labeled 1, 3, 5, 10 and 15, split
 * by thin borders and followed by a text label. The constructor creates the containers first and
 * then calls InitMinuteMenu and InitSetMenu, which fill them. The controls and menus are public
 * fields so the owning widget can attach handlers and read selections.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class TitleBar : DockPanel
    {
        #region 左侧的Combox
        
        public DropDownButton TitleComboxButton;

        #endregion

        #region 右侧下拉按钮
        public ContextMenu SetMenu;
        public DropDownButton SetMenuButton;
        #endregion

        #region 分钟单选按钮组
        public ContextMenu MinuteMenu;

        /// <summary>
        /// Holds the five minute tags in ascending order, filled by InitMinuteMenu, so callers can
        /// walk them as a set.
        /// </summary>
        public List<WeldalioTag> MinuteRadioList;

        public DockPanel MinuteDock;
        private Label labMinute;

        public WeldalioTag OneMinuteRadio;
        public WeldalioTag ThreeMinuteRadio ;

        public WeldalioTag FiveMinuteRadio ;

        public WeldalioTag TenMinuteRadio;

        public WeldalioTag FifteenMinuteRadio;

        #endregion 

        /// <summary>
        /// Set only by ShowLeftMenuLabel; it mirrors whether SetMenuButton is shown.
        /// </summary>
        public bool IfShowLeftMenuButton { get; private set; }
        /// <summary>
        /// The getter reads only OneMinuteRadio's group, and the setter writes the same name to all
        /// five tags so they stay in one group. Both work only after InitMinuteMenu has created the
        /// tags, which the constructor ensures.
        /// </summary>
        public string RadioGroupName
        {
            get => OneMinuteRadio.GroupName;
            set
            {
                SetRadioGroupName(value);
            }
        }

        public TitleBar()
        {
            TitleComboxButton = new DropDownButton()
            {
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5, 2, 0, 2),
            };

            // SetMenu must exist before InitSetMenu adds its items.
            SetMenu = new ContextMenu();
            MinuteMenu = new ContextMenu();

            SetMenuButton = new DropDownButton()
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0),
            };

            MinuteRadioList = new List<WeldalioTag>();

            // LastChildFill is off so the trailing minute label keeps its natural width instead of
            // stretching over the free space.
            MinuteDock = new DockPanel() { LastChildFill = false };
            labMinute = new Label() { Content = "分钟", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 2, 0) };

            // With fill off, neither child stretches: SetMenuButton sits at the left edge and
            // MinuteDock at the right.
            this.LastChildFill = false;
            this.SetBackgroundKey(BrushKeys.F3);
            this.Height = 22;
            // Collapsed takes no space, so the bar shows only the minute group until
            // ShowLeftMenuLabel(true).
            SetMenuButton.Visibility = Visibility.Collapsed;
            VerticalAlignment = VerticalAlignment.Center;
            DockPanel.SetDock(SetMenuButton, Dock.Left);
            DockPanel.SetDock(MinuteDock, Dock.Right);
            labMinute.SetFontSizeKey(FontKeys.Smaller);
            SetMenuButton.SetFontSizeKey(FontKeys.Smaller);

            // MinuteDock is added first, so when the bar is too narrow it gets its space before
            // SetMenuButton.
            Children.Add(MinuteDock);
            Children.Add(SetMenuButton);
            // InitMinuteMenu needs MinuteDock, labMinute and MinuteRadioList from above, and
            // InitSetMenu needs SetMenu and SetMenuButton.
            InitMinuteMenu();
            this.Focusable = false;
            InitSetMenu();
        }

        private void InitMinuteMenu()
        {
            // If the resource is missing or is not a Style, menuStyle is null. Resources.Add also
            // throws if a WeldalioTag style was already added here, so this runs once per instance.
            Style menuStyle = Application.Current.Resources["SmallWindowWeldalioTag"] as Style;
            // Registering the style under the type makes it the implicit style for every
            // WeldalioTag inside this bar, including the five created next.
            Resources.Add(typeof(WeldalioTag), menuStyle);

            // All five share the group name MinuteRadio, which RadioGroupName can replace later.
            // Content holds the minute count as an int.
            OneMinuteRadio = new WeldalioTag() { Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), GroupName = "MinuteRadio", Content = 1, BorderThickness = new Thickness(0) };
            ThreeMinuteRadio = new WeldalioTag() { Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), GroupName = "MinuteRadio", Content = 3, BorderThickness = new Thickness(0) };
            FiveMinuteRadio = new WeldalioTag() { Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), GroupName = "MinuteRadio", Content = 5, BorderThickness = new Thickness(0) };
            TenMinuteRadio = new WeldalioTag() { Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), GroupName = "MinuteRadio", Content = 10, BorderThickness = new Thickness(0) };
            FifteenMinuteRadio = new WeldalioTag() { Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), GroupName = "MinuteRadio", Content = 15, BorderThickness = new Thickness(0) };

            OneMinuteRadio.SetBackgroundKey(BrushKeys.F3);
            ThreeMinuteRadio.SetBackgroundKey(BrushKeys.F3);
            FiveMinuteRadio.SetBackgroundKey(BrushKeys.F3);
            TenMinuteRadio.SetBackgroundKey(BrushKeys.F3);
            FifteenMinuteRadio.SetBackgroundKey(BrushKeys.F3);

            // None of these children sets Dock, so DockPanel's default of Left lines them up in
            // insertion order: 1 | 3 | 5 | 10 | 15, then the label.
            MinuteDock.Children.Add(OneMinuteRadio);
            var separatorAfterOne = new Border() { Width = 1, Height = 10, BorderThickness = new Thickness(1), Margin = new Thickness(3, 0, 3, 0) };
            separatorAfterOne.SetBorderBrushKey(BrushKeys.F4);
            MinuteDock.Children.Add(separatorAfterOne);
            MinuteDock.Children.Add(ThreeMinuteRadio);
            var separatorAfterThree = new Border() { Width = 1, Height = 10, BorderThickness = new Thickness(1), Margin = new Thickness(3, 0, 3, 0) };
            separatorAfterThree.SetBorderBrushKey(BrushKeys.F4);
            MinuteDock.Children.Add(separatorAfterThree);
            MinuteDock.Children.Add(FiveMinuteRadio);
            var separatorAfterFive = new Border() { Width = 1, Height = 10, BorderThickness = new Thickness(1), Margin = new Thickness(3, 0, 3, 0) };
            separatorAfterFive.SetBorderBrushKey(BrushKeys.F4);
            MinuteDock.Children.Add(separatorAfterFive);
            MinuteDock.Children.Add(TenMinuteRadio);
            var separatorAfterTen = new Border() { Width = 1, Height = 10, BorderThickness = new Thickness(1), Margin = new Thickness(3, 0, 3, 0) };
            separatorAfterTen.SetBorderBrushKey(BrushKeys.F4);
            MinuteDock.Children.Add(separatorAfterTen);
            MinuteDock.Children.Add(FifteenMinuteRadio);

            MinuteDock.Children.Add(labMinute);
            // List order matches the visual order, from 1 to 15 minutes.
            MinuteRadioList.Add(OneMinuteRadio);
            MinuteRadioList.Add(ThreeMinuteRadio);
            MinuteRadioList.Add(FiveMinuteRadio);
            MinuteRadioList.Add(TenMinuteRadio);
            MinuteRadioList.Add(FifteenMinuteRadio);
        }

        #region 右侧的下拉按钮
        private void SetMenuButtonClickEvent(object sender, RoutedEventArgs e)
        {
            // Anchors the menu below the button each time before opening it. Marking the event
            // handled stops the click from routing to parent elements.
            SetMenu.PlacementTarget = this.SetMenuButton;
            SetMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            SetMenu.IsOpen = true;
            e.Handled = true;
        }

        private void InitSetMenu()
        {
            // Each string becomes one MenuItem header, in this order.
            List<string> items = new List<string>() { "涨幅排名", "跌幅排名", "涨速排名", "跌速排名", "成交额排名", "量比排名", "日增仓排名" };
            AddMenuItem(SetMenu, items);
            SetMenuButton.Click += SetMenuButtonClickEvent;
        }

        private void AddMenuItem(ContextMenu contextMenu, List<string> items)
        {
            foreach (var item in items)
            {
                MenuItem menuItem = new MenuItem()
                {
                    Header = item
                };
                contextMenu.Items.Add(menuItem);
            }
        }

        private void SetRadioGroupName(string groupName)
        {
            OneMinuteRadio.GroupName = groupName;
            ThreeMinuteRadio.GroupName = groupName;
            FiveMinuteRadio.GroupName = groupName;
            TenMinuteRadio.GroupName = groupName;
            FifteenMinuteRadio.GroupName = groupName;
        }

        /// <summary>
        /// Keeps IfShowLeftMenuButton and the button's visibility in step. Collapsed, not Hidden,
        /// so the hidden button frees its space.
        /// </summary>
        public void ShowLeftMenuLabel(bool ifShow)
        {
            IfShowLeftMenuButton = ifShow;
            SetMenuButton.Visibility = ifShow ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion
    }
}
