using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// ColorPaletteControl.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPaletteControl : UserControl
    {
        /// <summary>
        /// A subscribeable event that throws the new
        /// <see cref="ColorPaletteControl.BrushKey"/> value when the
        /// <see cref="ColorPaletteControl.BrushKey"/> property
        /// is being set.
        /// </summary>
        public Action<string> BrushKeyChangedEvent;
        /// <summary>
        /// Stays null until a non-empty key is set, because the setter ignores null and empty
        /// values.
        /// </summary>
        private string brushKey;
        /// <summary>
        /// Represents the color value to be highlighted and emphasized on the user interface.
        /// Setting this property to a brush key will check the palette's proper color option
        /// and also change the inner border and line backgrounds to reflect the color change.
        /// </summary>
        public string BrushKey
        {
            get
            {
                return brushKey;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Subscribers are notified before the field is updated, so reading BrushKey
                    // inside the handler still gives the previous key.
                    BrushKeyChangedEvent?.Invoke(value);
                    brushKey = value;

                    SelectColorBorder(value);
                    // Theme.Brushes is indexed with the key directly; the cast yields null if the
                    // key has no brush there.
                    boderIn.Background = (Brush)Theme.Brushes[brushKey];
                    lineIn.Background = (Brush)Theme.Brushes[brushKey];
                }
            }
        }
        public ColorPaletteControl()
        {
            InitializeComponent();
        }
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            var rectangle = sender as Rectangle;
            if (rectangle != null)
            {
                rectangle.Fill = (Brush)Theme.Brushes["Brush.Gray10"];
            }

        }
        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            var rectangle = sender as Rectangle;
            if (rectangle != null)
            {
                rectangle.Fill = (Brush)Theme.Brushes["Brush.C2"];
            }
        }

        /// <summary>
        /// A click in the palette goes through the BrushKey setter, so the selection, the inner
        /// backgrounds and the change event all follow from it.
        /// </summary>
        private void plColor_BorderMouseUp(string brushKey)
        {
            BrushKey = brushKey;
        }

        private void SelectColorBorder(string brushkey)
        {
            plColor.SetSelectedColorBorder(brushkey);
        }
    }
}
