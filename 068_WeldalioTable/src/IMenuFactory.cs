using System.Windows.Controls;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    /// <summary>
    /// SetFunctionParameter takes the header cell's parameters, which the menu is built from in
    /// CreateContextMenu.
    /// </summary>
    public interface IMenuFactory
    {
        /// <summary>
        /// 创建菜单
        /// </summary>
        ContextMenu CreateContextMenu();
    
        /// <summary>
        /// 设置tableHead Cell对象的参数
        /// </summary>
        /// <param name="functionParameter"></param>
        void SetFunctionParameter(TableFunctionParameter functionParameter);
    }
}
