/*
 * Runs a settings panel for a futures trade history widget: dragging a column header reorders the
 * columns, a plain click toggles whether a column is shown, and two combo boxes choose where the
 * latest trades go and whether open and close rows get different colors. Each time the control
 * becomes visible, InitAllConfig rebuilds the header list and the combo selections from
 * ConfigAccessor. A drag runs through three handlers that share the fields below: Border_MouseDown
 * records the pressed header, MainGrid_MouseMove starts the drag and moves the item live, and
 * MainGrid_MouseUp either toggles the header or commits the new order. Changed header lists go out
 * through TradeHistoryConfigManger; combo changes are written straight to config.
 */
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Jalsavan.Sdk.AppService;

namespace Weldalio.Widgets.FuturesTradeHistory
{
    /// <summary>
    /// TradeHistorySettingCtl.xaml 的交互逻辑
    /// </summary>
    public partial class TradeHistorySettingCtl : UserControl
    {
        private double _mouseStart;//鼠标落下时离列头左边的距离。
        private bool _moveStarted;//true，移动开始了。
        private TradeHistoryGridHeadConfigViewModel _selectedField;//选中的列头
        /// <summary>
        /// The drag starts only once the X distance reaches this value; pressing at X=100 and
        /// moving to 103 is still a click, while 105 starts the drag because 5 is not below 5.
        /// </summary>
        private int _moveMinDistance = 5;//鼠标移动超过距离后才开始拖动

        /// <summary>
        /// -1 means no pending drag; MouseUp compares the final position with this to decide
        /// whether the order really changed.
        /// </summary>
        private int _selectedFieldOriginIndex = -1;//选中列头的在移动前的原来的位置

        /// <summary>
        /// Bound from XAML through DataContext; the order of this collection is the display order
        /// of the headers.
        /// </summary>
        public ObservableCollection<TradeHistoryGridHeadConfigViewModel> TradeHistoryHeadConfigList { get; set; } = new ObservableCollection<TradeHistoryGridHeadConfigViewModel>();

        public TradeHistorySettingCtl()
        {
            InitializeComponent();
            DataContext = this;
            //初始化所有配置
            this.IsVisibleChanged += TradeHistorySettingCtl_IsVisibleChanged;
        }

