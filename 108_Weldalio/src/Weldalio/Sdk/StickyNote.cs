/*
 * Declares a note control's parts (text box, title block, delete label and icon) plus user, tag
 * and modified-state properties.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk
{
    public class Stickynote : UserControl
    {
        public Label delete_button;
        public TextBox note_box { get; set; }
        public string m_user_name { get; set; }
        public string m_tag_string { get; set; }
        public bool IsModifyed { get; set; }
        private System.Windows.Controls.TextBlock title_label;
        private readonly WeldalioIcon deleimage;

        /// <summary>
        /// Hidden keeps the note in the tree and still reserving its layout space; nothing is
        /// removed or reset.
        /// </summary>
        private void on_delete_button(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }
    }
}
