/*
 * Declares a language change callback that receives the manager's Type, the sender and the event
 * arguments. Unlike the font callback, it returns a bool to its caller.
 */
using System;

namespace Weldalio.UI
{
    /// <summary>
    /// 定义一个类似IARMSInit的切换语言接口，用于参考平台相关控件使用
    /// 针对NBBTop/NBB2Top/BlockMgmt/AddUserGroup/SysRepairsTool/LinkStock/LinkTechnology/
    /// 相关控件:USDataTabItem/TreeViewContainer/ColumnToolBar
    /// 备注：在HPreferencesPage(属性)中的SelectLanguage设置值,这里可能应该是sender切换量，
    /// 暂时不处理，没有用到的设置控件或用到的listbox
    /// </summary>
    public interface IWeekEventLanguage
    {
        bool LanguageChangedEvent(Type managerType, object sender, EventArgs e);
    }
}
