using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.UI.StandardWindows
{
    /// <summary>
    /// The standard question box: a text (or the caller's own content, or a name box for the
    /// rename form), an optional "do not ask again" check box and a left (confirming) and right
    /// (cancelling) button. A button with handlers on its event leaves closing to them; without
    /// handlers it closes the window. ShowDialog returns the button that closed it.
    /// </summary>
    public class DialogWindow : WeldalioWindow
    {
        private readonly TextBlock contentTextBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };
        private readonly TextBlock warnTextBlock = new TextBlock { Visibility = Visibility.Collapsed, Margin = new Thickness(0, 4, 0, 0) };
        private readonly StackPanel renameForm = new StackPanel { Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 12) };

        public DialogWindow() : this(DialogWindowType.Normal, null)
        {
        }

        public DialogWindow(DialogWindowType? type, DialogWindowViewModel viewModel = null)
        {
            Type = type ?? DialogWindowType.Normal;
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 320;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            HideMaxAndMinBtn();
            EnableEscapeQuit();
            EscCloseWindowEvent += (sender, e) => CloseWith(StandardDialogResult.Close);
            CloseButton.Click += (sender, e) => DialogResult = StandardDialogResult.Close;

            warnTextBlock.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataRise);
            renameForm.Children.Add(TbkNameTip);
            renameForm.Children.Add(TbReName);
            renameForm.Children.Add(warnTextBlock);
            BtnLeft.Click += (sender, e) => Press(StandardDialogResult.Left, OnLeftButtonClick);
            BtnRight.Click += (sender, e) => Press(StandardDialogResult.Right, OnRightButtonClick);

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(BtnLeft);
            buttons.Children.Add(BtnRight);
            var body = new StackPanel { Margin = new Thickness(16) };
            body.Children.Add(contentTextBlock);
            body.Children.Add(DiyContentControl);
            body.Children.Add(renameForm);
            body.Children.Add(CkbNoTip);
            body.Children.Add(buttons);
            Content = body;

            // A name box without a text is the rename form.
            renameForm.Visibility = Type == DialogWindowType.OkCancel && viewModel == null ? Visibility.Visible : Visibility.Collapsed;
            var model = viewModel ?? new DialogWindowViewModel();
            Title = model.Title;
            ContentText = model.ContentText;
            LeftButtonText = model.LeftButtonText;
            RightButtonText = model.RightButtonText;
            CheckBoxVisibility = Type == DialogWindowType.WithRadio ? Visibility.Visible : model.CheckBoxVisibility;
        }

        public DialogWindowType Type { get; }

        /// <summary>
        /// How the window was closed; a button handler may set it before closing.
        /// </summary>
        public new StandardDialogResult DialogResult { get; set; }

        public event Action OnLeftButtonClick;

        public event Action OnRightButtonClick;

        public Button BtnLeft { get; } = new Button { MinWidth = 72, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };

        public Button BtnRight { get; } = new Button { MinWidth = 72 };

        public CheckBox CkbNoTip { get; } = new CheckBox { Content = "不再提示", IsChecked = false, Margin = new Thickness(0, 0, 0, 12) };

        /// <summary>
        /// Holds the caller's own content above the buttons.
        /// </summary>
        public ContentControl DiyContentControl { get; } = new ContentControl();

        public TextBlock TbkNameTip { get; } = new TextBlock { Margin = new Thickness(0, 0, 0, 4) };

        public TextBox TbReName { get; } = new TextBox();

        public int MaxNameLength
        {
            get => TbReName.MaxLength;
            set => TbReName.MaxLength = value;
        }

        /// <summary>
        /// The warning under the name box; empty hides it.
        /// </summary>
        public string WarnText
        {
            get => warnTextBlock.Text;
            set
            {
                warnTextBlock.Text = value ?? string.Empty;
                warnTextBlock.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string ContentText
        {
            get => contentTextBlock.Text;
            set
            {
                contentTextBlock.Text = value ?? string.Empty;
                contentTextBlock.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string LeftButtonText
        {
            get => BtnLeft.Content as string;
            set => SetButtonText(BtnLeft, value);
        }

        /// <summary>
        /// The right button's text; empty hides the button.
        /// </summary>
        public string RightButtonText
        {
            get => BtnRight.Content as string;
            set => SetButtonText(BtnRight, value);
        }

        public bool IsLeftButtonHighlight
        {
            get => BtnLeft.IsDefault;
            set
            {
                BtnLeft.IsDefault = value;
                if (value)
                {
                    BtnLeft.SetResourceReference(ForegroundProperty, BrushKeys.C4);
                }
            }
        }

        public Visibility CheckBoxVisibility
        {
            get => CkbNoTip.Visibility;
            set => CkbNoTip.Visibility = value;
        }

        public new StandardDialogResult ShowDialog()
        {
            base.ShowDialog();
            return DialogResult;
        }

        private static void SetButtonText(Button button, string text)
        {
            button.Content = text;
            button.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Press(StandardDialogResult result, Action handlers)
        {
            DialogResult = result;
            if (handlers != null)
            {
                handlers();
            }
            else
            {
                Close();
            }
        }

        private void CloseWith(StandardDialogResult result)
        {
            DialogResult = result;
            Close();
        }
    }
}
