using System;
using System.Windows.Controls;
using Weldalio.Table.BaseModel;

namespace Weldalio.Table
{
    /// <summary>
    /// 表头下标弹出菜单接口
    /// 提供表头右键菜单功能，包括列设置、数据源切换等功能
    /// </summary>
    public interface IHeaderSwitchMenusInterface
    {
        /// <summary>
        /// 表格标识
        /// </summary>
        TableGridIdentity GridIdentity { get; set; }

        /// <summary>
        /// 菜单目标控件
        /// </summary>
        UserControl MenuTarget { get; set; }

        /// <summary>
        /// 重新加载类型函数
        /// </summary>
        Action<TableGridIdentity, IDDtos[], string> ReloadedTypeFunc { get; set; }
    }
}
