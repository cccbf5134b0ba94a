/*
 * Names of the header's template parts and the resource keys for its icons. CustomGridHeader finds
 * the grids, stack panels and toggle buttons in its template by comparing each child's Name with
 * these values. The keys are passed to SetResourceReference to set icon geometry. The filter and
 * sort names are the literal values "Filtering" and "Sorting".
 */
using System.Windows;

namespace Weldalio.Widgets.LineUp
{
    public partial class CustomGridHeader
    {
        #region 资源key

        public static readonly string HeaderGridName = "HeaderGrid";  // 表头名字Grid
        public static readonly string VisualPanelName = "VisualPanel";   // 表头视图Grid名
        public static readonly string ContentPanelName = "ContentPanel"; // 表头内容Grid名
        public static readonly string IconPanelName = "IconPanel";  // 表头图标Grid名
        public static readonly string MoreBtnName = "MoreBtn"; // 表头更多设置按钮名
      // 表头筛选按钮名
        public static readonly string FilterBtnName = "Filtering";

        public static readonly string SortBtnName = "Sorting";  //表头排序按钮名
        /// <summary>
        /// The icon keys are bound with SetResourceReference, so a button's geometry follows
        /// changes to the resource they name.
        /// </summary>
        public static readonly string FilterResName = "SecurityGrid.Header.Filter";  // 表头筛选Svg资源Key
        public static readonly string DescendResName = "SecurityGrid.Header.Descending";  //表头降序Svg资源Key
        public static readonly string AscendResName = "SecurityGrid.Header.Ascending";  //表头升序Svg资源Key
        public static readonly string AlphabeticalDescendResName = "SecurityGrid.Header.AlphabeticalDescending";  // 表头降序字母Svg资源Key
        public static readonly string AlphabeticalAscendResName = "SecurityGrid.Header.AlphabeticalAscending";  // 表头升序字母Svg资源Key
        #endregion
    }
}
