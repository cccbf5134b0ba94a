/*
 * Dialog for choosing and ordering the drawing tools shown in the custom toolbar. CustomToolList
 * shows the chosen tools in order, loaded from CustomDrawlinesKeys, and AllToolList shows every
 * named tool that has a geometry, with IsChecked marking chosen ones. Plus and minus icons add a
 * copy or remove an entry. Pressing an icon in either list starts a drag: MainBorder captures the
 * mouse and a popup showing the icon follows the cursor. DealMoveIcon reorders the chosen list or
 * inserts a placeholder, and DealMouseUp keeps or drops that placeholder. OK writes the order back
 * to config, reloads every drawing control's button group and saves.
 */
using Flight.Base;
using Flight.Sdk;
using Weldalio.DrawLineTool.UIControl;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static Jalsavan.Sdk.AppService;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.DrawLineTool.Model;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.Bratenor;
using System.Windows.Media;
using Flight.API;

namespace Weldalio.DrawLineTool.UIControl
{
	public partial class DrawlineCustomToolWindow : Window
	{
		private bool _isIconMouseDown;
		/// <summary>
		/// The angle pair is given in alternating order by position in
		/// LoadCustomToolIconCollection. Items added by click or by drag always get startAngle
		/// first.
		/// </summary>
		private double startAngle = 4.0;
		private int endAngle = -4;
		/// <summary>
		/// The model being dragged, from either list. DealMouseUp sets it back to null.
		/// </summary>
		private CustomDragIconModel _selectedIcon;
		/// <summary>
		/// A copy inserted into the chosen list while an item from the full list is dragged over
		/// it. It stays IsSelected until a drop inside the list keeps it.
		/// </summary>
		private CustomDragIconModel _hiddenIcon;
		/// <summary>
		/// The order of this collection is the order OK saves.
		/// </summary>
		private ObservableCollection<CustomDragIconModel> _customSelectedIconCollection = new ObservableCollection<CustomDragIconModel>();
		private ObservableCollection<CustomDragIconModel> _allIconCollection = new ObservableCollection<CustomDragIconModel>();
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

		/// <summary>
		/// Both collections are filled before binding, so each list shows loaded items as soon as
		/// ItemsSource is set.
		/// </summary>
		public DrawlineCustomToolWindow()
		{
			InitializeComponent();
			LoadCustomToolIconCollection();
			LoadAllToolIconCollection();
			CustomToolList.ItemsSource = CustomSelectedToolCollection;
			AllToolList.ItemsSource = AllIconCollection;
		}

