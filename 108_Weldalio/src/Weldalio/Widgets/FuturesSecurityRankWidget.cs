/*
 * A futures rank grid that shows a shared trend popup for the security in a hovered name cell or
 * in the row selected with the arrow keys. The constructor reads the popup setting, hooks the
 * grid's mouse move, and subscribes to the popup manager's PopupClosed only while the grid is
 * loaded. Both paths record the target cell in _preDataGridCell, map the row index into
 * _securities and ask the manager to show the popup; when no popup is shown they close it.
 * Tracking the cell lets repeated mouse moves over the same cell keep an open popup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.EventAggragetor;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Security = Weldalio.Core.Security;

namespace Weldalio.Widgets
{
    public class FuturesSecurityRankWidget : SecurityRankWidget, ISmallWindowPopupConfig
    {
        /// <summary>
        /// The cell the popup was last aimed at. OnPopupClosed clears it, so moving over the same
        /// cell again reopens the popup.
        /// </summary>
        private DataGridCell _preDataGridCell;

        public bool IsFuturesSmallWindowMiniSimple { get; set; }
        public bool IsShowTrendPopup { get; set; } = true;

        public FuturesSecurityRankWidget(ViewableModule parent_module) : base(parent_module)
        {
            IsSmall = false;
            IsFuturesSmallWindow = true;
            // The setting is stored as text and defaults to "true" when missing; if parsing fails,
            // IsShowTrendPopup keeps its initial value of true.
            if (Boolean.TryParse(SmallWindowConfig.Instance.GetValue(ConfigureKeys.WatchListPopup, "true"), out var mouseActive))
            {
                IsShowTrendPopup = mouseActive;
            }
            base.data_grid.MouseMove += OnDataGridMouseMove;
            // Removing the handler before adding it stops repeated Loaded events from stacking
            // handlers, and Unloaded removes it so the shared manager no longer calls into this
            // grid.
            data_grid.Loaded += (s, e) =>
            {
                SmallWindowPopupManager.Instance.PopupClosed -= OnPopupClosed;
                SmallWindowPopupManager.Instance.PopupClosed += OnPopupClosed;
            };
            data_grid.Unloaded += (s, e) => SmallWindowPopupManager.Instance.PopupClosed -= OnPopupClosed;

        }

        private void OnPopupClosed()
        {
            _preDataGridCell = null;
        }

        /// <summary>
        /// The base handling is awaited first; only the Up and Down keys then re-target the popup.
        /// </summary>
        public async override Task on_key_down(bool is_up_or_down, KeyEventArgs e)
        {
            await base.on_key_down(is_up_or_down, e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                OnGridSelectionChanged();
            }
        }

        void OnGridSelectionChanged()
        {
            if (!IsShowTrendPopup)
            {
                return;
            }

            if (_securities == null || !_securities.Any())
            {
                return;
            }

            var rowIndex = data_grid.SelectedIndex;
            // Guards the later index into _securities; for example, a SelectedIndex of -1 when
            // nothing is selected returns here.
            if (rowIndex < 0 || rowIndex > _securities.Count - 1)
            {
                return;
            }

            // ContainerFromIndex gives null for a row with no generated container, such as one
            // virtualised off screen.
            if (!(data_grid.ItemContainerGenerator.ContainerFromIndex(rowIndex) is DataGridRow row))
            {
                return;
            }

            var dataGridCell = row.get_first_visual_child<DataGridCell>();
            // The popup is shown only while the parent window is active, and the check comes
            // before _preDataGridCell is changed.
            if (!ParentWindow.IsActive)
            {
                return;
            }

            _preDataGridCell = dataGridCell;
            // Passing rowIndex lets handle_mini_trend_pop skip looking up the row index.
            if (handle_mini_trend_pop(dataGridCell, rowIndex))
            {
                return;
            }
            SmallWindowPopupManager.Instance.ClosePopup();
        }

        void OnDataGridMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (!IsShowTrendPopup)
                {
                    return;
                }
                 var point = e.GetPosition(data_grid);
                // Hit-tests at the mouse position, then walks up to the cell that contains the
                // element under the mouse.
                var result = data_grid.InputHitTest(point);
                if (result != null)
                {
                    var targetCell = (result as DependencyObject).get_nearest_parent_with_type<DataGridCell>();
                    if (targetCell != null)
                    {
                        // When the mouse stays on the same cell and the popup is already open,
                        // nothing is redone.
                        if (targetCell == _preDataGridCell)
                        {
                            if (SmallWindowPopupManager.Instance.IsPopupOpened())
                            {
                                return;
                            }
                        }

                        if (_preDataGridCell != null)
                        {
                            if (e.GetPosition(_preDataGridCell).X == -1)
                            {
                                return;
                            }
                        }

                        // The column is identified by its header text, and only the column
                        // matching the literal below can open a popup; other columns fall through
                        // to ClosePopup. Any exception in this handler, such as a header that is
                        // not a DataGridColumnHeader, is swallowed and the popup is left as it is.
                        var name = (targetCell.Column.Header as DataGridColumnHeader).Content.ToString();
                        if (!ParentWindow.IsActive)
                        {
                            return;
                        }

                        _preDataGridCell = targetCell;
                        if (name == "名称")
                        {
                            if (handle_mini_trend_pop(targetCell))
                            {
                                return;
                            }
                        }
                    }
                }
                // Reached when the hit test finds no cell, the cell is in another column, or no
                // popup could be shown.
                SmallWindowPopupManager.Instance.ClosePopup();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true only after ShowPopup has been called with a valid security. An index of -1
        /// means the index is read from the cell's row; for example, an index of 5 with three
        /// securities gives BadSecurity and false. Any exception, such as a cell with no parent
        /// row, also yields false.
        /// </summary>
        private bool handle_mini_trend_pop(DataGridCell grid_cell, int index = -1)
        {
            var res = false;
            try
            {
                var row = grid_cell.get_nearest_parent_with_type<DataGridRow>();
                if (index == -1)
                {
                    index = row.GetIndex();
                }
                var sec = index < _securities.Count ? _securities[index] : Security.BadSecurity;
                if (!Security.IsNullOrBad(sec))
                {
                    SmallWindowPopupManager.Instance.ShowPopup(sec, row);
                    res = true;
                }
            }
            catch
            {
            }
            return res;
        }
    }
}
