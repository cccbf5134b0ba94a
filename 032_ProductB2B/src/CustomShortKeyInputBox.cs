/*
 * Records one keyboard shortcut as text for a settings tag and keeps it in step with
 * ShortcutKeyManager. Built with a tag, the box loads the stored value; while it has focus it
 * switches to an English keyboard layout and turns key presses into text made of modifier names
 * plus one letter or digit, with Backspace giving "无". PreviewKeyDown builds and submits the
 * candidate, and KeyUp puts the last accepted text back if the result still ends in '+'.
 * LostFocus, and TextChanged while unfocused, submit the text through ChangeInputText, which
 * checks it and then either commits it or reverts to tempText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;

namespace Product.B2B {
    class CustomShortKeyInputBox : TextBox {

        /// <summary>
        /// Last accepted shortcut text: every rejected input puts Text back to this value, and only
        /// a successful commit in ChangeInputText replaces it.
        /// </summary>
        private string tempText;
        /// <summary>
        /// Turns a Key into the text appended after the modifier prefix; the check at 111–113
        /// expects letters and digits to come out as one character.
        /// </summary>
        private KeyConverter keyConvety { get; } = new KeyConverter();
        // 修饰键
        private List<string> CtrlKeys { get; } = new List<string>() {
            Key.LeftAlt.ToString(),
            Key.LeftShift.ToString(),
            Key.LeftCtrl.ToString(),
            Key.RightAlt.ToString(),
            Key.RightCtrl.ToString(),
            Key.RightShift.ToString(),
        };

        /// <summary>
        /// Settings key this box edits, passed with every collision check and commit; only
        /// make_input_textBox sets it, so after the parameterless constructor it stays null until
        /// that method is called.
        /// </summary>
        private string tagValue;
        private double row_height = 25;     // 行高

        // 记录切换前输入法
        private System.Windows.Forms.InputLanguage LastInputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;

        /// <summary>
        /// Applies the shared TextBox style and upper-case display, then loads the value and
        /// attaches all handlers.
        /// </summary>
        public CustomShortKeyInputBox(string tag) {
            this.SetResourceReference(TextBox.StyleProperty, typeof(TextBox));
            this.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
            make_input_textBox(tag);
        }


        /// <summary>
        /// Only styles the box: no handlers are attached and no tag is set until make_input_textBox
        /// is called.
        /// </summary>
        public CustomShortKeyInputBox() {
            this.SetResourceReference(TextBox.StyleProperty, typeof(TextBox));
            this.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
        }

        public void make_input_textBox(string tag) {
            var input_texbox = this;
            input_texbox.Height = this.row_height;
            // The stored value for the tag becomes the starting Text and, at 49, the baseline that
            // rejected input falls back to.
            input_texbox.Text = Weldalio.Sdk.personal_center.instance.GetValue(tag.ToString());
            input_texbox.Tag = tag;
            tagValue = tag;
            input_texbox.TextAlignment = TextAlignment.Left;
            tempText = input_texbox.Text;

            // 获取焦点事件
            input_texbox.GotFocus += (sender, e) => {
                // The layout is captured before ChangeinputToEnglish replaces it, so LostFocus can
                // restore what the user had.
                LastInputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
                ChangeinputToEnglish();
            };

            //  点击事件
            input_texbox.PreviewKeyDown += (sender, e) => {
                // The English layout is applied again on each key press, not only when focus
                // arrives.
                ChangeinputToEnglish();
                // Modifier state comes from Keyboard.Modifiers rather than from the pressed key,
                // so it covers every modifier held; arr hands these flags to SetHotKey by name.
                bool shift = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) != 0;
                bool ctrl = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) != 0;
                bool alt = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) != 0;
                var arr = new Dictionary<string, bool>() {
                    { "SHIFT", shift }, { "CTRL", ctrl }, { "ALT", alt }
                };

                (sender as System.Windows.Controls.TextBox).SelectionStart = (sender as System.Windows.Controls.TextBox).Text.Length;
                // 退格键清空
                if (e.ImeProcessedKey == Key.Back || e.SystemKey == Key.Back || e.Key == Key.Back) {
                    (sender as System.Windows.Controls.TextBox).Text = "无";
                    // Handled keeps the TextBox from deleting a character itself. While the box
                    // has focus the TextChanged handler does not submit, so "无" is only committed
                    // when focus leaves.
                    e.Handled = true;
                    (sender as System.Windows.Controls.TextBox).SelectionStart = (sender as System.Windows.Controls.TextBox).Text.Length;
                    return;
                }

                // 输入法处理
                if (e.Key == Key.ImeProcessed) {
                    // 字母 数字
                    if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z) ||
                        (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9)) {
                        // With an IME active the real key is in ImeProcessedKey. A bare letter or
                        // digit gets a default "ALT + " prefix, so pressing Q alone gives "ALT +
                        // Q".
                        if (!shift && !ctrl && !alt) {
                            string str = "ALT + " + keyConvety.ConvertToString(e.ImeProcessedKey);
                            ChangeInputText(str);
                        } else {
                            // With modifiers held, the prefix is whatever SetHotKey builds from
                            // arr, followed by the key text.
                            string str = Weldalio.Sdk.RegisterHotKey.Current.SetHotKey(arr) + keyConvety.ConvertToString(e.ImeProcessedKey);
                            ChangeInputText(str);
                        }
                    } else {
                        (sender as System.Windows.Controls.TextBox).Text = tempText;
                    }

                    // This second submit normally returns at once, because a commit or revert has
                    // already made Text equal to tempText.
                    ChangeInputText((sender as System.Windows.Controls.TextBox).Text);
                    e.Handled = true;
                    (sender as System.Windows.Controls.TextBox).SelectionStart = (sender as System.Windows.Controls.TextBox).Text.Length;
                    return;
                }

                // 组合键处理
                if (shift || ctrl || alt) {
                    // Alt alone shows the partial "ALT + " without submitting it; KeyUp later
                    // reverts it if no key followed. Alt combinations arrive with Key.System, so
                    // the real key is read from SystemKey.
                    if (!shift && !ctrl && alt) {
                        if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt) {
                            (sender as System.Windows.Controls.TextBox).Text = "ALT + ";
                        } else if ((e.SystemKey >= Key.A && e.SystemKey <= Key.Z) || (e.SystemKey >= Key.D0 && e.SystemKey <= Key.D9)) {
                            string str = Weldalio.Sdk.RegisterHotKey.Current.SetHotKey(arr) + keyConvety.ConvertToString(e.SystemKey);
                            ChangeInputText(str);
                        }
                    } else if (CtrlKeys.Contains(e.SystemKey.ToString()) || CtrlKeys.Contains(e.Key.ToString())) {
                        string str = Weldalio.Sdk.RegisterHotKey.Current.SetHotKey(arr);
                        ChangeInputText(str);
                    } else {
                        // Other keys with Ctrl or Shift: the key text is converted to ASCII, and
                        // any text that is not exactly one byte becomes 9999999 so it fails the
                        // range test. For example "K" is 75 and is accepted, while "F5" is two
                        // bytes and is ignored.
                        var ascii = System.Text.Encoding.ASCII.GetBytes(e.Key.ToString() == Key.System.ToString() ? keyConvety.ConvertToString(e.SystemKey) : keyConvety.ConvertToString(e.Key));
                        var asciiInt = ascii.Length == 1 ? ascii[0] : 9999999;
                        if ((asciiInt >= 65 && asciiInt <= 90) || (asciiInt >= 48 && asciiInt <= 57)) {
                            string str = Weldalio.Sdk.RegisterHotKey.Current.SetHotKey(arr) + (e.Key.ToString() == Key.System.ToString() ? keyConvety.ConvertToString(e.SystemKey) : keyConvety.ConvertToString(e.Key));
                            ChangeInputText(str);
                        }
                    }
                } else {
                    // With no modifier and no IME, a letter or digit gets the same default "ALT +
                    // " prefix as in the IME branch.
                    if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9)) {
                        string str = "ALT + " + keyConvety.ConvertToString(e.Key);
                        ChangeInputText(str);
                    }
                }
                (sender as System.Windows.Controls.TextBox).SelectionStart = (sender as System.Windows.Controls.TextBox).Text.Length;
                // Handled is set on every path, so typed characters never reach the TextBox and
                // Text changes only through these assignments.
                e.Handled = true;
            };

            // 按键抬起事件
            input_texbox.KeyUp += (sender, e) => {
                // The release handler repeats the layout switch, modifier flags and Backspace
                // rule, so a key the TextBox received only on release is still treated the same
                // way.
                ChangeinputToEnglish();
                bool shift = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) != 0;
                bool ctrl = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) != 0;
                bool alt = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) != 0;
                var arr = new Dictionary<string, bool>() {
                    { "SHIFT", shift }, { "CTRL", ctrl }, { "ALT", alt }
                };
                // 数据置初始处理
                (sender as System.Windows.Controls.TextBox).SelectionStart = (sender as System.Windows.Controls.TextBox).Text.Length;
                // 退格键清空
                if (e.ImeProcessedKey == Key.Back || e.SystemKey == Key.Back || e.Key == Key.Back) {
                    (sender as System.Windows.Controls.TextBox).Text = "无";
                    e.Handled = true;
                    (sender as System.Windows.Controls.TextBox).SelectionStart = (sender as System.Windows.Controls.TextBox).Text.Length;
                    return;
                }

                // 输入法处理
                if (e.Key == Key.ImeProcessed) {
                    // On release the IME branch writes Text directly and then submits it once at
                    // 160.
                    if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z) ||
                        (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9)) {
                        if (!shift && !ctrl && !alt) {
                            (sender as System.Windows.Controls.TextBox).Text = "ALT + " + keyConvety.ConvertToString(e.ImeProcessedKey);
                        } else {
                            (sender as System.Windows.Controls.TextBox).Text = Weldalio.Sdk.RegisterHotKey.Current.SetHotKey(arr) + keyConvety.ConvertToString(e.ImeProcessedKey);
                        }
                    } else {
                        (sender as System.Windows.Controls.TextBox).Text = tempText;
                    }

                    ChangeInputText((sender as System.Windows.Controls.TextBox).Text);
                    e.Handled = true;
                    (sender as System.Windows.Controls.TextBox).SelectionStart = (sender as System.Windows.Controls.TextBox).Text.Length;
                    return;
                }

                // 组合键判断
                string lastText = (sender as System.Windows.Controls.TextBox).Text.Trim();
                // Trim turns "ALT + " into "ALT +", so a lone modifier release, such as Alt
                // pressed and let go, falls back to the accepted text.
                if (lastText.Length > 0 && lastText[lastText.Length - 1] == '+') {
                    (sender as System.Windows.Controls.TextBox).Text = tempText;
                }

                (sender as System.Windows.Controls.TextBox).SelectionStart = (sender as System.Windows.Controls.TextBox).Text.Length;
                e.Handled = true;
            };

            // 失去焦点事件
            input_texbox.LostFocus += (sender, e) => {
                // Focus leaving submits whatever Text holds, including "无", and then restores the
                // layout captured at GotFocus.
                ChangeInputText((sender as System.Windows.Controls.TextBox).Text);
                // 恢复成之前的输入法
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = LastInputLanguage;
            };

            // 内容改变事件
            input_texbox.TextChanged += (sender, e) => {
                // Only changes made while unfocused are submitted here; when ChangeInputText
                // itself assigns Text, the re-entry stops at its first check.
                TextBox t = sender as TextBox;
                if (!t.IsFocused) {
                    // 不聚焦不能修改
                    ChangeInputText(t.Text);
                }
            };
        }

        // 修饰键名称
        private static List<string> HotKeyList = new List<string>() { "SHIFT", "CTRL", "ALT" };
        // 更改内容
        private void ChangeInputText(string text) {
            try {
                // Text that is already accepted and shown is a no-op, which stops the TextChanged
                // re-entry.
                if (text == tempText && text == Text) {
                    return;
                }
                var temTxt = text.Trim();
                // Empty text, or text ending with '+' such as "CTRL + SHIFT +", has no final key
                // and is rejected.
                if (string.IsNullOrEmpty(temTxt) || temTxt[temTxt.Length - 1] == '+') {
                    Text = tempText;
                    return;
                }
                string[] array = temTxt.Split('+');
                // The part before the first '+', with its spaces removed, must exactly match
                // SHIFT, CTRL or ALT. For example "CTRL + A" passes and "A" fails, while "无" is
                // exempt.
                if (temTxt != "无" && !HotKeyList.Contains(array[0].Replace(" ", ""))) {
                    Text = tempText;
                    return;
                }
                // 是否和其他快捷键冲突
                if (ShortcutKeyManager.Current.IsInputRecordCollision(tagValue, text)) {
                    Text = tempText;
                    Utility.Instance.ShowModalOKMessage("和其他快捷键冲突，请修改后重试！", "确定", "提示", null, true);
                } else {
                    // Text, tempText and the manager record are updated together, so the box and
                    // ShortcutKeyManager hold the same value.
                    Text = text;
                    tempText = text;
                    ShortcutKeyManager.Current.ChangeShortcutKeyInputRecord(tagValue, text);
                }
            } catch (Exception e) {
                // Errors are logged and not rethrown, so Text keeps whatever value it had when the
                // error occurred.
                Weldalio.Core.Protocols.Logger.Error("ChangeInputText ERROR " + e.ToString(), true);
            }
        }
        // 改变成英文输入法，因快捷键为英文，用其他输入法输入可能出现偏差
        private void ChangeinputToEnglish() {
            // The first installed layout matching en-US or named "美式键盘" is selected; if none
            // matches, the current layout stays.
            foreach (System.Windows.Forms.InputLanguage im in System.Windows.Forms.InputLanguage.InstalledInputLanguages) {
                if (im.Culture.Name.Trim().Equals("en-US") ||
                    im.LayoutName.Trim().Equals("美式键盘")) {
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = im;
                    break;
                }
            }
        }
    }
}