		/// <summary>
		/// Removal is allowed only while more than 3 tools are chosen, so at least 3 always remain;
		/// otherwise a tip is shown. The matching full-list entry, found by NameKey, is unchecked.
		/// </summary>
		private void MinusTool_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is WeldalioIcon)
			{
				if (CustomSelectedToolCollection.Count > 3)
				{
					WeldalioIcon weldalioIcon = sender as WeldalioIcon;
					if (weldalioIcon != null)
					{
						CustomDragIconModel customDragIconModel = weldalioIcon.DataContext as CustomDragIconModel;
						if (customDragIconModel != null)
						{
							customDragIconModel.IsSelected = false;
							customDragIconModel.IsChecked = false;
							CustomSelectedToolCollection.Remove(customDragIconModel);
							foreach (CustomDragIconModel item in AllIconCollection)
							{
								if (item.NameKey == customDragIconModel.NameKey)
								{
									item.IsChecked = false;
									e.Handled = true;
									break;
								}
							}
						}
					}
				}
				else
				{
					TippBox.Show("", "至少选择3个画线类型", sender as UIElement, PlacementMode.Right);
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Adds a new copy rather than the full-list model, so the two entries hold separate
		/// IsSelected and IsChecked state. The copy gets the startAngle-first order.
		/// </summary>
		private void AddTool_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is WeldalioIcon)
			{
				WeldalioIcon weldalioIcon = sender as WeldalioIcon;
				if (weldalioIcon != null)
				{
					CustomDragIconModel customDragIconModel = weldalioIcon.DataContext as CustomDragIconModel;
					if (customDragIconModel != null)
					{
						customDragIconModel.IsChecked = true;
						CustomDragIconModel customDragIconModel2 = new CustomDragIconModel(customDragIconModel.ChineseName, customDragIconModel.NameKey);
						customDragIconModel2.GeometryValue = customDragIconModel.GeometryValue;
						customDragIconModel2.IsSelected = false;
						customDragIconModel2.StartAngle = startAngle;
						customDragIconModel2.EndAngle = endAngle;
						CustomSelectedToolCollection.Add(customDragIconModel2);
						e.Handled = true;
					}
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// Starts a drag of the chosen item itself. Mouse capture on MainBorder makes later moves
		/// and the release reach MainBorder even outside the lists.
		/// </summary>
		private void CustomDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is Border)
			{
				Border border = sender as Border;
				if (border != null)
				{
					CustomDragIconModel customDragIconModel = border.DataContext as CustomDragIconModel;
					if (customDragIconModel != null)
					{
						customDragIconModel.IsSelected = true;
						_selectedIcon = customDragIconModel;
						SetPopupChild(customDragIconModel.GeometryValue);
						DrawlineIconPopup.IsOpen = true;
						MainBorder.CaptureMouse();
					}
				}
			}
		}

		/// <summary>
		/// Marks the full-list item checked as soon as the press happens. DealMouseUp later resets
		/// this if the item is not dropped into the chosen list.
		/// </summary>
		private void AllDrawlineIcon_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is DockPanel)
			{
				DockPanel dockPanel = sender as DockPanel;
				if (dockPanel != null)
				{
					CustomDragIconModel customDragIconModel = dockPanel.DataContext as CustomDragIconModel;
					if (customDragIconModel != null)
					{
						customDragIconModel.IsChecked = true;
						_selectedIcon = customDragIconModel;
						SetPopupChild(customDragIconModel.GeometryValue);
						DrawlineIconPopup.IsOpen = true;
						MainBorder.CaptureMouse();
					}
				}
			}
		}

		/// <summary>
		/// Runs only during a drag, which is detected by the open popup. It commits the drop,
		/// closes the popup and releases capture.
		/// </summary>
		private void MainBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!DrawlineIconPopup.IsOpen)
			{
				return;
			}
			if (_selectedIcon != null)
			{
				_selectedIcon.IsSelected = false;
				DealMouseUp();
			}
			DrawlineIconPopup.IsOpen = false;
			MainBorder.ReleaseMouseCapture();
		}

		/// <summary>
		/// The popup is kept at the cursor, offset 21 left and 11 up, and the list is updated on
		/// every move while the left button is held.
		/// </summary>
		private void MainBorder_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed && _selectedIcon != null)
			{
				if (_isIconMouseDown)
				{
					_isIconMouseDown = false;
				}
				else
				{
					if (!DrawlineIconPopup.IsOpen)
					{
						DrawlineIconPopup.IsOpen = true;
					}
					Point position = Mouse.GetPosition(MainBorder);
					DrawlineIconPopup.PlacementRectangle = new Rect(position.X - 21.0, position.Y - 11.0, 0.0, 0.0);
					DealMoveIcon();
				}
			}
		}

		/// <summary>
		/// The keys are rebuilt in collection order before the controls reload and the config is
		/// saved. Setting DialogResult closes the dialog.
		/// </summary>
		private void OKBtn_Click(object sender, RoutedEventArgs e)
		{
			DrawlineConfigSetting.CustomDrawlinesKeys.Clear();
			foreach (CustomDragIconModel customSelectedTool in CustomSelectedToolCollection)
			{
				DrawlineConfigSetting.CustomDrawlinesKeys.Add(customSelectedTool.NameKey);
			}
			foreach (DrawLineControl drawLineControl in DrawlineManager.GetInstance().DrawLineControls)
			{
				drawLineControl.ReLoadLineBtnGroup(DrawlineConfigSetting.CustomDrawlinesKeys);
			}
			DrawlineConfigSetting.SaveCustomDrawlineTools();
			base.DialogResult = true;
		}

		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = false;
		}

		/// <summary>
		/// Keys that lack a name or a geometry are skipped without advancing num. Example: the
		/// first shown item (num 1, odd) gets Start -4, End 4; the second gets Start 4, End -4.
		/// </summary>
		private void LoadCustomToolIconCollection()
		{
			CustomSelectedToolCollection.Clear();
			int num = 1;
			foreach (string customDrawlinesKey in DrawlineConfigSetting.CustomDrawlinesKeys)
			{
				string value;
				string value2;
				if (DrawlineConfigSetting.AllZiZhuDic.TryGetValue(customDrawlinesKey, out value) && DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(customDrawlinesKey, out value2))
				{
					CustomDragIconModel customDragIconModel = new CustomDragIconModel(value, customDrawlinesKey);
					if (num % 2 == 0)
					{
						customDragIconModel.StartAngle = startAngle;
						customDragIconModel.EndAngle = endAngle;
					}
					else
					{
						customDragIconModel.StartAngle = endAngle;
						customDragIconModel.EndAngle = startAngle;
					}
					customDragIconModel.GeometryValue = Theme.Geometries[value2];
					CustomSelectedToolCollection.Add(customDragIconModel);
					num++;
				}
			}
		}

		/// <summary>
		/// Only tools found in both dictionaries appear, and they are checked when their key is
		/// already chosen.
		/// </summary>
		private void LoadAllToolIconCollection()
		{
			AllIconCollection.Clear();
			foreach (KeyValuePair<string, string> item in DrawlineConfigSetting.AllZiZhuDic)
			{
				string value;
				if (DrawlineConfigSetting.AllNameGeometryDic.TryGetValue(item.Key, out value))
				{
					CustomDragIconModel customDragIconModel = new CustomDragIconModel(item.Value, item.Key);
					if (DrawlineConfigSetting.CustomDrawlinesKeys.Contains(item.Key))
					{
						customDragIconModel.IsChecked = true;
					}
					customDragIconModel.GeometryValue = Theme.Geometries[value];
					AllIconCollection.Add(customDragIconModel);
				}
			}
		}

		/// <summary>
		/// Inside the list bounds and over an item, the cases are tried in order. A dragged item
		/// already in the chosen list moves to the hovered index. A key already held by another
		/// entry that is not the placeholder changes nothing. Otherwise a placeholder is created
		/// and inserted at the hovered index, or the existing placeholder for this key is moved
		/// there. Outside the bounds, any placeholder is removed.
		/// </summary>
		private void DealMoveIcon()
		{
			Point position = Mouse.GetPosition(CustomToolList);
			if (IsStayItemsControl(position))
			{
				CustomDragIconModel mouseOverItem = GetMouseOverItem(position);
				if (mouseOverItem != null && _selectedIcon != null && _selectedIcon != null)
				{
					if (CustomSelectedToolCollection.Contains(_selectedIcon))
					{
						if (CustomSelectedToolCollection.IndexOf(_selectedIcon) != CustomSelectedToolCollection.IndexOf(mouseOverItem))
						{
							CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_selectedIcon), CustomSelectedToolCollection.IndexOf(mouseOverItem));
						}
					}
					else if (CustomSelectedToolCollection.Any(x => x != _hiddenIcon && x.NameKey == _selectedIcon.NameKey))
					{
						// The tool is already chosen, so no placeholder is inserted.
					}
					else if (_hiddenIcon == null || _hiddenIcon.NameKey != _selectedIcon.NameKey || !CustomSelectedToolCollection.Contains(_hiddenIcon))
					{
						_hiddenIcon = new CustomDragIconModel(_selectedIcon.ChineseName, _selectedIcon.NameKey);
						_hiddenIcon.GeometryValue = _selectedIcon.GeometryValue;
						_hiddenIcon.IsSelected = true;
						_hiddenIcon.StartAngle = startAngle;
						_hiddenIcon.EndAngle = endAngle;
						CustomSelectedToolCollection.Insert(CustomSelectedToolCollection.IndexOf(mouseOverItem), _hiddenIcon);
					}
					else
					{
						CustomSelectedToolCollection.Move(CustomSelectedToolCollection.IndexOf(_hiddenIcon), CustomSelectedToolCollection.IndexOf(mouseOverItem));
					}
				}
			}
			else if (_hiddenIcon != null && CustomSelectedToolCollection.Contains(_hiddenIcon))
			{
				CustomSelectedToolCollection.Remove(_hiddenIcon);
				_hiddenIcon = null;
			}
		}

		/// <summary>
		/// On a drop inside the list, a placeholder becomes a real entry and its source stays
		/// checked. With no placeholder, the item is checked only when it is not itself in the
		/// chosen list but its key is. On a drop outside, the placeholder is removed and the item
		/// unchecked. Both drag fields are cleared in every case.
		/// </summary>
		private void DealMouseUp()
		{
			Point position = Mouse.GetPosition(CustomToolList);
			if (IsStayItemsControl(position))
			{
				if (_hiddenIcon != null)
				{
					_selectedIcon.IsChecked = true;
					_hiddenIcon.IsSelected = false;
				}
				else
				{
					_selectedIcon.IsChecked = !CustomSelectedToolCollection.Contains(_selectedIcon) && CustomSelectedToolCollection.Any(x => x.NameKey == _selectedIcon.NameKey);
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
		/// The X range starts at -5 rather than 0, so a point just left of the list still counts as
		/// inside.
		/// </summary>
		private bool IsStayItemsControl(Point point)
		{
			if (point.X < -5.0 || point.X > CustomToolList.ActualWidth)
			{
				return false;
			}
			if (point.Y < 0.0 || point.Y > CustomToolList.ActualHeight)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Treats the list as a grid of 37×35 cells, 12 per row, with 1-based indexes. Example:
		/// point (80, 40) gives column 3 and row 2, so index 15. With 10 items, point (400, 10)
		/// gives index 11, past the end, but row 1 is at most 10/12+1, so the last item is
		/// returned. A row beyond that returns null.
		/// </summary>
		private CustomDragIconModel GetMouseOverItem(Point point)
		{
			double x = point.X;
			double y = point.Y;
			int num = (int)x / 37+1;
			int num2 = (int)y / 35+1;
			Dictionary<int, CustomDragIconModel> dictionary = new Dictionary<int, CustomDragIconModel>();
			int key = 1;
			foreach (CustomDragIconModel customSelectedTool in CustomSelectedToolCollection)
			{
				dictionary.Add(key, customSelectedTool);
				key++;
			}
			int num3 = 12;
			int num4 = (num2 - 1) * num3 + num;
			if (dictionary.ContainsKey(num4))
			{
				return dictionary[num4];
			}
			if (num4 > dictionary.Count)
			{
				if (num2 > dictionary.Count / num3 + 1)
				{
					return null;
				}
				return dictionary[dictionary.Count];
			}
			return null;
		}

		/// <summary>
		/// Builds a new button for each drag, showing the dragged tool's geometry.
		/// </summary>
		private void SetPopupChild(Geometry geometry)
		{
			SimpleSvgButton simpleSvgButton = new SimpleSvgButton();
			simpleSvgButton.IconWidth = 14;
			simpleSvgButton.IconHeight = 14;
			simpleSvgButton.MainIconGeometry = geometry;
			simpleSvgButton.MainBorderCornerRadius = new CornerRadius(2.0);
			simpleSvgButton.FillResouceKey = BrushKeys.C1;
			simpleSvgButton.HoverFillResourceKey = BrushKeys.C1;
			simpleSvgButton.SetResourceReference(SimpleSvgButton.MainBorderBackgroudProperty, BrushKeys.F3);
			simpleSvgButton.SetResourceReference(SimpleSvgButton.MainBorderHoverBackgroudProperty, BrushKeys.F4);
			DrawlineIconPopup.Child = simpleSvgButton;
		}

		/// <summary>
		/// Modal. It returns the DialogResult set by OK (true) or Cancel (false).
		/// </summary>
		public bool? ShowDialogWindow()
		{
			return ShowDialog();
		}
	}
}
