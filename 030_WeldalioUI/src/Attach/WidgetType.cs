namespace Weldalio.UI.Attach
{
    /// <summary>
    /// 组件类型
    /// </summary>
    public enum WidgetType
    {
        /// <summary>
        /// 无附加组件（默认）
        /// </summary>
        wtNone,

        /// <summary>
        /// 添加下拉菜单列表
        /// </summary>
        wtDropDown
    }
}
