/*
 * Lets the user pick and order drawing-line tool icons by clicking plus and minus buttons or by
 * dragging icons, and keeps two lists in step. One is the chosen tools in order; the other is
 * every available tool, with a check flag marking those already chosen. A mouse-down on an icon
 * records it in _selectedIcon, shows a floating copy in a popup and captures the mouse on
 * MainBorder. Each move then reorders the chosen list or slides a placeholder copy through it. The
 * mouse-up commits or undoes the drop and clears the drag state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// DrawlineCustomToolControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrawlineCustomToolControl : UserControl
    {
        /// <summary>
        /// The chosen tools in display order; the constructor binds CustomToolList to this
        /// instance, so edits to its items show up in that list.
        /// </summary>
        public ObservableCollection<CustomDragIconModel> CustomSelectedToolCollection
        {
            get
            {
                return _customSelectedIconCollection;
            }
            set
            {
                _customSelectedIconCollection = value;
            }
        }

        /// <summary>
        /// Every tool that has both a display name and a geometry entry in DrawlineConfigSetting;
        /// IsChecked marks those also in the chosen list, matched by NameKey.
        /// </summary>
        public ObservableCollection<CustomDragIconModel> AllIconCollection
        {
            get
            {
                return _allIconCollection;
            }
            set
            {
                _allIconCollection = value;
            }
        }


        private bool _isIconMouseDown = false;


        /// <summary>
        /// The model being dragged, set on mouse-down and cleared in DealMouseUp; it can come from
        /// either list.
        /// </summary>
        private CustomDragIconModel _selectedIcon;

        /// <summary>
        /// Placeholder copy of a tool dragged from the full list, inserted into the chosen list
        /// while the pointer is over it; null when no such copy exists.
        /// </summary>
        private CustomDragIconModel _hiddenIcon;

        private ObservableCollection<CustomDragIconModel> _customSelectedIconCollection = new ObservableCollection<CustomDragIconModel>();

        private ObservableCollection<CustomDragIconModel> _allIconCollection = new ObservableCollection<CustomDragIconModel>();

        /// <summary>
        /// Magnitude in degrees of the start and end angles given to chosen icons; the sign
        /// alternates between neighbours.
        /// </summary>
        private int  shakeAngle = 6;

        public DrawlineCustomToolControl()
        {
            InitializeComponent();
            
            // Both collections are filled before being bound as ItemsSource, so each list starts
            // with its full contents.
            LoadCustomToolIconCollection();

            LoadAllToolIconCollection();

            CustomToolList.ItemsSource = CustomSelectedToolCollection;
            AllToolList.ItemsSource = AllIconCollection;

        }

        private void MinusTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(sender is WeldalioIcon icon)
            {

                // Removal happens only when more than 3 tools are chosen; otherwise a tip is shown
                // beside the clicked icon and nothing changes.
                if(CustomSelectedToolCollection.Count > 3)
                {
                    CustomDragIconModel model = icon.DataContext as CustomDragIconModel;
                    model.IsSelected = false;
                    model.IsChecked = false;
                    CustomSelectedToolCollection.Remove(model);
                    // The chosen entry is a separate instance from the one in the full list, so
                    // the matching entry is found by NameKey to clear its check mark.
                    foreach (CustomDragIconModel all in AllIconCollection)
                    {
                        if (all.NameKey == model.NameKey)
                        {
                            all.IsChecked = false;
                            e.Handled = true;
                            break;
                        }
                    }
                }
                else
                {
                    TippBox.Show("", "至少选择3个画线类型", sender as UIElement, System.Windows.Controls.Primitives.PlacementMode.Right);
                }
                
                e.Handled = true;
            }
        }

        private void AddTool_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is WeldalioIcon icon)
            {
                CustomDragIconModel model = icon.DataContext as CustomDragIconModel;
                // Marks the source entry as chosen, then adds a new model rather than the same
                // instance, so the two lists hold separate objects.
                model.IsChecked = true;

                CustomDragIconModel newModel = new CustomDragIconModel(model.ChineseName, model.NameKey);
                newModel.GeometryValue = model.GeometryValue;
                newModel.IsSelected = false;
                // Added icons always get +6 then -6, whatever their position.
                newModel.StartAngle = shakeAngle;
                newModel.EndAngle = -shakeAngle;
                CustomSelectedToolCollection.Add(newModel);
                e.Handled = true;

            }
            e.Handled = true;
        }

        /// <summary>
        /// Starts dragging an already chosen icon: it is flagged selected, its geometry goes into
        /// the popup, and the mouse is captured so MainBorder keeps getting move and up events even
        /// outside the lists.
        /// </summary>
        private void CustomDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(sender is Border)
            {
                if ((sender as Border).DataContext is CustomDragIconModel model)
                {
                    model.IsSelected = true;
                    _selectedIcon = model;
                    SetPopupChild(model.GeometryValue);
                    DrawlineIconPopup.IsOpen = true;
                    MainBorder.CaptureMouse();
                }
            }
        }

        private void AllDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DockPanel)
            {
                if ((sender as DockPanel).DataContext is CustomDragIconModel model)
                {
                    // A tool already in the chosen list cannot be dragged in again from the full
                    // list.
                    if (CustomSelectedToolCollection.Any(t => t.NameKey == model.NameKey))
                    {
                        return;
                    }
                    model.IsChecked = true;
                    _selectedIcon = model;
                    SetPopupChild(model.GeometryValue);
                    DrawlineIconPopup.IsOpen = true;
                    MainBorder.CaptureMouse();
                }
            }
        }

        /// <summary>
        /// Ends any drag. DealMouseUp must run before the popup closes and capture is released,
        /// because it still reads _selectedIcon and _hiddenIcon and then clears them.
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

        private void MainBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _selectedIcon != null)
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
                Point point = Mouse.GetPosition(MainBorder);
                // Places the popup at the pointer, moved 21 units left and 11 units up.
                DrawlineIconPopup.PlacementRectangle = new Rect(point.X - 21, point.Y - 11, 0, 0);

                // The move is handled only while the left button is down and a drag is in
                // progress.
                DealMoveIcon();
            }
        }

        private void LoadCustomToolIconCollection()
        {
            CustomSelectedToolCollection.Clear();

            int index = 1;
            // A key is used only if both dictionaries contain it. index grows only for added
            // items, so the angle sign alternates by position: the 1st item gets -6/+6, the 2nd
            // +6/-6.
            foreach (string key in DrawlineConfigSetting.CustomDrawlinesKeys)
            {
                string tmpValue;
                string tmpKey;
                if (DrawlineConfigSetting.AllZiZhuDic.TryGetValue(key, out tmpValue) && DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(key, out tmpKey))
                {
                    CustomDragIconModel model = new CustomDragIconModel(tmpValue, key);
                    if (index % 2 == 0)
                    {
                        model.StartAngle = shakeAngle;
                        model.EndAngle = -shakeAngle;
                    }
                    else
                    {
                        model.StartAngle = -shakeAngle;
                        model.EndAngle = shakeAngle;
                    }
                    // The geometry dictionary maps a tool key to an application resource key, and
                    // the geometry is looked up by that resource key.
                    model.GeometryValue = (Geometry)Application.Current.Resources[tmpKey];
                    CustomSelectedToolCollection.Add(model);
                    index++;
                }
            }


        }

        private void LoadAllToolIconCollection()
        {
            AllIconCollection.Clear();

            foreach (KeyValuePair<string, string> item in DrawlineConfigSetting.AllZiZhuDic)
            {
                string tmpValue;
                if (DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(item.Key, out tmpValue))
                {
                    CustomDragIconModel model = new CustomDragIconModel(item.Value, item.Key);
                    if (DrawlineConfigSetting.CustomDrawlinesKeys.Contains(item.Key))
                    {
                        model.IsChecked = true;
                    }
                    model.GeometryValue = (Geometry)Application.Current.Resources[tmpValue];
                    AllIconCollection.Add(model);
                }
            }


        }


        /// <summary>
        /// If the pointer is over the chosen list, a dragged chosen icon is moved to the hovered
        /// slot. A tool from the full list is inserted as a placeholder at that slot the first
        /// time, and moved after that. If the pointer leaves the list, the placeholder is taken out
        /// again.
        /// </summary>
        private void DealMoveIcon()
        {
            Point point = Mouse.GetPosition(CustomToolList);
            if (IsStayItemsControl(point))
            {
                CustomDragIconModel one = GetMouseOverItem(point);
                if (one != null && _selectedIcon != null)
                {
                    if (CustomSelectedToolCollection.Contains(_selectedIcon))
                    {
                        if (CustomSelectedToolCollection.IndexOf(_selectedIcon) != CustomSelectedToolCollection.IndexOf(one))
                        {
                            CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_selectedIcon),
                                                              CustomSelectedToolCollection.IndexOf(one));
                        }
                    }
                    else 
                    {
                        // A new placeholder is made when none exists, when it belongs to a
                        // different tool, or when it has already been removed from the list.
                        if (_hiddenIcon == null || _hiddenIcon.NameKey != _selectedIcon.NameKey 
                            || !CustomSelectedToolCollection.Contains(_hiddenIcon))
                        {
                            _hiddenIcon = new CustomDragIconModel(_selectedIcon.ChineseName, _selectedIcon.NameKey);
                            _hiddenIcon.GeometryValue = _selectedIcon.GeometryValue;
                            _hiddenIcon.IsSelected = true;
                            _hiddenIcon.StartAngle = shakeAngle;
                            _hiddenIcon.EndAngle = -shakeAngle;

                            CustomSelectedToolCollection.Insert(CustomSelectedToolCollection.IndexOf(one), _hiddenIcon);
                        }
                        else 
                        {
                            CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_hiddenIcon),
                                                              CustomSelectedToolCollection.IndexOf(one));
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
        /// Dropped inside the list: a placeholder stays as the real entry and loses its selected
        /// flag, and its source is checked. Dropped outside: the placeholder is removed and the
        /// source unchecked. Both drag fields are then reset.
        /// </summary>
        private void DealMouseUp()
        {
            Point point = Mouse.GetPosition(CustomToolList);
            if (IsStayItemsControl(point))
            {
                if (_hiddenIcon != null)
                {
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
                _selectedIcon.IsChecked = false;
            }
            _hiddenIcon = null;
            _selectedIcon = null;
        }

        /// <summary>
        /// Counts the point as inside when X is from -5 to the list's width and Y is from 0 to its
        /// height, edges included.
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
        /// Maps a point to an item by treating the list as a grid of 37 by 35 cells, 12 per row.
        /// For example, (80, 40) gives column 3, row 2 and position 15. Past the last item but
        /// within the last row, it returns the last item: with 20 items, (450, 40) gives position
        /// 25, and row 2 is not past 20/12+1 = 2, so item 20 is returned. Lower rows return null.
        /// </summary>
        private CustomDragIconModel GetMouseOverItem(Point point) 
        {
            double pointX = point.X;
            double pointY = point.Y;
            int i = (int)(pointX / 37) + 1;
            int j = (int)(pointY / 35) + 1;

            Dictionary<int, CustomDragIconModel> dic = new Dictionary<int, CustomDragIconModel>();

            int index = 1;
            foreach (CustomDragIconModel item in CustomSelectedToolCollection)
            {
                dic.Add(index, item);
                index++;
            }

            int lineColumns = 12;
            int totalLocation = (j - 1) * lineColumns + i;

            if (dic.ContainsKey(totalLocation))
            {
                return dic[totalLocation];
            }
            else 
            {
                if (totalLocation > dic.Count)
                {
                    if (j > dic.Count / lineColumns + 1)
                    {
                        return null;
                    }
                    else 
                    {
                        return dic[dic.Count];
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Builds the floating copy shown under the pointer while dragging: a 30 by 18 button
        /// showing the tool's geometry at 14 by 14.
        /// </summary>
        private void SetPopupChild(Geometry geometry)
        {
            SimpleSvgButton control = new SimpleSvgButton()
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

            DrawlineIconPopup.Child = control;
        }
    }
}
