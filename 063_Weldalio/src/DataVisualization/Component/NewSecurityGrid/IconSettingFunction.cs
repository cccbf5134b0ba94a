/*
 * Places a settings icon and a hidden restore text in the grid header, both inside one small Grid
 * created on the first model change while the paint panel is visible. The Grid is moved onto the
 * header cell of the zero field on that change and each later one. Clicking the icon opens a menu
 * that either opens the custom arbitrage editor or runs a mark sort. The mark sort reloads the
 * custom arbitrage list, reorders it with SelfStockManager.CheckSort, pushes it into the grid and
 * swaps the icon for the restore text. Clicking the restore text reloads the list without that
 * reordering, pushes it into the grid and swaps the two back.
 */
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Weldalio.BusinessModule;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    class IconSettingFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {

        #region IPaintGridProcesser成员
        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.IconSetting; }
        }
        #endregion

        #region IPaintGridDataProvider成员

        public IPaintGridOuterDataProvider DataProvider
        {
            get;
            set;
        }

        #endregion

        #region IPaintGridContainerProvider成员

        public IPaintGridContainer Containers
        {
            get;
            set;
        }
        #endregion
        #region IPaintGridFunctionEventRegister

        public List<PaintGridEventType> NeededEvents { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }
        /// <summary>
        /// Holds both the restore text and the icon, so a single margin moves them together, and
        /// only one of the two is visible at a time.
        /// </summary>
        private Grid _gridIcon;
        private WeldalioIcon _iconSetting;
        private ContextMenu _contextMenu;
        private MenuItem _menuMarkSort;
        private TextBlock _txtRestore;
        public IconSettingFunction()
        {
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.ModelChanged);
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            switch (type)
            {
                case PaintGridEventType.ModelChanged:
                    {
                        // Hidden panels are skipped, so the controls keep their last position
                        // until a change arrives while the panel is visible.
                        if (!Containers.GetPaintPanel().IsVisible)
                        {
                            return;
                        }
                        LocateIcon();
                    }
                    break;
            }
        }

        private void LocateIcon()
        {
            if (_iconSetting == null)
            {
                _iconSetting = new WeldalioIcon("GeometryGroup.SysSetting.Settings") { HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Top, SizePattern = IconSizePattern.Middle };
                _iconSetting.MouseLeftButtonUp += new MouseButtonEventHandler(_iconSetting_MouseLeftButtonUp);

                // Starts collapsed and becomes visible only after a mark sort.
                _txtRestore = new TextBlock() { Text = "恢复", Visibility = System.Windows.Visibility.Collapsed, Margin = new Thickness(0, 0, 10, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Top };
                _txtRestore.SetFontSizeKey(FontKeys.Smallest);
                _txtRestore.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(_txtRestore_PreviewMouseLeftButtonUp);

                _gridIcon = new Grid();
                _gridIcon.Children.Add(_txtRestore);
                _gridIcon.Children.Add(_iconSetting);
                Containers.GetParentGrid().Children.Add(_gridIcon);
            }
           
            Rect closeButtonDrawArea;
            // Without a header area for the zero field the Grid keeps its previous margin, which
            // is the default top-left on first creation.
            if (DataProvider.HeadersDrawArea.TryGetValue(QuoteFields.zero, out closeButtonDrawArea))
            {
                double iconWidth = 16;
                double iconHeight = 16;
                double rightPading = 10;
                // Example: cell X 200, width 80, Y 0, height 30 gives left 200 + (80 - 16 - 10) =
                // 254 and top (30 - 16) / 2 = 7. Math.Max keeps the left at X for cells narrower
                // than 26.
                double iconMarginLeft = closeButtonDrawArea.X
                    + Math.Max(0, closeButtonDrawArea.Width - iconWidth - rightPading);
                double iconMarginTop = closeButtonDrawArea.Y + (closeButtonDrawArea.Height - iconHeight) / 2;
                _gridIcon.Margin = new Thickness(iconMarginLeft, iconMarginTop, 0, 0);
            }
        }

        void _iconSetting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The menu and its two items are built on the first click and reused afterwards.
            if (_contextMenu == null)
            {
                _contextMenu = new ContextMenu();
                MenuItem _menuAdd = new MenuItem();
                _menuAdd.Header = "添加自定义套利";
                _menuAdd.Click += new RoutedEventHandler(MenuAdd_Click);
           
                _menuMarkSort = new MenuItem();
                _menuMarkSort.Click += new RoutedEventHandler(MenuMarkSort_Click);
                _menuMarkSort.Header = "标记排序";
                _contextMenu.Items.Add(_menuAdd);
                _contextMenu.Items.Add(_menuMarkSort);
            }
            // Mark sort is enabled only while IsUserHaschecked is true. This is checked again each
            // time the menu opens.
            _menuMarkSort.IsEnabled = SelfStockManager.instance.IsUserHaschecked();
            // The menu opens to the left of the icon.
            _contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            _contextMenu.PlacementTarget = _iconSetting;
            _contextMenu.IsOpen = true;
        }

        async void _txtRestore_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Reloads the custom arbitrage list and hands it to the grid without CheckSort, then
            // brings the settings icon back.
            var securities = await Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.GetDiyArbitrageSecurityList();
            SecurityGrid.OutSetLocalSecurities(securities);
            _txtRestore.Visibility = Visibility.Collapsed;
            _iconSetting.Visibility = Visibility.Visible;
        }
        //还是有可能会换方向
        async void MenuMarkSort_Click(object sender, RoutedEventArgs e)
        {
            //取自定义组合
            var securities = await Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.GetDiyArbitrageSecurityList();
            // CheckSort reorders the freshly loaded list before the grid receives it. The icon
            // then gives way to the restore text until the user restores.
            List<Security> restSecurities = SelfStockManager.instance.CheckSort(securities);
            SecurityGrid.OutSetLocalSecurities(restSecurities);
            _txtRestore.Visibility = Visibility.Visible;
            _iconSetting.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same action as the add icon: opens the arbitrage editor owned by the grid's window.
        /// </summary>
        void MenuAdd_Click(object sender, RoutedEventArgs e)
        {
            //创建套利组合
            DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(Window.GetWindow(SecurityGrid as DependencyObject));
        }
        #endregion
        #region IPaintGridComponent成员
        public void RegistComponent()
        {
        }
        public void RemoveComponent()
        {
        }

        public event GridNotifyHostEventHandler NotifyHostEvent;
        #endregion

    }
}
