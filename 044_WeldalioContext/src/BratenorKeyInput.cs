/*
 * Describes user input as value objects: BratenorKeyInput pairs a Key with Ctrl, Shift and Alt
 * flags, and BratenorMouseInput holds one BratenorUserInput value each for the left button, the
 * wheel and the right button, all none by default. BratenorInputs exposes ready-made presets. Each
 * preset is a single static instance with public setters, so changing a property on one changes it
 * for every caller that reads that preset.
 */
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Context
{
    /// <summary>
    /// A key and its modifier state; a new instance has every flag false and Key_value at Key.None.
    /// </summary>
    public class BratenorKeyInput
    {
        public bool Ctrl_press { get; set; }
        public bool Shift_press { get; set; }
        public bool Alt_press { get; set; }
        public Key Key_value { get; set; }
    }

    /// <summary>
    /// Each mouse preset sets only Left_value and leaves the wheel and right button at none, so the
    /// presets differ by the left-button value alone.
    /// </summary>
    public class BratenorInputs
    {
        /// <summary>
        /// 无输入
        /// </summary>
        public static BratenorKeyInput NoneKey { get; } = new BratenorKeyInput() { Ctrl_press = false, Shift_press = false, Alt_press = false, Key_value = Key.None };

        public static BratenorMouseInput NoneMouse { get; } = new BratenorMouseInput() { Left_value = BratenorUserInput.none, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };
        public static BratenorMouseInput LeftButtonDown { get; } = new BratenorMouseInput() { Left_value = BratenorUserInput.click, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };
        public static BratenorMouseInput LeftButtonDoubleClick { get; } = new BratenorMouseInput() { Left_value = BratenorUserInput.d_click, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };
        public static BratenorMouseInput LeftButtonDrag { get; } = new BratenorMouseInput() { Left_value = BratenorUserInput.c_roll, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };
        public static BratenorMouseInput MouseHover { get; } = new BratenorMouseInput() { Left_value = BratenorUserInput.hover, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };

    }

    public class BratenorMouseInput
    {
        /// <summary>
        /// 鼠标左键的输入值
        /// </summary>
        public BratenorUserInput Left_value { get; set; } = BratenorUserInput.none;
        /// <summary>
        /// 滚轮的输入值
        /// </summary>
        public BratenorUserInput Roll_value { get; set; } = BratenorUserInput.none;
        /// <summary>
        /// 鼠标右键的输入值
        /// </summary>
        public BratenorUserInput Right_value { get; set; } = BratenorUserInput.none;
    }
}
