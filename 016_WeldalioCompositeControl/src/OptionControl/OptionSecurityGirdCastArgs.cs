using Weldalio.Sdk;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// The option chain's jump to the option page: the keyboard-elf cast of the chosen future, with
    /// whether the serial-option list was the one shown.
    /// </summary>
    public class OptionSecurityGirdCastArgs : KeyboardElfResultCastArgs
    {
        public bool IsSerialOption { get; set; }
    }
}
