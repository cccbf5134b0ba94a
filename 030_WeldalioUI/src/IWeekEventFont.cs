/*
 * Declares a font-size change callback that receives the manager's Type and the event arguments,
 * returning nothing.
 */
using System;

namespace Weldalio.UI
{
    /// <summary>
    /// 定义一个类似IARMSInit的字体接口，用于参考平台相关控件使用
    /// 易错点：1.索引控件是在主视图订阅“相关证券切换”事件，关联二级视图自动切换
    /// 2.快捷切换字体、Weldalio.dll.PlatVersion.cs配置读取的字体选择都需要接受到字体改变的通知
    /// </summary>
    public interface IWeekEventFont
    {
        void FontSizeChangedEvent(Type managerType, EventArgs e);
    }
}
