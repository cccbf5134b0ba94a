/*
 * A Button whose template holds a TextBlock part named PART_TextBox. Text is copied into that
 * part, with word-ellipsis trimming, whenever the template is applied, and on each assignment
 * through the Text property.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    [TemplatePart(Name = ElementTextBox, Type = typeof(TextBlock))]

    public class DropDownMenu : Button
    {
        private const string ElementTextBox = "PART_TextBox";

        public static readonly DependencyProperty TextProperty =
           DependencyProperty.Register(
               nameof(DropDownMenu.Text), typeof(string), typeof(DropDownMenu), new PropertyMetadata(null));

        private TextBlock? _textBox = new TextBlock();
        public DropDownMenu()
        {
            // Applies the part lookup again once the control has loaded.
            Loaded += (s, e) => { OnApplyTemplate(); };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no such TextBlock, this is null and the text is not shown.
            _textBox = GetTemplateChild(ElementTextBox) as TextBlock;
            if (_textBox != null)
            {
                _textBox.Text = Text;
                _textBox.TextTrimming = TextTrimming.WordEllipsis;
            }
        }

        /// <summary>
        /// Only the CLR setter writes to the TextBlock. Values set by binding or SetValue reach it
        /// at the next OnApplyTemplate.
        /// </summary>
        public string Text { get => (string)GetValue(TextProperty); set { if (_textBox != null) _textBox.Text = value; SetValue(TextProperty, value); } }
    }
}
