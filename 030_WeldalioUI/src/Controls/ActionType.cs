namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 当用户编辑已有板块时产生的动作定义
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// 新增证券时相关动作
        /// </summary>
        Add,

        /// <summary>
        /// 删除证券时相关动作
        /// </summary>
        Delete,

        // The quote bar items' name for the same action (041 QuoteBarItem).
        Remove = Delete
    }
}
