/*
 * A LineTopTabItem that also carries a numeric class ID and a tab type for the code that uses it.
 * It takes its style from the resource keyed by the LineTopTabItem type.
 */
using System.Windows;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 行情预警窗口切换不同类别标签页
    /// </summary>
    public class StockWarnTabItem : LineTopTabItem
    {
        /// <summary>
        /// 标签对应的数据/ClassID也可设置为UnifyModuleInfo
        /// </summary>
        public int ClassID { get; set; }

        public StockWarnTabItemType TabType { get; set; }

        public StockWarnTabItem()
        {
            // The key is the base type, so this tab reuses LineTopTabItem's style instead of
            // looking for one keyed by its own type.
            SetResourceReference(StyleProperty,typeof(LineTopTabItem));

            
        }
    }
}
