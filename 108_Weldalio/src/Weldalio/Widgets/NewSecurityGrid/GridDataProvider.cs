/*
 * Holds the state a painted security grid reads and writes: rows and cells, column order and
 * visibility, sort settings, frozen columns, sizes, hover and selection. Cell models live in
 * AllDisplayedData, keyed first by row security and then by field ID. GetCellModels flattens that
 * data for a given set of fields.
 */
using Weldalio.Interface;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public class GridDataProvider : IPaintGridOuterDataProvider, IPaintGridDataGettable
    {
        /// <summary>
        /// Walks every row and every requested field, skipping fields that have no cell in the row,
        /// and maps each found cell model to its row's security. Result order follows
        /// AllDisplayedData enumeration, not DisplayedDataOrder. A field listed twice yields the
        /// same model twice, and Add then throws ArgumentException.
        /// </summary>
        public Dictionary<IPaintGridCellModel, Security> GetCellModels(List<Field> fieldList)
        {
            Dictionary<IPaintGridCellModel, Security> resultList = new();
            foreach (KeyValuePair<Security, ConcurrentDictionary<uint, CellDataModel>> kv in AllDisplayedData)
            {
                ConcurrentDictionary<uint, CellDataModel> curRow = kv.Value;
                foreach (Field field in fieldList)
                {
                    if (curRow.TryGetValue(field.FieldID, out CellDataModel cellDataModel))
                    {
                        resultList.Add(cellDataModel, kv.Key);
                    }
                }
            }

            return resultList;
        }

        public SortOrder SortOrderType { get; set; }
        public SortOrder DefaultSortOrderType { get; set; }
        /// <summary>
        /// The current sort and the default sort both start on full_code.
        /// </summary>
        public Field SortField { get; set; } = QuoteFields.full_code;
        public Field DefaultSortField { get; set; } = QuoteFields.full_code;
        public int TotalCount { get; set; }

        public bool GridHeaderIsHide
        {
            get;
            set;
        }

        /// <summary>
        /// 用于缓存每一列需要展示的字段
        /// </summary>
        public Dictionary<int, CellDataModel> DisplayedColumnOrder { get; set; } = new();

        /// <summary>
        /// 用于缓存showField，先插入表头，再查找编号的顺序
        /// </summary>
        public List<Field> HeaderOrderedColumns
        {
            get;
            set;
        } = new();

        /// <summary>
        /// 当前列所属的单证券模型，批量查找使用
        /// </summary>
        public Dictionary<Field, RelatedQuotationDefinition> ColumnDefinitions { get; set; } = new();


        /// <summary>
        /// 用于判断当前列是否属于固定列
        /// </summary>
        public Dictionary<uint, bool> ColumnBelongFixed { get; set; } = new();

        /// <summary>
        /// 用于缓存每一行的证券
        /// </summary>
        public List<Security> DisplayedDataOrder { get; set; } = new();

        /// <summary>
        /// Get-only, so this dictionary instance is never replaced; rows change through its own
        /// methods. Inner keys are Field.FieldID values, matching the lookup in GetCellModels.
        /// </summary>
        public ConcurrentDictionary<Security, ConcurrentDictionary<uint, CellDataModel>> AllDisplayedData { get; } = new();

        /// <summary>
        /// 用于显示被隐藏的自定义列的列
        /// </summary>
        public List<uint> HiddenHeaderColumns
        {
            get;
            set;
        } = new();

        /// <summary>
        /// 用于缓存本地排序字段 
        /// </summary>
        public List<Field> LocalSortFields
        { get; } = new();

        /// <summary>
        /// 禁止排序的字段 (the paint grid family's set, as 002's provider gives it)
        /// </summary>
        public HashSet<Field> ForbidSortFields { get; } = new() { QuoteFields.zero, QuoteFields.futures_spot_price, QuoteFields.futures_price_diff };


        /// <summary>
        /// 用于缓存当前找到的可排序的列
        /// </summary>
        public List<Field> CanSortFileds { get; set; } = new();

        public bool ColumnDraggable { get; set; } = true;

        public bool ColumnSortable { get; set; }

        public bool ColumnWidthChangeable { get; set; } = true;

        /// <summary>
        /// 列表是否左冻结固定
        /// </summary>
        public bool IsFrozenFromLeft { get; set; } = true;

        /// <summary>
        /// With IsFrozenFromLeft true by default, the frozen column count starts at 5.
        /// </summary>
        public int FrozenColumnCount { get; set; } = 5;
        public Dictionary<Field, Rect> HeadersDrawArea { get; set; } = new();

        public int OrderBegin { get; set; }
        public int StepCount { get; set; }

        public int RowCount { get; set; } = 1;

        private double _rowHeight = 26;

        public double RowHeight
        {
            get => _rowHeight;
            set
            {
                // Also writes the height to the GridVisualHelper singleton, so CurRowHeight there
                // holds whatever value was set last by any provider.
                _rowHeight = value;
                GridVisualHelper.Instance.CurRowHeight = value;
            }
        }

        public int HeaderHeight
        {
            // Derived rather than stored: 23 while the header is shown, 0 when GridHeaderIsHide is
            // true.
            get
            {
                if (GridHeaderIsHide == true)
                {
                    return 0;
                }
                else
                {
                    return 23;
                }
            }
        }

        public int MouseEnterRowIndex { get; set; } = -1;
        public double HorizontalOffset { get; set; }
        public List<Security> SelectedSecurities { get; set; } = new();
        public List<int> SelectedRowIndexes { get; set; } = new();
    }
}
