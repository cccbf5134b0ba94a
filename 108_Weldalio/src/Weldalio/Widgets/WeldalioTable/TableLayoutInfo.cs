using System;
using System.Collections.Generic;
using Weldalio.Table;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// Equality, hashing and ordering use only FieldID; two entries with the same ID but different
    /// Field count as duplicates.
    /// </summary>
    public class FieldIdData : IComparable<FieldIdData>
    {
        public uint FieldID;
        public Core.Field Field;

        public int CompareTo(FieldIdData other)
        {
            return FieldID.CompareTo(other.FieldID);
        }

        public override bool Equals(object obj)
        {
            if (obj is not FieldIdData other)
            {
                return false;
            }
            return other.FieldID == this.FieldID;
        }

        public override int GetHashCode()
        {
            return FieldID.GetHashCode();
        }
    }

    public class RowInfo
    {
        public int RowY;
        public int RowHeight;
    }

    public class ColumnInfo
    {
        public double StartX;
        public double Width;
    }

    /// <summary>
    /// Per-redraw cache of column layout; ListColumnWidthInfo is indexed by display column index.
    /// </summary>
    public class TableColumnInfo
    {
        // 作为一个类提供一些在重绘时使用的缓存信息
        public double VisbleColumnWidth; // 可视部分的column宽度
        public double TotalColumnWidth;
        public double OffsetColumn; // offset column的宽度
        public int ForzenColumnCount; // 冻结的列数
        public List<IDDtos> ListCurrentDisplayHeaderItems;
        public List<ColumnInfo> ListColumnWidthInfo;
        // 区域的起止位置（未设置终点时为 NaN）以及每个区域各自的列布局
        public double StartX;
        public double EndX = double.NaN;
        public Dictionary<string, TableColumnInfo> DictColumnWidthInfo;
    }

    public class TableFunctionParameter
    {
        public Core.Block Block { set; get; }
        public Core.Block StoreBlock { set; get; }
        public IReadOnlyCollection<Core.Security> SelectedSecurities { get; set; }
        public Core.Field SortField { get; set; }
        public Core.SortOrder SortOrder { get; set; }
        public int RowBeginIndex { set; get; }
        public int VisibleRowCount { get; set; }
        public System.Windows.Controls.Panel ViewPanel { set; get; }
        public Func<int, int, Core.SortOrder, Core.Field, System.Collections.Generic.HashSet<Core.Field>, IRequestService, System.Threading.Tasks.Task<ListSecuritiesAndTotalCount>> GetSecuritiesHandler { set; get; }

        /// <summary>The table's request service, which GetSecuritiesHandler requests through.</summary>
        public IRequestService RequestService { get; set; }

        /// <summary>The security the table is linked to (a related-securities table's own security).</summary>
        public Core.Security LinkSecurity { get; set; }

        public IMenuFunctionHandler MenuFunctionHandler { set; get; }
    }

    public class TableBaseArgs
    {
        public Core.Field SortField { get; set; }
        public Core.SortOrder SortOrder { get; set; }
        public int RowBeginIndex;
        public int ScreenRowCount;
        public TableColumnInfo tableColumnInfo;
    }
}
