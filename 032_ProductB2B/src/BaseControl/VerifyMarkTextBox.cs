/*
 * A borderless, transparent watermark text box; it passes a fixed key to its base constructor, and
 * VerifyControl can replace that key with SetMarkContent.
 */
namespace Product.B2B.BaseControl
{
    public class VerifyMarkTextBox : Weldalio.CompositeControl.WaterMarkTextBox
    {
        public VerifyMarkTextBox() : base("Product.LoginBox.Password")
        {
            this.Background = System.Windows.Media.Brushes.Transparent;
            this.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.BorderThickness = new System.Windows.Thickness(0);
            // The inner text box keeps its own border unless it is zeroed too, so both the outer
            // control and tb_main are set to zero.
            this.tb_main.BorderThickness = new System.Windows.Thickness(0);
        }

        /// <summary>Empties the box.</summary>
        public void Clear()
        {
            this.Text = string.Empty;
        }
    }
}
