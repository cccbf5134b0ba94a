/*
 * Builds a user control that lists securities in a grid and lets the user set or clear number and
 * color marks, either per row through small picker popups or for all selected rows through a batch
 * menu. The grid's view model raises events when a row's mark icon is clicked, and the handlers
 * load that security's current mark into a popup view model and open the matching popup under the
 * icon. The batch menu is a check-setting control hosted in a top-most popup, and a press inside
 * it becomes calls on the shared mark manager. A separate scroll bar is bound to a scroll manager
 * object, and wheel, key and thumb changes all pass through its scroll_value into the grid's
 * scroll viewer. The static ManagerMarkItem builds the menu entry that opens this control in a
 * modal window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Util;
using PrefabComponent;
using PrefabComponent.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace Weldalio.Widgets
{
    /// <summary>
    /// MarkManagement.xaml 的交互逻辑
    /// </summary>
    public partial class MarkManagement : UserControl
    {
        /// <summary>
        /// Content of the batch menu; InitControls sets its active number and color indices to -1
        /// so nothing starts selected.
        /// </summary>
        private CheckSettingControl _checkMenu = new CheckSettingControl();
        private MarkGridViewModel markGridViewModel;
        private NumberPopupItemsViewModel _numberPopupViewModel;
        private ColorPopupItemsViewModel _colorPopupViewModel;
        /// <summary>
        /// Holds the last Closed handler attached by OpenPopup so the next call can detach it from
        /// both popups before adding a new one, keeping only the latest row's border tied to
        /// closing.
        /// </summary>
        private EventHandler popupClosedHandler;
        /// <summary>
        /// Binding source for GridScrollBar; InitBar binds visibility, value, viewport size and
        /// maximum to its members, and the wheel and key handlers write its scroll_value.
        /// </summary>
        scroll_bar_manager manager = new scroll_bar_manager();
        private TopMostPopup popup = new TopMostPopup();
        /// <summary>
        /// Both mark popups share this styling; OpenPopup later sets HorizontalOffset to -72 each
        /// time one is opened.
        /// </summary>
        private WeldalioControlPopup colorControlPopup = new WeldalioControlPopup()
        {
            BorderBrush = BrushKeys.L3,
            ShowArrow = true,
            Margin = new Thickness(0, 4, 0, 0),
            HorizontalOffset = -64,
        };

        private WeldalioControlPopup numberControlPopup = new WeldalioControlPopup()
        {
            BorderBrush = BrushKeys.L3,
            ShowArrow = true,
            Margin = new Thickness(0, 4, 0, 0),
            HorizontalOffset = -64,
        };

        public IGridInterfaceRefresh GridInterfaceRefresh { get; set; }

        /// <summary>
        /// One provider instance is passed to the grid view model and to both popup view models
        /// created in InitControls.
        /// </summary>
        private WeldalioMarkResourceProvider _resourceProvider = new WeldalioMarkResourceProvider();

        private PopupItems _numberMarkPopupItems = new PopupItems(3, 4)
        {
            Width = 128,
            Height = 111,
        };
        private PopupItems _colorMarkPopupItems = new PopupItems(2, 4)
        {
            Width = 128,
            Height = 86,
        };

        public MarkManagement()
        {
            // Order matters: InitBar reads row count from markGridViewModel, which InitControls
            // creates, and InitPopup assigns the popup view models that InitControls creates.
            InitializeComponent();
            InitControls();
            InitBar();
            InitPopup();
        }

        private void InitControls()
        {
            popup.PreviewMouseDown += BatchOnMouseDown;
            BatchChangeButton.SetContentKey("SecurityGrid.BatchChangeMark");
            markGridViewModel = new MarkGridManagerViewModel(_resourceProvider);
            _numberPopupViewModel = new NumberPopupItemsViewModel(_resourceProvider, "SecurityGrid.Number");
            _colorPopupViewModel = new ColorPopupItemsViewModel(_resourceProvider, "SecurityGrid.Color");
            PreControlDataGrid.DataContext = markGridViewModel;
            PreControlDataGrid.RowHeight = 30;
            markGridViewModel.ShowNumberPopup += ShowNumberPopupItem;
            markGridViewModel.ShowColorPopup += ShowColorPopupItem;
            // The event carries the selection count, so the batch change button is enabled only
            // while at least one row is selected.
            markGridViewModel.SelectedNumberChanged += (e) =>
            {
                int count = e;
                BatchChangeButton.IsEnabled = count > 0;
            };
            _checkMenu.number_check.active_number = -1;
            _checkMenu.color_check.active_color = -1;
        }

        private void InitBar()
        {
            GridScrollBar.DataContext = manager;
            GridScrollBar.Orientation = Orientation.Vertical;
            GridScrollBar.SmallChange = 1;
            // These bindings resolve against manager through the DataContext set above; only the
            // value binding is two-way, so dragging the thumb writes back scroll_value.
            Binding bind = new Binding("m_visible");
            GridScrollBar.SetBinding(VisibilityProperty, bind);
            bind = new Binding("scroll_value") { Mode = BindingMode.TwoWay };
            GridScrollBar.SetBinding(ScrollBar.ValueProperty, bind);
            bind = new Binding("portview_size");
            GridScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, bind);
            bind = new Binding("max_value");
            GridScrollBar.SetBinding(ScrollBar.MaximumProperty, bind);
            GridScrollBar.LayoutUpdated += OnLayoutUpdated;
            GridScrollBar.ValueChanged += Vertical_bar_ValueChanged;
            // Twelve rows fit the viewport, so the maximum is row count minus 12; with 30 rows the
            // maximum is 18 and the last position shows rows 18 to 29.
            manager.max_value = markGridViewModel.GetGridRowNumber() - 12;
            manager.m_visible = Visibility.Visible;
            manager.portview_size = 12;
            manager.scroll_value = 0;
        }

        private void InitPopup()
        {
            _numberMarkPopupItems.DataContext = _numberPopupViewModel;
            // Picking an item closes its popup; the LostFocus handlers below close them as well.
            _numberMarkPopupItems.SelectedChanged += (sender) => { numberControlPopup.IsOpen = false; };
            _colorMarkPopupItems.DataContext = _colorPopupViewModel;
            _colorMarkPopupItems.SelectedChanged += (sender) =>
            {
                colorControlPopup.IsOpen = false;
            };
            colorControlPopup.ContentPanel = _colorMarkPopupItems;
            numberControlPopup.ContentPanel = _numberMarkPopupItems;
            colorControlPopup.LostFocus += (object sender, RoutedEventArgs e) =>
            {
                colorControlPopup.IsOpen = false;
            };
            numberControlPopup.LostFocus += (object sender, RoutedEventArgs e) =>
            {
                numberControlPopup.IsOpen = false;
            };
        }

        private void ShowColorPopupItem(object sender, MouseButtonEventArgs e, ColumnCreate columnCreate)
        {
            // The clicked icon's Tag carries the row's Security, and its current color mark is
            // loaded so the picker is primed for that security.
            _colorPopupViewModel.security = (sender as WeldalioIconConst).Tag as Security;
            _colorPopupViewModel.SelectColorMark =
                WidgetPluginService.MarkManager.GetColorMarkInfo(_colorPopupViewModel.security);
            // Sends a usage action with a fixed id and two label strings before the popup opens.
            WeldalioBratenor.Current.SendActionNew(25286, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown, new string[] { "管理标记", "颜色标记" });
            FrameworkElement target = sender as FrameworkElement;
            OpenPopup(colorControlPopup, target, columnCreate);
        }

        /// <summary>
        /// Shared opener for both pickers: places the popup under the clicked icon, highlights the
        /// surrounding cell border while it is open, and arranges for the border to be
        /// unhighlighted when it closes.
        /// </summary>
        private void OpenPopup(WeldalioControlPopup popup, FrameworkElement frameworkElement, ColumnCreate columnCreate)
        {
            // Closing both first means at most one mark popup is visible at a time.
            colorControlPopup.IsOpen = false;
            numberControlPopup.IsOpen = false;
            popup.SetPlacementTarget(frameworkElement);
            popup.StaysOpen = false;
            popup.ArrowPos = PositionType.BottomRight;
            popup.Placement = PlacementMode.Bottom;
            popup.SpliterLineVisibility = Visibility.Collapsed;
            // The nearest Border around the icon is the cell border that SetBorderCheck highlights
            // and the Closed handler later clears.
            var parent = frameworkElement.get_nearest_parent_with_type<Border>();
            frameworkElement.Focus();
            popup.IsOpen = true;
            columnCreate.SetBorderCheck(parent);
            // Detaching the previous handler from both popups stops a later close from also
            // touching a border from an earlier click.
            if (popupClosedHandler != null)
            {
                colorControlPopup.Closed -= popupClosedHandler;
                numberControlPopup.Closed -= popupClosedHandler;
            }

            // The lambda captures this call's columnCreate and parent, which is why it is replaced
            // on every open instead of being attached once.
            popupClosedHandler = (sender, e) => { columnCreate.SetBorderUncheck(parent); };
            popup.Closed += popupClosedHandler;
            popup.HorizontalOffset = -72;
        }

        private void ShowNumberPopupItem(object sender, MouseButtonEventArgs e, ColumnCreate columnCreate)
        {
            _numberPopupViewModel.security = (sender as WeldalioIconConst).Tag as Security;
            _numberPopupViewModel.SelectNumberMark =
                WidgetPluginService.MarkManager.GetNumberMarkInfo(_numberPopupViewModel.security);
            WeldalioBratenor.Current.SendActionNew(25287, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown, new string[] { "管理标记", "数字标记" });
            FrameworkElement target = sender as FrameworkElement;
            OpenPopup(numberControlPopup, target, columnCreate);
        }

        /// <summary>
        /// Runs after each layout pass until the scroll bar's track, thumb and a repeat button
        /// exist, then detaches itself; it changes nothing else.
        /// </summary>
        private void OnLayoutUpdated(object o, EventArgs e)
        {
            if (GridScrollBar.Track != null && GridScrollBar.Track.Thumb != null)
            {
                if (GridScrollBar.Track.IncreaseRepeatButton != null)
                {
                    GridScrollBar.LayoutUpdated -= OnLayoutUpdated;
                }

                if (GridScrollBar.Track.DecreaseRepeatButton != null)
                {
                    GridScrollBar.LayoutUpdated -= OnLayoutUpdated;
                }
            }
        }

        /// <summary>
        /// Preview handler for presses inside the batch menu popup. GetSeclectLabel maps the press
        /// to a label whose Tag is a check_info holding a mark kind and an index into the manager's
        /// valid mark list; nothing is written when no such label was hit or no security is
        /// selected.
        /// </summary>
        private void BatchOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25288, WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown, new string[] { "管理标记", "批量修改标记" });
            var obj = _checkMenu.GetSeclectLabel(e);
            var type = obj?.Tag as check_info;
            bool isColorCancelAll = false;
            if (type != null)
            {
                if (markGridViewModel?.SelectSecurities.Count > 0)
                {
                    // Copies of the manager's valid mark lists, indexed by the entry's m_index.
                    var validateNumberMark = new List<NumberMark>(WidgetPluginService.MarkManager.ValidateNumberMarks);
                    var validateColorMark = new List<ColorMark>(WidgetPluginService.MarkManager.ValidateColorMarks);
                    // Example: a number entry with m_index 2 assigns the third valid number mark
                    // to every selected security in a single SetNumberMark call.
                    if (type.m_type == check_type.number && type.m_index != -1)
                    {
                        var numberDic = markGridViewModel?.SelectSecurities.ToDictionary(item => item,
                            item => validateNumberMark[type.m_index]);
                        WidgetPluginService.MarkManager?.SetNumberMark(numberDic);
                    }
                    else if (type.m_type == check_type.color && type.m_index != -1)
                    {
                        var colorDic = markGridViewModel?.SelectSecurities.ToDictionary(item => item,
                            item => validateColorMark[type.m_index]);
                        WidgetPluginService.MarkManager?.SetColorMark(colorDic);
                    }
                    else if (type.m_type == check_type.cancelColor)
                    {
                        // Mapping each selected security to null clears its color mark.
                        var colorDic = markGridViewModel?.SelectSecurities.ToDictionary(item => item,
                            item => (ColorMark) null);
                        WidgetPluginService.MarkManager?.SetColorMark(colorDic);
                    }
                    else if (type.m_type == check_type.cancelNumber)
                    {
                        var numberDic = markGridViewModel?.SelectSecurities.ToDictionary(item => item,
                            item => (NumberMark) null);
                        WidgetPluginService.MarkManager?.SetNumberMark(numberDic);
                    }
                    else if (type.m_type == check_type.cancelAll)
                    {
                        // Cancel-all clears sticky notes, color marks and number marks for the
                        // selection.
                        var colorDic = markGridViewModel?.SelectSecurities.ToDictionary(item => item,
                            item => (ColorMark) null);
                        var numberDic = markGridViewModel?.SelectSecurities.ToDictionary(item => item,
                            item => (NumberMark) null);
                        markGridViewModel?.CancleAllStickyNoteMark();
                        WidgetPluginService.MarkManager?.SetColorMark(colorDic);
                        WidgetPluginService.MarkManager?.SetNumberMark(numberDic);
                    }

                    // Runs for any hit label once at least one security is selected, after the
                    // marks have been written.
                    _checkMenu.ChangeColorAndSaveFile(type, isColorCancelAll);
                }
            }
        }

        /// <summary>
        /// Opens the batch menu under BatchChangeButton; StaysOpen false closes it on an outside
        /// click, and the MouseDown handler closes it on an inside click, which comes after
        /// BatchOnMouseDown's PreviewMouseDown has already handled the press.
        /// </summary>
        private void ShowSetMarkMenu(object sender, RoutedEventArgs e)
        {
            if (popup.Child == null)
            {
                popup.Child = _checkMenu;
            }

            popup.MouseDown += (a, b) => { popup.IsOpen = false; };

            popup.Child = _checkMenu;
            popup.PlacementTarget = BatchChangeButton;
            popup.Placement = PlacementMode.Bottom;
            popup.StaysOpen = false;
            popup.IsOpen = true;
        }

        /// <summary>
        /// Builds a bordered label for use as a menu entry; hovering swaps its foreground between
        /// C4 and C2, and clicking opens a new MarkManagement in a modal 680 by 500 window owned by
        /// the main window.
        /// </summary>
        public static Border ManagerMarkItem()
        {
            Border labelBorder = new Border()
            {
                Margin = new Thickness(12, 8, 0, 8),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            Label label1 = ControlsHelper.CreateResourceLabel("SecurityGrid.ManagerMark");
            label1.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                (sender as Label).SetForegroundKey(BrushKeys.C4);
            };
            label1.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                (sender as Label).SetForegroundKey(BrushKeys.C2);
            };
            labelBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
            labelBorder.SetBorderBrushKey(BrushKeys.L2);
            // The show event is sent each time the item is built, not when it is clicked.
            WeldalioBratenor.Current.SendShow(25290, new string[] { "管理标记" });
            label1.MouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                // The path lookup only feeds the usage action; any exception is logged and
                // reported, and the window still opens.
                try
                {
                    if (BratenorData.FirstNavigationPathNodes.TryGetValue(BratenorData.GetCurPath(0), out var info))
                    {
                        WeldalioBratenor.Current.SendActionNew(25289, WeldalioBratenor.NoneKey,
                            WeldalioBratenor.LeftButtonDown, new string[] { info.DisplayName, "右键菜单", "标记", "管理标记" });
                    }
                }
                catch (Exception exception)
                {
                    Logger.Info(string.Format("获取一级Tab出错{0}", exception), true);
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo("MarkManagement",
                                                       "ManagerMarkItem", "发送埋点"),
                        exception);
                }

                var markManagerWindow = new WeldalioWindow(false, false)
                {
                    Name = "MarkManageWindow",
                    Width = 680,
                    Height = 500,
                    Padding = new Thickness(0),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Owner = Application.Current.MainWindow
                };
                MarkManagement content = new MarkManagement();
                markManagerWindow.Content = content;
                markManagerWindow.EnableEscapeQuit();
                markManagerWindow.SetTitleContentByKey("SecurityGrid.ManagerMark");
                // The maximize and minimize buttons are hidden once the window has loaded.
                markManagerWindow.Loaded += (a, f) =>
                {
                    markManagerWindow.MaximizeButton.Visibility = Visibility.Collapsed;
                    markManagerWindow.MinimizeButton.Visibility = Visibility.Collapsed;
                };
                // Closing the window calls the content's Close, which passes on to the grid view
                // model's Close.
                markManagerWindow.Closed += (i, j) => { content.Close(); };
                // ShowDialog blocks until the user closes the window.
                markManagerWindow.ShowDialog();
            };
            labelBorder.Child = label1;
            return labelBorder;
        }

        private void Close()
        {
            markGridViewModel?.Close();
        }

        /// <summary>
        /// Moves three rows from the first visible row, clamped to 0 and max_value; with first row
        /// 5 and max 18, scrolling down gives 8, and scrolling up from row 2 gives 0. The new
        /// scroll_value reaches the bar through the two-way binding, and its ValueChanged then
        /// scrolls the grid.
        /// </summary>
        private void GridScrollViewerOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var currentIndex = GetFirstVisibleRowIndex();
            if (e.Delta > 0)
            {
                manager.scroll_value = currentIndex - 3 > 0 ? currentIndex - 3 : 0;
            }
            else
            {
                manager.scroll_value = currentIndex + 3 < manager.max_value ? currentIndex + 3 : manager.max_value;
            }
        }

        private ScrollViewer GetDataGridScrollViewer()
        {
            var child = VirtualTreeHelpers.GetVisualChild<ScrollViewer>(PreControlDataGrid);
            return child;
        }

        /// <summary>
        /// The vertical offset is truncated to an int and used by callers as the first visible row
        /// index; -1 is returned when no ScrollViewer is found in the grid's visual tree, which the
        /// clamps in the callers bring back into range.
        /// </summary>
        private int GetFirstVisibleRowIndex()
        {
            var scrollViewer = GetDataGridScrollViewer();
            if (scrollViewer != null)
            {
                return (int) scrollViewer.VerticalOffset;
            }
            return -1;
        }

        /// <summary>
        /// Up and Down move one row and PageUp and PageDown move eleven, with the same clamp as the
        /// wheel; at row 15 with max 18, PageDown gives 18.
        /// </summary>
        private void GridScrollViewOnKeyDown(object sender, KeyEventArgs e)
        {
            var currentIndex = GetFirstVisibleRowIndex();
            if (e.Key == Key.Up)
            {
                manager.scroll_value = currentIndex - 1 > 0 ? currentIndex - 1 : 0;
            }
            else if (e.Key == Key.Down)
            {
                manager.scroll_value = currentIndex + 1 < manager.max_value ? currentIndex + 1 : manager.max_value;
            }
            else if (e.Key == Key.PageUp)
            {
                manager.scroll_value = currentIndex - 11 > 0 ? currentIndex - 11 : 0;
            }
            else if (e.Key == Key.PageDown)
            {
                manager.scroll_value = currentIndex + 11 < manager.max_value ? currentIndex + 11 : manager.max_value;
            }
        }

        private void Vertical_bar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollViewer data_grid_scroll_viewer = GetDataGridScrollViewer();
            // Scrolling is skipped when the grid's offset is already within 0.1 of the new bar
            // value.
            if (Math.Abs(data_grid_scroll_viewer.VerticalOffset - e.NewValue) > 0.1)
            {
                data_grid_scroll_viewer.ScrollToVerticalOffset(e.NewValue);
            }
        }
    }
}