        #region 初始化配置
        /// <summary>
        /// Reloading on each show makes the panel reflect the stored config rather than any earlier
        /// state of the list.
        /// </summary>
        private void TradeHistorySettingCtl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Setting the combo SelectedIndex inside this call can raise the SelectionChanged
                // handlers, which write the same value back to config.
                InitAllConfig();
            }
        }
        #endregion
        #region 列头的拖拽改变列头的显示顺序
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Resets the gesture state on every press so that values from an earlier gesture do
            // not carry over.
            _selectedFieldOriginIndex = -1;
            _moveStarted = false;
            if (sender is Border border)
            {
                if (border.DataContext is TradeHistoryGridHeadConfigViewModel model)
                {
                    // Measured against HeaderFieldListCtl, the same space MouseMove uses for the
                    // threshold and the hit test.
                    _mouseStart = Mouse.GetPosition(HeaderFieldListCtl).X;
                    _selectedField = model;

                    _selectedFieldOriginIndex = TradeHistoryHeadConfigList.IndexOf(model);
                }
            }
        }

        private void MainGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _selectedField != null)
            {
                var pos = Mouse.GetPosition(HeaderFieldListCtl).X;
                if (!_moveStarted)
                {
                    // The threshold is checked only before the drag starts; after that every move
                    // continues the drag.
                    if (Math.Abs(pos - _mouseStart) < _moveMinDistance)
                        return;
                }
                _moveStarted = true;
                _selectedField.IsDrag = true;
                // The ghost content is rebuilt on each move so it shows the current name and
                // selection color.
                SetPopupChild(_selectedField.Name, _selectedField.IsSelected);

                HeaderFieldPopup.IsOpen = true;
                // Capturing the mouse makes the release reach MainGrid even when it happens
                // outside the grid.
                MainGrid.CaptureMouse();
                if (!HeaderFieldPopup.IsOpen)
                {
                    HeaderFieldPopup.IsOpen = true;
                }
                var p = Mouse.GetPosition(MainGrid);
                // 28 and 12 are half of the 56x24 ghost built in SetPopupChild, which centers the
                // ghost on the cursor.
                HeaderFieldPopup.PlacementRectangle = new Rect(p.X - 28, p.Y - 12, 0, 0);
                DealMoveField();
                return;
            }
            // Reached when no drag is in progress, so the cursor goes back to the arrow.
            Cursor = Cursors.Arrow;
        }
        private void MainGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //此处为是否显示的情况。鼠标直接按下后弹起了。没有处移动，则变更为反的状态。
            if (!_moveStarted && _selectedField != null && _selectedField.Checkable)
            {
                // A press and release under the threshold toggles visibility; a header that is not
                // Checkable falls through to the reorder branch, and with the popup closed that
                // branch only clears state.
                _selectedFieldOriginIndex = -1;
                _moveStarted = false;
                //设置为反状态
                _selectedField.IsSelected = !_selectedField.IsSelected;
                _selectedField = null;
                Cursor = Cursors.Hand;
                // ToList passes a new list holding the same view models in their current order.
                TradeHistoryConfigManger.Instance.InvokeGridHeadFieldChangedEvent(TradeHistoryHeadConfigList.ToList());
                return;
            }

            //此处表示是顺序调整
            if (HeaderFieldPopup.IsOpen)
            {
                //允许结束
                if (_selectedField != null)
                {
                    //记录一下停留在的列头
                    var currentIndex = TradeHistoryHeadConfigList.IndexOf(_selectedField);
                    _selectedField.IsDrag = false;
                    _selectedField = null;
                    //更新所有列头的index顺序
                    for (int i = 0; i < TradeHistoryHeadConfigList.Count; i++)
                    {
                        // Index is rewritten from the collection position, so after moving the
                        // item at 3 to 1 the indexes again run 0 to n-1 in display order.
                        TradeHistoryHeadConfigList[i].Index = i;
                    }
                    //拖拽发生了变化
                    if (currentIndex != _selectedFieldOriginIndex)
                    {
                        // Raised only when the final position differs from the start, so dragging
                        // away and back to the same slot raises nothing.
                        TradeHistoryConfigManger.Instance.InvokeGridHeadFieldChangedEvent(TradeHistoryHeadConfigList.ToList());
                    }
                }
                HeaderFieldPopup.IsOpen = false;
                MainGrid.ReleaseMouseCapture();
            }
            _selectedFieldOriginIndex = -1;
            _selectedField = null;
        }
        /// <summary>
        /// 列表的拖动填充
        /// </summary>
        /// <param name="name"></param>
        /// <param name="isSelected"></param>
        private void SetPopupChild(string name, bool isSelected)
        {

            // The ghost shown in the popup while dragging; its size sets the offsets used when
            // placing the popup.
            var border = new Border()
            {
                Width = 56,
                Height = 24,
                CornerRadius = new System.Windows.CornerRadius(2),
                BorderThickness = new System.Windows.Thickness(0),
            };
            var txt = new TextBlock()
            {
                Text = name,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            if (isSelected)
            {
                border.SetBackgroundKey(BrushKeys.Blue4);
                txt.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                border.SetBackgroundKey(BrushKeys.Gray4);
                txt.SetForegroundKey(BrushKeys.C3);
            }
            border.Child = txt;
            HeaderFieldPopup.Child = border;
        }

        /// <summary>
        /// Moves the dragged item to the slot under the cursor; ObservableCollection.Move shifts
        /// the items in between, so the list reorders live during the drag.
        /// </summary>
        private void DealMoveField()
        {
            var p = Mouse.GetPosition(HeaderFieldListCtl);
            if (IsStayItemsControl(p))
            {
                var model = GetMouseOverItem(p);
                if (_selectedField != null)
                {
                    var fromIndex = TradeHistoryHeadConfigList.IndexOf(_selectedField);
                    var toIndex = TradeHistoryHeadConfigList.IndexOf(model);
                    if (fromIndex != toIndex)
                    {
                        this.TradeHistoryHeadConfigList.Move(fromIndex, toIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标有没有悬停在ItemsControl上
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsStayItemsControl(Point point)
        {
            // The left edge allows 5 pixels of slack past the list.
            if (point.X < -5 || point.X > HeaderFieldListCtl.ActualWidth)
            {
                return false;
            }
            if (point.Y < 0 || point.Y > HeaderFieldListCtl.ActualHeight)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 鼠标悬停位置的 ItemsControl 中的元素。
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private TradeHistoryGridHeadConfigViewModel GetMouseOverItem(Point point)
        {
            // Each header slot counts as 60 pixels wide, so X=130 gives slot 2; the clamp keeps
            // the result in 0 to 4, so only the first five entries can be targets.
            var index = (int)point.X / 60;
            if (index < 0)
            {
                index = 0;
            }
            else if (index > 4)
            {
                index = 4;
            }
            return TradeHistoryHeadConfigList[index];
        }

        #endregion

        #region 最新罗列的位置 最新价格；交易明细的列颜色；
        /// <summary>
        /// 最新成交罗列位置改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LatestPricePlaceCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox cbb)
            {
                if (cbb.SelectedIndex == 0)
                {
                    // Index 0 means latest trades are not at the top; any other index stores true,
                    // mirroring the mapping in InitAllConfig.
                    ConfigAccessor.SetProperty<TradeHistorySettingConfigModel, bool>(s => s.LatestAtTop, false);
                }
                else
                {
                    ConfigAccessor.SetProperty<TradeHistorySettingConfigModel, bool>(s => s.LatestAtTop, true);
                }
            }
        }
        /// <summary>
        /// 开仓、平仓列颜色不同
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenCloseFieldColorCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox cbb)
            {
                if (cbb.SelectedIndex == 0)
                {
                    // Index 0 stores false for different open and close colors; any other index
                    // stores true.
                    ConfigAccessor.SetProperty<TradeHistorySettingConfigModel, bool>(s => s.OpenCloseDifferentColor, false);
                }
                else
                {
                    ConfigAccessor.SetProperty<TradeHistorySettingConfigModel, bool>(s => s.OpenCloseDifferentColor, true);
                }
            }
        }
        #endregion

        private void InitAllConfig()
        {
            // Clears the list before rebuilding it so that config entries are not added twice.
            TradeHistoryHeadConfigList.Clear();
            var list = ConfigAccessor.GetProperty<TradeHistorySettingConfigModel, List<TradeHistoryGridHeadConfigModel>>(s => s.GridHeadConfigList);
            foreach (var item in list)
            {
                TradeHistoryHeadConfigList.Add(TradeHistoryGridHeadConfigViewModel.ConvertToViewModel(item));
            }

            if (ConfigAccessor.GetProperty<TradeHistorySettingConfigModel, bool>(s => s.LatestAtTop))
            {
                // The mapping matches the SelectionChanged handlers, so true selects index 1.
                LatestPricePlaceCbb.SelectedIndex = 1;
            }
            else
            {
                LatestPricePlaceCbb.SelectedIndex = 0;
            }
            if (ConfigAccessor.GetProperty<TradeHistorySettingConfigModel, bool>(s => s.OpenCloseDifferentColor))
            {
                OpenCloseFieldColorCbb.SelectedIndex = 1;
            }
            else
            {
                OpenCloseFieldColorCbb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 从配置重新加载列头
        /// </summary>
        public void UpdateGridHeadFieldIndex()
        {
            // Rebuilds only the header list, the same way InitAllConfig does, and leaves the combo
            // boxes alone; outside callers use it after the stored header order changes.
            TradeHistoryHeadConfigList.Clear();
            var list = ConfigAccessor.GetProperty<TradeHistorySettingConfigModel, List<TradeHistoryGridHeadConfigModel>>(s => s.GridHeadConfigList);
            foreach (var item in list)
            {
                TradeHistoryHeadConfigList.Add(TradeHistoryGridHeadConfigViewModel.ConvertToViewModel(item));
            }
        }
    }
}
