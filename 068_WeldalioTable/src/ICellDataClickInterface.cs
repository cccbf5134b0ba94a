using System.Windows;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// 单元格数据点击接口
    /// </summary>
    public interface ICellDataClickInterface
    {
        /// <summary>
        /// 鼠标按下动作测试
        /// </summary>
        /// <param name="point">测试位置</param>
        /// <param name="selectSecurity">当前选择的证券</param>
        /// <param name="frameworkElement">点击的控件对象</param>
        bool MouseDownTest(Point point, Security selectSecurity, FrameworkElement frameworkElement);
    }
}
