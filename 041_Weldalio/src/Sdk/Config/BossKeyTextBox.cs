/*
 * WPF text box that records a hot-key combination typed by the user and shows it as text such as
 * "ALT + Z". While the box has focus it switches the input language to an English layout, and it
 * restores the previous language when focus leaves. PreviewKeyDown and KeyUp both go through
 * HandleKeyDownOrUp. TempText keeps the last complete combination, so a modifier-only state or an
 * unsupported key falls back to it. SaveBossKeyData writes the text into SystemConfig and
 * re-registers the hot key on the main window handle that was captured at construction.
 */
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Weldalio.Sdk.Config
{
    class BossKeyTextBox : TextBox
    {
        const string DIYALT = "ALT";
        const string DIYSHIFT = "SHIFT";
        const string DIYCTRL = "CTRL";
        /// <summary>
        /// Last complete combination shown, used as the fallback text.
        /// </summary>
        public string TempText { get; set; } = string.Empty;
        /// <summary>
        /// Main window handle used to register and unregister the hot key.
        /// </summary>
        private IntPtr _hwnd;
        /// <summary>
        /// Input language saved on focus, so it can be restored when focus leaves.
        /// </summary>
        private System.Windows.Forms.InputLanguage _lastInputLanguage;
        readonly System.Windows.Input.KeyConverter _keyConvety;
        /// <summary>
        /// Names of both left and right Alt, Shift and Ctrl, used to detect a key press that is
        /// only a modifier.
        /// </summary>
        readonly List<string> CtrlKeys = new List<string> { Key.LeftAlt.ToString(), Key.LeftShift.ToString(), Key.LeftCtrl.ToString(), Key.RightAlt.ToString(), Key.RightCtrl.ToString(), Key.RightShift.ToString() };

        public BossKeyTextBox()
        {
            this._lastInputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            // The handle is read once here, so the main window must already exist.
            // WindowInteropHelper.Handle is IntPtr.Zero if that window has no native window yet.
            this._hwnd = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
            this._keyConvety = new KeyConverter();
            // A subclass does not pick up the implicit style keyed by TextBox, so it is bound to
            // that style explicitly.
            this.SetResourceReference(System.Windows.Controls.TextBox.StyleProperty, typeof(System.Windows.Controls.TextBox));
            this.InitTextBox();
        }

        private void InitTextBox()
        {
            // Forces upper case, so typed text matches the key names that KeyConverter produces.
            this.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
            this.TextAlignment = System.Windows.TextAlignment.Left;
            this.PreviewKeyDown += this.BossKeyTextBox_PreviewKeyDown;
            this.KeyUp += this.BossKeyTextBox_KeyUp;
            this.GotFocus += this.BossKeyTextBox_GotFocus;
            this.LostFocus += this.BossKeyTextBox_LostFocus;
        }

        private void BossKeyTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.InputLanguage.CurrentInputLanguage = _lastInputLanguage;
        }

        private void BossKeyTextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // The current language is stored before switching, otherwise LostFocus would restore
            // the English layout instead of the user's own.
            this._lastInputLanguage=System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            ChangeinputToEnglish();
        }
       
        private void HandleKeyDownOrUp(object sender, KeyEventArgs e,bool isUp)
        {
            // Switches again on every key, because the user may change the input language while
            // the box has focus.
            ChangeinputToEnglish();
            // Modifier state is read from the global Keyboard.Modifiers rather than from the event
            // key, so it reflects every modifier held down.
            bool isShiftKeyDown=(Keyboard.Modifiers & ModifierKeys.Shift) != 0x0;
            bool isControlKeyDown=(Keyboard.Modifiers & ModifierKeys.Control) != 0x0;
            bool isAltKeyDown=(Keyboard.Modifiers & ModifierKeys.Alt) != 0x0;
            Dictionary<string, bool> _keys = new Dictionary<string, bool>
                {
                    { DIYSHIFT, isShiftKeyDown },
                    { DIYCTRL, isControlKeyDown},
                    { DIYALT, isAltKeyDown }
                };
            // 输入法输入 a 键，会出现 ime 模式
            (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
            // Backspace is checked in its IME, system and plain forms. It replaces the text with a
            // fixed placeholder and leaves TempText unchanged.
            if (e.ImeProcessedKey == Key.Back || e.SystemKey == Key.Back || e.Key == Key.Back)
            {
                (sender as TextBox).Text = "无";
                e.Handled = true;
                (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
                return;
            }
            // With an IME active the real key arrives in ImeProcessedKey, so letters and digits
            // are handled from that field.
            if (e.Key == Key.ImeProcessed)
            {
                if (e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z || e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9)
                {
                    // A letter or digit with no modifier gets the default "ALT + " prefix, the
                    // same as the plain-key branch below.
                    if (!isShiftKeyDown && !isControlKeyDown && !isAltKeyDown)
                    {
                        (sender as TextBox).Text = "ALT + " + _keyConvety.ConvertToString(e.ImeProcessedKey);
                    }
                    else
                    {
                        (sender as TextBox).Text =
                          RegisterHotKey.Current.SetHotKey(_keys) + _keyConvety.ConvertToString(e.ImeProcessedKey);
                    }
                }
                else
                {
                    (sender as TextBox).Text = TempText;
                }
                // Both branches end here. In the else branch the text is already TempText, so the
                // value stays the same.
                this.TempText = (sender as TextBox).Text;
                e.Handled = true;
                (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
                return;
            }
            // On key up, text ending in '+' holds only modifiers. Example: pressing Alt alone
            // shows "ALT + ", trims to "ALT +", and reverts to TempText on release.
            if (isUp)
            {
                string text = (sender as TextBox).Text.Trim();
                if (text.Length > 0 && text[^1] == '+')
                {
                    (sender as TextBox).Text = TempText;
                }
                (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
            }
            else
            {
                if (isShiftKeyDown || isControlKeyDown || isAltKeyDown)
                {
                    // Alt alone turns the event into Key.System, so the pressed key has to be read
                    // from SystemKey.
                    if (!isShiftKeyDown && !isControlKeyDown && isAltKeyDown)//单个ALT 组合键的处理
                    {
                        if ((e.SystemKey.ToString() == Key.LeftAlt.ToString()) || (e.SystemKey.ToString() == Key.RightAlt.ToString()))
                        {
                            (sender as TextBox).Text = "ALT + ";
                        }
                        else if (e.SystemKey >= Key.A && e.SystemKey <= Key.Z || e.SystemKey >= Key.D0 && e.SystemKey <= Key.D9)
                        {
                            (sender as TextBox).Text = RegisterHotKey.Current.SetHotKey(_keys) + _keyConvety.ConvertToString(e.SystemKey);
                            this.TempText = (sender as TextBox).Text;
                        }
                    }
                    else
                    {
                        // Pressing a modifier key itself shows only the modifier prefix and does
                        // not update TempText.
                        if ((CtrlKeys.Contains(e.SystemKey.ToString()) || CtrlKeys.Contains(e.Key.ToString())))
                        {
                            //ctrl alt 显示ctrl  alt 不显示
                            (sender as TextBox).Text = RegisterHotKey.Current.SetHotKey(_keys);
                        }
                        else
                        {
                            // Converts the key name to ASCII. Only a name that is one character
                            // long maps to its code, e.g. "A" gives 65 and is accepted. "F1" gives
                            // two bytes, falls to the out-of-range value and is ignored.
                            byte[] keyChar = System.Text.Encoding.ASCII.GetBytes(e.Key.ToString() == Key.System.ToString()
                                  ? _keyConvety.ConvertToString(e.SystemKey) : _keyConvety.ConvertToString(e.Key));
                            int key = keyChar.Length == 1 ? keyChar[0] : 9999999;
                            // 65 to 90 are the ASCII codes for A to Z, and 48 to 57 are the codes
                            // for 0 to 9.
                            if (key >= 65 && key <= 90 || key >= 48 && key <= 57)
                            {
                                (sender as TextBox).Text = RegisterHotKey.Current.SetHotKey(_keys) +
                                    (e.Key.ToString() == Key.System.ToString()
                                    ? _keyConvety.ConvertToString(e.SystemKey) : _keyConvety.ConvertToString(e.Key));
                                this.TempText = (sender as TextBox).Text;
                            }
                        }
                    }
                }
                else
                {
                    // A letter or digit pressed with no modifier gets the "ALT + " prefix. Other
                    // keys leave the text unchanged.
                    if (e.Key >= Key.A && e.Key <= Key.Z || e.Key >= Key.D0 && e.Key <= Key.D9)
                    {
                        (sender as TextBox).Text = "ALT + " + _keyConvety.ConvertToString(e.Key);
                        this.TempText = (sender as TextBox).Text;
                    }
                }
                (sender as TextBox).SelectionStart = (sender as TextBox).Text.Length;
            }
                // Every key reaching this point is marked handled, so the TextBox never inserts
                // the typed character itself.
                e.Handled = true;
        }

        private void BossKeyTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            HandleKeyDownOrUp(sender, e, true);
        }
        private void BossKeyTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            HandleKeyDownOrUp(sender, e, false);
        }

        /// <summary>
        /// Picks the first installed language with the en-US culture or with the matching layout
        /// name. If none matches, the language stays unchanged.
        /// </summary>
        private void ChangeinputToEnglish()
        {
            foreach (System.Windows.Forms.InputLanguage item in System.Windows.Forms.InputLanguage.InstalledInputLanguages)
            {
                if (item.Culture.Name.Trim().Equals("en-US") || item.LayoutName.Trim().Equals("美式键盘"))
                {
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = item;
                    return;
                }
            }
        }

        /// <summary>
        /// When the hot key is enabled, only text that BossKeyValid accepts is stored. The old
        /// registration is removed before the new one is made. Invalid text leaves both the config
        /// and the registration unchanged.
        /// </summary>
        public void SaveBossKeyData()
        {
            if (SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyEnable)
            {
                if (RegisterHotKey.Current.BossKeyValid(Text))
                {
                    SystemConfig.Instance.BaseSet.BossKeyConfig.BossKeyValue = Text;
                    BossKey.Current.UnregisterBossKey(_hwnd);
                    RegisterHotKey.Current.RegisterBossKey(_hwnd);
                }
            }
            else
            {
                // When the hot key is disabled, it is only unregistered, and the stored key value
                // is kept.
                BossKey.Current.UnregisterBossKey(_hwnd);
            }
        }
    }
}
