/*
 * Wraps a watermark password box inside the IconInput base and exposes its contents as a bindable
 * Text dependency property. It also adds an InputBoxFocus property that moves keyboard focus into
 * the box. Text flows both ways. Typing raises PasswordChanged, which copies the password into
 * Text. Setting Text from outside calls SetPasswordText, whose equality check stops the round trip
 * from writing the same value back.
 */
using System.Windows;
using System.Windows.Controls;
using AssScripts.Resources;
using Weldalio.Sdk.Controls;
using Brushes = System.Windows.Media.Brushes;


namespace Product.B2B.BaseControl
{
    public class PasswordTextBox : IconInput
    {
        /// <summary>
        /// Inner password box, created once per control; input is capped at 50 characters and
        /// starts empty.
        /// </summary>
        public WaterMarkPassword PassWord { get; } = new WaterMarkPassword("Product.LoginBox.Password") { 
                                                                                      Background = Brushes.Transparent, 
                                                                                      VerticalContentAlignment = VerticalAlignment.Center ,
                                                                                      VerticalAlignment = VerticalAlignment.Center,
                                                                                      Password ="",
                                                                                      MaxLength = 50,
                                                                                       };


        public PasswordTextBox()
        {
            this.PassWord.SetMarkContent("请输入交易密码");
            this.RepaintByImageKey(this.PassWord, @"DrawingGroup.Password", "");
            // Each password edit is pushed into Text, which re-enters TextChanged and
            // SetPasswordText; that second pass finds the values equal and returns.
            this.PassWord.tb_main.PasswordChanged += ( sender, e ) =>
            {
                this.Text = this.PassWord.Password;
            };
        }


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(PasswordTextBox),
            new FrameworkPropertyMetadata("", TextChanged));


        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// A null new value fails the string pattern, so setting Text to null leaves the box's
        /// password as it is.
        /// </summary>
        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordTextBox source)
            {
                if (e.NewValue is string newValue)
                {
                    source.SetPasswordText(newValue);
                }
            }
        }



        public static readonly DependencyProperty InputBoxFocusProperty = DependencyProperty.Register(
            "InputBoxFocus",
            typeof(bool),
            typeof(PasswordTextBox),
            new FrameworkPropertyMetadata(false, InputBoxFocusChanged));

        /// <summary>
        /// Only a change to true focuses the box; property callbacks fire on changes, so a binding
        /// must go back to false before another true focuses it again.
        /// </summary>
        private static void InputBoxFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordTextBox source)
            {
                if (e.NewValue is bool newValue)
                {
                    if (newValue)
                        source.SetTextBoxFocus();
                }
            }
        }


        public bool InputBoxFocus
        {
            get => (bool)GetValue(InputBoxFocusProperty);
            set => SetValue(InputBoxFocusProperty, value);
        }

        private void SetTextBoxFocus()
        {
            this.PassWord.SetFocus();
            this.PassWord.MoveSelectionToEnd();
        }

        public void SetPasswordText(string text)
        {
            // Skipping equal values keeps the box from being rewritten with a value that has just
            // come from it on each keystroke.
            if (this.PassWord.Password == text)
            {
                return;
            }
            this.PassWord.Password = text;
        }

    }
}
