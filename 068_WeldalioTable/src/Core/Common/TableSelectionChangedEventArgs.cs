/*
 * Holds old and new selection snapshots for a table selection change. At construction it derives
 * the item count delta, whether the primary cell moved, and a readable description. The base
 * constructor does the computing. The cell and row overloads chain to it, set their trigger fields
 * and rebuild the description, because the first description was built before any trigger existed.
 * The base constructor defaults isUserInitiated to false, while both overloads default it to true.
 * Helper methods report added or removed cells and rows as set differences between the two
 * snapshots.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Weldalio.Table.Core.Common
{
    /// <summary>
    /// 表格选择变化事件参数
    /// 包含详细的选择变化信息，用于子组件通知和调试
    /// </summary>
    public class TableSelectionChangedEventArgs : EventArgs
    {
        #region 核心属性
        
        /// <summary>
        /// 变化类型
        /// </summary>
        public SelectionChangeType ChangeType { get; }
        
        /// <summary>
        /// 变化前的选择状态
        /// </summary>
        public SelectionInfo OldSelection { get; }
        
        /// <summary>
        /// 变化后的选择状态
        /// </summary>
        public SelectionInfo NewSelection { get; }
        
        /// <summary>
        /// 触发变化的具体单元格（如果是单个单元格操作）
        /// </summary>
        public CellInfo TriggerCell { get; }
        
        /// <summary>
        /// 触发变化的行索引（如果是整行操作）
        /// </summary>
        public int? TriggerRow { get; }
        
        /// <summary>
        /// 触发变化的列索引
        /// </summary>
        public int? TriggerColumn { get; }
        
        #endregion
        
        #region 辅助属性
        
        /// <summary>
        /// 是否为用户操作引起的变化
        /// </summary>
        public bool IsUserInitiated { get; }
        
        /// <summary>
        /// 触发原因
        /// </summary>
        public SelectionTriggerReason TriggerReason { get; }
        
        /// <summary>
        /// 变化描述
        /// </summary>
        public string Description { get; }
        
        /// <summary>
        /// 选择数量变化（负数表示减少）
        /// </summary>
        public int SelectionCountChange { get; }
        
        /// <summary>
        /// 主单元格是否变化
        /// </summary>
        public bool PrimaryCellChanged { get; }
        
        #endregion
        
        #region 构造函数
        
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="changeType">变化类型</param>
        /// <param name="oldSelection">变化前的选择状态</param>
        /// <param name="newSelection">变化后的选择状态</param>
        /// <param name="isUserInitiated">是否用户操作</param>
        /// <param name="triggerReason">触发原因</param>
        public TableSelectionChangedEventArgs(
            SelectionChangeType changeType,
            SelectionInfo oldSelection,
            SelectionInfo newSelection,
            bool isUserInitiated = false,
            SelectionTriggerReason? triggerReason = null)
        {
            ChangeType = changeType;
            // Both snapshots are required; null throws before any statistics are computed.
            OldSelection = oldSelection ?? throw new ArgumentNullException(nameof(oldSelection));
            NewSelection = newSelection ?? throw new ArgumentNullException(nameof(newSelection));
            IsUserInitiated = isUserInitiated;
            // Without an explicit reason, user-initiated maps to UserClick and anything else to
            // Programmatic.
            TriggerReason = triggerReason ?? (isUserInitiated ? SelectionTriggerReason.UserClick : SelectionTriggerReason.Programmatic);

            // 计算变化统计
            var oldCount = oldSelection.CellCount + oldSelection.RowCount + oldSelection.ColumnCount;
            var newCount = newSelection.CellCount + newSelection.RowCount + newSelection.ColumnCount;
            // Cells, rows and columns are summed into one count per snapshot, e.g. old 3 cells + 1
            // row = 4, new 1 cell = 1, giving -3.
            SelectionCountChange = newCount - oldCount;
            
            // 检查主选择是否变化
            PrimaryCellChanged = !Equals(oldSelection.PrimaryCell, newSelection.PrimaryCell);
            
            // 生成描述
            Description = GenerateDescription();
        }
        
        /// <summary>
        /// 便利构造函数 - 针对单个单元格操作
        /// </summary>
        public TableSelectionChangedEventArgs(
            SelectionChangeType changeType,
            SelectionInfo oldSelection,
            SelectionInfo newSelection,
            CellInfo triggerCell,
            bool isUserInitiated = true,
            SelectionTriggerReason? triggerReason = null)
            : this(changeType, oldSelection, newSelection, isUserInitiated, triggerReason)
        {
            // A null triggerCell leaves TriggerCell, TriggerRow and TriggerColumn null, so the
            // description gets no target.
            TriggerCell = triggerCell;
            TriggerRow = triggerCell?.RowIndex;
            TriggerColumn = triggerCell?.ColumnIndex;
            // Rebuilt because the base constructor built Description before TriggerCell was set.
            Description = GenerateDescription();
        }
        
        /// <summary>
        /// 便利构造函数 - 针对行操作
        /// </summary>
        public TableSelectionChangedEventArgs(
            SelectionChangeType changeType,
            SelectionInfo oldSelection,
            SelectionInfo newSelection,
            int triggerRow,
            bool isUserInitiated = true,
            SelectionTriggerReason? triggerReason = null)
            : this(changeType, oldSelection, newSelection, isUserInitiated, triggerReason)
        {
            // The row overload leaves TriggerCell and TriggerColumn null.
            TriggerRow = triggerRow;
            // Rebuilt so the description includes " row N".
            Description = GenerateDescription();
        }
        
        #endregion
        
        #region 辅助方法
        
        /// <summary>
        /// 生成变化描述
        /// </summary>
        private string GenerateDescription()
        {
            // Change types not listed fall through to "Modified".
            var action = ChangeType switch
            {
                SelectionChangeType.Add => "Added",
                SelectionChangeType.Remove => "Removed",
                SelectionChangeType.Replace => "Replaced",
                SelectionChangeType.Clear => "Cleared",
                SelectionChangeType.Toggle => "Toggled",
                SelectionChangeType.Range => "Range selected",
                SelectionChangeType.ModeChanged => "Mode changed",
                _ => "Modified"
            };

            // Stays empty when no trigger is set; a trigger cell takes precedence over a trigger
            // row.
            var target = "";
            if (TriggerCell != null)
            {
                target = $" cell {TriggerCell.GetPositionString()}";
            }
            else if (TriggerRow.HasValue)
            {
                target = $" row {TriggerRow.Value}";
            }

            // The "+#;-#;0" format signs the delta, e.g. 2 gives " (+2 items)" and -3 gives " (-3
            // items)"; a zero delta omits the part entirely.
            var countInfo = SelectionCountChange != 0 ? $" ({SelectionCountChange:+#;-#;0} items)" : "";
            var userInfo = IsUserInitiated ? " by user" : " programmatically";

            // For example: "Removed row 5 (-3 items) by user".
            return $"{action}{target}{countInfo}{userInfo}";
        }
        
        /// <summary>
        /// 检查是否为特定类型的变化
        /// </summary>
        public bool IsChangeType(params SelectionChangeType[] types)
        {
            // An empty or omitted types array yields false.
            return Array.Exists(types, t => t == ChangeType);
        }
        
        /// <summary>
        /// 检查是否有实际的选择内容变化
        /// </summary>
        public bool HasActualChange()
        {
            // The result depends on how SelectionInfo defines Equals.
            return !OldSelection.Equals(NewSelection);
        }
        
        /// <summary>
        /// 获取新增的单元格
        /// </summary>
        public IEnumerable<CellInfo> GetAddedCells()
        {
            // Except compares by CellInfo position equality, yields distinct items and runs
            // lazily, reading both snapshots only when enumerated.
            return NewSelection.SelectedCells.Except(OldSelection.SelectedCells);
        }
        
        /// <summary>
        /// 获取移除的单元格
        /// </summary>
        public IEnumerable<CellInfo> GetRemovedCells()
        {
            // Reverse difference of the method above, under the same position equality and lazy
            // evaluation.
            return OldSelection.SelectedCells.Except(NewSelection.SelectedCells);
        }
        
        /// <summary>
        /// 获取新增的行
        /// </summary>
        public IEnumerable<int> GetAddedRows()
        {
            // Row indices in the new snapshot but not the old, without duplicates.
            return NewSelection.SelectedRows.Except(OldSelection.SelectedRows);
        }
        
        /// <summary>
        /// 获取移除的行
        /// </summary>
        public IEnumerable<int> GetRemovedRows()
        {
            // Row indices in the old snapshot but not the new, without duplicates.
            return OldSelection.SelectedRows.Except(NewSelection.SelectedRows);
        }
        
        /// <summary>
        /// 格式化为调试字符串
        /// </summary>
        public override string ToString()
        {
            // Wraps the description built at construction with a fixed prefix.
            return $"SelectionChanged: {Description}";
        }
        
        #endregion
    }
}
