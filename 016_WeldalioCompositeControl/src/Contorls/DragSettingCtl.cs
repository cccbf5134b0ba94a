using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.UI;
using SdkDragItemModel = Weldalio.Sdk.DragItemModel;

namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>
    /// The two-list column picker of the option board's and the position list's field settings: the
    /// fields not shown on one side, the shown ones in their order on the other. An item moves across
    /// by dragging it, double-clicking it or the arrow buttons; the shown ones move up and down. A
    /// shown item whose IsSupportRemove is off stays, and neither side goes below its least count.
    /// The default lists are what ResetDefaultItems restores.
    /// </summary>
    public class DragSettingCtl : Grid
    {
        private const string DragFormat = "DragSettingCtl.Item";

        private readonly List<SdkDragItemModel> _defaultUnselectItems;
        private readonly List<SdkDragItemModel> _defaultSelectItems;
        private readonly ListBox _unselectList = new ListBox();
        private readonly ListBox _selectList = new ListBox();
        private Point _dragStart;

        /// <summary>
        /// The fields not shown.
        /// </summary>
        public ObservableCollection<SdkDragItemModel> UnselectItems { get; } = new ObservableCollection<SdkDragItemModel>();

        /// <summary>
        /// The shown fields, in their order.
        /// </summary>
        public ObservableCollection<SdkDragItemModel> SelectItems { get; } = new ObservableCollection<SdkDragItemModel>();

        /// <summary>
        /// 未展示区域最少保留数量
        /// </summary>
        public int UnselectMinItemsCount { get; set; }

        /// <summary>
        /// 展示区域最少保留数量
        /// </summary>
        public int SelectMinItemsCount { get; set; }

        /// <summary>
        /// Whether a field taken into the shown list goes first (else last).
        /// </summary>
        public bool IsAddFrist { get; set; } = true;

        /// <summary>
        /// Set when the user moves an item; the owner clears it when it loads the lists.
        /// </summary>
        public bool HadChanged { get; set; }

        /// <summary>
        /// Raised after each change with whether the shown fields are the default ones in the default order.
        /// </summary>
        public event Action<bool> SameWidthDefaultSettingEvent;

        /// <param name="columnCount">The columns each list lays its items out in.</param>
        /// <param name="defaultUnselectItems">The default fields not shown (null: none).</param>
        /// <param name="defaultSelectItems">The default shown fields (null: none).</param>
        /// <param name="unselectMinItemsCount">The least count of the not-shown side.</param>
        /// <param name="selectMinItemsCount">The least count of the shown side.</param>
        /// <param name="orientation">Horizontal: the lists side by side; Vertical: one above the other.</param>
        public DragSettingCtl(int columnCount, List<SdkDragItemModel> defaultUnselectItems, List<SdkDragItemModel> defaultSelectItems,
            int unselectMinItemsCount = 0, int selectMinItemsCount = 1, Orientation orientation = Orientation.Horizontal)
        {
            _defaultUnselectItems = defaultUnselectItems ?? new List<SdkDragItemModel>();
            _defaultSelectItems = defaultSelectItems ?? new List<SdkDragItemModel>();
            UnselectMinItemsCount = unselectMinItemsCount;
            SelectMinItemsCount = selectMinItemsCount;
            BuildView(Math.Max(1, columnCount), orientation);
            SetItems(_defaultUnselectItems, _defaultSelectItems);
        }

        /// <summary>
        /// Loads both lists (copies of the given ones; null is empty).
        /// </summary>
        public void SetItems(List<SdkDragItemModel> unselectItems, List<SdkDragItemModel> selectItems)
        {
            UnselectItems.Clear();
            SelectItems.Clear();
            foreach (var item in unselectItems ?? new List<SdkDragItemModel>())
                UnselectItems.Add(item);
            foreach (var item in selectItems ?? new List<SdkDragItemModel>())
                SelectItems.Add(item);
            RaiseSameWithDefault();
        }

        /// <summary>
        /// Puts the default lists back (the recover button).
        /// </summary>
        public void ResetDefaultItems()
        {
            SetItems(_defaultUnselectItems.ToList(), _defaultSelectItems.ToList());
            HadChanged = true;
        }

        /// <summary>
        /// Moves a not-shown field into the shown list; false when the not-shown side is at its least count.
        /// </summary>
        public bool SelectItem(SdkDragItemModel item)
        {
            if (item == null || !UnselectItems.Contains(item) || UnselectItems.Count <= UnselectMinItemsCount)
                return false;
            UnselectItems.Remove(item);
            if (IsAddFrist)
                SelectItems.Insert(0, item);
            else
                SelectItems.Add(item);
            Changed();
            return true;
        }

        /// <summary>
        /// Moves a shown field back; false for a field that may not be removed or when the shown side
        /// is at its least count.
        /// </summary>
        public bool UnselectItem(SdkDragItemModel item)
        {
            if (item == null || !item.IsSupportRemove || !SelectItems.Contains(item) || SelectItems.Count <= SelectMinItemsCount)
                return false;
            SelectItems.Remove(item);
            UnselectItems.Add(item);
            Changed();
            return true;
        }

        /// <summary>
        /// Moves a shown field by the given number of places, within the list.
        /// </summary>
        public void MoveSelectItem(SdkDragItemModel item, int offset)
        {
            int index = SelectItems.IndexOf(item);
            int target = index + offset;
            if (index < 0 || target < 0 || target >= SelectItems.Count)
                return;
            SelectItems.Move(index, target);
            Changed();
        }

        private void Changed()
        {
            HadChanged = true;
            RaiseSameWithDefault();
        }

        private void RaiseSameWithDefault()
        {
            bool same = SelectItems.Select(x => x.ID).SequenceEqual(_defaultSelectItems.Select(x => x.ID));
            SameWidthDefaultSettingEvent?.Invoke(same);
        }

        private void BuildView(int columnCount, Orientation orientation)
        {
            bool horizontal = orientation == Orientation.Horizontal;
            if (horizontal)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            else
            {
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }

            Place(MakeSide("未展示", _unselectList, UnselectItems, columnCount), 0, horizontal);
            Place(MakeSide("正在展示", _selectList, SelectItems, columnCount), 2, horizontal);

            var buttons = new StackPanel
            {
                Orientation = horizontal ? Orientation.Vertical : Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(6),
            };
            buttons.Children.Add(MakeButton(horizontal ? "→" : "↓", () => SelectItem(_unselectList.SelectedItem as SdkDragItemModel)));
            buttons.Children.Add(MakeButton(horizontal ? "←" : "↑", () => UnselectItem(_selectList.SelectedItem as SdkDragItemModel)));
            buttons.Children.Add(MakeButton("上移", () => MoveSelectItem(_selectList.SelectedItem as SdkDragItemModel, -1)));
            buttons.Children.Add(MakeButton("下移", () => MoveSelectItem(_selectList.SelectedItem as SdkDragItemModel, 1)));
            Place(buttons, 1, horizontal);

            _unselectList.MouseDoubleClick += (s, e) => SelectItem(_unselectList.SelectedItem as SdkDragItemModel);
            _selectList.MouseDoubleClick += (s, e) => UnselectItem(_selectList.SelectedItem as SdkDragItemModel);
        }

        private void Place(UIElement element, int index, bool horizontal)
        {
            if (horizontal)
                SetColumn(element, index);
            else
                SetRow(element, index);
            Children.Add(element);
        }

        private Button MakeButton(string text, Action action)
        {
            var button = new Button { Content = text, MinWidth = 40, Height = 24, Margin = new Thickness(2) };
            button.Click += (s, e) => action();
            return button;
        }

        private DockPanel MakeSide(string title, ListBox list, ObservableCollection<SdkDragItemModel> items, int columnCount)
        {
            var header = new TextBlock { Text = title, Margin = new Thickness(4, 2, 4, 4) };
            header.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            DockPanel.SetDock(header, Dock.Top);

            list.ItemsSource = items;
            list.DisplayMemberPath = nameof(SdkDragItemModel.DisplayName);
            list.AllowDrop = true;
            var panel = new FrameworkElementFactory(typeof(UniformGrid));
            panel.SetValue(UniformGrid.ColumnsProperty, columnCount);
            panel.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
            list.ItemsPanel = new ItemsPanelTemplate(panel);
            list.PreviewMouseLeftButtonDown += (s, e) => _dragStart = e.GetPosition(null);
            list.PreviewMouseMove += List_PreviewMouseMove;
            list.Drop += List_Drop;

            var side = new DockPanel { LastChildFill = true };
            side.Children.Add(header);
            side.Children.Add(list);
            return side;
        }

        private void List_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var list = (ListBox)sender;
            if (e.LeftButton != MouseButtonState.Pressed || !(list.SelectedItem is SdkDragItemModel item))
                return;
            Vector moved = e.GetPosition(null) - _dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            DragDrop.DoDragDrop(list, new DataObject(DragFormat, item), DragDropEffects.Move);
        }

        private void List_Drop(object sender, DragEventArgs e)
        {
            if (!(e.Data.GetData(DragFormat) is SdkDragItemModel item))
                return;
            if (sender == _selectList && UnselectItems.Contains(item))
                SelectItem(item);
            else if (sender == _unselectList && SelectItems.Contains(item))
                UnselectItem(item);
        }
    }
}
