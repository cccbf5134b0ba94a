/*
 * A panel of tagged Border swatches: releasing the mouse over one raises BorderMouseUp with that
 * border's tag text, and SetSelectedColorBorder outlines the matching swatch. Clicking does not
 * highlight anything by itself, so the handler or caller must call SetSelectedColorBorder.
 */
using Weldalio.UI;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Interaction logic for PaletteColor.xaml
    /// </summary>
    public partial class PaletteColor : WrapPanel
    {
        public event Action<string> BorderMouseUp;

        public PaletteColor()
        {
            InitializeComponent();
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The sender must be a Border with a non-null Tag, or this line throws.
            string brushKey = (sender as Border).Tag.ToString();
            BorderMouseUp?.Invoke(brushKey);
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            // Children that are not Borders are skipped, and the tag match is case-sensitive.
            // Every matching swatch gets the outline, and a key matching none leaves every swatch
            // without one.
            foreach(var child in this.Children)
            {
                if(child is Border)
                {
                    var colorValueBorder = child as Border;
                    if(colorValueBorder.Tag.ToString().Equals(brushKey))
                    {
                        colorValueBorder.BorderBrush = Theme.Brushes[BrushKeys.Gray10];
                        colorValueBorder.CornerRadius = new System.Windows.CornerRadius(3.0);
                        colorValueBorder.BorderThickness = new System.Windows.Thickness(2.0);
                    }
                    else
                    {
                        colorValueBorder.BorderBrush = null;
                        colorValueBorder.CornerRadius = new System.Windows.CornerRadius(0.0);
                        colorValueBorder.BorderThickness = new System.Windows.Thickness(0.0);
                    }
                }
            }
        }
    }
}
