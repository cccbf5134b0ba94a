/*
 * Describes a mouse gesture as one BratenorUserInput value each for the left button, the wheel and
 * the right button, where none means no activity in that slot. The static presets cover a left
 * click, a double click, a drag and a hover.
 */
using Weldalio.Measurablity;

namespace Weldalio.Util.Bratenor
{

    public class BratenorMouseInput
    {
        /// <summary>
        /// Set to none explicitly because the enum default, 0, is click.
        /// </summary>
        public BratenorUserInput Left_value { get; set; } = BratenorUserInput.none;
        public BratenorUserInput Roll_value { get; set; } = BratenorUserInput.none;
        public BratenorUserInput Right_value { get; set; } = BratenorUserInput.none;

        public static BratenorMouseInput LeftButtonDown { get; } = new BratenorMouseInput()
        {
            Left_value = BratenorUserInput.click,
            Roll_value = BratenorUserInput.none,
            Right_value = BratenorUserInput.none
        };

        public static BratenorMouseInput LeftButtonDoubleClick { get; } = new BratenorMouseInput()
        {
            Left_value = BratenorUserInput.d_click,
            Roll_value = BratenorUserInput.none,
            Right_value = BratenorUserInput.none
        };

        /// <summary>
        /// A drag is recorded as c_roll on the left button.
        /// </summary>
        public static BratenorMouseInput LeftButtonDrag { get; } = new BratenorMouseInput()
        {
            Left_value = BratenorUserInput.c_roll,
            Roll_value = BratenorUserInput.none,
            Right_value = BratenorUserInput.none
        };

        /// <summary>
        /// Hover goes in the left-button slot, and the wheel and right slots stay none.
        /// </summary>
        public static BratenorMouseInput MouseHover { get; } = new BratenorMouseInput()
        {
            Left_value = BratenorUserInput.hover,
            Roll_value = BratenorUserInput.none,
            Right_value = BratenorUserInput.none
        };
    }
}
