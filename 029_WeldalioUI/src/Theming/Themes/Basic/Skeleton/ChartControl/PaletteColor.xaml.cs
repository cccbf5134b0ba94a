/*
 * Presents a panel of clickable Border swatches keyed by their Tag text. A mouse-up on a swatch
 * raises BorderMouseUp with that key, and SetSelectedColorBorder outlines the swatches whose key
 * matches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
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
            // The key is the Border's Tag as text, the same string that SetSelectedColorBorder
            // compares against.
            string brushKey = (sender as Border).Tag.ToString();
            BorderMouseUp?.Invoke(brushKey);
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            foreach (object obj in Children)
            {
                // Non-Border children are skipped; Borders with an equal Tag get a 2-unit Gray10
                // outline with 3-unit corners, and all other Borders lose theirs, so each call
                // replaces the earlier highlight.
                if (obj is Border)
                {
                    Border border = obj as Border;

                    if (border.Tag.ToString().Equals(brushKey))
                    {
                        border.BorderBrush = Theme.Brushes[BrushKeys.Gray10];
                        border.CornerRadius = new CornerRadius(3, 3, 3, 3);
                        border.BorderThickness = new Thickness(2, 2, 2, 2);
                    }
                    else
                    {
                        border.BorderBrush = null;
                        border.CornerRadius = new CornerRadius(0, 0, 0, 0);
                        border.BorderThickness = new Thickness(0, 0, 0, 0);
                    }
                }
            }
        }
    }
}
