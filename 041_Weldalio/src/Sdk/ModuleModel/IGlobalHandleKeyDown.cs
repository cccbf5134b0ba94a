using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 全局响应按键
    /// </summary>
    public interface IGlobalHandleKeyDown
    {
        /// <summary>
        /// H5交易页面的快捷按键测试
        /// </summary>
        /// <param name="e">全局键盘精灵回调</param>
        void HandleGlobalKeyDown(KeyEventArgs e);
    }
}
