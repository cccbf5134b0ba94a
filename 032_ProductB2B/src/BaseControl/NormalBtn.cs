namespace Product.B2B.BaseControl
{
    using System.Windows;
    using System.Windows.Controls;
    using Weldalio.UI;
    using Weldalio.UI.Controls;

    /// <summary>
    /// 触发条件按钮
    /// </summary>
    public class NormalBtn : Button
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NormalBtn"/> class..
        /// </summary>
        public NormalBtn()
        {
            // A one-pixel border, colored with the ToggleButton.Down brush resource.
            BorderThickness = new Thickness(1);
            SetResourceReference(Button.BorderBrushProperty, "ToggleButton.Down");

            this.SetBackgroundKey("BaseBrush.Background");
            Padding = new Thickness(2, 1, 2, 1);
        }
    }
}
