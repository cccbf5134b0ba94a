/*
 * Turns a security grid into a compact futures watch list that shows a trend popup for the hovered
 * or keyboard-selected security and can scroll itself on a timer. Mouse moves over the name column
 * and Up/Down key presses both resolve a grid row, record its cell in _preDataGridCell and pass
 * the row's security to the shared popup manager; leaving the grid closes the popup. In mini mode
 * a timer repeatedly feeds synthetic wheel events into the base wheel handler. A single static
 * menu item turns that scrolling on or off, and the choice is saved through SmallWindowConfig.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class FuturesSecurityGridWidget : SecurityGridWidget, Sdk.Interface.ISmallWindowMiniConfig, Sdk.Interface.ISmallWindowPopupConfig
    {
        /// <summary>
        /// Shared by every instance and created on the first context-menu opening, so its click
        /// handler cannot capture one grid and finds its target through the context menu instead.
        /// </summary>
        private static MenuItem ScollingMenu = null;
        #region mini popup window config
        private bool _is_futures_small_windowminiSimple;
        /// <summary>
        /// Setting this also sets the base flag. Enabling starts auto-scrolling only if the saved
        /// scrolling setting allows it; disabling stops the timer and, when the grid is visible,
        /// resets visible_begin to 0.
        /// </summary>
        public bool IsFuturesSmallWindowMiniSimple
        {
            get
            {
                return _is_futures_small_windowminiSimple;
            }
            set
            {
                _is_futures_small_windowminiSimple = value;
                baseIsFuturesSmallWindowMiniSimple = value;
                if (IsFuturesSmallWindowMiniSimple)
                {
                    StartWheelTimerIfScolling();
                }
                else
                {
                    StopWheelTimer();
                    if (IsVisible)
                    {
                        visible_begin = 0;
                    };
                }
            }
        }

        /// <summary>
        /// Stays false when the saved popup setting does not parse as a bool, which disables every
        /// popup path.
        /// </summary>
        public bool IsShowTrendPopup { get; set; } = false;
        #endregion
        protected override double row_height => 35;

        /// <summary>
        /// The cell whose row last opened or tried to open a popup; used to avoid reopening the
        /// popup for the same cell.
        /// </summary>
        DataGridCell _preDataGridCell = null;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed off the UI thread, so its handler marshals to the
        /// dispatcher before touching the grid.
        /// </summary>
        System.Timers.Timer wheelTimer = null;
        public FuturesSecurityGridWidget(ViewableModule parent_module) : base(parent_module)
        {
            if (bool.TryParse(Sdk.FuturePro.SmallWindowConfig.Instance.GetValue(Sdk.FuturePro.ConfigureKeys.WatchListPopup, "true"), out bool isshow))
            {
                IsShowTrendPopup = isshow;
            }

            InitDataGrid();

            Loaded += (sender, e) =>
            {
                // The menu item is added only while in mini mode and removed on closing, because
                // GridNormalMenu is shared with grids that should not show it.
                ContextMenuOpening += (openSender, openE) =>
                {
                    if (ScollingMenu == null)
                    {
                        _ = bool.TryParse(Sdk.FuturePro.SmallWindowConfig.Instance.GetValue(Sdk.FuturePro.ConfigureKeys.Scolling, "true"), out var bchecked);
                        ScollingMenu = new MenuItem { Header = "滚动播放", IsChecked = bchecked };
                        ScollingMenu.Click += (clickSender, clickE) =>
                        {
                            // Resolves the grid that owns the opened menu; toggles the check,
                            // saves it, then starts or stops that grid's timer.
                            var grid = (((clickSender as MenuItem).GetParentOfType<ContextMenu>()) as ContextMenu).PlacementTarget as FuturesSecurityGridWidget;
                            ScollingMenu.IsChecked = !ScollingMenu.IsChecked;
                            Sdk.FuturePro.SmallWindowConfig.Instance.SetValue(Sdk.FuturePro.ConfigureKeys.Scolling, ScollingMenu.IsChecked.ToString());
                            grid.HandleScolling(ScollingMenu.IsChecked);
                        };
                    }

                    if (IsFuturesSmallWindowMiniSimple)
                    {
                        if (!SecurityGridWidget.GridNormalMenu.Items.Contains(ScollingMenu))
                        {
                            SecurityGridWidget.GridNormalMenu.Items.Add(ScollingMenu);
                        }
                    }
                };

                ContextMenuClosing += (closeSender, closeE) =>
                {
                    if (SecurityGridWidget.GridNormalMenu.Items.Contains(ScollingMenu))
                    {
                        SecurityGridWidget.GridNormalMenu.Items.Remove(ScollingMenu);
                    }
                };

                Sdk.FuturePro.SmallWindowPopupManager.Instance.ParentWindow = (Window)ParentWindow;

                // Unsubscribing first keeps a repeated Loaded from attaching the handler twice.
                Sdk.FuturePro.SmallWindowPopupManager.Instance.PopupClosed -= OnPopupClosed;
                Sdk.FuturePro.SmallWindowPopupManager.Instance.PopupClosed += OnPopupClosed;
                if (IsFuturesSmallWindowMiniSimple)
                {
                    StartWheelTimerIfScolling();
                }
            };

            Unloaded += (sender, e) =>
            {
                Sdk.FuturePro.SmallWindowPopupManager.Instance.PopupClosed -= OnPopupClosed;
                StopWheelTimer();
            };

            wheelTimer = new System.Timers.Timer();
            wheelTimer.Elapsed += (tickSender, tickE) =>
            {
                // Each tick simulates one wheel notch downward (delta -1) by calling the base
                // preview-wheel handler with a null sender.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                {
                    var previewEvent = new MouseWheelEventArgs(Mouse.PrimaryDevice, 0, -1);
                    previewEvent.RoutedEvent = Mouse.PreviewMouseWheelEvent;
                    on_preview_mouse_wheel(null, previewEvent);
                }));
            };
        }

        /// <summary>
        /// Clearing the remembered cell lets the next hover or selection on that same cell open the
        /// popup again.
        /// </summary>
        private void OnPopupClosed()
        {
            _preDataGridCell = null;
        }

       

        /// <summary>
        /// The base handler moves the selection first, so the popup follows the newly selected row.
        /// </summary>
        public override async Task on_preview_key_down(KeyEventArgs e)
        {
            await base.on_preview_key_down(e);

            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                OnGridSelectionChanged();
            }
        }

        void InitDataGrid()
        {
            data_grid.FrozenColumnCount = 1;
            data_grid.CanUserResizeRows = false;
            data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;

            // Mirrors FrozenColumnCount in the field that HandleAutoGeneratingColumn uses to cap
            // frozen column widths.
            frozencolumncount = 1;

            m_board_type = board_type.board_pk;

            // The horizontal scroll bar is shown only while the pointer is over the widget;
            // leaving also closes any trend popup.
            MouseEnter += (sender, e) =>
            {
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            };

            MouseLeave += (sender, e) =>
            {
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                Sdk.FuturePro.SmallWindowPopupManager.Instance.ClosePopup();
            };
        }

        /// <summary>
        /// Uses the selected row's first cell and passes the index explicitly. It returns without
        /// changes when popups are disabled, the list is empty, the index is out of range or the
        /// row has no generated container.
        /// </summary>
        void OnGridSelectionChanged()
        {
            if (!IsShowTrendPopup)
            {
                return;
            }

            if (securities == null || !securities.Any())
            {
                return;
            }

            var index = data_grid.SelectedIndex;
            if (index < 0 || index > securities.Count - 1)
            {
                return;
            }

            var selectedRow = data_grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            if (selectedRow == null)
            {
                return;
            }
            var grid_cell = selectedRow.GetFirstChildOfType<DataGridCell>();

            // Popups open only while the hosting window is active.
            if (!((Window)ParentWindow).IsActive)
                return;

            _preDataGridCell = grid_cell;

            if (handle_mini_trend_pop(grid_cell, index))
            {
                return;
            }
            // Reached only when the selection resolves to a null or bad security.
            Sdk.FuturePro.SmallWindowPopupManager.Instance.ClosePopup();
        }

        /// <summary>
        /// Hit-tests the pointer to find the cell under it. Only the security-name column opens a
        /// popup; every other position, and any exception, closes it.
        /// </summary>
        public override void on_datagrid_mouse_move(object sender, MouseEventArgs e)
        {
            try
            {

                if (!IsShowTrendPopup)
                {
                    return;
                }

                var pt = e.GetPosition(data_grid);
                var element = data_grid.InputHitTest(pt);
                if (element != null)
                {
                    var grid_cell = (element as DependencyObject).GetNearestParentWithType<DataGridCell>();

                    if (grid_cell != null)
                    {
                        // Hovering the same cell while its popup is open does nothing, so the
                        // popup is not re-shown on every mouse move.
                        if ((grid_cell == _preDataGridCell) && Sdk.FuturePro.SmallWindowPopupManager.Instance.IsPopupOpened()){
                            return;
                        }
                        if(_preDataGridCell != null &&  e.GetPosition(_preDataGridCell).X==-1)
                        {
                            return;
                        }

                        // Column headers carry their Field in the header's Tag; this lookup
                        // assumes that layout, and a failure falls into the catch that closes the
                        // popup.
                        Field columnField = ((grid_cell.Column.Header as DataGridColumnHeader).Tag as Field);

                        if (!((Window)ParentWindow).IsActive)
                            return;

                        _preDataGridCell = grid_cell;

                        if (columnField.FieldID == QuoteFields.security_name.FieldID)
                        {
                            if (handle_mini_trend_pop(grid_cell))
                            {
                                return;
                            }
                        }
                    }
                }
                Sdk.FuturePro.SmallWindowPopupManager.Instance.ClosePopup();
            }
            catch (Exception)
            {
                Sdk.FuturePro.SmallWindowPopupManager.Instance.ClosePopup();
            }
        }


        /// <summary>
        /// Returns true only when a valid security was handed to the popup manager. An index of -1
        /// means it is taken from the cell's row. An index at or past _securities.Count yields
        /// BadSecurity, so no popup opens, and exceptions are swallowed as false.
        /// </summary>
        bool handle_mini_trend_pop(DataGridCell grid_cell, int index = -1)
        {
            bool bopen = false;

            try
            {
                var row = grid_cell.GetNearestParentWithType<DataGridRow>();
                if (index == -1)
                    index = row.GetIndex();

                var security = index < _securities.Count ? _securities[index] : Security.BadSecurity;
                if (!Security.IsNullOrBad(security))
                {
                    Sdk.FuturePro.SmallWindowPopupManager.Instance.ShowPopup(security, row);
                    bopen = true;
                }
            }
            catch
            {
            }
            return bopen;
        }

        /// <summary>
        /// Columns are produced in order, so the current column count is the index into head_list
        /// and _fields_array. For example, with two columns already present, the third definition
        /// and field are used. Each handled branch stores the final column under that index in
        /// _column_index and _column_disply_index.
        /// </summary>
        protected override void HandleAutoGeneratingColumn(object obj, DataGridAutoGeneratingColumnEventArgs e)
        {
            var column = e.Column as DataGridTextColumn;

            if ((m_board_type == board_type.iwencai) && DisableWencaiColumnList.IndexOf(column) >= 0)
            {
                return;
            }

            var colindex = data_grid.Columns.Count;
            var item = head_list[colindex];
            var field = _fields_array[colindex];
            // Field IDs listed as unsupported are generated but collapsed; all others take the
            // configured width.
            if (Sdk.list_head_scheme_manager.UnSurportIds.IndexOf(field.FieldID) >= 0)
            {
                column.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                column.Width = item.width;
            }

            if (colindex < frozencolumncount)
            {
                column.MaxWidth = 160;
            }



            Theme.MakeCellStyleCopy();


            // The sort-order column (id 0) marks the grid as having an index column and is pinned
            // against reordering.
            if (item.name == "排序" && item.id == 0)
            {
                this.is_has_index = true;
                e.Column.CanUserReorder = false;
            }

            if (item.name == "名称" && item.id == QuoteFields.security_name.FieldID)
            {
                Bell_ColumIndex = colindex;
            }

            if (item.id == QuoteFields.JLR_NEW.FieldID)
            {
                e.Column = add_JLR_New_column2(item, item.width);
                _column_index[colindex] = e.Column;
                _column_disply_index[colindex] = e.Column;
                return;
            }

            if (item.id == QuoteFields.AISimiliartyIsOverlap.FieldID && _block == Blocks.ai_similiarty_type)
            {
                e.Column = add_ai_similarty_column(item, item.width);
                e.Column.CanUserReorder = false;
                _column_index[colindex] = e.Column;
                _column_disply_index[colindex] = e.Column;
                e.Column.MaxWidth = 30;
                return;
            }

            if (colindex > 0 && field.Equals(QuoteFields.zero))
            {
                _column_index[colindex] = e.Column;
                _column_disply_index[colindex] = e.Column;
                return;
            }

            // A left-aligned name column gets the custom security cell, except in the two AI
            // similarity blocks.
            if (item.id == QuoteFields.security_name.FieldID && item.alignment == ColumnAlignment.column_alignment_left && _block != Blocks.ai_similarty_belong_block_type && _block != Blocks.ai_similiarty_type)
            {
                e.Column = add_security_new_column(item, field);

                if (colindex < frozencolumncount)
                {
                    e.Column.MaxWidth = 160;
                }

                _column_index[colindex] = e.Column;
                _column_disply_index[colindex] = e.Column;

                return;
            }

            var iwencaiField = field as IwencaiField;
            if (!(iwencaiField is null))
            {
                // Iwencai fields pick a cell type from their type code and ui_text: an STR or SLT
                // code with matching text gets a special column, and anything else gets the
                // generic iwencai column.
                if (iwencaiField.type != null && iwencaiField.type.ToUpper() == "STR" && iwencaiField.ui_text.Contains("融资融券"))
                {
                    e.Column = add_R_new_column(item, item.width);
                }
                else if (iwencaiField.type != null && iwencaiField.type.ToUpper() == "SLT" && iwencaiField.ui_text.Contains("缩略图"))
                {
                    e.Column = AddMiniTrendColumn(item, item.width);
                }
                else
                {
                    e.Column = add_iwencai_new_column(item, item.width);
                }

                _column_index[colindex] = e.Column;
                _column_disply_index[colindex] = e.Column;
            }
            else
            {
                e.Column = add_normal_column(item, field, item.width);

                _column_index[colindex] = e.Column;
                _column_disply_index[colindex] = e.Column;

                // Only normal columns record a copy of their definition here.
                m_conrol_columns_defs[field] = item.Copy();
            }

        }
        /// <summary>
        /// Builds a template column whose cell is a MiniChartLabel, with CellDataText bound to the
        /// row property named by item.name through the text-cell converter. The header shows no
        /// text but carries a string QuoteField with the definition's id, which is also registered
        /// in m_conrol_columns_defs.
        /// </summary>
        protected DataGridTemplateColumn AddMiniTrendColumn(RelatedQuotationDefinition item, double width)
        {
            var header = new QuoteField((uint)item.id, "", FieldDataType.FT_STRING);
            m_conrol_columns_defs[header] = item.Copy();

            DataTemplate cellTemplate = new DataTemplate();
            var bind = new Binding(item.name.ToString())
            {
                Converter = new cell_textCellData_converter(),
            };

            var column = new DataGridTemplateColumn()
            {
                Width = width,
                Header = new DataGridColumnHeader { Tag = header, Content = "" }
            };

            var factory = new FrameworkElementFactory(typeof(Sdk.MiniChartLabel), "MiniChartLabel");
            factory.SetValue(Sdk.MiniChartLabel.CellDataTextProperty, bind);
            cellTemplate.VisualTree = factory;
            column.CellTemplate = cellTemplate;
            return column;
        }
        private void HandleScolling(bool bchecked)
        {
            if (bchecked)
            {
                StartWheelTimer();
            }
            else
            {
                StopWheelTimer();
            }
        }

        void StartWheelTimerIfScolling()
        {
            // "true" is passed as the default for the scrolling key, and the timer starts only
            // when the value parses as true.
            if (bool.TryParse(Sdk.FuturePro.SmallWindowConfig.Instance.GetValue(Sdk.FuturePro.ConfigureKeys.Scolling, "true"), out var bchecked) && bchecked)
            {
                StartWheelTimer();
            }
        }
        void StartWheelTimer()
        {
            // Speed is read as seconds and converted to milliseconds; for example "1.5" gives a
            // 1500 ms interval. A value that does not parse leaves the timer unchanged and not
            // started.
            if (double.TryParse(Sdk.FuturePro.SmallWindowConfig.Instance.GetValue(Sdk.FuturePro.ConfigureKeys.Speed, "true"), out double spead))
            {
                wheelTimer.Interval = spead * 1000;
                wheelTimer.Start();
            }
        }
        void StopWheelTimer()
        {
            if (wheelTimer != null)
            {
                wheelTimer.Stop();
            }
        }
    }
}
