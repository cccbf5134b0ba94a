using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 暴露出此接口，表示数据模块容许在指定的位置
    /// 插入指定的菜单项。
    /// 当然，对于那些非数据模块，比如过滤下拉框模块，容许其他模块在其正上方
    /// 插入菜单项吧也说不定，可以通过反射的方式实现
    /// 由于现在需求不明确，暂时不在规划在内。
    /// </summary>
    public interface IInjectMenus
    {
        /// <summary>
        /// 重写注入的菜单项。这个方法可以在需要注入菜单项
        /// 时在子类覆盖，对注入的菜单项进行修改追加。
        /// </summary>
        /// <returns>需要被注入的菜单项</returns>
        void OverrideInjectMenuItems(IEnumerable<MenuItem> menuItems);
    }
}
