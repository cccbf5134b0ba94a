using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One note of the stock notes group, as the group makes it: its time stamp as the title, a
    /// delete button (an icon) at the title's right, and the note's text below. Any change of the
    /// text marks the note modified, so the group saves it.
    /// </summary>
    public partial class Stickynote
    {
        public Stickynote(string user_name, string tag_string)
        {
            m_user_name = user_name;
            m_tag_string = tag_string;

            title_label = new TextBlock { Text = tag_string, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
            title_label.SetForegroundKey("Brush.C2");

            deleimage = new WeldalioIcon("DrawingGroup.Delete") { Width = 15, Height = 15 };
            delete_button = new Label { Content = deleimage, ToolTip = "删除", Cursor = Cursors.Hand, Padding = new Thickness(2) };
            delete_button.MouseLeftButtonUp += on_delete_button;

            note_box = new WeldalioTextField
            {
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            };
            note_box.TextChanged += (sender, e) => IsModifyed = true;

            var head = new DockPanel();
            DockPanel.SetDock(delete_button, Dock.Right);
            head.Children.Add(delete_button);
            head.Children.Add(title_label);

            var body = new DockPanel();
            DockPanel.SetDock(head, Dock.Top);
            body.Children.Add(head);
            body.Children.Add(note_box);
            Content = body;
        }
    }
}
