using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Table.Core.Common;

namespace Weldalio.Table
{
    /// <summary>
    /// 股票查询接口
    /// </summary>
    public interface ISecuritySearchInterface
    {
        /// <summary>
        /// 控件
        /// </summary>
        UserControl UserControl { get; }
        
        /// <summary>
        /// 选中的股票
        /// </summary>
        SelectedSecurity SearchSecurity { get; set; }

        /// <summary>
        /// 是否获得焦点
        /// </summary>
        /// <returns></returns>
        bool IsFocus();
        
        /// <summary>
        /// 设置焦点
        /// </summary>
        void SetFocus();

        /// <summary>
        /// 展开后的宽度
        /// </summary>
        double ExpandWidth { get; set; }

        /// <summary>
        /// 设置文本
        /// </summary>
        /// <param name="text"></param>
        void SetText(string text);

        /// <summary>
        /// The property name is lowercase and is kept as it stands, since implementers and callers
        /// bind to it by that name.
        /// </summary>
        Block block { get; set; }

        /// <summary>
        /// The search control can display history data in addition to its text and focus members.
        /// </summary>
        void ShowHistoryData();
    }
}
