/*
 * Holds one keyboard input as three modifier flags and an integer key value, with a shared NoneKey
 * meaning no key pressed.
 */
namespace Weldalio.Bratenor
{
    public class BratenorKeyInput 
    {
        
        private bool ctrlPress;
        
        private bool shiftPress;
        
        private bool altPress;
        
        /// <summary>
        /// Zero in NoneKey. A fresh instance also starts at zero with all modifiers false, so it
        /// matches NoneKey in content.
        /// </summary>
        private int keyValue;
        
        public bool Ctrl_press
        {
            get
            {
                return this.ctrlPress;
            }
            set
            {
                this.ctrlPress = value;
            }
        }
        
        public bool Shift_press
        {
            get
            {
                return shiftPress;
            }
            set
            {
                shiftPress = value;
            }
        }
        
        public bool Alt_press
        {
            get
            {
                return this.altPress;
            }
            set
            {
                this.altPress = value;
            }
        }
        
        public int Key_value
        {
            get
            {
                return keyValue;
            }
            set
            {
                keyValue = value;
            }
        }
        
        /// <summary>
        /// Returns one shared instance, not a copy. BratenorModel uses it as its default key input,
        /// so setting its properties changes that default for every record built afterwards.
        /// </summary>
        public static BratenorKeyInput NoneKey
        {
            get
            {
                return noneKey;
            }
        }
        
        private static readonly BratenorKeyInput noneKey = new BratenorKeyInput
                {
                    Ctrl_press = false,
                    Shift_press = false,
                    Alt_press = false,
                    Key_value = 0
                };
    }
}
