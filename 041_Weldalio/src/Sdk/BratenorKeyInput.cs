using System.Windows.Input;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The keyboard input of one analytics record (BratenorModel): the held modifiers and the key,
    /// written by BratenorData as [ctrl,shift,alt,vk].
    /// </summary>
    public class BratenorKeyInput
    {
        public bool Ctrl_press { get; set; }
        public bool Shift_press { get; set; }
        public bool Alt_press { get; set; }
        public Key Key_value { get; set; }
    }

    /// <summary>
    /// The mouse input of one analytics record: left button, wheel and right button, each none
    /// until set.
    /// </summary>
    public class BratenorMouseInput
    {
        public BratenorUserInput Left_value { get; set; } = BratenorUserInput.none;
        public BratenorUserInput Roll_value { get; set; } = BratenorUserInput.none;
        public BratenorUserInput Right_value { get; set; } = BratenorUserInput.none;
    }
}
