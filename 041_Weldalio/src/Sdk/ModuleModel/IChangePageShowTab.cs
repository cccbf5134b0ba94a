using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 在某些情况下，可展示多个tab的free页面根据证券和按键
    /// 切换tab的显示
    /// </summary>
    public interface IChangePageShowTab
    {
        /// <summary>
        /// Returns whether the page switched its tab.
        /// </summary>
        bool ChangePageShowTab(KeyboardElfResultCastArgs args);
    }
}
