using Weldalio.Core;
using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Main and follow state of a grid, with its visible range and sort state.
    /// </summary>
    public interface IMainAndFollow
    {
        /// <summary>
        /// The two flags of the main and follow state.
        /// </summary>
        Tuple<Boolean, bool> MainAndFollow { get; set; }

        /// <summary>
        /// 表格的第一行可见数据的真实索引号
        /// </summary>
        int GetVisibleBegin { get; set; }

        /// <summary>
        /// 获取表头排序的相关信息
        /// </summary>
        SortArgs GetSortArgs { get; set; }

        /// <summary>
        /// 获取表头排序的真实字段
        /// </summary>
        SortArgs RealSortArgs { get; }

        /// <summary>
        /// Rebuilds the header for the block.
        /// </summary>
        void UpdateHeader(Block block);
    }
}
