/*
 * Draws one tab tag as a bordered strip holding a shortened title, a close icon and an
 * unsaved-changes icon, of which only one is shown at a time. IsChecked sets the selected or
 * normal background, and IsUnSave picks which icon shows. The hover handlers show the close icon
 * on an unchecked tag while the pointer is over it. When the pointer leaves, they restore the icon
 * that IsUnSave calls for.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;


namespace Weldalio.Sdk
{
    public class TagButton : Border
    {
        public WeldalioIcon close_image = new WeldalioIcon("DrawingGroup.Window.Close") { SizePattern = IconSizePattern.Tiny, Margin = new Thickness(0, 0, 5, 0) };
        public WeldalioIcon unsave_image = new WeldalioIcon("DrawingGroup.Window.UnSave", Sdk.Controls.IndexedPalette.IndexToBrushKey(4), Sdk.Controls.IndexedPalette.IndexToBrushKey(4))
             { SizePattern = IconSizePattern.Tiny, Margin = new Thickness(0, 0, 4, 0) };
        TextBlock tbBlock;
        DockPanel mainPanel = new DockPanel();

        private bool _IsChecked;
        private bool _IsUnSave;
        private string _text = "";

        public TagButton(string textValue)
        {
            BorderBrush = Theme.Brushes[BrushKeys.Gray4];
            BorderThickness = new Thickness(1);

            tbBlock = new TextBlock
            {
                Text = textValue,
                TextTrimming = TextTrimming.WordEllipsis
            };

            // Titles wider than 48 units are cut at a word boundary with an ellipsis; the tooltip
            // carries the full text.
            tbBlock.MaxWidth = 48;

            this.ToolTip = textValue;

            close_image.ToolTip = null;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            mainPanel.AddChild(close_image, Dock.Right);
            mainPanel.AddChild(unsave_image, Dock.Right);
            mainPanel.AddChild(tbBlock, Dock.Left);
            Child = mainPanel;
            unsave_image.Visibility = Visibility.Collapsed;
            // Goes through the text setter, which writes the same value to tbBlock and the tooltip
            // again and stores it in _text so the getter returns it.
            this.text = textValue;

            MouseEnter += (sender, e) =>
            {
                // A checked tag ignores hover, keeping its selected background and current icons.
                if (!IsChecked)
                {
                    this.Background = Theme.Brushes[BrushKeys.Gray4];
                    close_image.Visibility = Visibility.Visible;
                    unsave_image.Visibility = Visibility.Collapsed;
                }
            };

            MouseLeave += (sender, e) =>
            {
                if (!IsChecked)
                {
                    this.Background = Theme.Brushes[BrushKeys.F3];
                    if (IsUnSave)  //未保存
                    {
                        close_image.Visibility = Visibility.Collapsed;
                        unsave_image.Visibility = Visibility.Visible;
                    }
                    else //保存
                    {
                        close_image.Visibility = Visibility.Visible;
                        unsave_image.Visibility = Visibility.Collapsed;
                    }
                }
            };
        }

        public bool IsChecked
        {
            set
            {
                _IsChecked = value;
                // Only the background changes here; the icons keep whatever IsUnSave or the last
                // hover left.
                Background = value ? Theme.Brushes[BrushKeys.Blue4]
                    : Theme.Brushes[BrushKeys.F3];
            }
            get
            {
                return _IsChecked;
            }
        }

        public string text
        {
            get { return _text; }
            set
            {
                _text = value;
                tbBlock.Text = _text;
                this.ToolTip = _text;
            }
        }

        public bool IsUnSave
        {
            get { return _IsUnSave; }
            set
            {
                _IsUnSave = value;
                // Takes effect at once, whatever the hover or checked state.
                close_image.Visibility = _IsUnSave ? Visibility.Collapsed : Visibility.Visible;
                unsave_image.Visibility = _IsUnSave ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }

}
