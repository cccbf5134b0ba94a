using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets.NewSecurityGrid
{
    /// <summary>
    /// The members of the grid interfaces (ISecurityGrid, ISecurityGridViewInterface, the newer
    /// GridIdentity form of IBoardTypeSettable, ISecuritySettable, IHotKeyboardGlobal) that this
    /// generation of the paint grid did not hold, written on its own state.
    /// </summary>
    public partial class SecurityPaintGridBaseWidget
    {
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>>? _hotKeyGlobalHandleDic;

        public string WindowId
        {
            get => _ownWindowId;
            set => _ownWindowId = value ?? string.Empty;
        }

        /// <summary>The filter function's chosen tags (the first tag, all, at the start).</summary>
        public HashSet<int> CurrentFilterTagIndexSet { get; set; } = new HashSet<int> { 0 };

        /// <summary>
        /// Lists a block from its first row: the block becomes the grid's, the selection starts
        /// again when the first row is selected automatically, and the securities are requested.
        /// </summary>
        public void RequestBlockSecurities(Block block)
        {
            if (block == null || block.IsBad)
            {
                return;
            }
            GridBlock = block;
            _dataProvider.OrderBegin = 0;
            if (AutoSelectedFirstSecurity)
            {
                ClearSelection();
            }
            _isNeedCalcRequestList = true;
            GetSecurities();
        }

        public double RowHeight
        {
            get => _dataProvider.RowHeight;
            set
            {
                _dataProvider.RowHeight = value;
                SetDrawingArea();
            }
        }

        public bool ColumnSortable
        {
            get => _dataProvider.ColumnSortable;
            set => _dataProvider.ColumnSortable = value;
        }

        /// <summary>This generation's panel drags columns only; rows are not dragged.</summary>
        public bool RowDraggable { get; set; }

        /// <summary>The first selected security; setting it selects its row.</summary>
        public Security Security
        {
            get => _selectedFirstSecurity;
            set => SetSelectedSecurity(value);
        }

        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic
        {
            get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction);
            set => _hotKeyGlobalHandleDic = value;
        }

        public bool is_need_calc_request_list
        {
            get => _isNeedCalcRequestList;
            set => _isNeedCalcRequestList = value;
        }

        GridIdentity IBoardTypeSettable.GetBordType()
        {
            return MBoardType;
        }

        /// <summary>
        /// A GridIdentity's board is the board_type of the same name (GridBoardTypes lists every
        /// board_type name; AnnualReportEarnings is the older THIRD_PARTY); a board that has no
        /// board_type leaves the grid's board as it is.
        /// </summary>
        void IBoardTypeSettable.SetBoardType(GridIdentity type)
        {
            if (TryGetBoardType(type, out board_type boardType))
            {
                SetBoardType(boardType);
            }
        }

        /// <summary>
        /// The current board's columns given again: the scheme's system columns of the given ids,
        /// shown and requested at once.
        /// </summary>
        public void ReloadedType(GridIdentity type, IDDtos[] column_array, string action)
        {
            if (column_array == null || !TryGetBoardType(type, out board_type boardType) || boardType != MBoardType)
            {
                return;
            }
            List<Field> fields = column_array.Select(list_head_scheme_manager.ParseField).Where(field => field != null).ToList();
            SetGridColumnHeader(fields, false, true);
        }

        /// <summary>The shown columns in their order, as the scheme's column records.</summary>
        public IDDtos[] get_real_array()
        {
            return _dataProvider.HeaderOrderedColumns
                .Where(field => _dataProvider.ColumnDefinitions.ContainsKey(field))
                .Select(field => _dataProvider.ColumnDefinitions[field].ToIDDtos())
                .ToArray();
        }

        private static bool TryGetBoardType(GridIdentity type, out board_type boardType)
        {
            boardType = default;
            if (type?.BoardType == null)
            {
                return false;
            }
            if (type.BoardType == GridBoardTypes.AnnualReportEarnings)
            {
                boardType = board_type.THIRD_PARTY;
                return true;
            }
            return BoardTypeExtension.TryByName(type.BoardType.Value, out boardType);
        }
    }
}
