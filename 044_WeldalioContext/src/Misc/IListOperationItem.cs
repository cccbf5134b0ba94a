namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Settings for one list operation entry, holding a switch, a brush resource key and the value
    /// that entries are compared against.
    /// </summary>
    public interface IListOperationItem
    {
        /// <summary>
        /// 是否启用(true: 使用， false： 不使用)
        /// </summary>
        bool IsEnabled { get; set; }

        //指定颜色
        string BrushKey { get; set; }

        //比较的值
        double CompareValue { get; set; }
    }
}
