/*
 * Lets the user build and reorder a selected set of draw-line tools from a full catalogue, each
 * held as an observable collection of CustomDragIconModel bound to its own item list. Entries in
 * the two collections are separate objects matched by DrawlineTypeKey, and an all-tools entry's
 * IsChecked marks that its tool is in the selected set. Minus and add buttons remove or append
 * entries directly. Pressing an icon in either list starts a drag: MouseHandle opens a popup and
 * captures the mouse on MainBorder, MainBorder_MouseMove moves the popup and calls DealMoveIcon,
 * and the mouse-up handler calls DealMouseUp before closing the popup and releasing capture.
 * _selectedIcon and _hiddenIcon carry the drag's state between these calls.
 */
using Weldalio.Business;
using Weldalio.DrawLineLib.UIControl;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineLib
{
    public partial class DrawlineCustomToolControl : UserControl
    {
        /// <summary>
        /// When true, the next drag move is swallowed once and the flag is cleared, so no popup is
        /// shown for that move.
        /// </summary>
        private bool _isIconMouseDown;
        /// <summary>
        /// _selectedIcon is the icon being dragged, set in MouseHandle and cleared in DealMouseUp.
        /// _hiddenIcon is the placeholder copy that DealMoveIcon inserts into the selected list
        /// while an all-tools icon is dragged over it.
        /// </summary>
        private CustomDragIconModel? _selectedIcon, _hiddenIcon;
        /// <summary>
        /// Used as StartAngle/EndAngle with opposite signs; neighbouring items loaded into the
        /// selected list get mirrored values.
        /// </summary>
        private const int shakeAngle = 6;

        /// <summary>
        /// Holds copies, not the all-tools objects themselves, so membership is tested by
        /// DrawlineTypeKey rather than by reference.
        /// </summary>
        public ObservableCollection<CustomDragIconModel> CustomSelectedToolCollection { get; set; } = new ObservableCollection<CustomDragIconModel>();
        public ObservableCollection<CustomDragIconModel> AllIconCollection { get; set; } = new ObservableCollection<CustomDragIconModel>();
        public DrawlineCustomToolControl()
        {
            InitializeComponent();
            LoadCustomToolIconCollection();
            LoadAllToolIconCollection();
            // The collections are filled before being bound; because they are observable, later
            // Add/Remove/Move calls still reach the lists.
            CustomToolList.ItemsSource = CustomSelectedToolCollection;
            AllToolList.ItemsSource = AllIconCollection;
            InitDataModel();
        }

        private void InitDataModel()
        {
            DrawlineCustomToolModel viewModel = new DrawlineCustomToolModel();
            DataContext = viewModel;
        }

        private void MinusTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is WeldalioIcon)
            {
                // The selected list can shrink only while it holds more than 3 tools; at 3 or
                // fewer the tip is shown instead and nothing is removed.
                if (CustomSelectedToolCollection.Count > 3)
                {
                    WeldalioIcon? minusIcon = sender as WeldalioIcon;
                    CustomDragIconModel? customIcon = minusIcon?.DataContext as CustomDragIconModel;
                    if (customIcon != null)
                    {
                        customIcon.IsSelected = false;
                        customIcon.IsChecked = false;
                        CustomSelectedToolCollection.Remove(customIcon);
                        // The removed entry is a copy, so the matching all-tools entry is found by
                        // key and unchecked there.
                        var item = AllIconCollection.FirstOrDefault(item => item.DrawlineTypeKey == customIcon.DrawlineTypeKey);
                        if (item != null)
                        {
                            item.IsChecked = false;
                            e.Handled = true;
                        }
                    }
                } 
                else
                {
                    BusinessServices.Services?.WindowsService?.TipBoxShow("aipc_drawline_tip_tools_select", "", sender as UIElement, System.Windows.Controls.Primitives.PlacementMode.Right, 1);
                }
                e.Handled = true;
            }
        }

        private void AddTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WeldalioIcon? addIcon = sender as WeldalioIcon;
            if (addIcon != null)
            {
                CustomDragIconModel? customDragIcon = addIcon.DataContext as CustomDragIconModel;
                if (customDragIcon != null)
                {
                    customDragIcon.IsChecked = true;
                    // A new object is appended at the end rather than sharing the all-tools
                    // instance, keeping the selected and all-tools states independent.
                    CustomDragIconModel? item = new CustomDragIconModel(customDragIcon.DisplayNameKey, customDragIcon.DrawlineTypeKey);
                    item.GeometryValue  = customDragIcon.GeometryValue;
                    item.IsSelected = false;
                    // Added items always get +6/-6, not the alternating pattern used when loading.
                    item.StartAngle = shakeAngle;
                    item.EndAngle = -shakeAngle;
                    CustomSelectedToolCollection.Add(item);
                }
            }
            e.Handled = true;
        }

        private void CustomDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Border? border = sender as Border;
            if (border != null)
            {
                CustomDragIconModel? customDragIcon = border.DataContext as CustomDragIconModel;
                if (customDragIcon != null)
                {
                    MouseHandle(customDragIcon);
                }
            }
        }

        private void AllDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DockPanel? border = sender as DockPanel;
            if (border != null)
            {
                CustomDragIconModel? customDragIcon = border.DataContext as CustomDragIconModel;
                if (customDragIcon != null)
                {
                    MouseHandle(customDragIcon);
                }
            }
        }

        private void MouseHandle(CustomDragIconModel customDragIcon)
        {
            // Marked checked at press; DealMouseUp recomputes IsChecked when the drag ends.
            customDragIcon.IsChecked = true;
            _selectedIcon = customDragIcon;
            SetPopupChild(customDragIcon.GeometryValue);
            DrawlineIconPopup.IsOpen = true;
            // Capture makes MainBorder receive move and up events even when the pointer leaves it,
            // so a release outside the list still ends the drag and closes the popup.
            MainBorder.CaptureMouse();
        }

        private void MainBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse-ups that were not part of a drag (popup closed) are ignored.
            if (DrawlineIconPopup.IsOpen)
            {
                if (_selectedIcon != null)
                {
                    _selectedIcon.IsSelected = false;
                    DealMouseUp();
                }
                DrawlineIconPopup.IsOpen = false;
                MainBorder.ReleaseMouseCapture();
            }
        }

        private void MainBorder_MouseMove(object sender, MouseEventArgs e)
        {
            // Only drags with the left button held and an icon picked in MouseHandle are tracked.
            if (e.LeftButton == MouseButtonState.Pressed && _selectedIcon != null)
            {
                //鼠标松开时的那次鼠标移动，不触发popup
                if (_isIconMouseDown)
                {
                    _isIconMouseDown = false;
                    return;
                }

                //显示popup
                if (!DrawlineIconPopup.IsOpen)
                {
                    DrawlineIconPopup.IsOpen = true;
                }
                // Position is relative to MainBorder, the popup's coordinate space. Example:
                // cursor at (100, 50) places the popup rectangle at (79, 39).
                Point currentPosition = Mouse.GetPosition(MainBorder);
                //修改popup点位，使popup跟随鼠标移动
                DrawlineIconPopup.PlacementRectangle = new Rect(currentPosition.X - 21, currentPosition.Y - 11, 0, 0);
            
                // Reordering and placeholder handling follow each move, so the list previews the
                // drop while the drag is in progress.
                DealMoveIcon();
            }
        }

        private void LoadCustomToolIconCollection()
        {
            CustomSelectedToolCollection.Clear();
            // i counts only items actually added, so the sign alternation follows visible
            // positions: item 1 gets -6/+6, item 2 gets +6/-6.
            int i = 1;
            foreach (string drawlineTypeKey in DrawlineConfigSetting.CustomDrawlinesKeys)
            {
                string displayText, drawlineTypeNmae;
                // Keys missing from either dictionary are skipped, so the selected list may hold
                // fewer tools than CustomDrawlinesKeys lists.
                if (DrawlineConfigSetting.AllZiZhuDic.TryGetValue(drawlineTypeKey, out displayText) && DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(drawlineTypeKey, out drawlineTypeNmae))
                {
                    var item = new CustomDragIconModel(displayText, drawlineTypeKey);
                    item.StartAngle = i % 2 == 0 ? shakeAngle : -shakeAngle;
                    item.EndAngle = i % 2 == 0 ? -shakeAngle : shakeAngle;
                    // The geometry is looked up by name in the application resources; the cast
                    // fails if that resource is not a Geometry.
                    item.GeometryValue = (Geometry) Application.Current.Resources[drawlineTypeNmae];
                    CustomSelectedToolCollection.Add(item);
                    i++;
                }
            }
        }

        private void LoadAllToolIconCollection()
        {
            AllIconCollection.Clear();
            // The order of the all-tools list follows the enumeration order of AllZiZhuDic.
            foreach (KeyValuePair<string, string> kv in DrawlineConfigSetting.AllZiZhuDic)
            {
                string drawlineTypeName;
                if (DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(kv.Key, out drawlineTypeName))
                {
                    var item = new CustomDragIconModel(kv.Value, kv.Key);
                    // Pre-checks the all-tools entries already in the selected set, matching the
                    // initial contents of CustomSelectedToolCollection.
                    if (DrawlineConfigSetting.CustomDrawlinesKeys.Contains(kv.Key)) {
                        item.IsChecked = true;
                    }
                    item.GeometryValue = (Geometry)Application.Current.Resources[drawlineTypeName];
                    AllIconCollection.Add(item);
                }
            }
        }

        /// <summary>
        /// Dragging within the selected list reorders it with Move. Dragging an icon from the
        /// all-tools list inserts one placeholder copy at the hovered slot, unless the list already
        /// holds that tool. Later moves shift that same placeholder instead of inserting another,
        /// and leaving the list removes it.
        /// </summary>
        private void DealMoveIcon()
        {
            // Coordinates are taken relative to CustomToolList so GetMouseOverItem can map them to
            // grid cells.
            Point currentPoint = Mouse.GetPosition(CustomToolList);
            if (IsStayItemsControl(currentPoint))
            {
                CustomDragIconModel? mouseOverItem = GetMouseOverItem(currentPoint);
                if (mouseOverItem != null && _selectedIcon != null)
                {
                    if (CustomSelectedToolCollection.Contains(_selectedIcon))
                    {
                        // Hovering over the dragged item's own slot leaves the list unchanged.
                        if (CustomSelectedToolCollection.IndexOf(_selectedIcon) != CustomSelectedToolCollection.IndexOf(mouseOverItem))
                        {
                            CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_selectedIcon), CustomSelectedToolCollection.IndexOf(mouseOverItem));
                        }
                    }
                    else if (!CustomSelectedToolCollection.Any(t => t != _hiddenIcon && t.DrawlineTypeKey == _selectedIcon.DrawlineTypeKey))
                    {
                        if (_hiddenIcon != null && _hiddenIcon.DrawlineTypeKey == _selectedIcon.DrawlineTypeKey && CustomSelectedToolCollection.Contains(_hiddenIcon))
                        {
                            CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_hiddenIcon), CustomSelectedToolCollection.IndexOf(mouseOverItem));
                        }
                        else
                        {
                            _hiddenIcon = new CustomDragIconModel(_selectedIcon.DisplayNameKey, _selectedIcon.DrawlineTypeKey);
                            _hiddenIcon.GeometryValue = _selectedIcon.GeometryValue;
                            _hiddenIcon.IsSelected = true;
                            _hiddenIcon.StartAngle = shakeAngle;
                            _hiddenIcon.EndAngle = -shakeAngle;
                            // Insert at the hovered index puts the placeholder before the hovered
                            // item and shifts it and later items one slot right.
                            CustomSelectedToolCollection.Insert(CustomSelectedToolCollection.IndexOf(mouseOverItem), _hiddenIcon);
                        }                            
                    }
                }
            }
            else
            {
                if (_hiddenIcon != null && CustomSelectedToolCollection.Contains(_hiddenIcon))
                {
                    CustomSelectedToolCollection.Remove(_hiddenIcon);
                    _hiddenIcon = null;
                }
            }
            CustomToolList.TranslatePoint(new Point(0, 0), CustomToolList);
        }

        /// <summary>
        /// On release inside the list, a placeholder becomes the real entry: it stops shaking and
        /// the source is marked checked, which disables its add button. With no placeholder, or on
        /// release outside, where any placeholder is dropped, the source stays checked only if it
        /// is an all-tools icon whose tool is in the selected list. Both drag fields are then
        /// cleared for the next drag.
        /// </summary>
        private void DealMouseUp()
        {
            Point currentPoint = Mouse.GetPosition(CustomToolList);
            if (IsStayItemsControl(currentPoint))
            {
                if (_hiddenIcon != null)
                {
                    // _selectedIcon is non-null here because the only caller checks it first.
                    _selectedIcon.IsChecked = true;
                    _hiddenIcon.IsSelected = false;
                }     
                else
                {
                    // A dragged selected-list entry ends unchecked, since it is not in
                    // AllIconCollection.
                    _selectedIcon.IsChecked = AllIconCollection.Contains(_selectedIcon) && CustomSelectedToolCollection.Any(t => t.DrawlineTypeKey == _selectedIcon.DrawlineTypeKey);
                }
            }
            else
            {
                if (_hiddenIcon != null && CustomSelectedToolCollection.Contains(_hiddenIcon))
                {
                    CustomSelectedToolCollection.Remove(_hiddenIcon);
                }
                _selectedIcon.IsChecked = AllIconCollection.Contains(_selectedIcon) && CustomSelectedToolCollection.Any(t => t.DrawlineTypeKey == _selectedIcon.DrawlineTypeKey);
            }
            _hiddenIcon = null;
            _selectedIcon = null;
        }

        private bool IsStayItemsControl(Point point)
        {
            // Allows 5 px of slack left of the list; the right and bottom edges count as inside.
            if (point.X < -5 || point.X > CustomToolList.ActualWidth)
            {
                return false;
            }
            if (point.Y < 0 || point.Y > CustomToolList.ActualHeight)
            {
                return false;
            }
            return true;
        }

        private CustomDragIconModel? GetMouseOverItem(Point point)
        {
            double x = point.X;
            double y = point.Y;
            // Cells are 37 wide and 35 high, numbered from 1. Example: point (80, 40) gives column
            // 80/37+1 = 3 and row 40/35+1 = 2. A slightly negative X such as -4 truncates to 0 and
            // still maps to column 1.
            int width = (int)x / 37 + 1;
            int height = (int)y / 35 + 1;
            Dictionary<int, CustomDragIconModel> indexDic = new Dictionary<int, CustomDragIconModel>();
            int i = 1;
            foreach (var item in CustomSelectedToolCollection)
            {
                indexDic.Add(i, item);
                i++;
            }
            // Index = (row-1)*12 + column. Continuing the example: (2-1)*12+3 = 15, the 15th
            // selected item.
            int rowMaxCount = 12;
            int dicIndex = (height - 1) * rowMaxCount + width;
            if (indexDic.ContainsKey(dicIndex))
            {
                return indexDic[dicIndex];
            }
            // A point past the last item but not below the last occupied row resolves to the last
            // item, so a drop in the empty tail of the grid lands at the end. Example: with 14
            // items there are (14+11)/12 = 2 rows, so index 20 in row 2 returns item 14, while row 3
            // returns null.
            if (dicIndex > indexDic.Count)
            {
                // With an empty list the row limit is (0+11)/12 = 0, so every point returns null
                // and indexDic[0] is never read.
                if (height > (indexDic.Count + rowMaxCount - 1) / rowMaxCount)
                {
                    return null;
                }
                return indexDic[indexDic.Count];            
            }

            return null;
        }

        private void SetPopupChild(Geometry geometry)
        {
            // A new button showing the dragged icon's geometry is built for each drag and used as
            // the popup's content that follows the cursor.
            var weldalioSvgButton = new SimpleSvgButton()
            {
                MainBorderBackgroudKey = BrushKeys.F3,
                MainBorderWidth = 30,
                MainBorderHeight = 18,
                IconFillBrushKey = BrushKeys.C1,
                IconFillHoverBrushKey = BrushKeys.C1,
                IconWidth = 14,
                IconHeight = 14,
                MainIconGeometry = geometry
            };

            DrawlineIconPopup.Child = weldalioSvgButton;
        }
    }
}
