/*
 * Provides two toggle buttons that take the application's ToggleButton style. IconToggleButton
 * shows a TextBlock and keeps its text in step with the Text property. TagButton is a tab-like
 * button that shows a trimmed label, a close icon and an "unsaved" icon. Hover events and IsUnSave
 * swap which of the two icons is visible. SetFocusItem hooks the Checked event so that checking
 * the tab moves keyboard focus to a chosen element.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.CompositeControl
{
    public class IconToggleButton : ToggleButton
    {
        public IconToggleButton()
        {
            // A right margin of -1 lets the next sibling in a horizontal panel overlap this button
            // by one pixel.
            Margin = new Thickness(0, 0, -1, 0);
            // Implicit styles are keyed by exact type, so this subclass would miss the
            // ToggleButton style. The dynamic reference fetches that style and follows later
            // changes to the resource.
            SetResourceReference(StyleProperty, typeof(ToggleButton));
            this.SetFontSizeKey(FontKeys.Smaller);
            // This goes through the hiding Content setter, so base.Content becomes the TextBlock
            // itself.
            this.Content = TextBlockContent;
        }
        private string text;
        public TextBlock TextBlockContent { get; set; } = new TextBlock();


        public bool IsSystemButton { get; set; } = true;
        public bool IsMenuButtonClicked { get; set; } = false;
        public bool IsReplaceIndicator { get; set; } = false; 
        /// <summary>
        /// Read through this type, Content gives the TextBlock's text string. Read through a
        /// ToggleButton or ContentControl reference, it gives the TextBlock. Writing Content
        /// replaces what is displayed.
        /// </summary>
        public new object Content
        {
            get
            {
                return TextBlockContent.Text;
            }
            set
            {
                base.Content = value;
            }
        }
        /// <summary>
        /// The setter copies the value into the TextBlock, but the getter returns the stored field.
        /// Text written straight to TextBlockContent.Text therefore appears in Content but not in
        /// Text.
        /// </summary>
        public new string Text {
            get {
                return text;
            }
            set {
                text = value;
                TextBlockContent.Text = text;
            } 
        }
    }

    public class TagButton : ToggleButton
    {
        TextBlock tb;
        public WeldalioIcon close_image = new WeldalioIcon("DrawingGroup.Window.Close")
        { SizePattern = IconSizePattern.Smaller, Margin = new Thickness(0, 0, 5, 0) };
        public WeldalioIcon unsave_image = new WeldalioIcon("DrawingGroup.Window.UnSave", BrushKeys.T2, BrushKeys.T2)
        { SizePattern = IconSizePattern.Smaller, Margin = new Thickness(0, 0, 5, 0) };
        private bool _IsUnSave;
        private string _text = "";
        public TagButton(string te)
        {
            // Uses the same dynamic ToggleButton style lookup as IconToggleButton.
            this.SetResourceReference(StyleProperty, typeof(ToggleButton));
            DockPanel panel = new DockPanel();

            // The label is cut with an ellipsis at a word boundary beyond 48 units wide; the
            // tooltip keeps the full text.
            tb = new TextBlock()
            {
                Text = te,
                TextTrimming = TextTrimming.WordEllipsis,
                MaxWidth = 48,
            };
            this.ToolTip = te;
            close_image.ToolTip = null;
            // Both icons dock right, and close_image is added first, so it sits at the far right.
            // tb is the last child, so it fills the remaining space because DockPanel's
            // LastChildFill defaults to true.
            panel.Children.Add(close_image);
            panel.Children.Add(unsave_image);
            panel.Children.Add(tb);

            DockPanel.SetDock(tb, Dock.Left);
            // The starting state matches IsUnSave being false: the close icon shows and the
            // unsaved icon is hidden.
            unsave_image.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(unsave_image, Dock.Right);
            DockPanel.SetDock(close_image, Dock.Right);
            this.Content = panel;
            // Assigning through the text property is what stores te in _text. Without it, text
            // would read back as "".
            text = te;
            // Keeps the panel 4 units narrower than the button, so the right-docked icons stay
            // inside its edge; for example, a width of 100 gives a panel of 96.
            SizeChanged += delegate(object sender, SizeChangedEventArgs e)
            {
                panel.Width = e.NewSize.Width - 4;
            };
            // Hovering always offers the close icon, even on an unsaved tab.
            this.MouseEnter += delegate(object sender, System.Windows.Input.MouseEventArgs e)
            {
                close_image.Visibility = Visibility.Visible;
                unsave_image.Visibility = Visibility.Collapsed;
            };
            // Leaving restores the icon that matches IsUnSave.
            this.MouseLeave += delegate(object sender, System.Windows.Input.MouseEventArgs e)
            {
                if (IsUnSave)
                {
                    close_image.Visibility = Visibility.Collapsed;
                    unsave_image.Visibility = Visibility.Visible;
                }
                else
                {
                    close_image.Visibility = Visibility.Visible;
                    unsave_image.Visibility = Visibility.Collapsed;
                }
            };
        }

        /// <summary>
        /// The setter updates the label and the tooltip together.
        /// </summary>
        public string text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                tb.Text = _text;
                this.ToolTip = _text;
            }
        }


        public bool IsUnSave
        {
            get { return _IsUnSave; }
            // Switches the icons at once, even while the pointer is over the tab; the next
            // MouseEnter shows the close icon again.
            set
            {
                if (value)
                {
                    close_image.Visibility = Visibility.Collapsed;
                    unsave_image.Visibility = Visibility.Visible;
                }
                else
                {
                        close_image.Visibility = Visibility.Visible;
                        unsave_image.Visibility = Visibility.Collapsed;
                }

                _IsUnSave = value;
            }
        }

        /// <summary>
        /// The element that takes the keyboard focus each time this tab is checked (a formula
        /// editor tab focuses its text editor).
        /// </summary>
        public void SetFocusItem(UIElement item)
        {
            // Each call adds one more Checked handler. Elements passed earlier stay subscribed and
            // also have Focus called.
            Checked += (sender, e) => item.Focus();
        }
    }
}
