/*
 * A button whose template must contain a TextBlock named PART_TextBox, which shows the Text
 * property with trailing ellipsis. Text changes go straight to the cached TextBlock when one
 * exists. OnApplyTemplate, also called again on every Loaded, looks the part up again, copies the
 * current Text into it and sets the trimming.
 */
#region

    using System;
    using System.Windows;
    using System.Windows.Controls;

#endregion

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 硬编码二次处理
    /// </summary>
    [System.Windows.TemplatePart(Name = ElementTextBox, Type = typeof(TextBlock))]
    public class DropDownMenu : Button
    {
        #region Fields


        private const string ElementTextBox = "PART_TextBox";
        /// <summary>
        /// Null until the template has been applied; the Text callback checks for null, so Text set
        /// earlier is only copied later, in OnApplyTemplate.
        /// </summary>
        private TextBlock _textBox;




        /// <summary>
        ///  <see cref="DependencyProperty.Register" />
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(DropDownMenu),
                new PropertyMetadata(null, (d, e) => { var menu = (DropDownMenu)d; if (menu._textBox != null) menu._textBox.Text = (string)e.NewValue; })
            );



        #endregion

        #region Ctors

        /// <summary>
        /// Runs OnApplyTemplate on every Loaded as well, so the part is looked up again after the
        /// control re-enters the tree.
        /// </summary>
        public DropDownMenu() { this.Loaded += (s, e) => this.OnApplyTemplate(); }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without the part throws here instead of leaving the menu with no text
            // display.
            _textBox = GetTemplateChild(ElementTextBox) as TextBlock ??
                       throw new InvalidOperationException("DropDownMenu Ensure the template contains a control with name 'PART_TextBox'.");
            if (_textBox != null)
            {
                _textBox.Text = Text;
                _textBox.TextTrimming = TextTrimming.CharacterEllipsis;
            }
        }

        /// <summary>
        /// 适用于自定义显示文本
        /// </summary>
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }


        #endregion
    }

   
}
