/*
 * Builds the cell objects for a table row from column settings. CreateCellDataArray reads each
 * column's value from the row, wraps it with CellData.Create, and passes it to CreateCellData.
 * CreateCellData picks the cell kind: a column with a ContentProvider gets a custom content cell,
 * a column with any Conditions gets an icon-text cell, and every other column gets a simple cell.
 * Each creation path writes the row into the passed CellData's SourceObject, so the caller's
 * object is changed. The returned array keeps column order.
 */
using Weldalio.Table.Core.DataBase.Cells;
using Weldalio.Table.Core.Table;
using Weldalio.Table.Core.Table.DataBase.Cells;
using Weldalio.Table.Core.Table.DataBase.Conditions;
using Weldalio.Table.Core.ViewModels;
using Weldalio.Table.Core.ViewModels.Data;
using System;
using System.Linq;
using System.Windows;

namespace Weldalio.Table.Core.DataBase.Cells
{
    /// <summary>
    /// Cell 데이터 팩토리
    /// ColumnViewModel의 설정만으로 CellData를 자동 생성합니다.
    /// </summary>
    public static class CellDataFactory
    {
        /// <summary>
        /// ColumnViewModel로부터 CellData를 생성합니다.
        /// 컬럼 특성에 따라 적절한 타입으로 자동 변환됩니다.
        /// </summary>
        public static CellDataBase CreateCellData(
            CellData cellData,
            ColumnViewModel columnViewModel,
            RowData? sourceObject = null,
            TableViewModel? tableViewModel = null)
        {
            // This check runs before any member of the column is read, so a null column fails with
            // ArgumentNullException rather than a NullReferenceException.
            if (columnViewModel == null)
                throw new ArgumentNullException(nameof(columnViewModel));

            // 1. ColumnViewModel에 ContentProvider가 있으면 CustomContentCellData
            if (columnViewModel.ContentProvider != null)
            {
                // A ContentProvider takes precedence over Conditions. The table view model is not
                // forwarded on this path.
                return CreateCustomContentCellData(cellData, columnViewModel, sourceObject);
            }

            // 2. ColumnViewModel에 Conditions가 있으면 IconTextCellData
            var cellType = DetermineCellType(columnViewModel);

            CellDataBase result;
            // The default label shares the Simple case, so any CellType other than IconText
            // produces a simple cell.
            switch (cellType)
            {
                case CellType.Simple:
                default:
                    result = CreateSimpleCellData(cellData, columnViewModel, sourceObject, tableViewModel);
                    break;

                case CellType.IconText:
                    // The icon-text cell gets the value's string form, which is null when Value is
                    // null, and the row directly, not the CellData wrapper.
                    result = CreateIconTextCellData(cellData, columnViewModel, sourceObject, tableViewModel);
                    break;
            }

            return result;
        }

        private static SimpleCellData CreateSimpleCellData(
            CellData cellData,
            ColumnViewModel columnViewModel,
            RowData? sourceObject,
            TableViewModel? tableViewModel)
        {
            // This overwrites any earlier SourceObject on the caller's CellData; a null
            // sourceObject clears it.
            cellData.SourceObject = sourceObject;
            return new SimpleCellData(cellData, columnViewModel, tableViewModel);
        }

        private static IconTextCellData CreateIconTextCellData(
            CellData cellData, ColumnViewModel columnViewModel, RowData? sourceObject, TableViewModel? tableViewModel = null)
        {
            cellData.SourceObject = sourceObject;
            return new IconTextCellData(cellData.Value?.ToString(), columnViewModel, sourceObject, tableViewModel);
        }

        private static CustomContentCellData CreateCustomContentCellData(
           CellData cellData,
           ColumnViewModel column,
           RowData? sourceObject)
        {
            cellData.SourceObject = sourceObject;

            // The last constructor argument is passed as null on this path.
            return new CustomContentCellData(
            cellData, column, column.ContentProvider, null);
        }
        /// <summary>
        /// Produces one cell per column in the same order. A null element in columns throws
        /// NullReferenceException at ColumnId before CreateCellData's own check runs.
        /// </summary>
        public static CellDataBase[] CreateCellDataArray(
            RowData rowData,
            ColumnViewModel[] columns,
            TableViewModel? tableViewModel = null)
        {
            if (rowData == null)
                throw new ArgumentNullException(nameof(rowData));

            if (columns == null)
                throw new ArgumentNullException(nameof(columns));

            var cellDataArray = new CellDataBase[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                var column = columns[i];
                // The value is looked up by the column's ColumnId, and the same row is stored in
                // the wrapper.
                var cellData = CellData.Create(rowData.GetCellValue(column.ColumnId), null, rowData);

                // The row is passed again as sourceObject, so SourceObject ends up as rowData.
                cellDataArray[i] = CreateCellData(cellData, column, rowData, tableViewModel);
            }
            return cellDataArray;
        }

        /// <summary>
        /// 컬럼 설정을 기반으로 셀 타입을 결정합니다.
        /// </summary>
        private static CellType DetermineCellType(ColumnViewModel column)
        {
            // 조건부 규칙이 있으면 IconText
            if (column.Conditions.Any())
                return CellType.IconText;

            // 기본은 Simple
            return CellType.Simple;
        }
    }
}
