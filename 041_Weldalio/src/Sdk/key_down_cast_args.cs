using System.Windows.Input;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The parameter of <see cref="ConsoleCommands.app_key_down_apply_command"/>: a key press that a
    /// widget hands on to the main widget's shortcuts.
    /// </summary>
    public class key_down_cast_args
    {
        public object sender;

        public KeyEventArgs e;
    }

    /// <summary>
    /// A shortcut given by its keys, with no key event (a page or a script asks for it).
    /// </summary>
    public class key_down_cast_args_ext : key_down_cast_args
    {
        public ModifierKeys ModifierKeys { get; set; }

        public Key InputKey { get; set; }
    }
}
