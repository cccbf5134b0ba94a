/*
 * A WPF text box that holds a whole number, or a decimal when IsDecimal is set, kept between Min
 * and Max. PreviewTextInput blocks keystrokes that cannot form a number. TextChanged clamps values
 * above Max at once, but clamps values below Min only when the box lacks focus. LostFocus then
 * clamps whatever is left and falls back to Min for unparsable text. PreviewKeyDownAction, which
 * the hotkey dictionary is built from, steps the whole-number value by one on Up and Down, and the
 * mouse wheel does the same while the box is focused. Parsed values are pushed to
 * TextChangedEventHandler as a double.
 */
namespace Weldalio.CompositeControl
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Weldalio.Interface;


    using System.Collections.Generic;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Misc;

    public class NumberOnlyTextBox : TextBox, IHotKeyboardGlobal
    {
        private int _lastValue;
        private int _oldSelectionStart;

        /// <summary>
        /// Chooses the parsing path in TextChanged and PreviewTextInput, and is false by default,
        /// so the box works on whole numbers. LostFocus tries both parsers whatever this value is,
        /// while InOrDecreaseValue and CheckParam only handle whole numbers.
        /// </summary>
        public bool IsDecimal;

        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        /// <summary>
        /// Built on first read from HotKeyActions.Route, which is given a lambda that reads
        /// PreviewKeyDownAction when invoked rather than the delegate held at that moment. A
        /// dictionary assigned through the setter replaces the built one.
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }

        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

        /// <summary>
        /// These bounds are used by every clamp, and nothing checks that Max is not below Min.
        /// Setting them directly leaves the tooltip showing the old range, whereas SetMaxAndMin
        /// refreshes it.
        /// </summary>
        public int Max { get; set; }
        public int Min { get; set; }
        /// <summary>
        /// The default range is 0 to 100, with the input handlers attached.
        /// </summary>
        public NumberOnlyTextBox()
            : this(100, 0)
        {
        }

        #region constructor

        public NumberOnlyTextBox(int max, int min)
            : this(max, min, true)
        {
        }

        public bool Nullable { get; set; } = true;

        /// <summary>
        /// With addInputEvent false, only the keystroke filter and TextChanged clamping are
        /// skipped; LostFocus clamping, the mouse wheel and the Up/Down handler are still wired.
        /// </summary>
        public NumberOnlyTextBox(int max, int min, bool addInputEvent)
            : base()
        {
            this.Max = max;
            this.Min = min;

            this.Text = "";

            // A subclass would otherwise look for an implicit style keyed by its own type, so
            // referencing the TextBox-keyed resource gives it the ordinary text box look.
            this.SetResourceReference(TextBox.StyleProperty, typeof(TextBox));

            // The tooltip shows the allowed range; for example, Min 0 and Max 100 gives a label
            // ending in 0-100.
            this.ToolTip = "设置范围:" + Min + "-" + Max;
            // Registered with handledEventsToo set to true, so the wheel handler still runs when
            // an element inside the template has already marked the event handled.
            this.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(NumberOnlyTextBox_MouseWheel), true);


            this.PreviewKeyDownAction = (HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e) =>
            {
                PreviewKeyDownHandler(hotkeyEnum, sender, e);
            };
            this.LostFocus += new RoutedEventHandler(NumberOnlyTextBox_LostFocus);

            if (addInputEvent)
            {
                this.PreviewTextInput += new TextCompositionEventHandler(NumberOnlyTextBox_PreviewTextInput);
                this.TextChanged += new TextChangedEventHandler(NumberOnlyTextBox_TextChanged);
            }

            // Turns off the input method editor for this box, so text arrives as direct character
            // input that PreviewTextInput can filter.
            InputMethod.SetIsInputMethodEnabled(this, false);
        }
        #endregion

        /// <summary>
        /// Receives the value after a change is accepted; whole numbers arrive widened to double.
        /// </summary>
        public Action<double> TextChangedEventHandler;

        #region Events
        void NumberOnlyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsDecimal)
            {
                double d;
                // Unparsable decimal text, such as an empty box or a lone minus sign, is left as
                // typed and nothing is reported.
                if (double.TryParse(this.Text, out d))
                {
                    if (d > Max)
                    {
                        var tmp = Max;
                        this.Text = tmp.ToString();
                        d = Max;
                        // Decimal mode returns early here; the TextChanged raised by setting Text
                        // reports the clamped value to TextChangedEventHandler.
                        return;

                    }
                    else if (d < Min)
                    {
                        // While the box has keyboard focus, a value below Min waits for LostFocus.
                        if (this.IsKeyboardFocusWithin) return;
                        var tmp = Min;
                        this.Text = tmp.ToString();
                        d = Min;
                    }
                    if (TextChangedEventHandler != null)
                    {
                        TextChangedEventHandler(d);
                    }
                }
                return;
            }
            else
            {
                int k;
                if (int.TryParse(this.Text, out k))
                {
                    // Example with Max 100: typing 150 replaces the text with 100. That change
                    // re-enters this handler with a valid value before this call continues and
                    // reports 100.
                    if (k > Max)
                    {
                        var tmp = Max;
                        this.Text = tmp.ToString();
                        k = Max;

                    }
                    else if (k < Min)
                    {
                        // While the box has keyboard focus, a value below Min waits for LostFocus.
                        if (this.IsKeyboardFocusWithin) return;
                        var tmp = Min;
                        this.Text = tmp.ToString();
                        k = Min;
                    }
                    // Replacing Text resets the caret, so it is moved to the end to keep typing
                    // natural.
                    this.SelectionStart = this.Text.Length;

                    if (TextChangedEventHandler != null)
                    {
                        TextChangedEventHandler(k);
                    }
                }
                else
                {
                    // Text that is not a whole number: with Nullable false it is forced to Min and
                    // selected, so the next keystroke overwrites it. With Nullable true, an empty
                    // box or a lone minus is kept as an entry in progress, and anything else, such
                    // as pasted letters, is replaced by Min.
                    if (!this.Nullable)
                    {
                        k = Min;
                        var tmp = Min;
                        this.Text = tmp.ToString();
                        this.SelectAll();
                        if (TextChangedEventHandler != null)
                        {
                            TextChangedEventHandler(k);
                        }
                    }
                    else if (string.IsNullOrEmpty(this.Text) || this.Text == "-")
                    {
                        return;
                    }
                    var tmp1 = Min;
                    this.Text = tmp1.ToString();
                }
            }
        }

        private void NumberOnlyTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (this.IsDecimal)
            {
                // Builds the text as it would look after inserting at the caret; a selection that
                // the input would replace is not removed first. Example: text 1.5 with the caret
                // at the end and input 2 gives 1.52, which is accepted.
                var stringTEmp = this.Text.Insert(SelectionStart, e.Text);
                double d;
                if (!double.TryParse(stringTEmp, out d))
                {
                    e.Handled = true;
                    return;
                }
                // Blocks input that would create a second decimal point.
                if (stringTEmp.Split('.').Length > 2)
                {
                    e.Handled = true;
                    return;
                }

            }
            else
            {
                _oldSelectionStart = this.SelectionStart;
                // A minus sign is let through unless the box already holds exactly one. Its
                // position is not checked here, so a misplaced sign such as in 1- fails parsing in
                // TextChanged and the text becomes Min.
                if (e.Text == "-" && this.Text != "-")
                {
                    e.Handled = false;
                    return;
                }
                // Every other composition must pass formulas.isNumberic; otherwise it is marked
                // handled and never reaches the text.
                if (!formulas.isNumberic(e.Text))
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
            }

        }


        /// <summary>
        /// Final clamp when focus leaves, covering values below Min that TextChanged deferred while
        /// the box was focused. Whole numbers are tried first, then decimals. Text that parses as
        /// neither, including an empty box, becomes Min regardless of Nullable.
        /// </summary>
        private void NumberOnlyTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int k;
            if (int.TryParse(this.Text, out k))
            {
                if (k > Max)
                {
                    this.Text = Max.ToString();
                }
                if (k < Min)
                {
                    this.Text = Min.ToString();
                }
            }
            else
            {
                double d;
                if (double.TryParse(this.Text, out d))
                {
                    if (d > Max)
                    {
                        this.Text = Max.ToString();
                    }
                    if (d < Min)
                    {
                        this.Text = Min.ToString();
                    }
                }
                else
                {
                    this.Text = Min.ToString();
                }
            }
        }

        #endregion

        #region WIN HOTKEY EVENT
        /// <summary>
        /// Only Up and Down are acted on, whatever hotkeyEnum says. Marking them handled stops the
        /// key from being processed further.
        /// </summary>
        public void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                InOrDecreaseValue(true);
                e.Handled = true;

                return;
            }
            if (e.Key == Key.Down)
            {
                InOrDecreaseValue(false);
                e.Handled = true;

                return;
            }
        }
        #endregion

        /// <summary>
        /// Acts only on a wheel event whose source is a NumberOnlyTextBox while this box has
        /// keyboard focus; otherwise the event is left unhandled for its container. Any positive
        /// delta counts as one step up, and zero or negative as one step down.
        /// </summary>
        private void NumberOnlyTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(e.Source is NumberOnlyTextBox))
            {
                return;
            }
            if (!this.IsKeyboardFocused)
            {
                return;
            }
            if (e.Delta > 0)
            {
                InOrDecreaseValue(true);
            }
            else
            {
                InOrDecreaseValue(false);
            }
            e.Handled = true;
        }

        #region Functions
        /// <summary>
        /// Steps the whole-number value by one within Min and Max, then selects all text. Example
        /// with Max 100: text 100 with isAdd gives k+1 = 101 &gt; 100, so k becomes 99 and the text
        /// is set back to 100. An empty box becomes 1 when Min is negative, otherwise Min+1 (Min 0
        /// gives 1). Stepping down on an empty box, or any step on decimal text, changes nothing.
        /// </summary>
        private void InOrDecreaseValue(bool isAdd = true)
        {
            if (string.IsNullOrEmpty(this.Text))
            {
                if (isAdd)
                {
                    this.Text = this.Min < 0 ? "1" : (Min + 1).ToString();

                }
                return;
            }

            int k;
            if (int.TryParse(this.Text, out k))
            {
                if (isAdd)
                {
                    if (k + 1 > Max)
                    {
                        k = Max - 1;
                    }
                    this.Text = (k + 1).ToString();

                }
                else
                {
                    if (k - 1 < Min)
                    {
                        k = Min + 1;
                    }
                    this.Text = (k - 1).ToString();
                }

                this.SelectAll();
            }
        }

        /// <summary>
        /// Updates both bounds and refreshes the style and tooltip. The current text is not
        /// re-clamped until the next TextChanged, LostFocus or CheckParam.
        /// </summary>
        public void SetMaxAndMin(int max, int min)
        {
            this.Max = max;
            this.Min = min;
            this.SetResourceReference(TextBox.StyleProperty, typeof(TextBox));
            this.ToolTip = string.Format("设置范围:{0}-{1}", Min, Max);
        }

        /// <summary>
        /// 输入值检查
        /// </summary>
        public void CheckParam()
        {
            // A whole-number-only clamp for callers to run on demand: decimal or empty text is
            // replaced by Min, even in decimal mode.
            int k;
            if (int.TryParse(this.Text, out k))
            {
                if (k > Max)
                {
                    this.Text = Max.ToString();
                }
                if (k < Min)
                {
                    this.Text = Min.ToString();
                }
            }
            else
            {
                this.Text = Min.ToString();
            }
        }
        #endregion
    }
}
