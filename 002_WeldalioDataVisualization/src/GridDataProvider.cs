/*
 * Holds the shared state of a painted security grid: layout sizes, the fields used as columns and
 * the securities used as rows, scrolling offsets, sort settings, selection and hover indices, and
 * the cell models currently shown. AllDisplayedData maps each visible Security to a map from field
 * ID to its CellDataModel, and the two cell lookups read from it. The height getters apply
 * overrides (GridHeaderIsHide, CustomRowHeight) on top of the stored values, and the setters
 * replace invalid input with the defaults 23 and 26.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Weldalio.CompositeControl.DragDrop;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.QuoteReplay;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    public class GridDataProvider : IPaintGridOuterDataProvider, IPaintGridDataGettable
    {
        /// <summary>
        /// 默认行高
        /// </summary>
        double _rowHeight = 26;

        /// <summary>
        /// 表头高度
        /// </summary>
        int _gridHeaderHeight = 23;

        /// <summary>
        /// A hidden header takes no vertical space, so layout gets 0 instead of the stored height.
        /// </summary>
        public int HeaderHeight
        {
            get
            {
                return GridHeaderIsHide ? 0 : _gridHeaderHeight;
            }
        }

        /// <summary>
        /// 设置表头高度
        /// </summary>
        /// <param name="height"></param>
        public void SetGridHeaderHeight(int height)
        {
            // Zero or negative heights are not stored. They reset to the default of 23.
            if (height <= 0)
            {
                height = 23;
            }
            _gridHeaderHeight = height;
        }

        /// <summary>
        /// 行高
        /// </summary>
        public double RowHeight
        {
            get
            {
                // CustomRowHeight wins whenever it is not NaN, and its NaN default means the
                // stored height applies. For example, CustomRowHeight 30 gives 30 even after
                // SetRowHeight(40).
                if (double.IsNaN(CustomRowHeight))
                {
                    return _rowHeight;
                }
                else
                {
                    return CustomRowHeight;
                }
            }
        }
        public void SetRowHeight(double rowHeight)
        {
            // NaN has to be tested separately because NaN <= 0 is false. Both NaN and non-positive
            // values fall back to 26.
            if (rowHeight <= 0 || double.IsNaN(rowHeight))
            {
                _rowHeight = 26;
            }
            else
            {
                _rowHeight = rowHeight;
            }
        }

        /// <summary>
        /// 当前的列顺序对照表
        /// </summary>
        public Dictionary<int, CellDataModel> DisplayedColumnOrder { get; set; } = new Dictionary<int, CellDataModel>();

        /// <summary>
        /// 需要自定义展示的列
        /// </summary>
        public List<Field> HeaderOrderedColumns
        {
            get; set;
        } = new List<Field>();

        /// <summary>
        /// 当前用户选择展示的列
        /// </summary>
        public Dictionary<Field, RelatedQuotationDefinition> ColumnDefinitions
        {
            get; set;
        } = new Dictionary<Field, RelatedQuotationDefinition>();

        /// <summary>
        /// 当前用户选择展示的列是否是固定列
        /// </summary>
        public Dictionary<uint, bool> ColumnBelongFixed
        {
            get; set;
        } = new Dictionary<uint, bool>();

        /// <summary>
        /// 需要展示在Grid中的证券
        /// </summary>
        public List<Security> DisplayedDataOrder
        {
            get; set;
        } = new List<Security>();


        /// <summary>
        /// Walks every displayed row and collects that row's cell for each requested field it
        /// holds. Each cell is the key and its row's security is the value. Dictionary.Add throws
        /// if the same cell is reached twice, for example when fieldList names the same field
        /// twice. Fields a row lacks are skipped.
        /// </summary>
        public Dictionary<IPaintGridCellModel, Security> GetCellModels(List<Field> fieldList)
        {
            Dictionary<IPaintGridCellModel, Security> dic = new Dictionary<IPaintGridCellModel, Security>();
            foreach (var kvp in AllDisplayedData)
            {
                var row = kvp.Value;
                foreach (var field in fieldList)
                {
                    if (row.TryGetValue(field.FieldID, out var cModel))
                    {
                        dic.Add(cModel, kvp.Key);
                    }
                }
            }
            return dic;
        }

        public IPaintGridCellModel GetCellModelByField(Security sec, Field field)
        {
            // A null field or a null or bad security returns null without touching the cache. A
            // row or column that is not currently in AllDisplayedData also returns null.
            if (field == null || Security.IsNullOrBad(sec))
                return null;
            if (AllDisplayedData.TryGetValue(sec, out var cols))
            {
                if (cols.TryGetValue(field.FieldID, out var cModel))
                {
                    return cModel;
                }
            }
            return null;
        }

        /// <summary>
        /// 当前排序类型
        /// </summary>
        public SortOrder SortOrderType { get; set; }

        /// <summary>
        /// 默认的排序类型
        /// </summary>
        public SortOrder DefaultSortOrderType { get; set; }

        /// <summary>
        /// Grid最大展示的行数（展示区域的行数）
        /// </summary>
        public int RowCount { get; set; } = 1;

        /// <summary>
        /// 后台最大的行数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// When this is set, HeaderHeight reports 0.
        /// </summary>
        public bool GridHeaderIsHide { get; set; }

        #region 滚动相关

        /// <summary>
        /// 列位置偏移量
        /// </summary>
        public int OrderBegin
        {
            get; set;
        }

        /// <summary>
        /// 步长，一次滚动多少
        /// </summary>
        public int StepCount
        {
            get; set;
        }

        /// <summary>
        /// 横向滚动列偏移量
        /// </summary>
        public double HorizontalOffset
        {
            get; set;
        }
        #endregion


        /// <summary>
        /// 是否允许拖拽
        /// </summary>
        public bool ColumnDraggable { get; set; } = true;
        public bool ColumnSortable { get; set; } = true;
        public bool ColumnWidthChangeable { get; set; } = true;
        public bool RowDraggable { get; set; } = false;

        /// <summary>
        /// 冻结的列数
        /// </summary>
        public int FrozenColumnCount { get; set; } = 5;

        /// <summary>
        /// 表头那个区域的显示
        /// </summary>
        public Dictionary<Field, Rect> HeadersDrawArea
        {
            get; set;
        } = new Dictionary<Field, Rect>();

        /// <summary>
        /// 自定义的行高，当该值有效时，行高由该值决定
        /// </summary>
        public double CustomRowHeight { get; set; } = Double.NaN;

        /// <summary>
        /// smart松开之后，当前显示区域证券
        /// </summary>
        public ConcurrentDictionary<Security, ConcurrentDictionary<uint, CellDataModel>> AllDisplayedData { get; } = new ConcurrentDictionary<Security, ConcurrentDictionary<uint, CellDataModel>>();

        public HashSet<uint> HiddenHeaderColumns
        {
            get; set;
        } = new HashSet<uint>();
        #region 排序规则


        /// <summary>
        /// The list can't be replaced, only filled; it starts empty.
        /// </summary>
        public List<Field> LocalSortFields { get; } = new List<Field>();

        /// <summary>
        /// 禁止排序的字段
        /// </summary>
        public HashSet<Field> ForbidSortFields
        {
            get; set;
        } = new HashSet<Field>() { QuoteFields.zero, QuoteFields.futures_spot_price, QuoteFields.futures_price_diff };

        /// <summary>
        /// 当前排序的字段
        /// </summary>
        public Field SortField { get; set; } = QuoteFields.full_code;

        /// <summary>
        /// 默认排序的字段
        /// </summary>
        public Field DefaultSortField { get; set; } = QuoteFields.full_code;

        #endregion

        /// <summary>
        /// 鼠标经过的位置，用于高亮
        /// </summary>
        public int MouseEnterRowIndex { get; set; } = -1;

        /// <summary>
        /// 当前用户多选选中的证券
        /// </summary>
        public List<Security> SelectedSecurities { get; set; } = new List<Security>();

        /// <summary>
        /// 所有已经选择的证券下标
        /// </summary>
        public HashSet<int> SelectedRowIndexes { get; set; } = new HashSet<int>();

        /// <summary>
        /// 该证券正在拖拽，用虚线框住，所以不应该高亮
        /// </summary>
        public int DraggingRowIndex { get; set; } = -1;
    }
}
