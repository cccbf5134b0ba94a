/*
 * Builds a collapsible group: a caption header above a stack of checkboxes, one per string passed
 * to add_indicator. Clicking the header toggles the stack, and the arrow icons follow whether the
 * stack is visible. Checking a box calls sel with its text and unchecking it calls unsel. As a
 * result, unsel_indicator and unsellall report through unsel for each box they actually uncheck.
 */
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Module.TorteLio
{
    public class indictor_select_module : UserControl
    {
        public remove_indicator_handler unsel;
        public add_indicator_handler sel;
        /// <summary>
        /// right marks the collapsed state and bottom the expanded one, and only one of them is
        /// shown at a time.
        /// </summary>
        private WeldalioIcon right = new WeldalioIcon("image.expand.right");
        private WeldalioIcon bottom = new WeldalioIcon("image.expand.bottom");

        private DockPanel indictor_content = new DockPanel();

        public indictor_select_module(string caption)
        {
            var panel = new DockPanel();
            var icon_panel = new DockPanel();
            right.Width = 8;
            bottom.Width = 12;
            icon_panel.Children.Add(right);
            icon_panel.Children.Add(bottom);
            icon_panel.Children.Add(new TextBlock
            {
                Text = caption,
                Padding = new Thickness(3, 0, 3, 0)
            });

            // The content starts visible, so only the expanded arrow shows at first.
            right.Visibility = Visibility.Collapsed;

            var lb = new Label() {
                Padding = new Thickness(8, 3, 6, 3),
                Content = icon_panel,
                BorderThickness = new Thickness(0, 1, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            lb.SetBackgroundKey("Brush.Bar");
            lb.SetFontSizeKey("FontSize.Smaller");
            DockPanel.SetDock(lb, Dock.Top);

            // Any mouse button pressed on the header toggles the content, caught in the preview
            // phase before child elements see it.
            lb.PreviewMouseDown += (sender, e) =>
            {
                if (this.indictor_content.Visibility == Visibility.Visible)
                {
                    this.indictor_content.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.indictor_content.Visibility = Visibility.Visible;
                }
            };

            // IsVisible also turns false when an ancestor is hidden, so the arrows track whether
            // the content is actually on screen, not only its own Visibility.
            this.indictor_content.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    this.right.Visibility = Visibility.Collapsed;
                    this.bottom.Visibility = Visibility.Visible;
                }
                else
                {
                    this.bottom.Visibility = Visibility.Collapsed;
                    this.right.Visibility = Visibility.Visible;
                }
            };
            DockPanel.SetDock(this.indictor_content, Dock.Top);

            panel.Children.Add(lb);
            panel.Children.Add(this.indictor_content);
            this.Content = panel;
        }

        public void add_indicator(string indicator)
        {
            var check_box = make_check_box(indicator);
            this.indictor_content.Children.Add(check_box);
            DockPanel.SetDock(check_box, Dock.Top);
        }

        public void unsel_indicator(string indictor)
        {
            // Every child is cast to CheckBox, which holds because only add_indicator adds
            // children. Only the first matching box is unchecked, and this raises unsel only if it
            // was checked.
            foreach (CheckBox check_box in this.indictor_content.Children)
            {
                if (check_box.Content.ToString() == indictor)
                {
                    check_box.IsChecked = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Boxes that are already unchecked raise no Unchecked event, so unsel fires once for each
        /// box that was checked.
        /// </summary>
        public void unsellall()
        {
            foreach (var c in this.indictor_content.Children)
            {
                (c as CheckBox).IsChecked = false;
            }
        }

        /// <summary>
        /// The arrows are set directly as well, because IsVisibleChanged does not fire when the
        /// content is already not visible.
        /// </summary>
        public void hide_indicator()
        {
            this.indictor_content.Visibility = Visibility.Collapsed;
            this.bottom.Visibility = Visibility.Collapsed;
            this.right.Visibility = Visibility.Visible;
        }


        private CheckBox make_check_box(string text)
        {
            CheckBox m_check_box = new CheckBox()
            {
                Focusable = false,
                Padding = new Thickness(3, 0, 3, 0),
                Margin = new Thickness(6, 0, 0, 0)
            };
            m_check_box.Content = text;
            m_check_box.Height = 20;
            // The handlers read the captured box, and its text is the key that unsel_indicator
            // matches on.
            m_check_box.Checked += (o, e) =>
            {
                sel(m_check_box.Content.ToString());
            };
            m_check_box.Unchecked += (o, e) =>
            {
                unsel(m_check_box.Content.ToString());
            };

            return m_check_box;
        }
    }
}
