namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Kind of an indicator list in the chart group's indicator manager (108 IndexManager) and its
    /// formula editor (108 FuncEditor): the main/sub chart lists (系统预置: a toggled tile leaves the
    /// list, with a restore label), the pending list (项目自定义: a tile already on a chart is hidden),
    /// the formula (txt) tiles of the pending list (条件选股指标菜单), and the editor's system and
    /// user (DIY: rows can be deleted) lists. 063's ExpanderType is the newer form.
    /// </summary>
    public enum WeldalioExpanderType
    {
        系统预置,
        项目自定义,
        条件选股指标菜单,
        System,
        DIY
    }
}
