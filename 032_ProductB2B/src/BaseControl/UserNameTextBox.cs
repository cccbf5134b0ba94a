/*
 * Provides an account-name input that keeps the real value in TrueText and shows either that text
 * or a mask of PasswordChar characters, with a drop-down menu of earlier accounts. The Text
 * dependency property and the inner WaterMarkTextBox are kept in step. Outside changes go through
 * SetText, which stores TrueText and renders it. User edits go through Tb_main_TextChanged, which
 * in mask mode replays each edit onto TrueText. The constructor builds the menu.
 * ChangeUserYWLBTypes refills it from the history filtered by YWLBType, and picking an item fills
 * the box and raises RevertWindowValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Weldalio;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI.Controls;
using Weldalio.Widgets;

namespace Product.B2B.BaseControl
{
    public class UserNameTextBox : IconInput
    {
        /// <summary>
        /// Real, unmasked text; in mask mode the visible box holds only PasswordChar copies of it,
        /// so user edits must be mirrored here by hand.
        /// </summary>
        protected string TrueText;

        public UserNameTextBox()
        {
            TextBox = new WaterMarkTextBox("Product.LoginBox.UserName");
            TextBox.SetMarkContent("请输入交易帐号");
            TextBox.MaxLength = 20;
            TextBox.tb_main.TextChanged += Tb_main_TextChanged;
            button = new System.Windows.Controls.Primitives.ToggleButton();
            button.SetForegroundKey(LoginBrushKeys.Foreground6);
            this.MakeUserMenu();
            this.Unloaded += adr;
        }

        public WaterMarkTextBox TextBox
        {
            get;
        }
        private System.Windows.Controls.Primitives.ToggleButton button
        {
            get;
        }


        public static readonly DependencyProperty EnabelPasswordModeProperty = DependencyProperty.Register(
            "EnabelPasswordMode",
            typeof(bool),
            typeof(UserNameTextBox),
            new FrameworkPropertyMetadata(default(Boolean), EnabelPasswordModeChanged)
        );

        /// <summary>
        /// Turning mask mode on takes the currently visible text as the real value and masks it.
        /// Turning it off shows TrueText again, so "abc" becomes three mask characters and then
        /// "abc" once more.
        /// </summary>
        private static void EnabelPasswordModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UserNameTextBox doy)
            {
                if (e.NewValue is bool newValue)
                {
                    if (newValue)
                        doy.SetText(doy.TextBox.Text);
                    else
                        doy.TextBox.Text = doy.TrueText;
                }
            }
        }

        public bool EnabelPasswordMode
        {
            get => (bool)GetValue(EnabelPasswordModeProperty);
            set => SetValue(EnabelPasswordModeProperty, value);
        }


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(UserNameTextBox),
            new FrameworkPropertyMetadata("", TextChanged));


        public static readonly DependencyProperty YWLBTypeProperty = DependencyProperty.Register(
            "YWLBType",
            typeof(YWLBTypes),
            typeof(UserNameTextBox),
            new FrameworkPropertyMetadata(default(YWLBTypes), YWLBTypeChanged));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UserNameTextBox doy)
            {
                if (e.NewValue is string newValue)
                {
                    doy.SetText(newValue);
                }
            }
        }

        /// <summary>
        /// Stores the real value first so that the mask length and later edits in
        /// Tb_main_TextChanged work from it; with mask mode on, "abcd" is shown as four
        /// PasswordChar characters.
        /// </summary>
        void SetText(String value)
        {
            TrueText = value;
            if (EnabelPasswordMode)
            {
                TextBox.Text = GetProtectString(TrueText.Length);
            }
            else
            {
                TextBox.Text = TrueText;
            }
        }


        public YWLBTypes YWLBType
        {
            get => (YWLBTypes)GetValue(YWLBTypeProperty);
            set => SetValue(YWLBTypeProperty, value);
        }

        private static void YWLBTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UserNameTextBox doy)
            {
                if (e.NewValue is YWLBTypes newValue)
                {
                    doy.ChangeUserYWLBTypes(newValue);
                }
            }
        }



        public static readonly DependencyProperty InputBoxFocusProperty = DependencyProperty.Register(
            "InputBoxFocus",
            typeof(bool),
            typeof(UserNameTextBox),
            new FrameworkPropertyMetadata(false, InputBoxFocusChanged));

        private static void InputBoxFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UserNameTextBox source)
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


        /// <summary>
        /// 启用记录
        /// </summary>
        public Boolean EnableUserNameHistory { get; set; }

        System.Windows.Controls.ContextMenu user_name_drop_menu;




        public event EventHandler<UserRecordB2B> RevertWindowValue;


        /// <summary>
        /// Clears and refills the menu only when it exists and history is enabled; otherwise the
        /// current items stay as they are.
        /// </summary>
        public void ChangeUserYWLBTypes(YWLBTypes ywlb)
        {

            if (this.user_name_drop_menu == null)
            {
                return;
            }
            if (!this.EnableUserNameHistory)
            {
                return;
            }
            this.user_name_drop_menu.Items.Clear();
            // Keeps UserRecordB2B entries of the given type, groups them by name without trailing
            // spaces and takes the first of each group, so "abc" and "abc " appear once, as the
            // earlier record in history order.
            var rs = UserRecordHistory.Select(it => it as UserRecordB2B).Where(it => (it != null ? it.YWLBTypes == ywlb : false))
                .GroupBy(it => it.InputedUserName.TrimEnd()).Select(it => it.FirstOrDefault());
            foreach (var user_record in rs)
            {
                //注意这里判断的是游客登入的
                if (!user_record.IsGuest())
                {
                    var item = new System.Windows.Controls.MenuItem()
                    {
                        Header = user_record.InputedUserName,
                        Width = Math.Max(0, this.ActualWidth - 6),
                    };
                    item.SetForegroundKey(LoginBrushKeys.Foreground4);
                    this.user_name_drop_menu.Items.Add(item);
                    // The handler captures this record. Clicking copies the record's expiry time
                    // and change-password prompt into LoginData, puts its name in the box and
                    // hands the record to RevertWindowValue listeners.
                    item.Click += (sender1, e1) =>
                    {

                        LoginData.ExpireTimestamp = user_record.ExpireTimestamp;
                        LoginData.ModifyPasswordCue = user_record.NeetPromptChangePassword;
                        this.TextBox.Text = user_record.InputedUserName;
                        this.RevertWindowValue?.Invoke(this, user_record);
                    };
                }
            }
        }

        /// <summary>
        /// Builds length copies of PasswordChar, e.g. 3 gives three of them and 0 gives an empty
        /// string.
        /// </summary>
        protected String GetProtectString(int length)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                sb.Append(PasswordChar);
            }
            return sb.ToString();

        }



        private void SetTextBoxFocus()
        {
            this.TextBox.SetFocus();
            this.TextBox.MoveSelectionToEnd();
        }

        /// <summary>
        /// Runs on Unloaded and hides the Tail element when history is off.
        /// </summary>
        private void adr(object sender, RoutedEventArgs e)
        {
            if (!this.EnableUserNameHistory)
            {
                Tail.Visibility = Visibility.Collapsed;
            }
        }

        private void Tb_main_TextChanged( object sender, System.Windows.Controls.TextChangedEventArgs e )
        {
            // Without masking, the visible text is the real text, so it is copied into Text only
            // when different, which avoids re-setting an equal value.
            if (this.EnabelPasswordMode == false )
            {
                if (this.Text != this.TextBox.Text)
                {
                    this.Text = this.TextBox.Text;
                }
                return;
            }

            // A visible text equal to a full mask of TrueText means the change came from the
            // masking itself, not from the user, so it is ignored.
            if ( this.TextBox.Text != this.GetProtectString(this.TrueText.Length))
            {
                //判断输入后密码框是否满足 也是就输入状态
                foreach (var change in e.Changes)
                {
                    if (change.RemovedLength > 0)
                    {
                        this.TrueText = this.TrueText.Remove(change.Offset, change.RemovedLength);
                    }
                    if (change.AddedLength > 0)
                    {
                        var added = this.TextBox.Text.Substring(change.Offset, change.AddedLength);
                        this.TrueText = this.TrueText.Insert(change.Offset, added);
                    }

                }
                // Setting Text runs SetText, which masks the box again. Replacing the text resets
                // the caret, so it is put back after the last added characters: offset 3 plus 1
                // gives 4 in the example above.
                this.Text = TrueText;
                var last = e.Changes.Last();
                this.TextBox.tb_main.Select(last.Offset + last.AddedLength, 0);
            }
        }

        private void ads(object sender, RoutedEventArgs e)
        {
            if (this.user_name_drop_menu != null)
            {
                if (this.user_name_drop_menu.Items.Count >= 1)
                {
                    this.user_name_drop_menu.IsOpen = true;
                }
            }
        }

        private void adt(object sender, RoutedEventArgs e)
        {
            if (this.user_name_drop_menu != null)
            {
                if (this.user_name_drop_menu.Items.Count >= 1)
                {
                    this.user_name_drop_menu.IsOpen = true;
                }
            }
        }

        private void adu(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.user_name_drop_menu.Items)
            {
                if (item is System.Windows.Controls.MenuItem im)
                {
                    if (im.Header?.ToString() == this.Text)
                    {
                        im.IsChecked = true;
                    }
                    else
                    {
                        im.IsChecked = false;
                    }
                }
            }
        }

        private void MakeUserMenu()
        {

            // Created once in the constructor and placed just below the control with a 2-pixel
            // gap; ChangeUserYWLBTypes fills it.
            this.user_name_drop_menu = new System.Windows.Controls.ContextMenu()
            {
                Margin = new Thickness(0, 2, 0, 0),
                PlacementTarget = this,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
            };
        }


        public char PasswordChar { get; set; }

    }
}
