/*
 * Declares one parameterless callback that implementers run to handle a theme colour change.
 */
namespace Weldalio.UI
{
    /// <summary>
    /// 实现颜色（一级语言中文简体繁体、英文）改变后，二级语言中也保持的一致接口
    /// 针对IRPrefferencesPage/UISchemaTaskPane/QuickJumpPage/HotKeysManagerDlg/
    /// ExternalUISchema/SnapInUISchemaPage类
    /// </summary>
    public interface INewThemeColorChangedInterface
    {
        void HandleThemeColorChanged();
    }
}
