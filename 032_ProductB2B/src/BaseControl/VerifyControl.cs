/*
 * A verification-code entry: a random four-digit number is shown beside a text box, and the
 * expected number is kept in TargetVerifyText. Input is mirrored into VerifyControlText: through a
 * two-way binding for the text box, and through a PasswordChanged handler for the password box.
 * Setting PasswordMode swaps the content for a panel that holds only the masked password box.
 * Clicking the number, making the number visible again or setting VerifyControlText to an empty
 * string creates a new code and clears both boxes.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Product.B2B.BaseControl
{
    public class VerifyControl : UserControl
    {
        public VerifyMarkTextBox InputBox { get; } = new VerifyMarkTextBox() { TabIndex = 2, BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };
        public VerifyPasswordTextBox PasswordBox { get; } = new VerifyPasswordTextBox() { TabIndex = 2, BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Shows the expected code; a left click on it generates a new one.
        /// </summary>
        public TextBlockWithWordSpace NumbBlock { get; } = new TextBlockWithWordSpace { Height = 25, FontSize = 20, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center };
        private Grid InputGrid { get; } = new Grid();
        /// <summary>
        /// Contains only the password box, so the code is not shown while in password mode.
        /// </summary>
        private DockPanel PassDoc { get; } = new DockPanel() { LastChildFill = true };
        public VerifyControl()
        {
            // The star column gives the text box the remaining width, and the auto column fits the
            // shown number.
            InputGrid.AddColumn(new GridLength(10, GridUnitType.Star));
            InputGrid.AddColumn(GridLength.Auto);
            InputGrid.AddChild(InputBox, 0, 0);
            InputGrid.AddChild(NumbBlock, 1, 0);
            PassDoc.AddChild(PasswordBox, Dock.Right);
            this.BorderThickness = new Thickness(1);
            // The first code is generated here, which also fills TargetVerifyText; this call
            // spaces the digits by 1, while later regenerations use 2.
            NumbBlock.SetNumber(GetRandom(), 1);

            this.SetBorderBrushKey(LoginBrushKeys.Line1);
            NumbBlock.PreviewMouseLeftButtonDown += NumbBlock_PreviewMouseLeftButtonDown;
            // Two-way with PropertyChanged makes every keystroke update VerifyControlText at once,
            // and a value set from outside is written back into the text box.
            InputBox.tb_main.SetBinding(TextBox.TextProperty, new Binding(nameof(VerifyControlText))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // PasswordBox.Password is not a dependency property and cannot be bound, so it is
            // copied by hand, and only in password mode.
            PasswordBox.tb_main.PasswordChanged += (sender, e) =>
            {
                if (this.PasswordMode == true)
                {
                    this.VerifyControlText = PasswordBox.Password;
                }
            };
            this.Content = InputGrid;
        }
        /// <summary>
        /// Rejects null or empty values by restoring the old one, so once a code is set the target
        /// never becomes blank. The restore runs this callback again with a non-empty value, which
        /// is let through.
        /// </summary>
        private static void TargetVerifyTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var verifyControl = d as VerifyControl;
            if (verifyControl != null)
            {
                var newvalue = e.NewValue as string;
                var oldvalue = e.OldValue as string;
                if (string.IsNullOrEmpty(newvalue))
                {
                    verifyControl.TargetVerifyText = oldvalue;
                }
            }
        }
        public static readonly DependencyProperty PasswordModeProperty = DependencyProperty.Register("PasswordMode", typeof(bool), typeof(VerifyControl), new FrameworkPropertyMetadata(false, PasswordModeChanged));
        public static readonly DependencyProperty MarkContentProperty = DependencyProperty.Register("MarkContent", typeof(string), typeof(VerifyControl), new FrameworkPropertyMetadata(null, MarkContentChanged));
        public static readonly DependencyProperty NumbBlockVisilibityProperty = DependencyProperty.Register("NumbBlockVisilibity", typeof(Visibility), typeof(VerifyControl), new FrameworkPropertyMetadata(Visibility.Visible, NumbBlockVisilibityChanged));
        /// <summary>
        /// Defaults to an empty string, which matches the cleared boxes.
        /// </summary>
        public static readonly DependencyProperty VerifyControlTextProperty = DependencyProperty.Register("VerifyControlText", typeof(string), typeof(VerifyControl), new FrameworkPropertyMetadata("", VerifyControlTextChanged));
        public static readonly DependencyProperty TargetVerifyTextProperty = DependencyProperty.Register("TargetVerifyText", typeof(string), typeof(VerifyControl), new FrameworkPropertyMetadata("", TargetVerifyTextChanged));
        /// <summary>
        /// Only a change to true moves focus, and setting false does nothing. To move focus again,
        /// the value must go back to false and then to true.
        /// </summary>
        public static readonly DependencyProperty InputBoxFocusProperty = DependencyProperty.Register("InputBoxFocus", typeof(bool), typeof(VerifyControl), new FrameworkPropertyMetadata(false, InputBoxFocusChanged));
        public bool PasswordMode
        {
            get
            {
                return (bool)GetValue(PasswordModeProperty);
            }
            set
            {
                SetValue(PasswordModeProperty, value);
            }
        }

        public string MarkContent
        {
            get
            {
                return (string)GetValue(MarkContentProperty);
            }
            set
            {
                SetValue(MarkContentProperty, value);
            }
        }

        public Visibility NumbBlockVisilibity
        {
            get
            {
                return (Visibility)GetValue(NumbBlockVisilibityProperty);
            }
            set
            {
                SetValue(NumbBlockVisilibityProperty, value);
            }
        }
        public string VerifyControlText
        {
            get
            {
                return (string)GetValue(VerifyControlTextProperty);
            }
            set
            {
                SetValue(VerifyControlTextProperty, value);
            }
        }

        public string TargetVerifyText
        {
            get { return (string)GetValue(TargetVerifyTextProperty); }
            set { SetValue(TargetVerifyTextProperty, value); }
        }

        public bool InputBoxFocus
        {
            get { return (bool)GetValue(InputBoxFocusProperty); }
            set { SetValue(InputBoxFocusProperty, value); }
        }

        private static void PasswordModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var VerifyBox = d as VerifyControl;
            if (VerifyBox != null)
            {
                if (e.NewValue is bool b)
                {
                    VerifyBox.setPasswordMode(b);
                }
            }
        }
        /// <summary>
        /// Turning password mode on copies the current plain text into the password box. Turning it
        /// off swaps the grid back without copying the password into the text box.
        /// </summary>
        public void setPasswordMode(bool b)
        {
            if (b)
            {
                this.Content = PassDoc;
                // The property already holds true when this runs, so any PasswordChanged raised
                // here passes the value on to VerifyControlText.
                PasswordBox.Password = InputBox.Text;
            }
            else
            {
                this.Content = InputGrid;
            }
        }
        private static void MarkContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var VerifyBox = d as VerifyControl;
            if (VerifyBox != null)
            {
                if (e.NewValue is string str)
                {
                    VerifyBox.SetMarkContent(str);
                }
            }
        }
        /// <summary>
        /// Both boxes get the same watermark, so it stays the same when the mode is switched.
        /// </summary>
        public void SetMarkContent(string value)
        {
            PasswordBox.SetMarkContent(value);
            InputBox.SetMarkContent(value);
        }
        private static void NumbBlockVisilibityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var VerifyBox = d as VerifyControl;
            if (VerifyBox != null)
            {
                if (e.NewValue is Visibility b)
                {
                    // A new code is made before the number is shown, so showing it always brings a
                    // fresh code and empty boxes; hiding it keeps the current code and input.
                    if (b == Visibility.Visible)
                    {
                        VerifyBox.UpdateVerifyNum();
                    }
                    VerifyBox.NumbBlock.Visibility = b;
                }
            }
        }
        /// <summary>
        /// Regenerates the code, which also updates TargetVerifyText, and then clears both boxes.
        /// </summary>
        public void UpdateVerifyNum()
        {
            NumbBlock.SetNumber(GetRandom(), 2);
            Clear();
        }
        public void Clear()
        {
            InputBox.Clear();
            PasswordBox.Clear();
        }
        private void NumbBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UpdateVerifyNum();
        }

        private string GetRandom()
        {
            // Next with bounds 1000 and 10000 excludes the upper bound, so the code is always 1000
            // to 9999, four digits, and never empty. This means TargetVerifyTextChanged accepts
            // it.
            var random = new Random();
            TargetVerifyText = random.Next(1000, 10000).ToString();
            return TargetVerifyText;
        }

        private static void VerifyControlTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var verifyControl = d as VerifyControl;
            if (verifyControl != null)
            {
                var newvalue = e.NewValue as string;
                // A null value is ignored, but an empty string goes through and triggers a reset
                // in SetVerifyInputBoxText.
                if (newvalue != null)
                {
                    verifyControl.SetVerifyInputBoxText(newvalue);
                }
            }
        }

        private static void InputBoxFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var verifyControl = d as VerifyControl;
            if (verifyControl != null && e.NewValue is bool focused && focused)
            {
                verifyControl.SetVerifyInputBoxFocus();
            }
        }

        /// <summary>
        /// Reads whichever box matches the current mode.
        /// </summary>
        public string GetVerifyInputBoxText()
        {
            if (PasswordMode)
            {
                return PasswordBox.Password;
            }
            else
            {
                return InputBox.Text;
            }
        }

        public void SetVerifyInputBoxText(string text)
        {
            // The equality check ends the round trip: once UpdateVerifyNum has emptied the boxes,
            // an empty value that comes back finds the box already empty and does nothing.
            if (GetVerifyInputBoxText() != text)
            {
                // An empty value means a reset, so it creates a new code and clears both boxes
                // rather than only emptying the active one.
                if (string.IsNullOrEmpty(text))
                {
                    UpdateVerifyNum();
                }
                else
                {
                    if (PasswordMode)
                    {
                        PasswordBox.Password = text;
                    }
                    else
                    {
                        InputBox.Text = text;
                    }
                }
            }
        }

        /// <summary>
        /// Sends focus to the box that is currently shown for the mode.
        /// </summary>
        public void SetVerifyInputBoxFocus()
        {
            if (this.PasswordMode)
            {
                PasswordBox.SetFocus();
            }
            else
            {
                InputBox.SetFocus();
            }
        }
    }
}
