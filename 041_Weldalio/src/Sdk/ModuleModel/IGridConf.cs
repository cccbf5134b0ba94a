using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 列表接口
    /// </summary>
    public interface IGridConf
    {
        /// <summary>
        /// Applies the grid style using the named font-size property.
        /// </summary>
        void SetGrid(string fontSizeProperty);
        /// <summary>
        /// ordered and orderindex tell whether a column is sorted and which one.
        /// </summary>
        void Resize(double newwidth, bool ordered, int orderindex);
        /// <summary>
        /// Shows or hides the horizontal scroll bar.
        /// </summary>
        void SetHorizontalScrollBarVisibility(bool showHorizontalScrollBar);

        /// <summary>
        /// Background colours per security; refreshNow controls whether the grid redraws at once.
        /// </summary>
        void SetBackgroundColor(Dictionary<Security, string> backgroundDic, bool refreshNow);
    }
}
