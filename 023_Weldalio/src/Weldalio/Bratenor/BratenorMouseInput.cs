/*
 * Describes one mouse input as the state of the left, roll and right buttons, each a
 * BratenorUserInput value. Two shared presets are provided: NoneMouse for no input and
 * LeftButtonDown for a left click.
 */
namespace Weldalio.Bratenor
{
    /// <summary>
    /// Button state for one mouse input. Each button starts as BratenorUserInput.none, so a freshly
    /// built instance equals NoneMouse in content.
    /// </summary>
    public class BratenorMouseInput 
    {
        
        private BratenorUserInput leftValue = BratenorUserInput.none;
        
        private BratenorUserInput rollValue = BratenorUserInput.none;
        
        private BratenorUserInput rightValue = BratenorUserInput.none;
        
        public BratenorUserInput Left_value
        {
            get
            {
                return this.leftValue;
            }
            set
            {
                this.leftValue = value;
            }
        }
        
        public BratenorUserInput Roll_value
        {
            get
            {
                return rollValue;
            }
            set
            {
                rollValue = value;
            }
        }
        
        public BratenorUserInput Right_value
        {
            get
            {
                return this.rightValue;
            }
            set
            {
                this.rightValue = value;
            }
        }
        
        /// <summary>
        /// Shared instance, not a copy: assigning its properties changes the default mouse input of
        /// every BratenorModel built afterwards.
        /// </summary>
        public static BratenorMouseInput NoneMouse
        {
            get
            {
                return noneMouse;
            }
        }
        
        /// <summary>
        /// Sets each button to none explicitly, which repeats the field defaults.
        /// </summary>
        private static readonly BratenorMouseInput noneMouse = new BratenorMouseInput
                {
                    Left_value = BratenorUserInput.none,
                    Roll_value = BratenorUserInput.none,
                    Right_value = BratenorUserInput.none
                };
        
        /// <summary>
        /// Like NoneMouse, this returns one shared instance, so changing its properties alters the
        /// preset for all later users.
        /// </summary>
        public static BratenorMouseInput LeftButtonDown
        {
            get
            {
                return leftButtonDown;
            }
        }
        
        /// <summary>
        /// Differs from NoneMouse only in the left button, which holds click.
        /// </summary>
        private static readonly BratenorMouseInput leftButtonDown = new BratenorMouseInput
                {
                    Left_value = BratenorUserInput.click,
                    Roll_value = BratenorUserInput.none,
                    Right_value = BratenorUserInput.none
                };
    }
}
