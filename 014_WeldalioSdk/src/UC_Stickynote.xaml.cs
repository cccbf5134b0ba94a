/*
 * Holds a note's editing field, delete label, user and tag strings and a modified flag. The delete
 * handler only collapses the note, so it stays in the visual tree but takes no space.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.Sdk
{
    public partial class Stickynote : UserControl
    {
        public Label delete_button;

        public WeldalioTextField note_box { get; set; }

        public string m_user_name { get; set; }

        public string m_tag_string { get; set; }

        public bool IsModifyed { get; set; }

        private TextBlock title_label;

        private readonly WeldalioIcon deleimage ;

        private void on_delete_button(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
