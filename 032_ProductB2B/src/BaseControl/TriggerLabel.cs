namespace Product.B2B.BaseControl
{
    using System.Windows;
    using System.Windows.Controls;
    using Weldalio.UI;

    /// <summary>
    /// 触发条件标签
    /// </summary>
    public class TriggerLabel : Label
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerLabel"/> class..
        /// </summary>
        public TriggerLabel()
        {
        }
    }
}
