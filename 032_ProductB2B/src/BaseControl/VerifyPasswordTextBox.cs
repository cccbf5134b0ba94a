/*
 * The password variant of VerifyMarkTextBox. It has the same fixed watermark key and the same
 * transparent, borderless styling, and it adds a Text property so it can be used like the text
 * box.
 */
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.BaseControl
{
    public class VerifyPasswordTextBox : WaterMarkPassword
    {
        public VerifyPasswordTextBox() : base("Product.LoginBox.Password")
        {
            this.Background = System.Windows.Media.Brushes.Transparent;
            this.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            this.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.BorderThickness = new System.Windows.Thickness(0);
            this.tb_main.BorderThickness = new System.Windows.Thickness(0);
        }
        /// <summary>
        /// Reads and writes the same value as Password, so a change through either name is seen
        /// through the other.
        /// </summary>
        public string Text { get => Password; set => Password = value; }
    }
}
