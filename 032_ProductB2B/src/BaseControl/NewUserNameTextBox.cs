/*
 * A templated user-name input for a login screen, with an optional masked mode, a header label and
 * a drop-down menu of remembered accounts. Text is the real value. In masked mode that value is
 * also kept in TrueText while the inner TextBox shows only PasswordChar repeated, and edits are
 * replayed onto TrueText from each TextChange. Changing YWLBType rebuilds the drop-down from
 * NewProtocol.UserRecordHistory, keeping one non-guest entry per trimmed name for that type.
 * Choosing an entry updates the login helpers' expiry and change-password cue and raises
 * RevertWindowValue. An entry's delete button removes the record from the history, saves the
 * history and clears Text if that record's name was the current one.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using LoginData = Weldalio.Sdk.Util.LoginHelpers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Product.B2B.BaseControl {
    /// <summary>
    /// 用户名输入框
    /// <para>用于B2B 登录界面 * 系统 + 用户名 输入自绘框</para>
    /// <para>特点：未输入时展示用户名提示内容，点击尾部按钮展示下拉菜单，输入模式可从普通文本转换为密码模式</para>
    /// </summary>
    [TemplatePart(Name = "tail", Type = typeof(Label))]
    [TemplatePart(Name = "inputContent", Type = typeof(TextBoxBase))]
    public class NewUserNameTextBox : UserControl {

        #region 依赖属性

        /// <summary>
        /// Switching this on masks the current text; switching it off shows TrueText again. The
        /// change callback does nothing before the template's TextBox exists.
        /// </summary>
        public static readonly DependencyProperty EnabelPasswordModeProperty = DependencyProperty.Register(
            "EnabelPasswordMode", typeof(bool), typeof(NewUserNameTextBox),
            new FrameworkPropertyMetadata(false, EnabelPasswordModeChanged));

        /// <summary>
        /// Holds the real, unmasked value. Its callback routes every non-null value through
        /// SetText, which refreshes TrueText and the displayed text.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(NewUserNameTextBox),
            new FrameworkPropertyMetadata("", TextChanged));

        /// <summary>
        /// Each change rebuilds the history menu so that only records whose YWLBTypes equals the
        /// new value are listed.
        /// </summary>
        public static readonly DependencyProperty YWLBTypeProperty = DependencyProperty.Register(
            "YWLBType", typeof(YWLBTypes), typeof(NewUserNameTextBox),
            new FrameworkPropertyMetadata(default(YWLBTypes), YWLBTypeChanged));

        public static readonly DependencyProperty InputBoxFocusProperty = DependencyProperty.Register(
            "InputBoxFocus", typeof(bool), typeof(NewUserNameTextBox),
            new FrameworkPropertyMetadata(false, InputBoxFocusChanged));

        /// <summary>
        /// The prompt is localized and written into the hint brush's TextBox; before the template
        /// is applied it is stored and applied in OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty MarkContentProperty = DependencyProperty.Register(
            "MarkContent", typeof(string), typeof(NewUserNameTextBox),
            new FrameworkPropertyMetadata("", MarkContentChanged));

        /// <summary>
        /// A null value does not pass the callback's type test, so setting this back to null leaves
        /// the header label's current content in place.
        /// </summary>
        public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register(
            "HeaderContent", typeof(object), typeof(NewUserNameTextBox),
            new FrameworkPropertyMetadata(null, HeaderContentChanged));

        #endregion

        #region 视图对象

        /// <summary>
        /// 头部图标
        /// </summary>
        private Label _header { get; set; }

        /// <summary>
        /// 尾部展示下拉列表按钮
        /// </summary>
        private Label _tail { get; set; }

        /// <summary>
        /// 输入框
        /// </summary>
        private TextBox _inputContent { get; set; }

        /// <summary>
        /// 历史用户菜单
        /// </summary>
        private ContextMenu user_name_drop_menu { get; set; }

        #endregion

        /// <summary>
        /// 是否启用密码模式
        /// </summary>
        public bool EnabelPasswordMode {
            get => (bool)GetValue(EnabelPasswordModeProperty);
            set => SetValue(EnabelPasswordModeProperty, value);
        }

        /// <summary>
        /// 输入的用户名
        /// </summary>
        public string Text {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        //密码框使用*号隐藏，因此该TrueText用于保存用户密码的真实值

        /// <summary>
        /// 保护密码用的字符，默认值为*
        /// </summary>
        public char PasswordChar { get; set; } = '*';

        /// <summary>
        /// 保存用户真实密码
        /// </summary>
        private string TrueText { get; set; } = string.Empty;

        /// <summary>
        /// 设置应用于后台用户登录服务器的语言类型
        /// </summary>
        public YWLBTypes YWLBType {
            get => (YWLBTypes)GetValue(YWLBTypeProperty);
            set => SetValue(YWLBTypeProperty, value);
        }

        /// <summary>
        /// 当前输入框是否成为焦点
        /// </summary>
        public bool InputBoxFocus {
            get => (bool)GetValue(InputBoxFocusProperty);
            set => SetValue(InputBoxFocusProperty, value);
        }

        /// <summary>
        /// 提示内容
        /// </summary>
        public string MarkContent {
            get => (string)GetValue(MarkContentProperty);
            set => SetValue(MarkContentProperty, value);
        }

        /// <summary>
        /// 自定义标头
        /// </summary>
        public object HeaderContent {
            get => GetValue(HeaderContentProperty);
            set => SetValue(HeaderContentProperty, value);
        }

        /// <summary>
        /// 是否启用已登录历史用户名
        /// </summary>
        public bool EnableUserNameHistory { get; set; } = true;

        /// <summary>
        /// 选中下拉用户项后，通过该事件向外发送记录信息
        /// </summary>
        public event EventHandler<UserRecordB2B> RevertWindowValue;

        /// <summary>
        /// The menu is built before any object-initializer values are assigned, so MakeUserMenu
        /// sees EnableUserNameHistory at its initial value of true.
        /// </summary>
        public NewUserNameTextBox() {
            this.Name = "Username";
            this.Loaded += LoadedHandle;
            MakeUserMenu();
            user_name_drop_menu.Opened += UsernameDropMenuOpenedHandle;
        }

        /// <summary>
        /// Must override OnApplyTemplate, or the template will not be applied, controls cannot be retrieved.
        /// <para>In this method, only controls in the template style can be retrieved.</para>
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            var inputBoxElement = GetTemplateChild("inputContent");

            if (inputBoxElement is TextBox inputBox) {
                _inputContent = inputBox;
                _inputContent.TextChanged += InputContentChangedHandle;
                _inputContent.GotFocus += InputContentFocusChangedHandle;
                _inputContent.LostFocus += InputContentFocusChangedHandle;
                // Text, MarkContent and HeaderContent may have been set before the template
                // existed, so they are applied here once the parts are found.
                SetText(Text);
                SetMarkContent(MarkContent);
            }
            var tailElement = GetTemplateChild("tail");

            if (tailElement is Label tail) {
                _tail = tail;
                _tail.MouseDown += TailMouseDownHandle;
            }
            var headerElement = GetTemplateChild("header");

            if (headerElement is Label header) {
                _header = header;

                // With custom header content the label only gets a 16-pixel minimum size so the
                // content can grow it; without content it is fixed at 16 by 16.
                if (HeaderContent != null) {
                    _header.Content = HeaderContent;
                    _header.MinWidth = 16;
                    _header.MinHeight = 16;
                } else {
                    _header.Width = 16;
                    _header.Height = 16;
                }
            }
        }

        /// <summary>
        /// Hides the drop-down button on load when history is turned off, which can only be read
        /// after initializer values are in place.
        /// </summary>
        private void LoadedHandle(object sender, RoutedEventArgs e) {
            if (_tail == null) {
                return;
            }

            if (EnableUserNameHistory == false) {
                _tail.Visibility = Visibility.Collapsed;
            }
        }

        private void TailMouseDownHandle(object sender, RoutedEventArgs e) {
            // Nothing happens when the menu has no items. If it has items but the global history
            // is now empty, the stale items are cleared and the menu is not opened.
            if (user_name_drop_menu != null && user_name_drop_menu.Items.Count >= 1) {

                if (!NewProtocol.UserRecordHistory.Any()) {
                    user_name_drop_menu.Items.Clear();
                } else {
                    user_name_drop_menu.IsOpen = true;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Each time the menu opens, only the entry whose Tag equals the current Text is shown
        /// checked.
        /// </summary>
        private void UsernameDropMenuOpenedHandle(object sender, RoutedEventArgs e) {

            foreach (var item in user_name_drop_menu.Items) {
                if (item is MenuItem mItem) {
                    if (mItem.Tag?.ToString() == Text) {
                        mItem.IsChecked = true;
                    } else {
                        mItem.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// 输入框的内容改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputContentChangedHandle(object sender, TextChangedEventArgs e) {
            if (_inputContent == null) {
                return;
            }

            // Plain mode just mirrors the box into Text. The inequality test avoids a redundant
            // set that would loop back through SetText.
            if (EnabelPasswordMode == false) {

                if (Text != _inputContent.Text) {
                    Text = _inputContent.Text;
                }
                return;
            }

            //TrueText 保存的长度是否与当前输入框密码模式下的长度一致
            //若不一致，则以输入框的长度修改TrueText
            if (_inputContent.Text != GetProtectString(TrueText.Length)) {

                foreach (var change in e.Changes) {

                    //如果是删除了字符，TrueText 删除
                    if (change.RemovedLength > 0) {
                        TrueText = TrueText.Remove(change.Offset, change.RemovedLength);
                    }

                    //添加了字符，则在TrueText 指定偏移量处添加相应长度的字符串
                    if (change.AddedLength > 0) {
                        var addText = _inputContent.Text.Substring(change.Offset, change.AddedLength);
                        TrueText = TrueText.Insert(change.Offset, addText);
                    }
                }

                // Setting Text calls SetText, which re-masks the box to "***". That fires this
                // handler again, and the length check above makes that pass a no-op.
                Text = TrueText;
                var last = e.Changes.Last();

                //光标控制，把光标放到最右侧
                _inputContent.Select(last.Offset + last.AddedLength, 0);
            }
        }

        private void InputContentFocusChangedHandle(object sender, RoutedEventArgs e) {
            // Mirrors real focus into InputBoxFocus. On gaining focus the property callback also
            // moves the caret to the end; losing focus sets false, which the callback ignores.
            InputBoxFocus = _inputContent.IsFocused;
        }

        private static void EnabelPasswordModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is NewUserNameTextBox userNameBox) {

                if (e.NewValue is bool newBool) {
                    if (userNameBox._inputContent == null) {
                        return;
                    }

                    if (newBool) {
                        // Turning masking on treats the currently shown text as the real value,
                        // then replaces the display with mask characters.
                        userNameBox.SetText(userNameBox._inputContent.Text);
                    } else {
                        // Turning masking off shows the stored real value in place of the mask
                        // characters.
                        userNameBox._inputContent.Text = userNameBox.TrueText;
                    }
                }
            }
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is NewUserNameTextBox userNameBox) {
                if (e.NewValue is string newText) {
                    userNameBox.SetText(newText);
                }
            }
        }

        private static void YWLBTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is NewUserNameTextBox userNameBox) {
                if (e.NewValue is YWLBTypes ywlb) {
                    userNameBox.ChangeUserYWLBTypes(ywlb);
                }
            }
        }

        private static void InputBoxFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is NewUserNameTextBox userNameBox && e.NewValue is bool flag && flag) {
                userNameBox.SetTextBoxFocus();
            }
        }

        private static void MarkContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is NewUserNameTextBox userBox) {
                if (e.NewValue is string newContent) {
                    userBox.SetMarkContent(newContent);
                }
            }
        }

        private static void HeaderContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is NewUserNameTextBox userBox) {
                if (e.NewValue is object newContent) {
                    userBox.SetHeaderContent(newContent);
                }
            }
        }

        /// <summary>
        /// 根据当前语言环境，更改可向上下文菜单添加的内容
        /// <para>仅保存nameType 与 ywlb 相同的历史记录信息</para>
        /// </summary>
        private void ChangeUserYWLBTypes(YWLBTypes ywlb) {

            if (user_name_drop_menu == null || EnableUserNameHistory == false) {
                return;
            }

            user_name_drop_menu.Items.Clear();

            // Records that are not UserRecordB2B or have another YWLBTypes are dropped. Names
            // differing only in trailing spaces share a group, and only the first record of each
            // group is kept.
            var allUserNames = NewProtocol.UserRecordHistory
                                .Select(m => m as UserRecordB2B)
                                .Where(it => it != null && it.YWLBTypes == ywlb)       //仅保存当前语言版本的账号
                                .GroupBy(it => it.InputedUserName.TrimEnd())
                                .Select(it => it.FirstOrDefault());

            foreach (var user_record in allUserNames) {

                //过滤掉访客类型
                if (user_record.IsGuest() == true) {       //访客
                    continue;
                }
                MenuItem item = MakeRecordMenuItem(user_record);
                user_name_drop_menu.Items.Add(item);
                item.Click += (sender1, e1) => {
                    // A click does nothing if the box is absent or already shows that record's
                    // name. In masked mode the box holds mask characters, so that comparison is
                    // made against the mask.
                    if (_inputContent == null || _inputContent.Text == user_record.InputedUserName) {
                        return;
                    }
                    LoginData.ExpireTimestamp = user_record.ExpireTimestamp;
                    LoginData.ModifyPasswordCue = user_record.NeetPromptChangePassword;
                    RevertWindowValue?.Invoke(this, user_record);
                };
            }
        }

        /// <summary>
        /// 创建下拉框中的自定义容器
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private MenuItem MakeRecordMenuItem(UserRecordB2B record) {

            // Sizes follow the control's current width, clamped at zero. With ActualWidth 300 the
            // panel is 260 wide and the item 294; before layout ActualWidth is 0, so both are 0.
            DockPanel panel = new DockPanel() {
                Width = Math.Max(this.ActualWidth - 40, 0),
                LastChildFill = true
            };

            TextBlock itemText = new TextBlock() {
                Text = record.InputedUserName
            };
            TextBlockExtension.SetForegroundKey(itemText, LoginBrushKeys.Foreground4);

            AccountDeleteButton iconBtn = new AccountDeleteButton() {
                Width = 16,
                Margin = new Thickness(16, 0, 16, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Content = new WeldalioIcon("DrawingGroup.CloseBtn", "Brush.C2", "Brush.C3")
            };
            // The delete button is docked right and added first, so with LastChildFill the name
            // text takes the remaining width.
            panel.AddChild(iconBtn, Dock.Right);
            panel.AddChild(itemText, Dock.Left);
            iconBtn.Click += CloseBtn_Click;

            MenuItem item = new MenuItem {
                Header = panel,
                Tag = record.InputedUserName,
                Width = Math.Max(this.ActualWidth - 6, 0)
            };
            // The button carries its record and its menu item so CloseBtn_Click can remove the
            // right entry without searching.
            iconBtn.Record = record;
            iconBtn.ParentMenuItem = item;
            return item;
        }

        /// <summary>
        /// 在一个菜单项上删除按钮
        /// </summary>
        /// <remarks>左侧点击实质是菜单项的点击事件</remarks>
        private void CloseBtn_Click(object sender, RoutedEventArgs e) {

            if (sender is AccountDeleteButton btn) {

                if (btn.Record is not UserRecordB2B record) {
                    return;
                }

                // The entry is removed from the menu and the history. Text and the active user
                // name are cleared only when the deleted name is the current Text, then the
                // history is written to disk.
                user_name_drop_menu.Items.Remove(btn.ParentMenuItem);
                NewProtocol.UserRecordHistory.DeleteUser(record.InputedUserName, record.YWLBTypes);
                //确认删除的用户是当前用户
                if (record.InputedUserName == Text) {
                    Text = string.Empty;
                    NewProtocol.UserRecordHistory.ActiveUserName = string.Empty;
                }
                NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);

                // When the last entry is gone the menu closes and focus returns to the input box.
                if (user_name_drop_menu.Items.Count <= 0) {
                    user_name_drop_menu.IsOpen = false;
                    SetTextBoxFocus();
                }
            }
        }

        /// <summary>
        /// TrueText always takes the new value, even in plain mode, so it is already correct when
        /// masking is switched on. The box shows the value itself or, in masked mode, one
        /// PasswordChar per character.
        /// </summary>
        private void SetText(string value) {
            if (_inputContent == null) {
                return;
            }
            TrueText = value;
            if (EnabelPasswordMode == true) {
                _inputContent.Text = GetProtectString(TrueText.Length);
            } else {
                _inputContent.Text = TrueText;
            }
        }

        private void SetTextBoxFocus() {
            if (_inputContent == null) {
                return;
            }
            _inputContent.Focus();
            // Leaves the caret after the last character, masked or not.
            _inputContent.SelectionStart = _inputContent.Text.Length;
        }

        /// <summary>
        /// Returns PasswordChar repeated length times, for example "***" for 3 and an empty string
        /// for 0.
        /// </summary>
        private string GetProtectString(int length) {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++) {
                sb.Append(PasswordChar);
            }
            return sb.ToString();
        }

        private void MakeUserMenu() {
            var menu = new ContextMenu();
            menu.Margin = new Thickness(0, 2, 0, 0);
            user_name_drop_menu = menu;

            // The menu object always exists; placement below this control is set only when history
            // is enabled.
            if (!EnableUserNameHistory) {
                return;
            }

            user_name_drop_menu.PlacementTarget = this;
            user_name_drop_menu.Placement = PlacementMode.Bottom;
        }

        /// <summary>
        /// 设置提示内容
        /// </summary>
        private void SetMarkContent(string content) {

            if (_inputContent == null) {
                return;
            }

            // The "hintVisualBrush" resource is looked up from the input box; if its visual is a
            // TextBox, the localized prompt becomes that TextBox's text.
            if (_inputContent.FindResource("hintVisualBrush") is VisualBrush visibility) {
                if (visibility.Visual is TextBox textBox) {
                    textBox.Text = Languages.GetCurrentLanguageText(content, true);
                }
            }
        }

        private void SetHeaderContent(object content) {
            if (_header == null) {
                return;
            }
            _header.Content = content;
        }
    }
}
