/*
 * Provides the editor for choosing which line tools appear on the toolbar. The upper list holds
 * the current custom set and the lower list holds every tool that has a geometry. The two
 * ObservableCollections are bound as ItemsSource, so collection changes show up directly in the
 * lists. Tools are added or removed with the plus/minus icons, or dragged. On mouse down,
 * MainBorder captures the mouse and a popup copy of the icon follows the pointer. Mouse moves
 * reorder the custom list or slide a placeholder copy (_hiddenIcon) through it. Mouse up commits
 * or discards that placeholder. The drag handlers share state through _selectedIcon and
 * _hiddenIcon.
 */
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public partial class DrawlineCustomToolControl : UserControl
    {
        /// <summary>
        /// The tools currently chosen for the toolbar, in toolbar order. Dragging reorders this
        /// collection in place.
        /// </summary>
        private ObservableCollection<CustomDragIconModel> _customSelectedIconCollection = new ObservableCollection<CustomDragIconModel>();

        public ObservableCollection<CustomDragIconModel> CustomSelectedToolCollection
        {
            get { return _customSelectedIconCollection; }
            set { _customSelectedIconCollection = value; }
        }

        /// <summary>
        /// Every line tool that has a geometry. IsChecked marks the tools that are in the custom
        /// set.
        /// </summary>
        private ObservableCollection<CustomDragIconModel> _allIconCollection = new ObservableCollection<CustomDragIconModel>();

        public ObservableCollection<CustomDragIconModel> AllIconCollection
        {
            get { return _allIconCollection; }
            set { _allIconCollection = value; }
        }

        /// <summary>
        /// Both collections are filled before being bound, so each list appears with its content on
        /// first layout.
        /// </summary>
        public DrawlineCustomToolControl()
        {
            InitializeComponent();
            LoadCustomToolIconCollection();
            LoadAllToolIconCollection();
            CustomToolList.ItemsSource = CustomSelectedToolCollection;
            AllToolList.ItemsSource = AllIconCollection;
        }

        /// <summary>
        /// Removes a tool from the custom set only while more than 3 are in it, so the set never
        /// drops below 3. Otherwise a tip is shown to the right of the icon.
        /// </summary>
        private void MinusTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is WeldalioIcon)
            {
                WeldalioIcon weldalioIcon = (sender as WeldalioIcon);
                if (this.CustomSelectedToolCollection.Count > 3)
                {
                    CustomDragIconModel model = weldalioIcon.DataContext as CustomDragIconModel;
                    model.IsSelected = false;
                    model.IsChecked = false;
                    this.CustomSelectedToolCollection.Remove(model);
                    // The custom entry is a separate copy of the full-list model, so the match is
                    // by NameKey. That entry is unchecked to show the tool is available again.
                    foreach (CustomDragIconModel selectedModel in AllIconCollection)
                    {
                        if (selectedModel.NameKey == model.NameKey)
                        {
                            selectedModel.IsChecked = false;
                            e.Handled = true;
                            break;
                        }
                    }
                }
                else
                {
                    TippBox.Show("", "至少选择3个画线类型", sender as UIElement, PlacementMode.Right, 1);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Size of the start/end angles given to custom-set icons. Each icon gets +6/−6 or −6/+6
        /// depending on its position.
        /// </summary>
        private int shakeAngle = 6;

        /// <summary>
        /// Marks the full-list tool as checked and appends a new model built from it, so the two
        /// lists never share an instance. The new entry always gets +6/−6 angles.
        /// </summary>
        private void AddTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is WeldalioIcon)
            {
                CustomDragIconModel model = (sender as WeldalioIcon).DataContext as CustomDragIconModel;
                model.IsChecked = true;
                CustomDragIconModel newModel = new CustomDragIconModel(model.ChineseName, model.NameKey);
                newModel.GeometryValue = model.GeometryValue;
                newModel.IsSelected = false;
                newModel.StartAngle = shakeAngle;
                newModel.EndAngle = -shakeAngle;
                this.CustomSelectedToolCollection.Add(newModel);
                e.Handled = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds the custom set from CustomDrawlinesKeys. A key is kept only if it has both a
        /// display name and a geometry.
        /// </summary>
        private void LoadCustomToolIconCollection()
        {
            this.CustomSelectedToolCollection.Clear();
            int i = 1;
            foreach (string key in DrawlineConfigSetting.CustomDrawlinesKeys)
            {
                string chinesename = "";
                string nameGeometry = "";
                if (DrawlineConfigSetting.AllZiZhuDic.TryGetValue(key, out chinesename) && DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(key, out nameGeometry))
                {
                    CustomDragIconModel model = new CustomDragIconModel(chinesename, key);
                    // The counter only advances for entries that are kept, so neighbours
                    // alternate. The first entry gets −6/+6, the second +6/−6, and so on.
                    if (i % 2 == 0)
                    {
                        model.StartAngle = shakeAngle;
                        model.EndAngle = -shakeAngle;
                    }
                    else
                    {
                        model.StartAngle = -shakeAngle;
                        model.EndAngle = shakeAngle;
                    }
                    // The geometry dictionary gives a resource key. The actual Geometry comes from
                    // the application resources.
                    model.GeometryValue = (System.Windows.Media.Geometry)Application.Current.Resources[nameGeometry];
                    this.CustomSelectedToolCollection.Add(model);
                    i++;
                }
            }
        }

        private void LoadAllToolIconCollection()
        {
            this.AllIconCollection.Clear();
            foreach (KeyValuePair<string, string> kv in DrawlineConfigSetting.AllZiZhuDic)
            {
                string nameGeometry = "";
                if (DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(kv.Key, out nameGeometry))
                {
                    CustomDragIconModel model = new CustomDragIconModel(kv.Value, kv.Key);
                    // Tools already in the saved custom set start checked in the full list.
                    if (DrawlineConfigSetting.CustomDrawlinesKeys.Contains(kv.Key))
                    {
                        model.IsChecked = true;
                    }
                    model.GeometryValue = (System.Windows.Media.Geometry)Application.Current.Resources[nameGeometry];
                    this.AllIconCollection.Add(model);
                }
            }
        }

        /// <summary>
        /// When set, the next move with the left button pressed only clears the flag and does
        /// nothing else.
        /// </summary>
        private bool _isIconMouseDown = false;

        /// <summary>
        /// Starts dragging an item that is already in the custom set. IsSelected marks it as the
        /// item being dragged. The capture on MainBorder lets move and up events reach this control
        /// even when the pointer leaves the item.
        /// </summary>
        private void CustomDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border)
            {
                CustomDragIconModel selectedIcon = (sender as Border).DataContext as CustomDragIconModel;
                if (selectedIcon != null)
                {
                    selectedIcon.IsSelected = true;
                    _selectedIcon = selectedIcon;
                    SetPopupChild(selectedIcon.GeometryValue);
                    DrawlineIconPopup.IsOpen = true;
                    MainBorder.CaptureMouse();
                }
            }
        }

        /// <summary>
        /// Starts dragging from the full list. The tool is checked at once, and DealMouseUp may
        /// undo that if the drop lands outside the custom list.
        /// </summary>
        private void AllDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DockPanel)
            {
                CustomDragIconModel selectedIcon = (sender as DockPanel).DataContext as CustomDragIconModel;
                if (selectedIcon != null)
                {
                    selectedIcon.IsChecked = true;
                    _selectedIcon = selectedIcon;
                    SetPopupChild(selectedIcon.GeometryValue);
                    DrawlineIconPopup.IsOpen = true;
                    MainBorder.CaptureMouse();
                }
            }
        }

        /// <summary>
        /// Acts only while a drag popup is open. It commits or discards the drop and then always
        /// closes the popup and releases the capture taken on mouse down.
        /// </summary>
        private void MainBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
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

        /// <summary>
        /// The model being dragged. It is set on mouse down and cleared in DealMouseUp.
        /// </summary>
        private CustomDragIconModel _selectedIcon;

        private void MainBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && _selectedIcon != null)
            {
                if (_isIconMouseDown)
                {
                    _isIconMouseDown = false;
                    return;
                }
                if (!DrawlineIconPopup.IsOpen)
                {
                    DrawlineIconPopup.IsOpen = true;
                }
                // The popup is placed 21 px left of and 11 px above the pointer, relative to
                // MainBorder, so it moves with the pointer.
                Point point = System.Windows.Input.Mouse.GetPosition(MainBorder);
                DrawlineIconPopup.PlacementRectangle = new Rect(point.X - 21, point.Y - 11, 0, 0);
                DealMoveIcon();
            }
        }

        /// <summary>
        /// A placeholder copy of a full-list tool while it is dragged over the custom list. It
        /// stays in the collection if the drop lands inside the list.
        /// </summary>
        private CustomDragIconModel _hiddenIcon;

        /// <summary>
        /// Updates the custom list for the pointer position during a drag. The position is taken
        /// relative to CustomToolList so that GetMouseOverItem can map it to a grid cell.
        /// </summary>
        private void DealMoveIcon()
        {
            Point point = System.Windows.Input.Mouse.GetPosition(CustomToolList);
            if (IsStayItemsControl(point))
            {
                CustomDragIconModel item = GetMouseOverItem(point);
                if (item != null && _selectedIcon != null)
                {
                    // A custom-set item being dragged is moved to the hovered slot, which shifts
                    // the items in between.
                    if (CustomSelectedToolCollection.Contains(_selectedIcon))
                    {
                        if (CustomSelectedToolCollection.IndexOf(_selectedIcon) != CustomSelectedToolCollection.IndexOf(item))
                        {
                            CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_selectedIcon), CustomSelectedToolCollection.IndexOf(item));
                        }
                    }
                    else
                    {
                        // A new placeholder is inserted before the hovered item when there is none
                        // yet, when it belongs to a different tool, or when leaving the list
                        // removed it. Otherwise the existing placeholder is moved.
                        if (_hiddenIcon == null || _hiddenIcon.NameKey != _selectedIcon.NameKey || !CustomSelectedToolCollection.Contains(_hiddenIcon))
                        {
                            _hiddenIcon = new CustomDragIconModel(_selectedIcon.ChineseName, _selectedIcon.NameKey);
                            _hiddenIcon.GeometryValue = _selectedIcon.GeometryValue;
                            _hiddenIcon.IsSelected = true;
                            _hiddenIcon.StartAngle = shakeAngle;
                            _hiddenIcon.EndAngle = -shakeAngle;
                            CustomSelectedToolCollection.Insert(CustomSelectedToolCollection.IndexOf(item), _hiddenIcon);
                        }
                        else
                        {
                            CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_hiddenIcon), CustomSelectedToolCollection.IndexOf(item));
                        }
                    }
                }
            }
            else
            {
                // Leaving the list takes the placeholder out, and a later re-entry inserts a new
                // one.
                if (_hiddenIcon != null && CustomSelectedToolCollection.Contains(_hiddenIcon))
                {
                    CustomSelectedToolCollection.Remove(_hiddenIcon);
                    _hiddenIcon = null;
                }
            }
            CustomToolList.TranslatePoint(new Point(0, 0), CustomToolList);
        }

        /// <summary>
        /// Finishes a drag using the drop position. A placeholder dropped inside the list becomes a
        /// normal entry, and a drop outside removes it. Both fields are then cleared for the next
        /// drag.
        /// </summary>
        private void DealMouseUp()
        {
            Point point = System.Windows.Input.Mouse.GetPosition(CustomToolList);
            if (IsStayItemsControl(point))
            {
                if (_hiddenIcon != null)
                {
                    // The placeholder stays in the collection. Its IsSelected is cleared so it
                    // shows as an ordinary entry, and the source tool stays checked.
                    _selectedIcon.IsChecked = true;
                    _hiddenIcon.IsSelected = false;
                }
                else
                {
                    _selectedIcon.IsChecked = false;
                }
            }
            else
            {
                if (_hiddenIcon != null && CustomSelectedToolCollection.Contains(_hiddenIcon))
                {
                    CustomSelectedToolCollection.Remove(_hiddenIcon);
                }
                // Dropping outside the list undoes the IsChecked set on mouse down for a tool from
                // the full list, unless that tool is already in the custom list. Any placeholder is
                // discarded.
                _selectedIcon.IsChecked = !CustomSelectedToolCollection.Contains(_selectedIcon) && CustomSelectedToolCollection.Any(m => m.NameKey == _selectedIcon.NameKey);
            }
            _hiddenIcon = null;
            _selectedIcon = null;
        }

        /// <summary>
        /// True when the point lies within the list bounds. The left edge allows 5 px outside the
        /// list, and the edges count as inside.
        /// </summary>
        private bool IsStayItemsControl(Point point)
        {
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

        /// <summary>
        /// Maps a point to a custom-set item, assuming a grid of 37×35 px cells with 12 per row,
        /// numbered from 1. For example, (80, 40) gives column 80/37+1 = 3 and row 40/35+1 = 2, so
        /// index (2−1)·12+3 = 15.
        /// </summary>
        private CustomDragIconModel GetMouseOverItem(Point point)
        {
            double x = point.X;
            double y = point.Y;

            int columnIndex = (int)x / 37 + 1;

            int rowIndex = (int)y / 35 + 1;

            //把itemsSource的下标index放入字典,从1开始
            Dictionary<int, CustomDragIconModel> dic = new Dictionary<int, CustomDragIconModel>();
            int i = 1;
            foreach (CustomDragIconModel iconModel in CustomSelectedToolCollection)
            {
                dic.Add(i, iconModel);
                i++;
            }

            //每行12个item，横坐标 1， 2， 3， ...12
            int columnCount = 12;
            int mouseOverItemIndex = (rowIndex - 1) * columnCount + columnIndex;
            if (dic.ContainsKey(mouseOverItemIndex))
            {
                return dic[mouseOverItemIndex];
            }
            else
            {
                // Past the end of the list, a point in the last row or the row after a full last
                // row returns the last item. A lower row returns null. For example, with 15 items,
                // row 2 column 10 gives index 22; row 2 is not greater than 15/12+1 = 2, so item
                // 15 is returned.
                if (mouseOverItemIndex > dic.Count)
                {
                    if (rowIndex > dic.Count / columnCount + 1)
                    {
                        return null;
                    }
                    else
                    {
                        return dic[dic.Count];
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// A new button is built for each drag to act as the popup's drag image, sized like a
        /// toolbar button with a 14×14 icon.
        /// </summary>
        private void SetPopupChild(System.Windows.Media.Geometry geometry)
        {
            SimpleSvgButton newDragBtn = new SimpleSvgButton()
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
            DrawlineIconPopup.Child = newDragBtn;
        }
    }
}
