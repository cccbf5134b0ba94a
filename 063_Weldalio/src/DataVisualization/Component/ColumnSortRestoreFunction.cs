/*
 * Shows a restore text button on a paint grid after the user sorts a column, and undoes the custom
 * sort when the button is clicked. The grid host sends sort notifications through
 * OnNotifyCustomizedEvent. HandleColumnSort then builds a single TextBlock in the container's
 * parent grid the first time and makes it visible, unless the current sort field is forbidden. A
 * click resets the self-stock sort type. A grid that can take board settings then gets the
 * provider's default sort field and order back and is reloaded. Finally the button is hidden and
 * ColumnReSort is raised to the host.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Interface;
using Weldalio.UI.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using System;
using System.Windows;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    class ColumnSortRestoreFunction : IPaintGridFunction
    {
        /// <summary>
        /// Null until the first allowed sort press; after that the same TextBlock is reused and
        /// only its Visibility changes.
        /// </summary>
        private System.Windows.Controls.TextBlock _txtRestore;

        public PaintGridComponentType ComponentType
        {
            get
            {
                return PaintGridComponentType.ColumnSortRestore;
            }
        }
        public bool IsNeedReverseNotify { get; set; } = true;
        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Containers { get; set; }

        public List<PaintGridEventType> NeededEvents { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }

        public event GridNotifyHostEventHandler NotifyHostEvent;

        public ColumnSortRestoreFunction()
        {
            // LoadDataCompleted is subscribed, but OnNotifyCustomizedEvent acts only on the two
            // sort-press events.
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.LoadDataCompleted);
            NeededEvents.Add(PaintGridEventType.ColumnSortArrowPressedNotify);
            NeededEvents.Add(PaintGridEventType.ColumnSortTextPressedNotify);
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            if (type == PaintGridEventType.ColumnSortTextPressedNotify || type == PaintGridEventType.ColumnSortArrowPressedNotify)
            {
                HandleColumnSort();
            }
        }

        void HandleColumnSort()
        {
            // Sorting by a forbidden field returns at once, so the button keeps whatever
            // visibility it already had.
            if (DataProvider.ForbidSortFields.Contains(DataProvider.SortField))
            {
                return;
            }
            if (_txtRestore == null)
            {
                _txtRestore =
                    new System.Windows.Controls.TextBlock()
                    {
                        Text = "恢复",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Cursor = Cursors.Hand,
                        Width = 50,
                        Padding = new Thickness(20, 0, 0, 0),
                        Margin = new Thickness(0, 5, 0, 0)
                    };

                _txtRestore.SetBackgroundKey(BrushKeys.F2);
                _txtRestore.SetForegroundKey(BrushKeys.C2);
                _txtRestore.SetFontSizeKey(FontKeys.Smallest);
                _txtRestore.PreviewMouseLeftButtonUp += _txtRestore_PreviewMouseLeftButtonUp;

                // Added to the parent grid only once, so Containers must be set before the first
                // sort press arrives.
                Containers.GetParentGrid().Children.Add(_txtRestore);
            }
            _txtRestore.Visibility = Visibility.Visible;
        }

        private void _txtRestore_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The self-stock sort type is reset before any reload, so the reload does not pick up
            // the previous custom sort.
            Weldalio.Sdk.SelfStockManager.instance.sort_type = Weldalio.Sdk.SelfStockSortType.by通达讯自定义;

            IBoardTypeSettable settable = SecurityGrid as IBoardTypeSettable;
            // Only grids that implement IBoardTypeSettable get the default sort restored and a
            // LoadData request. Other grids still have the button hidden and still get the
            // ColumnReSort notice.
            if (settable != null)
            {
                settable.SetDefaultFields(DataProvider.DefaultSortField, DataProvider.DefaultSortOrderType);
                (SecurityGrid as ISecurityGridSelectionInterface).NeedAutoSelectWhenDataLoaded();
                NotifyHostEvent?.Invoke(PaintGridEventType.LoadData, null, null);
            }

            // Hidden after each click; the next allowed sort press shows it again.
            _txtRestore.Visibility = Visibility.Collapsed;
            NotifyHostEvent?.Invoke(PaintGridEventType.ColumnReSort, null, null);

        }

        #region IPaintGridFunction Members

        public void RemoveComponent()
        {
        }

        #endregion
    }
}
