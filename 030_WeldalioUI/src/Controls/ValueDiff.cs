namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The explicit values are 0, 1 and 2, with Equal as the default. Keep these numbers stable if
    /// they are stored or compared.
    /// </summary>
    internal enum ValueDiff
    {
        /// <summary>
        /// 值不变
        /// </summary>
        Equal = 0,

        /// <summary>
        /// 值上涨
        /// </summary>
        Rise = 1,

        /// <summary>
        /// 值下跌
        /// </summary>
        Fall = 2
    }
}
